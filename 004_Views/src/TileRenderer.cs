/*
 * Keeps a chain of GPU texture levels for sonar tile data and builds every smaller level on the
 * graphics card. Level 0 is full size, and each later level is the previous size divided by the
 * width and height divisors. Every level holds one texture array per 512-slice block of the
 * TileGrid. New data enters level 0 through UpdateTile, and GenerateMipLevels must follow so that
 * each lower level is redrawn, in order, from the one above it using a full-viewport quad and a
 * linear sampler. At draw time GetTileViews picks two neighbouring levels for a scale, plus a
 * blend weight between them.
 */
using System;
using System.Collections.Generic;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using VertexShader = SharpDX.Direct3D11.VertexShader;
using SharpDX;
using SharpDX.D3DCompiler;
using Device = SharpDX.Direct3D11.Device;
using PixelShader = SharpDX.Direct3D11.PixelShader;

internal sealed partial class TileRenderer : IDisposable
{
    /// <summary>
    /// Index 0 is the full-resolution level that UpdateTile writes; each following level is smaller
    /// and is filled only by GenerateMipLevels.
    /// </summary>
    private List<TileLevel> levels;
    private int levelCount;
    private int baseWidth;
    private int baseHeight;
    private int widthDivisor;
    private int heightDivisor;
    private int sliceCount;
    private D3DRenderTarget renderTarget;
    private VertexShader vertexShader;
    private PixelShader pixelShader;
    private InputLayout inputLayout;
    private Buffer vertexBuffer;
    private Buffer indexBuffer;
    private VertexBufferBinding vertexBufferBinding;
    private SamplerState samplerState;
    private TileGrid grid;
    /// <summary>
    /// Thresholds give one scale limit per level, so their count must equal levelCount. The levels
    /// are built before the shaders and buffers, and all of them share the same grid and slice
    /// count.
    /// </summary>
    internal TileRenderer(D3DRenderTarget renderTarget, TileGrid grid, int sliceCount, int levelCount, int width, int height, int widthDivisor, int heightDivisor, float[] thresholds)
    {
        this.renderTarget = renderTarget;
        this.grid = grid;
        this.levelCount = levelCount;
        baseWidth = width;
        baseHeight = height;
        this.widthDivisor = widthDivisor;
        this.heightDivisor = heightDivisor;
        this.sliceCount = sliceCount;
        if (thresholds.Length != levelCount)
        {
            throw new Exception(ResourceStringLoader.GetString(535852384));
        }
        CreateLevels(thresholds);
        CreateResources();
    }
    internal List<TileLevel> GetLevels()
    {
        return levels;
    }
    private void SetLevels(List<TileLevel> value)
    {
        levels = value;
    }
    internal void GetTileViews(float scale, out ShaderResourceView levelView, out ShaderResourceView previousLevelView, out float blend, int block)
    {
        int levelIndex;
        int previousLevelIndex;
        FindLevels(scale, out levelIndex, out previousLevelIndex, out blend);
        levelView = GetLevels()[levelIndex].GetShaderView(block);
        previousLevelView = GetLevels()[previousLevelIndex].GetShaderView(block);
    }
    internal SharpDX.Direct3D11.Texture2D GetTexture(int level, int block)
    {
        return GetLevels()[level].GetTexture(block);
    }
    /// <summary>
    /// Returns the first level whose threshold the scale exceeds, together with the level above it
    /// and a weight between the two; the weight stays within 0 to 1 only when thresholds fall from
    /// level to level. With thresholds {1.0, 0.5, 0.25} and scale 0.75, level 0 is skipped and
    /// level 1 matches, so the previous level is 0 and blend is (0.75 - 0.5) / (1.0 - 0.5) = 0.5. A
    /// scale above the first threshold picks level 0 twice with blend 1.
    /// </summary>
    private void FindLevels(float scale, out int levelIndex, out int previousLevelIndex, out float blend)
    {
        for (int index = 0; index < GetLevels().Count; index++)
        {
            if (scale > GetLevels()[index].GetThreshold())
            {
                if (index == 0)
                {
                    levelIndex = 0;
                    previousLevelIndex = 0;
                    blend = 1f;
                    return;
                }
                levelIndex = index;
                previousLevelIndex = index - 1;
                blend = (scale - GetLevels()[index].GetThreshold()) / (GetLevels()[index - 1].GetThreshold() - GetLevels()[index].GetThreshold());
                return;
            }
        }
        // The scale is at or below every threshold, so the smallest level serves as both views
        // with blend 0.
        levelIndex = GetLevels().Count - 1;
        previousLevelIndex = GetLevels().Count - 1;
        blend = 0f;
    }
    private void CreateResources()
    {
        CompilationResult vertexShaderBytecode;
        CompilationResult pixelShaderBytecode;
        string shaderSource = Views.ShaderSourceLoader.Load(ResourceStringLoader.GetString(535852298));

        vertexShaderBytecode = ShaderBytecode.Compile(shaderSource, ResourceStringLoader.GetString(535852432), ResourceStringLoader.GetString(535852441), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426));
        // The compiled bytecode is needed only to create the shader and read its input signature,
        // so the finally block releases it even when creation throws.
        try
        {
            vertexShader = new VertexShader(renderTarget.Device, vertexShaderBytecode);
            // The layout reads a four-float position at byte 0 and a two-float texture coordinate
            // at byte 16, so it has to match VertexPositionTexture and the stride used for the
            // vertex buffer.
            inputLayout = new InputLayout(renderTarget.Device, ShaderSignature.GetInputSignature(vertexShaderBytecode), new[] { new InputElement(ResourceStringLoader.GetString(535849716), 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 0), new InputElement(ResourceStringLoader.GetString(535852463), 0, SharpDX.DXGI.Format.R32G32_Float, 16, 0) });
        }
        finally
        {
            if (vertexShaderBytecode != null)
            {
                vertexShaderBytecode.Dispose();
            }
        }

        pixelShaderBytecode = ShaderBytecode.Compile(shaderSource, ResourceStringLoader.GetString(535852033), ResourceStringLoader.GetString(535852382), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426));
        try
        {
            pixelShader = new PixelShader(renderTarget.Device, pixelShaderBytecode);
        }
        finally
        {
            if (pixelShaderBytecode != null)
            {
                pixelShaderBytecode.Dispose();
            }
        }
        // A quad filling clip space from -1 to 1. Texture V runs opposite to clip Y, so the top of
        // the viewport samples row 0 of the source.
        List<VertexPositionTexture> vertices = new List<VertexPositionTexture>
        {
            new VertexPositionTexture(-1.0f, -1.0f, 0.0f, 1.0f),
            new VertexPositionTexture(1.0f, -1.0f, 1.0f, 1.0f),
            new VertexPositionTexture(1.0f, 1.0f, 1.0f, 0.0f),
            new VertexPositionTexture(-1.0f, 1.0f, 0.0f, 0.0f)
        };
        // Two triangles, 2-1-0 and 3-2-0, share the 0-2 diagonal to cover the quad.
        List<uint> indices = new List<uint>(new uint[]
        {
            2u,
            1u,
            0u,
            3u,
            2u,
            0u
        });
        vertexBuffer = Buffer.Create(renderTarget.Device, BindFlags.VertexBuffer, vertices.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        vertexBufferBinding = new VertexBufferBinding(vertexBuffer, Utilities.SizeOf<VertexPositionTexture>(), 0);
        indexBuffer = Buffer.Create(renderTarget.Device, BindFlags.IndexBuffer, indices.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        // Linear filtering performs the downscale. With a divisor of 2, each destination pixel
        // centre falls midway between two source texels in each direction, so it averages a 2 by 2
        // block. With larger divisors, only the texels around that sample point contribute.
        samplerState = new SamplerState(renderTarget.Device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
            BorderColor = new Color4(0f, 0f, 0f, 0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 16,
            MaximumLod = float.MaxValue,
            MinimumLod = 0f,
            MipLodBias = 0f
        });
    }
    /// <summary>
    /// Copies one slice of data into the level-0 texture of the given block, and does nothing when
    /// no levels exist. The array is pinned while the copy runs. Rows are passed with a pitch equal
    /// to the level-0 width because R8_UNorm uses one byte per texel, so data must hold at least
    /// width times height bytes. With one mip level per texture, the subresource index is the array
    /// slice.
    /// </summary>
    internal unsafe void UpdateTile(byte[] data, int subresource, int block)
    {
        if (GetLevels() != null && GetLevels().Count > 0)
        {
            fixed (byte* pointer = data)
            {
                renderTarget.Device.ImmediateContext.UpdateSubresource(new DataBox((IntPtr)pointer, GetLevels()[0].GetWidth(), GetLevels()[0].GetHeight()), GetLevels()[0].GetTexture(block), subresource);
            }
        }
    }
    /// <summary>
    /// Levels are drawn from 1 upward because each one reads the previous level, which must already
    /// hold the new data. The slice argument is a position over the whole grid, and
    /// GetOffsetInBlock turns it into the slice inside the block's array: position 1030 becomes
    /// slice 6.
    /// </summary>
    internal void GenerateMipLevels(int slice, int block)
    {
        if (GetLevels() != null && GetLevels().Count > 0)
        {
            for (int level = 1; level < GetLevels().Count; level++)
            {
                RenderDownsampled(GetLevels()[level - 1].GetTexture(block), grid.GetOffsetInBlock(slice), GetLevels()[level].GetTexture(block), GetLevels()[level].GetWidth(), GetLevels()[level].GetHeight());
            }
        }
    }
    private void RenderDownsampled(SharpDX.Direct3D11.Texture2D source, int slice, SharpDX.Direct3D11.Texture2D destination, int width, int height)
    {
        // Both views cover just one array slice, so the draw reads and writes only the slice being
        // refreshed. The views are created on each call and released at the end.
        ShaderResourceView sourceView = new ShaderResourceView(renderTarget.Device, source, new ShaderResourceViewDescription
        {
            Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2DArray,
            Format = SharpDX.DXGI.Format.R8_UNorm,
            Texture2DArray = new SharpDX.Direct3D11.ShaderResourceViewDescription.Texture2DArrayResource
            {
                MostDetailedMip = 0,
                MipLevels = 1,
                FirstArraySlice = slice,
                ArraySize = 1
            }
        });
        renderTarget.Device.ImmediateContext.PixelShader.SetShaderResource(0, sourceView);
        renderTarget.Device.ImmediateContext.PixelShader.SetSampler(0, samplerState);
        renderTarget.Device.ImmediateContext.VertexShader.Set(vertexShader);
        renderTarget.Device.ImmediateContext.PixelShader.Set(pixelShader);
        RenderTargetView destinationView = new RenderTargetView(renderTarget.Device.ImmediateContext.Device, destination, new RenderTargetViewDescription
        {
            Dimension = RenderTargetViewDimension.Texture2DArray,
            Format = SharpDX.DXGI.Format.R8_UNorm,
            Texture2DArray = new SharpDX.Direct3D11.RenderTargetViewDescription.Texture2DArrayResource
            {
                MipSlice = 0,
                FirstArraySlice = slice,
                ArraySize = 1
            }
        });
        renderTarget.Device.ImmediateContext.InputAssembler.InputLayout = inputLayout;
        renderTarget.Device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        renderTarget.Device.ImmediateContext.InputAssembler.SetVertexBuffers(0, vertexBufferBinding);
        renderTarget.Device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
        // The viewport matches the destination size, so the quad covers every pixel of the smaller
        // level.
        renderTarget.Device.ImmediateContext.Rasterizer.SetViewport(new Viewport(0, 0, width, height, 0f, 1f));
        renderTarget.Device.ImmediateContext.OutputMerger.SetTargets(destinationView);
        renderTarget.Device.ImmediateContext.DrawIndexed(6, 0, 0);
        // This draw replaced the bound shaders, target and viewport, so ApplyRenderTargets is
        // called on the shared render target afterwards.
        renderTarget.ApplyRenderTargets();
        DisposableHelper.DisposeIfNotNull(ref destinationView);
        DisposableHelper.DisposeIfNotNull(ref sourceView);
    }
    private void CreateLevels(float[] thresholds)
    {
        SetLevels(new List<TileLevel>());
        int width = baseWidth;
        int height = baseHeight;
        // Sizes shrink by integer division: a 1024 by 512 base with divisors 2 and 2 over three
        // levels gives 1024 by 512, 512 by 256 and 256 by 128.
        for (int level = 0; level < levelCount; level++)
        {
            GetLevels().Add(CreateLevel(width, height, thresholds[level]));
            width /= widthDivisor;
            height /= heightDivisor;
        }
    }
    private TileLevel CreateLevel(int width, int height, float threshold)
    {
        return new TileLevel(renderTarget, grid, sliceCount, width, height, threshold);
    }
    public void Dispose()
    {
        Direct3DRenderer.DisposeAndReplace(ref samplerState, null);
        Direct3DRenderer.DisposeAndReplace(ref indexBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref vertexBuffer, null);
        Direct3DRenderer.DisposeAndReplace(ref pixelShader, null);
        Direct3DRenderer.DisposeAndReplace(ref inputLayout, null);
        Direct3DRenderer.DisposeAndReplace(ref vertexShader, null);
        // Levels are released from last to first and the list is cleared. The render target
        // reference is only dropped, not disposed, since it was passed in rather than created
        // here.
        for (int level = GetLevels().Count - 1; level >= 0; level--)
        {
            GetLevels()[level].Dispose();
        }
        GetLevels().Clear();
        renderTarget = null;
    }
    internal sealed partial class TileLevel : IDisposable
    {
        /// <summary>
        /// One texture array per grid block. Each array holds 512 slices except the last, which
        /// takes the remainder, so 1300 slices give arrays of 512, 512 and 276.
        /// </summary>
        private List<TileTexture> textures;
        private float threshold;
        private int width;
        private int height;
        internal TileLevel(D3DRenderTarget renderTarget, TileGrid grid, int sliceCount, int width, int height, float threshold)
        {
            SetWidth(width);
            SetHeight(height);
            SetThreshold(threshold);
            textures = new List<TileTexture>();
            for (int block = 0; block < grid.GetBlockCount(); block++)
            {
                textures.Add(new TileTexture(renderTarget, Math.Min(512, sliceCount - 512 * block), width, height));
            }
        }
        private void SetWidth(int value) => width = value;

        private void SetHeight(int value) => height = value;

        private void SetThreshold(float value) => threshold = value;

        internal int GetWidth() => width;

        internal int GetHeight() => height;

        internal float GetThreshold() => threshold;

        internal ShaderResourceView GetShaderView(int block) => textures[block].ShaderView;

        internal SharpDX.Direct3D11.Texture2D GetTexture(int block) => textures[block].Texture;

        public void Dispose()
        {
            foreach (TileTexture texture in textures)
            {
                texture.Dispose();
            }
        }
    }
    /// <summary>
    /// A single-mip R8_UNorm texture array bound both as shader input and as render target, because
    /// each level is sampled to draw the next and is drawn into from the one before.
    /// </summary>
    internal sealed class TileTexture : IDisposable
    {
        internal SharpDX.Direct3D11.Texture2D Texture;
        internal ShaderResourceView ShaderView;
        internal TileTexture(D3DRenderTarget renderTarget, int arraySize, int width, int height)
        {
            Texture = new SharpDX.Direct3D11.Texture2D(renderTarget.Device, new Texture2DDescription
            {
                Width = width,
                Height = height,
                MipLevels = 1,
                Format = SharpDX.DXGI.Format.R8_UNorm,
                BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,
                Usage = ResourceUsage.Default,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                ArraySize = arraySize,
                SampleDescription = new SampleDescription(1, 0)
            });
            // An array view over every slice, even of a one-slice texture (whose default view would be
            // a plain 2D one), as the sonar shaders read a Texture2DArray.
            ShaderView = new ShaderResourceView(renderTarget.Device, Texture, new ShaderResourceViewDescription
            {
                Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2DArray,
                Format = SharpDX.DXGI.Format.R8_UNorm,
                Texture2DArray = new ShaderResourceViewDescription.Texture2DArrayResource { MipLevels = 1, ArraySize = arraySize }
            });
        }
        public void Dispose()
        {
            DisposableHelper.DisposeIfNotNull(ref Texture);
            DisposableHelper.DisposeIfNotNull(ref ShaderView);
            Texture = null;
            ShaderView = null;
        }
    }
}
