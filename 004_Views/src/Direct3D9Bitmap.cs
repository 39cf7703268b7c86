/*
 * Creates a Direct3D 9Ex hardware device for a WPF image host and passes its render target texture
 * to a DirectXImageSource; Reset makes that texture at the render size. All device setup happens in
 * the parameterless constructor, which is the only usable one. ReleaseResources disposes the
 * texture, the device and then the Direct3DEx object they were created from. IsDisposed tracks whether Device is still set.
 */
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System;

/// <summary>
/// Slim DirectX 9 target for hosting in a WPF image.
/// </summary>
public sealed class Direct3D9Bitmap : Direct3DRenderer
{
	//Direct3D interfaces for DX9.
	protected Direct3DEx Direct3D;
	internal DeviceEx Device;

	private Texture mRenderTarget;

	[DllImport("user32.dll", SetLastError = false)]
	private static extern IntPtr GetDesktopWindow();

	/// <summary>
	/// Initializes a new instance of the <see cref="Direct3D9Bitmap"/> class.
	/// </summary>
	public Direct3D9Bitmap() : this(null)
	{}

	/// <summary>
	/// Initializes a new instance of the <see cref="Direct3D9Bitmap"/> class.
	/// </summary>
	/// <param name="device">Must be null; a shared device is not supported.</param>
	/// <exception cref="NotSupportedException">A device was passed in.</exception>
	public Direct3D9Bitmap(DeviceEx device)
	{
		// Only the parameterless path builds a device; passing any device throws before Direct3D
		// is touched.
		if (device != null)
		{
			throw new NotSupportedException(ResourceStringLoader.GetString(535839260));
		}

		//Start up D3D9
		this.Direct3D = new Direct3DEx();
		PresentParameters presentparams = new PresentParameters
		{
			Windowed = true,
			SwapEffect = SwapEffect.Discard,
			DeviceWindowHandle = GetDesktopWindow(),
			PresentationInterval = PresentInterval.Default
		};
		// Adapter 0 with no focus window. FpuPreserve stops Direct3D from changing the process
		// floating-point precision, and Multithreaded lets the device be called from more than one
		// thread.
		this.Device = new DeviceEx(this.Direct3D, 0, DeviceType.Hardware, IntPtr.Zero,
			CreateFlags.FpuPreserve | CreateFlags.Multithreaded |
			CreateFlags.HardwareVertexProcessing, presentparams);
	}

	protected override void ReleaseResources(bool disposing)
	{
		if (disposing)
		{
			// The target and then the device go first because they were created from Direct3D;
			// nothing is released when disposing is false.
			DisposeAndReplace(ref this.mRenderTarget, null);
			DisposeAndReplace(ref this.Device, null);
			DisposeAndReplace(ref this.Direct3D, null);
		}
	}

	/// <summary>
	/// Becomes true once ReleaseResources(true) has replaced Device with null.
	/// </summary>
	public bool IsDisposed { get { return this.Device == null; } }

	public Texture RenderTarget { get { return this.mRenderTarget; } }

	/// <summary>
	/// The target is a render-target texture of the new size in the default pool, which
	/// SetTargetBitmap shows.
	/// </summary>
	public override void OnSizeChanged(int width, int height)
	{
		IntPtr sharedHandle = IntPtr.Zero;
		DisposeAndReplace(ref this.mRenderTarget, new Texture(this.Device, width, height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default, ref sharedHandle));
	}

	/// <summary>
	/// The shared Direct3D 9 device renders nothing of its own, so it has no picture to give.
	/// </summary>
	public override System.Windows.Media.Imaging.WriteableBitmap GetTargetBitmap()
	{
		throw new NotSupportedException();
	}

	public override void SetTargetBitmap(DirectXImageSource target)
	{
		target.SetTexture(this.RenderTarget);
	}
}
