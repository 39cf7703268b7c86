/*
 * Draws sonar data with Direct3D 11 into the target of a RenderSurfaceBase, using one shader
 * source compiled into a vertex shader and a pixel shader whose entry point depends on the sonar
 * type. AttachHandlers builds the shaders and constant buffers, and Initialize builds the tile
 * renderer, the blitter and the tile sampler. The Upload methods and ProcessPing then fill the
 * vertex, palette, colour map and tile textures. The Set methods only change the CPU copy of the
 * transform constants, which OnFrameRendered uploads each frame before binding every resource and
 * drawing one indexed triangle list.
 */
using System.Windows;
using System.Windows.Media;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.Reflection;
using System.IO;
using LorroZo.Core;
using LorroZo.Models.Sonar;
using uint32 = System.UInt32;

public sealed class SonarRenderer : RenderSurfaceBase<D3DRenderTarget>
{
    private InputLayout inputLayout;
    private VertexBufferBinding vertexBufferBinding;
    private Buffer vertexBuffer;
    private Buffer indexBuffer;
    private Buffer constantBuffer;
    /// <summary>
    /// CPU-side copy of the shared constant buffer; changes to it reach the shaders only when
    /// OnFrameRendered calls UpdateSubresource.
    /// </summary>
    private TransformConstants constants;
    private Buffer boundsBuffer;
    /// <summary>
    /// Pixel-shader bounds, uploaded to boundsBuffer straight away by UpdateGainConstants rather
    /// than once per frame.
    /// </summary>
    private SweepConstants bounds;
    /// <summary>
    /// The constructor replaces this for every sonar type, so this initial value is always
    /// overwritten before AttachHandlers compiles the pixel shader.
    /// </summary>
    private string pixelShaderEntryPoint = ResourceStringLoader.GetString(535852033);
    private SamplerState tileSampler;
    private Texture1D paletteTexture;
    private ShaderResourceView paletteView;
    private SamplerState paletteSampler;
    private Texture1D colorMapTexture;
    private ShaderResourceView colorMapView;
    private SamplerState colorMapSampler;
    private Texture2D overlayTexture;
    private ShaderResourceView overlayView;
    private SamplerState overlaySampler;
    private VertexShader vertexShader;
    private PixelShader pixelShader;
    private int indexCount;
    private TileRenderer tileRenderer;
    private FullScreenBlitter blitter;
    private double position;
    private float opacity;

    public SonarRenderer(eSonarType sonarType)
    {
        // SidescanAutoGain gets its own pixel shader entry point, the four backscatter and
        // scanline types share a second, and every other type uses the default.
        switch (sonarType)
        {
            case eSonarType.SidescanAutoGain:
                this.pixelShaderEntryPoint = ResourceStringLoader.GetString(535852086);
                break;
            case eSonarType.BackscatterOnly:
            case eSonarType.BackscatterOnlyAutoGain:
            case eSonarType.Scanline:
            case eSonarType.ScanlineAutoGain:
                this.pixelShaderEntryPoint = ResourceStringLoader.GetString(535852067);
                break;
            default:
                this.pixelShaderEntryPoint = ResourceStringLoader.GetString(535852033);
                break;
        }
    }

    /// <summary>
    /// Copies the four bounds into the SweepConstants and uploads it at once, so boundsBuffer must
    /// already exist, which means AttachHandlers has run with a target.
    /// </summary>
    internal void UpdateGainConstants(float minTime, float minRange, float maxRange, float maxTime, sidescan_auto_gain gain)
    {
        this.bounds.TimeMin = minTime;
        this.bounds.RangeMin = minRange;
        this.bounds.TimeMax = maxTime;
        this.bounds.RangeMax = maxRange;
        // A null gain leaves GainRange at its previous value; otherwise a depth_multiplier of 0.4
        // gives GainRange = 0.4 × 50 = 20.
        if (gain != null)
            this.bounds.GainRange = gain.depth_multiplier * 50f;
        this.GetTarget().Device.ImmediateContext.UpdateSubresource<SweepConstants>(ref this.bounds, this.boundsBuffer);
    }

    public void SetViewport(float scaleX, float scaleY, float offsetX, float offsetY) => this.constants.SetScaleTranslation(scaleX, scaleY, offsetX, offsetY);

    /// <summary>
    /// Both values start at float.MinValue and float.MaxValue after AttachHandlers and reach the
    /// shader on the next frame.
    /// </summary>
    public void SetLimits(float minimum, float maximum)
    {
        this.constants.ValueMin = minimum;
        this.constants.ValueMax = maximum;
    }

    /// <summary>
    /// Turns each float into one texel of a single-channel 32-bit float 1D texture, so the texture
    /// is values.Length texels wide and the stream needs 4 bytes per value.
    /// </summary>
    internal void UploadPalette(float[] values)
    {
        using (DataStream dataStream = new DataStream(values.Length * 4, true, true))
        {
            dataStream.WriteRange<float>(values);
            Direct3DRenderer.DisposeAndReplace(ref this.paletteTexture, new Texture1D(this.GetTarget().Device, new Texture1DDescription()
            {
                Width = values.Length,
                MipLevels = 1,
                Format = SharpDX.DXGI.Format.R32_Float,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new DataStream[] { dataStream }));
        }
        // OnFrameRendered binds this view and sampler to pixel shader slot 2; clamped linear
        // filtering blends neighbouring palette entries and repeats the end entries for
        // coordinates outside 0 to 1.
        Direct3DRenderer.DisposeAndReplace(ref this.paletteView, new ShaderResourceView(this.GetTarget().Device, this.paletteTexture));
        Direct3DRenderer.DisposeAndReplace(ref this.paletteSampler, new SamplerState(this.GetTarget().Device, new SamplerStateDescription()
        {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = new SharpDX.Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0.0f,
            MipLodBias = 0.0f
        }));
    }

    /// <summary>
    /// Reserved4 and Reserved5 start at 0 and 1 after AttachHandlers; Reserved9 is not set there
    /// and so starts at 0.
    /// </summary>
    public void SetColorRange(float minimum, float maximum, float factor)
    {
        this.constants.Reserved4 = minimum;
        this.constants.Reserved5 = maximum;
        this.constants.Reserved9 = factor;
    }

    public void SetPixelSize(int width, int height)
    {
        this.constants.Reserved13 = width;
        this.constants.Reserved14 = height;
    }

    public void SetCenter(float x, float y)
    {
        this.constants.Reserved2 = x;
        this.constants.Reserved3 = y;
    }

    protected override void AttachHandlers()
    {
        // The constants are reset on every attach, before the target check, so values given to the
        // Set methods before attaching are lost and must be set again afterwards.
        this.constants = new TransformConstants()
        {
            Transform = SharpDX.Matrix.Identity,
            Blend = 1f,
            Reserved4 = 0.0f,
            Reserved5 = 1f,
            Reserved6 = 1f,
            ValueMin = float.MinValue,
            ValueMax = float.MaxValue
        };
        // Without a target nothing else is created, so UpdateGainConstants and OnFrameRendered
        // must not run until an attach with a target has happened.
        if (this.GetTarget() == null)
            return;
        SharpDX.Direct3D11.Device device = this.GetTarget().Device;
        DeviceContext immediateContext = device.ImmediateContext;
        // The same source text is compiled twice, once with the vertex entry point and once with
        // pixelShaderEntryPoint.
        string source = Views.ShaderSourceLoader.Load(ResourceStringLoader.GetString(535852503));
        using (CompilationResult vertexByteCode = ShaderBytecode.Compile(source, ResourceStringLoader.GetString(535852432), ResourceStringLoader.GetString(535852441), new ShaderFlags(), new EffectFlags(), ResourceStringLoader.GetString(535852426)))
        {
            this.vertexShader = new VertexShader(device, vertexByteCode, null);
            // Each vertex is read as one 40-byte PositionFrame: a float4 at offset 0, a float3 at
            // 16, a float2 at 28 and a float at 36. The last three elements share one semantic name
            // and are told apart by index 0 to 2. UploadVertices uses sizeof(PositionFrame) as the
            // stride, so PositionFrame must keep exactly this layout.
            this.inputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexByteCode), new InputElement[4]
            {
                new InputElement(ResourceStringLoader.GetString(535852476), 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
                new InputElement(ResourceStringLoader.GetString(535852463), 0, SharpDX.DXGI.Format.R32G32B32_Float, 16, 0),
                new InputElement(ResourceStringLoader.GetString(535852463), 1, SharpDX.DXGI.Format.R32G32_Float, 28, 0),
                new InputElement(ResourceStringLoader.GetString(535852463), 2, SharpDX.DXGI.Format.R32_Float, 36, 0)
            });
        }
        using (CompilationResult pixelByteCode = ShaderBytecode.Compile(source, this.pixelShaderEntryPoint, ResourceStringLoader.GetString(535852382), new ShaderFlags(), new EffectFlags(), ResourceStringLoader.GetString(535852426)))
            this.pixelShader = new PixelShader(device, pixelByteCode, null);
        // Direct3D requires constant buffer sizes in multiples of 16 bytes, so TransformConstants
        // and SweepConstants must keep sizes that meet this.
        this.constantBuffer = new Buffer(device, Utilities.SizeOf<TransformConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        this.boundsBuffer = new Buffer(device, Utilities.SizeOf<SweepConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        // The bounds buffer is bound to pixel shader slot 1 only here, while slot 0 is rebound
        // every frame in OnFrameRendered.
        immediateContext.PixelShader.SetConstantBuffer(1, this.boundsBuffer);
    }

    /// <summary>
    /// Replaces the vertex and index buffers and binds both to the input assembler at once;
    /// OnFrameRendered does not rebind them.
    /// </summary>
    internal unsafe void UploadVertices(PositionFrame[] frames, uint[] indices)
    {
        // The old buffers are disposed even when no new ones are created, for example when frames
        // is empty.
        DisposableHelper.DisposeIfNotNull<SharpDX.Direct3D11.Buffer>(ref this.indexBuffer);
        DisposableHelper.DisposeIfNotNull<SharpDX.Direct3D11.Buffer>(ref this.vertexBuffer);
        if (this.GetTarget() != null && this.GetTarget().Device != null && frames.Length != 0)
        {
            this.vertexBuffer = new SharpDX.Direct3D11.Buffer(this.GetTarget().Device, new BufferDescription(frames.Length * sizeof(PositionFrame), ResourceUsage.Dynamic, BindFlags.VertexBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, sizeof(PositionFrame)));
            DataStream stream;
            this.GetTarget().Device.ImmediateContext.MapSubresource(this.vertexBuffer, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out stream);
            foreach (PositionFrame frame in frames)
                stream.Write<PositionFrame>(frame);
            stream.Dispose();
            this.GetTarget().Device.ImmediateContext.UnmapSubresource(this.vertexBuffer, 0);
            this.vertexBufferBinding = new VertexBufferBinding(this.vertexBuffer, Utilities.SizeOf<PositionFrame>(), 0);
            this.GetTarget().Device.ImmediateContext.InputAssembler.SetVertexBuffers(0, this.vertexBufferBinding);
            // Indices are 32-bit unsigned, matching the R32_UInt format the index buffer is bound
            // with just below.
            this.indexBuffer = SharpDX.Direct3D11.Buffer.Create<uint32>(this.GetTarget().Device, BindFlags.IndexBuffer, indices, 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
            this.GetTarget().Device.ImmediateContext.InputAssembler.SetIndexBuffer(this.indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
        }
        this.indexCount = indices.Length;
    }

    /// <summary>
    /// Rebuilds the colour map from scratch: the old sampler, view and texture are disposed first,
    /// then every colour becomes one RGBA8 texel that is bound to pixel shader slot 3 each frame.
    /// </summary>
    internal void UploadColorMap(System.Windows.Media.Color[] colors)
    {
        DisposableHelper.DisposeIfNotNull<SamplerState>(ref this.colorMapSampler);
        DisposableHelper.DisposeIfNotNull<ShaderResourceView>(ref this.colorMapView);
        DisposableHelper.DisposeIfNotNull<Texture1D>(ref this.colorMapTexture);
        DataStream dataStream = new DataStream(colors.Length * 4, true, true);
        try
        {
            foreach (System.Windows.Media.Color color in colors)
            {
                // Bytes are written in R, G, B, A order to match R8G8B8A8_UNorm, which the shader
                // reads as 0 to 1; a colour of (255, 128, 0, 255) samples as about (1.0, 0.502,
                // 0.0, 1.0).
                dataStream.Write<byte>(color.R);
                dataStream.Write<byte>(color.G);
                dataStream.Write<byte>(color.B);
                dataStream.Write<byte>(color.A);
            }
            this.colorMapTexture = new Texture1D(this.GetTarget().Device, new Texture1DDescription()
            {
                Width = colors.Length,
                MipLevels = 1,
                Format = SharpDX.DXGI.Format.R8G8B8A8_UNorm,
                BindFlags = BindFlags.ShaderResource,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = 1
            }, new DataStream[] { dataStream });
        }
        finally
        {
            // Disposing in finally releases the stream even when texture creation throws.
            dataStream.Dispose();
        }
        this.colorMapView = new ShaderResourceView(this.GetTarget().Device, this.colorMapTexture);
        Direct3DRenderer.DisposeAndReplace(ref this.colorMapSampler, new SamplerState(this.GetTarget().Device, new SamplerStateDescription()
        {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0.0f,
            MipLodBias = 0.0f
        }));
    }

    /// <summary>
    /// Must run after a target exists and before ProcessPing or OnFrameRendered, since both use the
    /// tile renderer, blitter or tile sampler made here.
    /// </summary>
    internal void Initialize(int gridSize, int width, int height)
    {
        this.tileRenderer = new TileRenderer(this.GetTarget(), new TileGrid(gridSize), gridSize, 3, width, height, 2, 2, new float[3]
        {
            1.5f,
            0.8f,
            0.5f
        });
        this.blitter = new FullScreenBlitter(this.GetTarget());
        // Anisotropic filtering with up to 16 samples and clamped addressing; OnFrameRendered
        // binds this to pixel shader sampler slot 0 for the tile views.
        this.tileSampler = new SamplerState(this.GetTarget().Device, new SamplerStateDescription()
        {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.Anisotropic,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0.0f,
            MipLodBias = 0.0f
        });
    }

    /// <summary>
    /// A null data array is ignored. With blit set, the bytes go through the blitter into the tile
    /// renderer's texture at (0, 0), together with tileIndex and reverse; otherwise UpdateTile
    /// writes them to tileIndex directly.
    /// </summary>
    internal void ProcessPing(byte[] data, int width, int height, int tileIndex, bool blit, bool reverse)
    {
        if (data == null)
            return;
        if (blit)
            this.blitter.BlitFromBytes(data, this.tileRenderer.GetTexture(0, 0), width, height, tileIndex, reverse);
        else
            this.tileRenderer.UpdateTile(data, tileIndex, 0);
        // Mip levels of the tile are regenerated on both paths, so the levels sampled through
        // tileSampler match the new data.
        this.tileRenderer.GenerateMipLevels(tileIndex, 0);
    }

    /// <summary>
    /// Disposes every GPU object and passes null as the replacement for its field; views and
    /// samplers go before the textures and buffers they use, and the shaders and input layout go
    /// last.
    /// </summary>
    protected override void DetachHandlers()
    {
        Direct3DRenderer.DisposeAndReplace<SamplerState>(ref this.tileSampler, null);
        Direct3DRenderer.DisposeAndReplace<TileRenderer>(ref this.tileRenderer, null);
        Direct3DRenderer.DisposeAndReplace<FullScreenBlitter>(ref this.blitter, null);
        Direct3DRenderer.DisposeAndReplace<SamplerState>(ref this.overlaySampler, null);
        Direct3DRenderer.DisposeAndReplace<ShaderResourceView>(ref this.overlayView, null);
        Direct3DRenderer.DisposeAndReplace<Texture2D>(ref this.overlayTexture, null);
        Direct3DRenderer.DisposeAndReplace<SamplerState>(ref this.paletteSampler, null);
        Direct3DRenderer.DisposeAndReplace<ShaderResourceView>(ref this.paletteView, null);
        Direct3DRenderer.DisposeAndReplace<Texture1D>(ref this.paletteTexture, null);
        Direct3DRenderer.DisposeAndReplace<SamplerState>(ref this.colorMapSampler, null);
        Direct3DRenderer.DisposeAndReplace<ShaderResourceView>(ref this.colorMapView, null);
        Direct3DRenderer.DisposeAndReplace<Texture1D>(ref this.colorMapTexture, null);
        Direct3DRenderer.DisposeAndReplace<SharpDX.Direct3D11.Buffer>(ref this.boundsBuffer, null);
        Direct3DRenderer.DisposeAndReplace<SharpDX.Direct3D11.Buffer>(ref this.constantBuffer, null);
        Direct3DRenderer.DisposeAndReplace<SharpDX.Direct3D11.Buffer>(ref this.vertexBuffer, null);
        Direct3DRenderer.DisposeAndReplace<SharpDX.Direct3D11.Buffer>(ref this.indexBuffer, null);
        Direct3DRenderer.DisposeAndReplace<PixelShader>(ref this.pixelShader, null);
        Direct3DRenderer.DisposeAndReplace<InputLayout>(ref this.inputLayout, null);
        Direct3DRenderer.DisposeAndReplace<VertexShader>(ref this.vertexShader, null);
    }

    public double GetPosition() => this.position;

    /// <summary>
    /// The value is cast to float when handed to GetTileViews, so very large positions lose
    /// precision in the fractional part.
    /// </summary>
    public void SetPosition(double value) => this.position = value;

    public override void OnFrameRendered(FrameEventArgs e)
    {
        ShaderResourceView primaryView;
        ShaderResourceView secondaryView;
        float blendFactor;
        // GetTileViews gives two tile views and a blend factor for the current position; the
        // factor goes into Blend before the constants are uploaded below, so it applies to
        // this frame.
        this.tileRenderer.GetTileViews((float)this.GetPosition(), out primaryView, out secondaryView, out blendFactor, 0);
        this.constants.Blend = blendFactor;
        this.GetTarget().Device.ImmediateContext.PixelShader.SetShaderResource(0, primaryView);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetShaderResource(1, secondaryView);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetSampler(0, this.tileSampler);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetShaderResource(2, this.paletteView);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetSampler(2, this.paletteSampler);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetShaderResource(3, this.colorMapView);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetSampler(3, this.colorMapSampler);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetShaderResource(4, this.overlayView);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetSampler(4, this.overlaySampler);
        this.GetTarget().Device.ImmediateContext.InputAssembler.InputLayout = this.inputLayout;
        this.GetTarget().Device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        this.GetTarget().Device.ImmediateContext.VertexShader.Set(this.vertexShader);
        this.GetTarget().Device.ImmediateContext.PixelShader.Set(this.pixelShader);
        // The CPU copy of the constants is uploaded only here, after every Set call and Blend
        // have taken effect, and the same buffer serves both shader stages at slot 0.
        this.GetTarget().Device.ImmediateContext.UpdateSubresource<TransformConstants>(ref this.constants, this.constantBuffer);
        this.GetTarget().Device.ImmediateContext.VertexShader.SetConstantBuffer(0, this.constantBuffer);
        this.GetTarget().Device.ImmediateContext.PixelShader.SetConstantBuffer(0, this.constantBuffer);
        // The target is cleared to white before the draw, so areas the triangles do not cover stay
        // white.
        this.GetTarget().Device.ImmediateContext.ClearRenderTargetView(this.GetTarget().RenderTargetView, SharpDX.Color.White);
        // Draws indexCount indices from the start of the buffers bound in UploadVertices, as a
        // triangle list.
        this.GetTarget().Device.ImmediateContext.DrawIndexed(this.indexCount, 0, 0);
    }

    public float GetOpacity() => this.opacity;

    public void SetOpacity(float value) => this.opacity = value;
}
