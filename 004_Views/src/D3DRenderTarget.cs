/*
 * Owns a Direct3D 11 device and the textures a frame is drawn into, and hands the displayable
 * texture to a DirectXImageSource. OnSizeChanged (from Reset) builds the textures and views of the
 * new size. ApplyRenderTargets binds the views and a full-size viewport before drawing, which
 * OnPrepareRender does for every frame. OnOverlayRender flushes and, when multisampled, resolves the frame into a
 * single-sampled texture. ReleaseResources disposes everything and leaves Device null, which
 * IsDisposed reports.
 */
using System;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.Windows;
using SharpDX;
using Device = SharpDX.Direct3D11.Device;

public sealed class D3DRenderTarget : Direct3DRenderer
{
	private bool multisampled;

	private int width;

	private int height;

	private ResourceOptionFlags renderTargetOptionFlags = ResourceOptionFlags.Shared;

	internal Device Device;

	protected Texture2D ColorTexture;

	internal RenderTargetView RenderTargetView;

	protected Texture2D StagingTexture;

	protected DepthStencilView DepthStencilView;

	private Texture2D resolveTexture;

	public ResourceOptionFlags RenderTargetOptionFlags
	{
		get
		{
			return renderTargetOptionFlags;
		}
		set
		{
			if (value != renderTargetOptionFlags)
			{
				renderTargetOptionFlags = value;
				this.RaisePropertyChanged("RenderTargetOptionFlags");
			}
		}
	}

	/// <summary>
	/// Chains to the device constructor with null, so a device at feature level 9_1 with BGRA
	/// support is created; the multisample flag is set afterwards.
	/// </summary>
	public D3DRenderTarget(bool multisampled = false)
		: this((Device)null)
	{
		this.multisampled = multisampled;
	}

	public D3DRenderTarget(FeatureLevel featureLevel)
	{
		Device = AdapterSource.CreateDevice(DeviceCreationFlags.BgraSupport, featureLevel);
		if (Device == null)
		{
			throw new NotSupportedException();
		}
	}

	public D3DRenderTarget(Device device)
	{
		if (device != null)
		{
			Device = device;
			return;
		}
		Device = AdapterSource.CreateDevice(DeviceCreationFlags.BgraSupport, FeatureLevel.Level_9_1);
		if (Device == null)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// A null adapter creates a default device at feature level 11_0, while a given adapter gets a
	/// device created without extra flags.
	/// </summary>
	public D3DRenderTarget(Adapter adapter)
	{
		if (adapter == null)
		{
			Device = AdapterSource.CreateDevice(DeviceCreationFlags.BgraSupport, FeatureLevel.Level_11_0);
			if (Device == null)
			{
				throw new NotSupportedException();
			}
			return;
		}
		Device = new Device(adapter);
	}

	protected override void ReleaseResources(bool disposing)
	{
		base.ReleaseResources(disposing);
		Direct3DRenderer.DisposeAndReplace(ref Device, null);
		Direct3DRenderer.DisposeAndReplace(ref ColorTexture, null);
		Direct3DRenderer.DisposeAndReplace(ref RenderTargetView, null);
		Direct3DRenderer.DisposeAndReplace(ref StagingTexture, null);
		Direct3DRenderer.DisposeAndReplace(ref DepthStencilView, null);
		if (multisampled)
		{
			Direct3DRenderer.DisposeAndReplace(ref resolveTexture, null);
		}
	}

	public bool IsDisposed => Device == null;

	/// <summary>
	/// The picture the target shows: the resolved copy when multisampled.
	/// </summary>
	public Texture2D RenderTarget => multisampled ? resolveTexture : ColorTexture;

	public override void SetTargetBitmap(DirectXImageSource target)
	{
		// A multisampled texture cannot be shown directly, so in that mode the image source gets
		// the resolved copy.
		target.SetTexture((multisampled ? resolveTexture : ColorTexture));
	}

	/// <summary>
	/// Builds the targets of the new size and binds them: the B8G8R8A8 colour texture (multisampled
	/// when asked, and then a single-sampled copy to resolve into), created with RenderTargetOptionFlags
	/// so that Direct3D 9 can open the one shown, and a depth buffer.
	/// </summary>
	public override void OnSizeChanged(int width, int height)
	{
		this.width = width;
		this.height = height;
		SampleDescription samples = new SampleDescription(multisampled ? 4 : 1, 0);
		Direct3DRenderer.DisposeAndReplace(ref RenderTargetView, null);
		Direct3DRenderer.DisposeAndReplace(ref DepthStencilView, null);
		Direct3DRenderer.DisposeAndReplace(ref ColorTexture, new Texture2D(Device, ColorDescription(samples, multisampled ? ResourceOptionFlags.None : RenderTargetOptionFlags)));
		RenderTargetView = new RenderTargetView(Device, ColorTexture);
		if (multisampled)
		{
			Direct3DRenderer.DisposeAndReplace(ref resolveTexture, new Texture2D(Device, ColorDescription(new SampleDescription(1, 0), RenderTargetOptionFlags)));
		}
		using (Texture2D depth = new Texture2D(Device, new Texture2DDescription
		{
			Width = width,
			Height = height,
			MipLevels = 1,
			ArraySize = 1,
			Format = Format.D24_UNorm_S8_UInt,
			SampleDescription = samples,
			BindFlags = BindFlags.DepthStencil
		}))
		{
			DepthStencilView = new DepthStencilView(Device, depth);
		}
		ApplyRenderTargets();
	}

	private Texture2DDescription ColorDescription(SampleDescription samples, ResourceOptionFlags options)
	{
		return new Texture2DDescription
		{
			Width = width,
			Height = height,
			MipLevels = 1,
			ArraySize = 1,
			Format = Format.B8G8R8A8_UNorm,
			SampleDescription = samples,
			BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
			OptionFlags = options
		};
	}

	/// <summary>
	/// Every frame draws into the bound targets from a cleared depth buffer.
	/// </summary>
	public override void OnPrepareRender(FrameEventArgs args)
	{
		ApplyRenderTargets();
		Device.ImmediateContext.ClearDepthStencilView(DepthStencilView, DepthStencilClearFlags.Depth, 1f, 0);
	}

	public void ApplyRenderTargets()
	{
		Device.ImmediateContext.Rasterizer.SetViewport(new global::SharpDX.ViewportF(0f, 0f, width, height, 0f, 1f));
		Device.ImmediateContext.OutputMerger.SetTargets(DepthStencilView, RenderTargetView);
	}

	public override void OnOverlayRender(FrameEventArgs args)
	{
		// The resolve copies subresource 0 into the single-sampled B8G8R8A8 texture. Flushing then
		// submits the queued commands before the image source reads the texture.
		if (multisampled)
		{
			Device.ImmediateContext.ResolveSubresource(ColorTexture, 0, resolveTexture, 0, SharpDX.DXGI.Format.B8G8R8A8_UNorm);
		}
		Device.ImmediateContext.Flush();
	}

	public override global::System.Windows.Media.Imaging.WriteableBitmap GetTargetBitmap()
	{
		return DirectXExtensions.ToWriteableBitmap(RenderTarget);
	}
}
