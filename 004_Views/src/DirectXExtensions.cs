/*
 * Lets a Direct3D 11 texture be used from a Direct3D 9Ex device. DXGI formats are mapped to their
 * Direct3D 9 counterparts, and a texture created with the Shared option is opened on the 9Ex
 * device through its shared handle, so both refer to the same memory. CreateSharedTexture relies
 * on the format mapping and rejects anything it cannot map. A private helper makes a CPU-readable
 * staging copy of a texture.
 */
using SharpDX;
using SharpDX.Direct3D11;
using DXGI = SharpDX.DXGI;
using System;
using D3D = SharpDX.Direct3D9;
using Format = SharpDX.DXGI.Format;

public static class DirectXExtensions
{
    public static D3D.Format ToD3D9Format(this DXGI.Format format)
    {
        switch (format)
        {
            // Formats without a Direct3D 9 match give Unknown. Both R8G8B8A8_UNorm and
            // B8G8R8A8_UNorm map to A8R8G8B8, and single-channel R8_UNorm maps to the luminance
            // format L8.
            case Format.R10G10B10A2_UNorm: return D3D.Format.A2B10G10R10;
            case Format.B8G8R8A8_UNorm: return D3D.Format.A8R8G8B8;
            case Format.R16G16B16A16_Float: return D3D.Format.A16B16G16R16F;
            case Format.R32G32B32A32_Float: return D3D.Format.A32B32G32R32F;
            case Format.R16G16B16A16_UNorm: return D3D.Format.A16B16G16R16;
            case Format.R32G32_Float: return D3D.Format.G32R32F;
            case Format.R8G8B8A8_UNorm: return D3D.Format.A8R8G8B8;
            case Format.R16G16_UNorm: return D3D.Format.G16R16;
            case Format.R16G16_Float: return D3D.Format.G16R16F;
            case Format.R32_Float: return D3D.Format.R32F;
            case Format.R16_Float: return D3D.Format.R16F;
            case Format.A8_UNorm: return D3D.Format.A8;
            case Format.R8_UNorm: return D3D.Format.L8;
            case Format.BC1_UNorm: return D3D.Format.Dxt1;
            case Format.BC2_UNorm: return D3D.Format.Dxt3;
            case Format.BC3_UNorm: return D3D.Format.Dxt5;
            default: return D3D.Format.Unknown;
        }
    }

    public static D3D.Texture CreateSharedTexture(this D3D.DeviceEx device, SharpDX.Direct3D11.Texture2D texture)
    {
        if (texture == null)
        {
            return null;
        }
        // Only a texture created with the Shared option flag has a shared handle, so other
        // textures are refused before any interface query.
        if ((texture.Description.OptionFlags & SharpDX.Direct3D11.ResourceOptionFlags.Shared) == SharpDX.Direct3D11.ResourceOptionFlags.None)
        {
            throw new ArgumentException(ResourceStringLoader.GetString(535839742));
        }
        D3D.Format format = ToD3D9Format(texture.Description.Format);
        if (format == D3D.Format.Unknown)
        {
            throw new ArgumentException(ResourceStringLoader.GetString(535839664));
        }
        // The DXGI interface is used only to read the shared handle and is released by the using
        // block; the Direct3D 11 texture itself stays with the caller.
        using (DXGI.Resource resource = texture.QueryInterface<DXGI.Resource>())
        {
            IntPtr sharedHandle = resource.SharedHandle;
            if (sharedHandle == IntPtr.Zero)
            {
                throw new ArgumentNullException(ResourceStringLoader.GetString(535839603));
            }
            // Passing the handle opens the existing surface instead of allocating new memory. It
            // uses one level, render-target usage and the default pool, with the size taken from
            // the source texture.
            return new D3D.Texture(device, texture.Description.Width, texture.Description.Height, 1, D3D.Usage.RenderTarget, format, D3D.Pool.Default, ref sharedHandle);
        }
    }

    /// <summary>
    /// The texture's picture (B8G8R8A8), read back through a staging copy.
    /// </summary>
    public static System.Windows.Media.Imaging.WriteableBitmap ToWriteableBitmap(SharpDX.Direct3D11.Texture2D texture)
    {
        using (SharpDX.Direct3D11.Texture2D staging = texture.CreateStagingCopy())
        {
            int width = staging.Description.Width, height = staging.Description.Height;
            var bitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            SharpDX.DataBox data = staging.Device.ImmediateContext.MapSubresource(staging, 0, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None);
            try
            {
                bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), data.DataPointer, data.RowPitch * height, data.RowPitch);
            }
            finally
            {
                staging.Device.ImmediateContext.UnmapSubresource(staging, 0);
            }
            return bitmap;
        }
    }

    private static SharpDX.Direct3D11.Texture2D CreateStagingCopy(this SharpDX.Direct3D11.Texture2D texture)
    {
        // The copy has staging usage with CPU read access and no bind flags, so the CPU can map
        // it; the caller must dispose the returned texture.
        SharpDX.Direct3D11.Texture2D staging = new SharpDX.Direct3D11.Texture2D(texture.Device, new SharpDX.Direct3D11.Texture2DDescription
        {
            Usage = SharpDX.Direct3D11.ResourceUsage.Staging,
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.Read,
            Format = Format.B8G8R8A8_UNorm,
            OptionFlags = ResourceOptionFlags.None,
            ArraySize = texture.Description.ArraySize,
            Height = texture.Description.Height,
            Width = texture.Description.Width,
            MipLevels = texture.Description.MipLevels,
            SampleDescription = texture.Description.SampleDescription
        });
        texture.Device.ImmediateContext.CopyResource(texture, staging);
        return staging;
    }
}
