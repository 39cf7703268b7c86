using System.Collections.Generic;

/// <summary>
/// A Direct3D surface that clears each frame to transparent and lets a list of device resources set
/// themselves up against the target's device.
/// </summary>
public sealed class DirectXComponentRenderer : RenderSurfaceBase<D3DRenderTarget>
{
    List<IDeviceResource> _components;

    public DirectXComponentRenderer()
    {
    }

    List<IDeviceResource> GetComponents()
    {
        if (_components == null)
            _components = new List<IDeviceResource>();
        return _components;
    }

    /// <summary>
    /// The component is set up at once with the current device, so the target must already exist
    /// when this is called.
    /// </summary>
    internal void AddComponent(IDeviceResource component)
    {
        GetComponents().Add(component);
        component.Initialize(GetTarget().Device);
    }

    /// <summary>
    /// When handlers are attached, every known component is set up again with the device.
    /// </summary>
    protected override void AttachHandlers()
    {
        foreach (var component in GetComponents())
            component.Initialize(GetTarget().Device);
    }

    public override void OnFrameRendered(FrameEventArgs args)
    {
        // Clearing to transparent lets whatever lies beneath the surface show through before
        // components run, in the order they were added.
        GetTarget().Device.ImmediateContext.ClearRenderTargetView(GetTarget().RenderTargetView, (SharpDX.Color4)SharpDX.Color.Transparent);
        foreach (var component in GetComponents())
            component.Render();
    }

    /// <summary>
    /// Components are released in reverse order of addition.
    /// </summary>
    protected override void DetachHandlers()
    {
        for (int i = GetComponents().Count - 1; i >= 0; i--)
            GetComponents()[i].Release();
    }
}
