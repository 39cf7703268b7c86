/*
 * Shows Direct3D content in WPF by handing the first surface of a Direct3D 9 texture to D3DImage
 * as its back buffer. All instances share one Direct3D9Bitmap, created by the first constructor
 * and disposed when the reference count returns to zero after the last Dispose or finalizer.
 * Textures made on that shared device are disposed here when replaced or released, while textures
 * from other devices are left to whoever made them.
 */
using System;
using System.Windows.Interop;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device9 = SharpDX.Direct3D9.Device;
using Texture9 = SharpDX.Direct3D9.Texture;
using Int32Rect = System.Windows.Int32Rect;
using Surface9 = SharpDX.Direct3D9.Surface;

public sealed class DirectXImageSource : D3DImage, IDisposable
{
    private static int referenceCount;
    private static Direct3D9Bitmap sharedDevice;
    private bool disposed;
    private Texture9 texture;

    public DirectXImageSource() => DirectXImageSource.AddDeviceReference();

    ~DirectXImageSource() => this.Release(false);

    public void Dispose() => this.Release(true);

    /// <summary>
    /// Dispose and the finalizer both end here, and the disposed check makes each instance give
    /// back its device reference once.
    /// </summary>
    protected void Release(bool disposing)
    {
        if (this.IsDisposed())
            return;
        if (disposing)
        {
            if (this.texture != null && this.texture.Device.NativePointer == sharedDevice.Device.NativePointer)
            {
                this.texture.Dispose();
                this.texture = null;
            }
            this.SetTexture((Texture9)null);
            GC.SuppressFinalize(this);
        }
        DirectXImageSource.ReleaseDeviceReference();
        this.disposed = true;
    }

    public bool IsDisposed() => this.disposed;

    /// <summary>
    /// Marks the whole surface dirty so WPF picks up what was rendered into the current texture;
    /// without a texture it does nothing.
    /// </summary>
    public void Refresh()
    {
        if (this.IsDisposed())
            throw new ObjectDisposedException(this.GetType().Name);
        if (this.texture == null)
            return;
        this.Lock();
        this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
        this.Unlock();
    }

    /// <summary>
    /// Makes a Direct3D 9 texture on the shared device from the Direct3D 11 texture, so this
    /// instance disposes the result when it is replaced or released.
    /// </summary>
    public void SetTexture(Texture2D source) => this.SetTexture(DirectXExtensions.CreateSharedTexture(sharedDevice.Device, source));

    public void SetTexture(Texture9 source)
    {
        if (this.IsDisposed())
            throw new ObjectDisposedException(this.GetType().Name);
        Texture9 previous = null;
        try
        {
            // A previous texture from the shared device is disposed only in the finally block,
            // after the new back buffer has been set.
            if (source != this.texture)
            {
                if (this.texture != null && this.texture.Device.NativePointer == sharedDevice.Device.NativePointer)
                    previous = this.texture;
                this.texture = source;
            }
            if (source != null)
            {
                using (Surface9 surfaceLevel = source.GetSurfaceLevel(0))
                {
                    this.Lock();
                    this.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surfaceLevel.NativePointer);
                    this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
                    this.Unlock();
                    return;
                }
            }
            // A null source clears the back buffer.
            this.Lock();
            this.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            this.Unlock();
        }
        finally
        {
            previous?.Dispose();
        }
    }

    private static void AddDeviceReference()
    {
        if (DirectXImageSource.referenceCount == 0)
            DirectXImageSource.sharedDevice = new Direct3D9Bitmap();
        ++DirectXImageSource.referenceCount;
    }

    private static void ReleaseDeviceReference()
    {
        --DirectXImageSource.referenceCount;
        if (DirectXImageSource.referenceCount != 0)
            return;
        DirectXImageSource.sharedDevice.Dispose();
    }
}
