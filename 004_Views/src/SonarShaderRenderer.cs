/*
 * Draws sidescan sonar tiles with Direct3D 11. Initialize(Device) compiles the shaders and creates
 * two constant buffers. SetPingData, UploadGeometry, UploadGainTable, UploadPalette and
 * ProcessPings then fill the tile grid, geometry, lookup textures and tile textures, and the
 * parameterless Initialize binds it all and draws each block. The Set methods only change the CPU
 * copy _cbData, which reaches the GPU when the draw loop uploads it. UpdateSweepConstants, by
 * contrast, uploads _dbData at once. SetPingData has to come before ProcessPings or drawing,
 * because both read _hitPoints.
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
    private Buffer _dataBuffer;
    /// <summary>
    /// CPU copy of constant buffer slot 0, mirrored into _dataBuffer once per drawn block.
    /// </summary>
    private TransformConstants _cbData;
    private Buffer _dataBuffer2;
    /// <summary>
    /// CPU copy of constant buffer slot 1, mirrored into _dataBuffer2 by UpdateSweepConstants.
    /// </summary>
    private SweepConstants _dbData;
    private SamplerState _inputSampler;
    private SamplerState _spectrumSampler;
    private Texture1D _Spectrum, _Decay;
    private ShaderResourceView _SpectrumView, _DecayView;
    private SamplerState _decaySampler;
    private Texture2D _sonarIntensity;
    private ShaderResourceView _sonarIntensityTextureView;
    private SamplerState _sonarIntensitySampler;
    private RasterizerState _rasterizer;
    private Device _device;
    /// <summary>
    /// Built on the first ProcessPings call and kept afterwards. It holds the per-block tile
    /// textures.
    /// </summary>
    private TileRenderer _dBuffer;
    private FullScreenBlitter _sobel;
    private D3DRenderTarget _bm;
    private float _gain;
    /// <summary>
    /// Records the length of the last index array passed to UploadGeometry.
    /// </summary>
    private int _numberOfIndicies;
    /// <summary>
    /// Supplies the block count, each block's range in the index buffer, and the block and offset
    /// that each image line maps to.
    /// </summary>
    private TileGrid _hitPoints;


    internal SonarShaderRenderer(D3DRenderTarget renderTarget)
    {
        this._bm = renderTarget;
    }

    public void Initialize(Device device)
    {
        this._device = device;
        // Starts with an identity transform, a block scale of 1 and a value range covering the
        // whole float range until SetValueRange narrows it.
        _cbData = new TransformConstants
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
        _dataBuffer = new Buffer(_device, Utilities.SizeOf<TransformConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

        _dataBuffer2 = new Buffer(_device, Utilities.SizeOf<SweepConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

        // Both windings are drawn: the mesh builders turn the cells of each side differently.
        _rasterizer = new RasterizerState(_device, new RasterizerStateDescription { FillMode = FillMode.Solid, CullMode = CullMode.None, IsDepthClipEnabled = true });

    }

    /// <summary>
    /// Disposes the resources.
    /// </summary>
    public void Release()
    {
        // Views and samplers are released before the textures they refer to. _device and _bm came
        // from the caller and are not disposed here.
        Direct3DRenderer.DisposeAndReplace(ref this._inputSampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._vertices, null);
        Direct3DRenderer.DisposeAndReplace(ref this._indices, null);
        Direct3DRenderer.DisposeAndReplace(ref this._spectrumSampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._SpectrumView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._Spectrum, null);
        Direct3DRenderer.DisposeAndReplace(ref this._decaySampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._DecayView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._Decay, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensitySampler, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensityTextureView, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sonarIntensity, null);
        Direct3DRenderer.DisposeAndReplace(ref this._dataBuffer2, null);
        Direct3DRenderer.DisposeAndReplace(ref this._dataBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._rasterizer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._pixelShader, null);
        Direct3DRenderer.DisposeAndReplace(ref this._layout, null);
        Direct3DRenderer.DisposeAndReplace(ref this._vertexShader, null);
        Direct3DRenderer.DisposeAndReplace(ref this._dBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref this._sobel, null);
    }

    /// <summary>
    /// The stored gain is passed to the tile renderer for every block when drawing.
    /// </summary>
    internal float Gain()
    {
        return _gain;
    }

    internal void Gain(float value)
    {
        _gain = value;
    }

    /// <summary>
    /// Binds the pipeline state and draws every block of the tile grid.
    /// </summary>
    public void Initialize()
    {
        // Nothing is drawn until the tiles and the geometry are there (a window without pings has no
        // geometry). The full pipeline state is bound on every call, so it does not depend on state
        // left from earlier draws.
        if (_dBuffer == null || _vertices == null)
            return;
        DeviceContext context = _device.ImmediateContext;
        context.InputAssembler.InputLayout = _layout;
        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        context.Rasterizer.State = _rasterizer;
        context.VertexShader.Set(_vertexShader);
        context.PixelShader.Set(_pixelShader);
        context.VertexShader.SetConstantBuffer(0, _dataBuffer);
        context.PixelShader.SetConstantBuffer(0, _dataBuffer);
        context.VertexShader.SetConstantBuffer(1, _dataBuffer2);
        context.PixelShader.SetConstantBuffer(1, _dataBuffer2);
        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(_vertices, Utilities.SizeOf<PositionFrame>(), 0));
        context.InputAssembler.SetIndexBuffer(_indices, Format.R32_UInt, 0);
        // Slots 3 to 5 hold the gain table, the palette and the intensity texture. Slots 0 and 1
        // change per block, and sampler 0 is the one built by ProcessPings.
        context.PixelShader.SetShaderResource(3, _SpectrumView);
        context.PixelShader.SetSampler(3, _spectrumSampler);
        context.PixelShader.SetShaderResource(4, _DecayView);
        context.PixelShader.SetSampler(4, _decaySampler);
        context.PixelShader.SetShaderResource(5, _sonarIntensityTextureView);
        context.PixelShader.SetSampler(5, _sonarIntensitySampler);
        context.PixelShader.SetSampler(0, _inputSampler);

        // For each block, the tile renderer returns two views and a scale for the current gain.
        // The scale goes into _cbData, and the whole struct is uploaded, so any staged Set calls
        // take effect here too.
        for (int block = 0; block < _hitPoints.GetBlockCount(); block++)
        {
            ShaderResourceView firstView, secondView;
            float blockScale;
            _dBuffer.GetTileViews(Gain(), out firstView, out secondView, out blockScale, block);
            _cbData.Blend = blockScale;
            context.UpdateSubresource(ref this._cbData, this._dataBuffer);
            context.PixelShader.SetShaderResource(0, firstView);
            context.PixelShader.SetShaderResource(1, secondView);

            int startIndex = _hitPoints.GetBlockOffsets()[block];
            // GetBlockOffsets needs one more entry than there are blocks. For example, offsets {0,
            // 600, 1500} draw 600 indices from 0 and then 900 from 600.
            int indexCount = _hitPoints.GetBlockOffsets()[block + 1] - startIndex;
            context.DrawIndexed(indexCount, startIndex, 0);
        }
    }

    public void SetOrigin(int x, int y)
    {
        // Staged only; the values reach the GPU at the next draw.
        this._cbData.Reserved13 = x;
        this._cbData.Reserved14 = y;
    }

    /// <summary>
    /// The parameters come in the order minTime, minRange, maxRange, maxTime, and callers must match
    /// it. GainRange is depth_multiplier × 50, so 0.2 gives 10. A null gain object leaves the previous
    /// GainRange in place.
    /// </summary>
    internal void UpdateSweepConstants(float minTime, float minRange, float maxRange, float maxTime, sidescan_auto_gain gain)
    {
        this._dbData.TimeMin = minTime;
        this._dbData.RangeMin = minRange;
        this._dbData.TimeMax = maxTime;
        this._dbData.RangeMax = maxRange;
        if (gain != null)
        {
            this._dbData.GainRange = gain.depth_multiplier * 50;
        }
        _device.ImmediateContext.UpdateSubresource(ref this._dbData, this._dataBuffer2);
    }

    public void SetViewRect(float scaleX, float scaleY, float offsetX, float offsetY)
    {
        // Staged in _cbData until the next draw uploads it.
        this._cbData.SetScaleTranslation(scaleX, scaleY, offsetX, offsetY);
    }

    public void SetValueRange(float minValue, float maxValue)
    {
        this._cbData.ValueMin = minValue;
        this._cbData.ValueMax = maxValue;
    }

    public void SetDisplayOptions(float intensity, float min, float max, eSidescanDisplayMode displayMode, bool isLogMode, float gamma, float mixValue)
    {
        this._cbData.Reserved4 = intensity;
        this._cbData.Reserved5 = min;
        this._cbData.Reserved6 = max;
        this._cbData.Reserved9 = gamma;
        // The shader receives the enum as its integer value and the log flag as 1 or 0.
        this._cbData.DisplayMode = (int)displayMode;
        this._cbData.LogMode = isLogMode ? 1 : 0;
        this._cbData.GainMix = mixValue;
    }

    public void SetIntensity(float p)
    {
        this._cbData.Reserved2 = p;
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
        _numberOfIndicies = indices.Length;
        // Create Index buffer
        this._indices = Buffer.Create(_device, BindFlags.IndexBuffer, indices);
    }

    internal void UploadGainTable(float[] ss)
    {
        // Each entry takes 4 bytes, so 256 gains make a 1024-byte stream and a texture 256 texels
        // wide.
        using (var stream = new DataStream(ss.Length * 4, true, true))
        {
            stream.WriteRange(ss);
            Direct3DRenderer.DisposeAndReplace(ref this._Spectrum, new Texture1D(this._device, new Texture1DDescription
            {
                Width = ss.Length,
                MipLevels = 1,
                Format = Format.R32_Float,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new[] { stream }));

            // Create Texture Resource View
            Direct3DRenderer.DisposeAndReplace(ref this._SpectrumView, new ShaderResourceView(this._device, this._Spectrum));
            // Linear filtering blends neighbouring gain entries, and clamping repeats the end
            // values outside the range.
            Direct3DRenderer.DisposeAndReplace(ref this._spectrumSampler, new SamplerState(this._device, new SamplerStateDescription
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

    internal void UploadPalette(Color[] decaySpectrum)
    {
        // The previous palette resources are released first, so repeated calls replace the
        // palette.
        DisposableHelper.DisposeIfNotNull(ref _decaySampler);
        DisposableHelper.DisposeIfNotNull(ref _DecayView);
        DisposableHelper.DisposeIfNotNull(ref _Decay);
        using (var stream = new DataStream(decaySpectrum.Length * 4, true, true))
        {
            // The R, G, B and A bytes are written in that order to match R8G8B8A8_UNorm, where a
            // byte of 255 reads as 1.0 in the shader.
            foreach (var color in decaySpectrum)
            {
                stream.Write(color.R);
                stream.Write(color.G);
                stream.Write(color.B);
                stream.Write(color.A);
            }
            // Decay Texture
            this._Decay = new Texture1D(this._device, new Texture1DDescription
            {
                Width = decaySpectrum.Length,
                MipLevels = 1,
                Format = Format.R8G8B8A8_UNorm,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new[] { stream });

            // Create Decay Resource View
            this._DecayView = new ShaderResourceView(this._device, this._Decay);
            // Linear filtering blends adjacent palette colours.
            this._decaySampler = new SamplerState(this._device, new SamplerStateDescription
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

    internal void SetPingData(TileGrid hitpoints)
    {
        _hitPoints = hitpoints;
    }

    /// <summary>
    /// Updates the sonar intensity buffer at the position index found in the given image lines.
    /// </summary>
    /// <param name="imageLines"></param>
    /// <param name="imageWidth"></param>
    /// <param name="imageHeight"></param>
    /// <param name="useAutogain"></param>
    internal void ProcessPings(List<byte[]> imageLines, int imageWidth,
        int imageHeight, bool useAutogain, eNoiseReduction noiseRed)
    {
        // The input sampler is rebuilt at the end of every call.
        DisposableHelper.DisposeIfNotNull(ref _inputSampler);

        // The tile renderer is sized from the line count and image size of the first call only;
        // later calls reuse it unchanged.
        if (_dBuffer == null)
        {
            this._dBuffer = new TileRenderer(_bm, _hitPoints, imageLines.Count, 3, imageWidth, imageHeight, 2, 2, new[] { 8f, 3f, 1.5f });
        }

        if (this._sobel == null)
        {
            this._sobel = new FullScreenBlitter(_bm);
        }

        // Line i goes into block GetBlockIndex(i) at GetOffsetInBlock(i). With useAutogain (the
        // callers pass their noise-reduction switch) it passes through the blitter, which smooths it,
        // into texture 0 of that block, flagged when noise reduction is x2. Otherwise it is copied in
        // directly. Mip levels are regenerated for that spot in both cases.
        for (int i = 0; i < imageLines.Count; i++)
        {
            var index = _hitPoints.GetBlockIndex(i);
            if (useAutogain)
            {
                _sobel.BlitFromBytes(imageLines[i], _dBuffer.GetTexture(0, index),
                                     imageWidth, imageHeight, _hitPoints.GetOffsetInBlock(i), noiseRed == eNoiseReduction.x2);
            }
            else
            {
                this._dBuffer.UpdateTile(imageLines[i], _hitPoints.GetOffsetInBlock(i), index);
            }
            this._dBuffer.GenerateMipLevels(_hitPoints.GetOffsetInBlock(i), index);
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
