/*
 * Base for surfaces that implement IDirect3D by forwarding Reset and Render to a hosted
 * Direct3DRenderer, doing nothing while none is set. SetTarget swaps renderers: it unhooks the old
 * renderer's Rendered event and calls DetachHandlers, then hooks the new one and calls
 * AttachHandlers. Subclasses therefore receive OnFrameRendered after each frame of the current
 * renderer only.
 */
using SharpDX.WPF;

/// <summary>
/// Hosts a renderer derived from <see cref="Direct3DRenderer"/> and delegates
/// resetting and rendering duties to it.
/// </summary>
/// <typeparam name="T">The renderer hosted within this element.
/// All rendering duties are delegated to it.</typeparam>
public abstract class RenderSurfaceBase<T> : IDirect3D
    where T : Direct3DRenderer
{
    /// <summary>
    /// The renderer that will actually draw.
    /// </summary>
    private T renderer;

    #region Renderer

    /// <summary>
    /// Gets the renderer for this element.
    /// </summary>
    public virtual T GetTarget()
    {
        return this.renderer;
    }

    /// <summary>
    /// Sets the renderer hosted within this element.
    /// <param name="renderer">An initialized renderer.</param>
    /// </summary>
    public virtual void SetTarget(T renderer)
    {
        // The old renderer must be unhooked before the field changes, since GetTarget would
        // otherwise return the new one; passing null leaves the surface detached and inert.
        if (GetTarget() != null)
        {
            GetTarget().RemoveRendered(HandleRendering);
            DetachHandlers();
        }

        this.renderer = renderer;

        if (GetTarget() != null)
        {
            GetTarget().AddRendered(HandleRendering);
            AttachHandlers();
        }
    }

    #endregion
    #region IDirect3D members
    void IDirect3D.Reset(FrameEventArgs presentationContext)
    {
        if (this.GetTarget() != null)
            this.GetTarget().Reset(presentationContext);
    }

    void IDirect3D.Render(FrameEventArgs presentationContext)
    {
        if (this.GetTarget() != null)
            this.GetTarget().Render(presentationContext);
    }
    #endregion

    private void HandleRendering(object sender, FrameEventArgs e)
    {
        // Runs from the renderer's OnPostRender, after its prepare step and before its overlay
        // step.
        OnFrameRendered(e);
    }

    abstract protected void AttachHandlers();
    abstract protected void DetachHandlers();
    abstract public void OnFrameRendered(FrameEventArgs presentationContext);

}
