/*
 * Compiles a vertex and pixel shader pair from one loaded source and builds a two-triangle quad
 * that covers clip space. It then draws an input texture through that quad into a single slice of
 * a texture array. BlitFromBytes wraps raw one-byte-per-pixel data in a temporary texture and
 * hands it to BlitTexture. BlitTexture binds the shaders, sampler, constants and a render target
 * view made for that call, then draws. Initialize creates the device objects once, every call
 * shares them, and Dispose releases them.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.D3DCompiler;

using Device = SharpDX.Direct3D11.Device;
using Buffer = SharpDX.Direct3D11.Buffer;
using Texture2D = SharpDX.Direct3D11.Texture2D;

internal sealed class FullScreenBlitter : IDisposable
{
    private VertexShader vertexShader;
    private PixelShader pixelShader;

    private InputLayout inputLayout;
    private SharpDX.Direct3D11.Buffer vertexBuffer;
    private SharpDX.Direct3D11.Buffer indexBuffer;
    private VertexBufferBinding vertexBufferBinding;

    private SharpDX.Direct3D11.SamplerState samplerState;

    private D3DRenderTarget _renderer;

    /// <summary>
    /// Holds the pixel shader constants on the CPU side; BlitTexture overwrites it from its
    /// arguments and uploads it to blitConstantBufferPS on every call.
    /// </summary>
    private TileIndex blitConstantsContainer;

    private Buffer blitConstantBufferPS;

    internal FullScreenBlitter(D3DRenderTarget renderer)
    {
        _renderer = renderer;

        Initialize();
    }

    /// <summary>
    /// Must run before any blit, since BlitTexture reads every object created here.
    /// </summary>
    private void Initialize()
    {
        string shader = Views.ShaderSourceLoader.Load(ResourceStringLoader.GetString(535849634));
        // bytecode

        using (var vertexShaderByteCode = ShaderBytecode.Compile(shader, ResourceStringLoader.GetString(535852432), ResourceStringLoader.GetString(535852441), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
        {
            vertexShader = new VertexShader(_renderer.Device, vertexShaderByteCode);

            // The layout expects four floats at byte 0 and two floats at byte 16 in each vertex,
            // so the vertex type must keep that arrangement.
            inputLayout = new InputLayout(_renderer.Device, ShaderSignature.GetInputSignature(vertexShaderByteCode), new []
            {
                new InputElement(ResourceStringLoader.GetString(535849716), 0, SharpDX.DXGI.Format.R32G32B32A32_Float,  0, 0),
                new InputElement(ResourceStringLoader.GetString(535852463), 0, SharpDX.DXGI.Format.R32G32_Float, 16, 0),
            });
        }
        // bytecode

        using (var pixelShaderByteCode = ShaderBytecode.Compile(shader, ResourceStringLoader.GetString(535852033), ResourceStringLoader.GetString(535852382), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
            pixelShader = new PixelShader(_renderer.Device, pixelShaderByteCode);

        // Corners sit at clip-space -1 and +1; the last pair runs 0 to 1, with its second value 1
        // on the bottom edge and 0 on the top edge.
        var vertices = new List<VertexPositionTexture>
        {
            new VertexPositionTexture(-1, -1, 0, 1),
            new VertexPositionTexture(+1, -1, 1, 1),
            new VertexPositionTexture(+1, +1, 1, 0),
            new VertexPositionTexture(-1, +1, 0, 0),
        };

        // Two triangles share the 0 to 2 diagonal to cover the quad; 32-bit values match the
        // R32_UInt index format set in BlitTexture.
        var indices = new List<UInt32>
        {
            2, 1, 0,
            3, 2, 0
        };

        vertexBuffer = SharpDX.Direct3D11.Buffer.Create(_renderer.Device, BindFlags.VertexBuffer, vertices.ToArray());
        // The stride comes from the vertex struct size, so it stays right if the struct changes.
        vertexBufferBinding = new VertexBufferBinding(vertexBuffer, SharpDX.Utilities.SizeOf<VertexPositionTexture>(), 0);

        indexBuffer = SharpDX.Direct3D11.Buffer.Create(_renderer.Device, BindFlags.IndexBuffer, indices.ToArray());


        // Point filtering copies texels without blending, so with a w by h viewport each output
        // pixel takes one input value.
        samplerState = new SamplerState(_renderer.Device, new SamplerStateDescription()
        {
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
            BorderColor = new Color4(0, 0, 0, 0),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipPoint,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0,
        });

        // Starting values only; BlitTexture replaces all three fields before each draw.
        blitConstantsContainer = new TileIndex(1, 1, false);

        // Default usage with no CPU access means the only way to fill this buffer is
        // UpdateSubresource; its size is that of TileIndex, so the whole struct is uploaded.
        blitConstantBufferPS = new Buffer(_renderer.Device, Utilities.SizeOf<TileIndex>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

    }

    /// <summary>
    /// data must hold at least w*h bytes, one per pixel, row after row; the temporary texture lives
    /// only for this call.
    /// </summary>
    internal void BlitFromBytes(byte[] data, Texture2D resource, int w, int h, int texId, bool useBorder)
    {

        var texture = new Texture2D(_renderer.Device, new Texture2DDescription()
        {
            Width = w,
            Height = h,
            MipLevels = 1,
            Format = Format.R8_UNorm,
            BindFlags = BindFlags.ShaderResource,
            Usage = ResourceUsage.Default,
            CpuAccessFlags = CpuAccessFlags.None,
            OptionFlags = ResourceOptionFlags.None,
            ArraySize = 1,
            SampleDescription = new SampleDescription(1, 0),
        });

        unsafe
        {
            // Pins the array while the device copies from it; a row pitch of w bytes fits the
            // one-byte R8_UNorm pixels.
            fixed (byte* ptr = data)
            {
                _renderer.Device.ImmediateContext.UpdateSubresource(new DataBox((IntPtr)ptr, w, h), texture, 0);
            }
        }

        BlitTexture(texture, resource, w,h, texId, useBorder);

        Direct3DRenderer.DisposeAndReplace(ref texture, null);
    }

    /// <summary>
    /// Draws input into slice texId of output; w and h set the viewport, and the caller keeps
    /// ownership of both textures.
    /// </summary>
    internal void BlitTexture(Texture2D input, Texture2D output, int w, int h, int texId, bool useBorder)
    {
        var shaderResource = new ShaderResourceView(_renderer.Device, input);

        _renderer.Device.ImmediateContext.PixelShader.SetShaderResource(0, shaderResource);
        _renderer.Device.ImmediateContext.PixelShader.SetSampler(0, samplerState);

        _renderer.Device.ImmediateContext.VertexShader.Set(vertexShader);
        _renderer.Device.ImmediateContext.PixelShader.Set(pixelShader);

        // For example, w=512, h=256 and useBorder=true give Y=512, X=256 and IsValid=1.
        blitConstantsContainer.Y = w;
        blitConstantsContainer.X = h;
        blitConstantsContainer.IsValid = useBorder ? 1 : 0;


        // The upload happens before DrawIndexed, so the draw sees this call's values rather than
        // those of the previous blit.
        _renderer.Device.ImmediateContext.PixelShader.SetConstantBuffer(0, blitConstantBufferPS);
        _renderer.Device.ImmediateContext.UpdateSubresource(ref blitConstantsContainer, blitConstantBufferPS);


        // The view covers only array slice texId at mip 0, so the draw writes that one layer and
        // leaves the others as they were.
        var target = new RenderTargetView(_renderer.Device.ImmediateContext.Device, output, new RenderTargetViewDescription()
        {
            Dimension = RenderTargetViewDimension.Texture2DArray,
            Format = Format.R8_UNorm,
            Texture2DArray = new RenderTargetViewDescription.Texture2DArrayResource()
            {
                MipSlice = 0,
                FirstArraySlice = texId,
                ArraySize = 1,
            }
        });

        _renderer.Device.ImmediateContext.InputAssembler.InputLayout = inputLayout;
        _renderer.Device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        _renderer.Device.ImmediateContext.InputAssembler.SetVertexBuffers(0, vertexBufferBinding);
        _renderer.Device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);

        _renderer.Device.ImmediateContext.Rasterizer.SetViewport(new ViewportF(0, 0, w, h, 0, 1));
        _renderer
            .Device.ImmediateContext.OutputMerger.SetTargets(target);
        // Six indices draw the two triangles of the quad.
        _renderer.Device.ImmediateContext.DrawIndexed(6, 0, 0);
        _renderer.ApplyRenderTargets();

        // Both views were made for this call and are released here; output and input are left for
        // the caller.
        Direct3DRenderer.DisposeAndReplace(ref shaderResource, null);
        Direct3DRenderer.DisposeAndReplace(ref target, null);

    }

    /// <summary>
    /// Releases only the objects built in Initialize; each blit has already freed its own views and
    /// temporary textures.
    /// </summary>
    public void Dispose()
    {
        Direct3DRenderer.DisposeAndReplace(ref samplerState, null);
        Direct3DRenderer.DisposeAndReplace(ref blitConstantBufferPS, null);
        Direct3DRenderer.DisposeAndReplace(ref vertexBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref indexBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref pixelShader, null);
        Direct3DRenderer.DisposeAndReplace(ref inputLayout, null);
        Direct3DRenderer.DisposeAndReplace(ref vertexShader, null);
    }
}
