/*
 * Draws sidescan sonar tiles with Direct3D 11. Initialize(Device) compiles the shaders and creates
 * two constant buffers. SetTileGrid, UploadGeometry, UploadGainTable, UploadPalette and
 * ProcessPings then fill the tile grid, geometry, lookup textures and tile textures, and Render
 * binds it all and draws each block. The Set methods only change the CPU copy _constants, which
 * reaches the GPU when the draw loop uploads it. UpdateSweepConstants, by contrast, uploads _sweep
 * at once. SetTileGrid has to come before ProcessPings or drawing,
 * because both read _tileGrid.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using LorroZo.Models.Sonar;
using LorroZo.ViewModels;
using GalteZo.SonarViewer;
using Buffer = SharpDX.Direct3D11.Buffer;
using Color = System.Windows.Media.Color;
using Format = SharpDX.DXGI.Format;

internal sealed class SonarShaderRenderer : IDeviceResource
{
    // Shader resources
    private VertexShader _vertexShader;
    private PixelShader _pixelShader;
    private InputLayout _layout;
    private Buffer _vertices, _indices;
    private Buffer _constantBuffer;
    /// <summary>
    /// CPU copy of constant buffer slot 0, mirrored into _constantBuffer once per drawn block.
    /// </summary>
    private TransformConstants _constants;
    private Buffer _sweepBuffer;
    /// <summary>
    /// CPU copy of constant buffer slot 1, mirrored into _sweepBuffer by UpdateSweepConstants.
    /// </summary>
    private SweepConstants _sweep;
    private SamplerState _inputSampler;
    private SamplerState _gainTableSampler;
    private Texture1D _gainTable, _palette;
    private ShaderResourceView _gainTableView, _paletteView;
    private SamplerState _paletteSampler;
    private Texture2D _sonarIntensity;
    private ShaderResourceView _sonarIntensityTextureView;
    private SamplerState _sonarIntensitySampler;
    private RasterizerState _rasterizer;
    private Device _device;
    /// <summary>
    /// Built on the first ProcessPings call and kept afterwards. It holds the per-block tile
    /// textures.
    /// </summary>
    private TileRenderer _tiles;
    private FullScreenBlitter _blitter;
    private D3DRenderTarget _renderTarget;
    private float _displayScale;
    /// <summary>
    /// Records the length of the last index array passed to UploadGeometry.
    /// </summary>
    private int _indexCount;
    /// <summary>
    /// Supplies the block count, each block's range in the index buffer, and the block and offset
    /// that each image line maps to.
    /// </summary>
    private TileGrid _tileGrid;


    internal SonarShaderRenderer(D3DRenderTarget renderTarget)
    {
        this._renderTarget = renderTarget;
    }

    public void Initialize(Device device)
    {
        this._device = device;
        // Starts with an identity transform, a block scale of 1 and a value range covering the
        // whole float range until SetValueRange narrows it.
        _constants = new TransformConstants
        {
            Transform = SharpDX.Matrix.Identity,
            Blend = 1.0f,
            Reserved4 = 0.0f,
            Reserved5 = 1.0f,
            Reserved6 = 1.0f,
            ValueMin = float.MinValue,
            ValueMax = float.MaxValue,
        };
        DeviceContext deviceContext = _device.ImmediateContext;

        // Both shader stages are compiled from this one source with the same final profile
        // argument.
        var shaderCode = Views.ShaderSourceLoader.Load(ResourceStringLoader.GetString(535849698));

        // Compile Vertex and Pixel shaders
        using (var vertexShaderByteCode = ShaderBytecode.Compile(shaderCode, ResourceStringLoader.GetString(535852432), ResourceStringLoader.GetString(535852441), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
        {
            _vertexShader = new VertexShader(_device, vertexShaderByteCode);

            // Layout from VertexShader input signature
            _layout = new InputLayout(
                            _device,
                            ShaderSignature.GetInputSignature(vertexShaderByteCode),
                            new[]
                                    {
                                            new InputElement(ResourceStringLoader.GetString(535852476), 0, Format.R32G32B32A32_Float, 0, 0),
                                            new InputElement(ResourceStringLoader.GetString(535852463), 0, Format.R32G32B32_Float, 16, 0),
                                            new InputElement(ResourceStringLoader.GetString(535852463), 1, Format.R32G32_Float, 28, 0),
                                            new InputElement(ResourceStringLoader.GetString(535852463), 2, Format.R32_Float, 36, 0),
                                    });
        }

        using (var pixelShaderByteCode = ShaderBytecode.Compile(shaderCode, ResourceStringLoader.GetString(535852033), ResourceStringLoader.GetString(535852382), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
        {
            _pixelShader = new PixelShader(_device, pixelShaderByteCode);
        }

        // Default usage with no CPU access means both buffers are written with UpdateSubresource,
        // never Map. Direct3D 11 requires their struct sizes to be multiples of 16 bytes.
        _constantBuffer = new Buffer(_device, Utilities.SizeOf<TransformConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

        _sweepBuffer = new Buffer(_device, Utilities.SizeOf<SweepConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

        // Both windings are drawn: the mesh builders turn the cells of each side differently.
        _rasterizer = new RasterizerState(_device, new RasterizerStateDescription { FillMode = FillMode.Solid, CullMode = CullMode.None, IsDepthClipEnabled = true });

    }

    /// <summary>
    /// Disposes the resources.
    /// </summary>
    public void Release()
    {
        // Views and samplers are released before the textures they refer to. _device and _renderTarget came
        // from the caller and are not disposed here.
        Direct3DRenderer.DisposeAndReplace(ref this._inputSampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._vertices, null);
        Direct3DRenderer.DisposeAndReplace(ref this._indices, null);
        Direct3DRenderer.DisposeAndReplace(ref this._gainTableSampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._gainTableView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._gainTable, null);
        Direct3DRenderer.DisposeAndReplace(ref this._paletteSampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._paletteView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._palette, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensitySampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensityTextureView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensity, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sweepBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._constantBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._rasterizer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._pixelShader, null);
        Direct3DRenderer.DisposeAndReplace(ref this._layout, null);
        Direct3DRenderer.DisposeAndReplace(ref this._vertexShader, null);
        Direct3DRenderer.DisposeAndReplace(ref this._tiles, null);
        Direct3DRenderer.DisposeAndReplace(ref this._blitter, null);
    }

    /// <summary>
    /// The stored display scale is passed to the tile renderer for every block when drawing.
    /// </summary>
    internal float DisplayScale()
    {
        return _displayScale;
    }

    internal void DisplayScale(float value)
    {
        _displayScale = value;
    }

    /// <summary>
    /// Binds the pipeline state and draws every block of the tile grid.
    /// </summary>
    public void Render()
    {
        // Nothing is drawn until the tiles and the geometry are there (a window without pings has no
        // geometry). The full pipeline state is bound on every call, so it does not depend on state
        // left from earlier draws.
        if (_tiles == null || _vertices == null)
            return;
        DeviceContext context = _device.ImmediateContext;
        context.InputAssembler.InputLayout = _layout;
        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        context.Rasterizer.State = _rasterizer;
        context.VertexShader.Set(_vertexShader);
        context.PixelShader.Set(_pixelShader);
        context.VertexShader.SetConstantBuffer(0, _constantBuffer);
        context.PixelShader.SetConstantBuffer(0, _constantBuffer);
        context.VertexShader.SetConstantBuffer(1, _sweepBuffer);
        context.PixelShader.SetConstantBuffer(1, _sweepBuffer);
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(_vertices, Utilities.SizeOf<PositionFrame>(), 0));
        context.InputAssembler.SetIndexBuffer(_indices, Format.R32_UInt, 0);
        // Slots 3 to 5 hold the gain table, the palette and the intensity texture. Slots 0 and 1
        // change per block, and sampler 0 is the one built by ProcessPings.
        context.PixelShader.SetShaderResource(3, _gainTableView);
        context.PixelShader.SetSampler(3, _gainTableSampler);
        context.PixelShader.SetShaderResource(4, _paletteView);
        context.PixelShader.SetSampler(4, _paletteSampler);
        context.PixelShader.SetShaderResource(5, _sonarIntensityTextureView);
        context.PixelShader.SetSampler(5, _sonarIntensitySampler);
        context.PixelShader.SetSampler(0, _inputSampler);

        // For each block, the tile renderer returns two views and a blend weight for the current
        // display scale. The weight goes into _constants, and the whole struct is uploaded, so any
        // staged Set calls take effect here too.
        for (int block = 0; block < _tileGrid.GetBlockCount(); block++)
        {
            ShaderResourceView firstView, secondView;
            float blend;
            _tiles.GetTileViews(DisplayScale(), out firstView, out secondView, out blend, block);
            _constants.Blend = blend;
            context.UpdateSubresource(ref this._constants, this._constantBuffer);
            context.PixelShader.SetShaderResource(0, firstView);
            context.PixelShader.SetShaderResource(1, secondView);

            int startIndex = _tileGrid.GetBlockOffsets()[block];
            // GetBlockOffsets needs one more entry than there are blocks. For example, offsets {0,
            // 600, 1500} draw 600 indices from 0 and then 900 from 600.
            int indexCount = _tileGrid.GetBlockOffsets()[block + 1] - startIndex;
            context.DrawIndexed(indexCount, startIndex, 0);
        }
    }

    public void SetOrigin(int x, int y)
    {
        // Staged only; the values reach the GPU at the next draw.
        this._constants.Reserved13 = x;
        this._constants.Reserved14 = y;
    }

    /// <summary>
    /// The parameters come in the order minTime, minRange, maxRange, maxTime, and callers must match
    /// it. GainRange is depth_multiplier × 50, so 0.2 gives 10. A null gain object leaves the previous
    /// GainRange in place.
    /// </summary>
    internal void UpdateSweepConstants(float minTime, float minRange, float maxRange, float maxTime, sidescan_auto_gain gain)
    {
        this._sweep.TimeMin = minTime;
        this._sweep.RangeMin = minRange;
        this._sweep.TimeMax = maxTime;
        this._sweep.RangeMax = maxRange;
        if (gain != null)
        {
            this._sweep.GainRange = gain.depth_multiplier * 50;
        }
        _device.ImmediateContext.UpdateSubresource(ref this._sweep, this._sweepBuffer);
    }

    public void SetViewRect(float scaleX, float scaleY, float offsetX, float offsetY)
    {
        // Staged in _constants until the next draw uploads it.
        this._constants.SetScaleTranslation(scaleX, scaleY, offsetX, offsetY);
    }

    public void SetValueRange(float minValue, float maxValue)
    {
        this._constants.ValueMin = minValue;
        this._constants.ValueMax = maxValue;
    }

    public void SetDisplayOptions(float intensity, float min, float max, eSidescanDisplayMode displayMode, bool isLogMode, float gamma, float mixValue)
    {
        this._constants.Reserved4 = intensity;
        this._constants.Reserved5 = min;
        this._constants.Reserved6 = max;
        this._constants.Reserved9 = gamma;
        // The shader receives the enum as its integer value and the log flag as 1 or 0.
        this._constants.DisplayMode = (int)displayMode;
        this._constants.LogMode = isLogMode ? 1 : 0;
        this._constants.GainMix = mixValue;
    }

    public void SetIntensity(float intensity)
    {
        this._constants.Reserved2 = intensity;
    }

    /// <summary>
    /// Updates <see cref="_vertices"/> and <see cref="_indices"/>.
    /// </summary>
    /// <param name="vertices"></param>
    /// <param name="indices"></param>
    internal void UploadGeometry(PositionFrame[] vertices, uint[] indices)
    {
        // The old buffers are released before new ones replace them, so each upload swaps the
        // geometry completely.
        DisposableHelper.DisposeIfNotNull(ref _vertices);
        DisposableHelper.DisposeIfNotNull(ref _indices);

        // An empty array would give a zero-byte buffer, which Direct3D 11 rejects, so it leaves no
        // buffers and nothing is drawn.
        if (vertices.Length == 0)
            return;
        // Instantiate Vertex buiffer from vertex data
        this._vertices = new Buffer(_device, new BufferDescription(vertices.Length * Utilities.SizeOf<PositionFrame>(), ResourceUsage.Dynamic, BindFlags.VertexBuffer,
                                    CpuAccessFlags.Write, ResourceOptionFlags.None, Utilities.SizeOf<PositionFrame>()));
        DataStream ds;
        // WriteDiscard on the new dynamic buffer; vertices are written one by one in array order.
        _device.ImmediateContext.MapSubresource(this._vertices, MapMode.WriteDiscard, MapFlags.None, out ds);
        foreach (var vertex in vertices)
        {
            ds.Write(vertex);
        }
        // The stream is closed before the buffer is unmapped.
        ds.Dispose();
        _device.ImmediateContext.UnmapSubresource(this._vertices, 0);
        _indexCount = indices.Length;
        // Create Index buffer
        this._indices = Buffer.Create(_device, BindFlags.IndexBuffer, indices);
    }

    internal void UploadGainTable(float[] table)
    {
        // Each entry takes 4 bytes, so 256 gains make a 1024-byte stream and a texture 256 texels
        // wide.
        using (var stream = new DataStream(table.Length * 4, true, true))
        {
            stream.WriteRange(table);
            Direct3DRenderer.DisposeAndReplace(ref this._gainTable, new Texture1D(this._device, new Texture1DDescription
            {
                Width = table.Length,
                MipLevels = 1,
                Format = Format.R32_Float,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new[] { stream }));

            // Create Texture Resource View
            Direct3DRenderer.DisposeAndReplace(ref this._gainTableView, new ShaderResourceView(this._device, this._gainTable));
            // Linear filtering blends neighbouring gain entries, and clamping repeats the end
            // values outside the range.
            Direct3DRenderer.DisposeAndReplace(ref this._gainTableSampler, new SamplerState(this._device, new SamplerStateDescription
            {
                AddressU = TextureAddressMode.Clamp,
                AddressV = TextureAddressMode.Clamp,
                AddressW = TextureAddressMode.Clamp,
                BorderColor = new Color4(0, 0, 0, 0),
                ComparisonFunction = Comparison.Never,
                Filter = Filter.MinMagMipLinear,
                MaximumAnisotropy = 16,
                MaximumLod = float.MaxValue,
                MinimumLod = 0,
                MipLodBias = 0
            }));
        }
    }

    /// <summary>
    /// The auto gain's lookup table, row after row: 256 normalised values for each range band.
    /// </summary>
    internal void UploadGainTable(sidescan_auto_gain gain)
    {
        var table = new float[gain.normalized_value_lookup_table.Length];
        System.Buffer.BlockCopy(gain.normalized_value_lookup_table, 0, table, 0, table.Length * sizeof(float));
        UploadGainTable(table);
    }

    internal void UploadPalette(Color[] colors)
    {
        // The previous palette resources are released first, so repeated calls replace the
        // palette.
        DisposableHelper.DisposeIfNotNull(ref _paletteSampler);
        DisposableHelper.DisposeIfNotNull(ref _paletteView);
        DisposableHelper.DisposeIfNotNull(ref _palette);
        using (var stream = new DataStream(colors.Length * 4, true, true))
        {
            // The R, G, B and A bytes are written in that order to match R8G8B8A8_UNorm, where a
            // byte of 255 reads as 1.0 in the shader.
            foreach (var color in colors)
            {
                stream.Write(color.R);
                stream.Write(color.G);
                stream.Write(color.B);
                stream.Write(color.A);
            }
            // Palette texture
            this._palette = new Texture1D(this._device, new Texture1DDescription
            {
                Width = colors.Length,
                MipLevels = 1,
                Format = Format.R8G8B8A8_UNorm,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new[] { stream });

            // Create palette resource view
            this._paletteView = new ShaderResourceView(this._device, this._palette);
            // Linear filtering blends adjacent palette colours.
            this._paletteSampler = new SamplerState(this._device, new SamplerStateDescription
            {
                AddressU = TextureAddressMode.Clamp,
                AddressV = TextureAddressMode.Clamp,
                AddressW = TextureAddressMode.Clamp,
                BorderColor = new Color4(0, 0, 0, 0),
                ComparisonFunction = Comparison.Never,
                Filter = Filter.MinMagMipLinear,
                MaximumAnisotropy = 16,
                MaximumLod = float.MaxValue,
                MinimumLod = 0,
                MipLodBias = 0
            });
        }
    }

    internal void SetTileGrid(TileGrid tileGrid)
    {
        _tileGrid = tileGrid;
    }

    /// <summary>
    /// Updates the sonar intensity buffer at the position index found in the given image lines.
    /// </summary>
    /// <param name="imageLines"></param>
    /// <param name="imageWidth"></param>
    /// <param name="imageHeight"></param>
    /// <param name="noiseReduction"></param>
    internal void ProcessPings(List<byte[]> imageLines, int imageWidth,
        int imageHeight, bool noiseReduction, eNoiseReduction noiseReductionPasses)
    {
        // The input sampler is rebuilt at the end of every call.
        DisposableHelper.DisposeIfNotNull(ref _inputSampler);

        // The tile renderer is sized from the line count and image size of the first call only;
        // later calls reuse it unchanged.
        if (_tiles == null)
        {
            this._tiles = new TileRenderer(_renderTarget, _tileGrid, imageLines.Count, 3, imageWidth, imageHeight, 2, 2, new[] { 8f, 3f, 1.5f });
        }

        if (this._blitter == null)
        {
            this._blitter = new FullScreenBlitter(_renderTarget);
        }

        // Line i goes into block GetBlockIndex(i) at GetOffsetInBlock(i). With noise reduction it
        // passes through the blitter, which smooths it, into texture 0 of that block, flagged when
        // noise reduction is x2. Otherwise it is copied in
        // directly. Mip levels are regenerated for that spot in both cases.
        for (int i = 0; i < imageLines.Count; i++)
        {
            var block = _tileGrid.GetBlockIndex(i);
            if (noiseReduction)
            {
                _blitter.BlitFromBytes(imageLines[i], _tiles.GetTexture(0, block),
                                     imageWidth, imageHeight, _tileGrid.GetOffsetInBlock(i), noiseReductionPasses == eNoiseReduction.x2);
            }
            else
            {
                this._tiles.UpdateTile(imageLines[i], _tileGrid.GetOffsetInBlock(i), block);
            }
            this._tiles.GenerateMipLevels(_tileGrid.GetOffsetInBlock(i), block);
        }

        // Anisotropic filtering up to 16, with clamped addressing, so tiles do not wrap at their
        // edges.
        _inputSampler = new SamplerState(this._device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = new Color4(0, 0, 0, 0),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.Anisotropic,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0
        });
    }
}
