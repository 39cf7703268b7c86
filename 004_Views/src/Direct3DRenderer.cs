/*
 * Abstract renderer base that owns the frame sequence. Reset sizes the target from the
 * presentation context, updates the camera aspect, notifies subclasses and Resized handlers,
 * renders once and hands over the render context through SetTargetBitmap. Render stamps the time,
 * advances the camera and then calls the prepare, post and overlay steps in fixed order; the post
 * step raises Rendered. Mouse and key input is forwarded to the camera, with capture taken on
 * button down. Dispose and the finalizer both end in ReleaseResources for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using SharpDX;
using SharpDX.WPF;
using System.Windows;
using System.Windows.Input;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using System.Windows.Media.Imaging;

/// <summary>
/// A high level base Direct3D renderer with a camera, input handling and render events.
/// </summary>
public abstract class Direct3DRenderer : IDisposable, INotifyPropertyChanged, IDirect3D, IDirectInputHandler
{

    #region Fields
    private Vector2 renderSize;

    private EventHandler<FrameEventArgs> resetting;

    private TimeSpan renderTime;

    private EventHandler<FrameEventArgs> rendering;

    private CameraBase camera;

    private PropertyChangedEventHandler m_PropertyChanged;
    #endregion

    public abstract WriteableBitmap GetTargetBitmap();

    public abstract void SetTargetBitmap(DirectXImageSource targetImage);

    #region Constructors
    public Direct3DRenderer()
    {
        Init();
    }

    /// <summary>
    /// Runs only when Dispose was never called; it passes false, so overrides should then touch
    /// only unmanaged state.
    /// </summary>
    ~Direct3DRenderer()
    {
        ReleaseResources(false);
    }
    #endregion
    #region IDisposable members

    public void Dispose()
    {
        // Suppressing finalization first means ReleaseResources runs at most once through Dispose
        // and never again from the finalizer.
        GC.SuppressFinalize(this);
        ReleaseResources(true);
    }


    protected virtual void ReleaseResources(bool disposing)
    {

    }
    #endregion
    #region IDirect3D

    public Vector2 RenderSize
    {
        get
        {
            return this.renderSize;
        }
        protected set
        {
            this.renderSize = value;
        }
    }


    public virtual void Reset(FrameEventArgs presentationContext)
    {
        // Sizes round up, so 300.4 x 200 becomes 301 x 200.
        int width = (int)Math.Ceiling(presentationContext.RenderSize().Width);
        int height = (int)Math.Ceiling(presentationContext.RenderSize().Height);

        // A collapsed or zero-sized surface leaves every state unchanged and draws nothing.
        if (width < 1 || height < 1)
            return;

        this.RenderSize = new Vector2(
            (float)width, (float)height);

        if (this.Camera != null)
            this.Camera.SetAspectRatio((float)(presentationContext.RenderSize().Width / presentationContext.RenderSize().Height));

        // Order matters: the new size is stored, subclasses rebuild size-dependent resources,
        // Resized handlers run, and only then is a frame rendered into the new target.
        OnSizeChanged(width, height);

        if (resetting != null)
            resetting(this, presentationContext);

        Render(presentationContext);

        // The target is handed over only after that first frame, and only when the context carries
        // a render context.
        if (presentationContext.RenderContext() != null)
            SetTargetBitmap(presentationContext.RenderContext());
    }

    public virtual void OnSizeChanged(int width, int height)
    {
    }

    public void AddResized(EventHandler<FrameEventArgs> value)
    {
        // Compare-exchange loop: the combine is retried if another thread changed the delegate
        // meanwhile, so no concurrent add or remove is lost.
        EventHandler<FrameEventArgs> originalHandler, newHandler;
        do
        {
            originalHandler = this.resetting;
            newHandler = (EventHandler<FrameEventArgs>)Delegate.Combine(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.resetting, newHandler, originalHandler) != originalHandler);
    }

    public void RemoveResized(EventHandler<FrameEventArgs> value)
    {
        EventHandler<FrameEventArgs> originalHandler, newHandler;
        do
        {
            originalHandler = this.resetting;
            newHandler = (EventHandler<FrameEventArgs>)Delegate.Remove(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.resetting, newHandler, originalHandler) != originalHandler);
    }


    public static void DisposeAndReplace<T>(ref T field, T value)
        where T : IDisposable
    {
        // The old value is disposed before the new one is stored; a null field skips disposal.
        if (field != null)
            field.Dispose();

        field = value;
    }
    #endregion
    #region IRenderable
    public TimeSpan RenderTime
    {
        get
        {
            return this.renderTime;
        }
        protected set
        {
            this.renderTime = value;
        }
    }

    public void Render(FrameEventArgs presentationContext)
    {
        // RenderTime is the context's timestamp for the frame being drawn.
        this.RenderTime = presentationContext.Timestamp();

        if (this.Camera != null)
            this.Camera.Update(presentationContext.Elapsed());

        OnPrepareRender(presentationContext);
        // The base post step raises Rendered, so overrides must call it or hosting surfaces stop
        // getting OnFrameRendered.
        OnPostRender(presentationContext);
        OnOverlayRender(presentationContext);
    }


    public virtual void OnPrepareRender(FrameEventArgs presentationContext)
    {
    }

    public virtual void OnPostRender(FrameEventArgs presentationContext)
    {
        if (this.rendering != null)
            this.rendering(this, presentationContext);
    }

    public virtual void OnOverlayRender(FrameEventArgs presentationContext)
    {
    }

    public void AddRendered(EventHandler<FrameEventArgs> value)
    {
        EventHandler<FrameEventArgs> originalHandler, newHandler;
        do
        {
            originalHandler = this.rendering;
            newHandler = (EventHandler<FrameEventArgs>)Delegate.Combine(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.rendering, newHandler, originalHandler) != originalHandler);
    }

    public void RemoveRendered(EventHandler<FrameEventArgs> value)
    {
        EventHandler<FrameEventArgs> originalHandler, newHandler;
        do
        {
            originalHandler = this.rendering;
            newHandler = (EventHandler<FrameEventArgs>)Delegate.Remove(originalHandler, value);
        }
        while (System.Threading.Interlocked.CompareExchange(ref this.rendering, newHandler, originalHandler) != originalHandler);
    }
    #endregion

    #region Private Methods

    private void Init()
    {
    }

    #endregion

    #region IInputListeners

    public virtual void HandleMouseButton(UIElement viewport, MouseButtonEventArgs e)
    {

        if (this.Camera != null)
        {
            // Capture keeps the following move and button-up events on the viewport, and focus
            // lets key events reach the camera.
            viewport.CaptureMouse();
            viewport.Focus();
            this.Camera.OnMouseDown(viewport, e);
        }
    }

    public virtual void HandleMouseMove(UIElement viewport, MouseEventArgs e)
    {
        // Moves are forwarded only while captured, that is between a button down and its button
        // up.
        if (this.Camera != null && viewport.IsMouseCaptured)
            this.Camera.OnMouseMove(viewport, e);
    }

    public virtual void HandleMouseButtonUp(UIElement viewport, MouseButtonEventArgs e)
    {
        if (this.Camera != null && viewport.IsMouseCaptured)
            this.Camera.OnMouseUp(viewport, e);

        // Capture is released even when there is no camera.
        viewport.ReleaseMouseCapture();
    }

    public virtual void HandleMouseWheel(UIElement viewport, MouseWheelEventArgs e)
    {
        if (this.Camera != null)
            this.Camera.OnMouseWheel(viewport, e);
    }

    public virtual void HandleKey(UIElement viewport, KeyEventArgs e)
    {
        if (this.Camera != null)
            this.Camera.OnKeyDown(viewport, e);
    }

    public virtual void HandleKeyUp(UIElement viewport, KeyEventArgs e)
    {
        if (this.Camera != null)
            this.Camera.OnKeyUp(viewport, e);
    }

    #endregion

    #region IInputElement
    public CameraBase Camera
    {
        get
        {
            return this.camera;
        }
        set
        {
            // Assigning the same camera raises no notification.
            if (value == this.camera)
                return;

            this.camera = value;
            // The property name passed comes from a resource string.
            this.RaisePropertyChanged(ResourceStringLoader.GetString(535842605));
        }
    }
    #endregion
    #region INotifyPropertyChanged

    protected void RaisePropertyChanged(string name)
    {
        // A local copy makes the null check and the call use the same delegate.
        PropertyChangedEventHandler inner = this.m_PropertyChanged;
        if (inner != null)
            inner(this, new PropertyChangedEventArgs(name));
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler originalHandler, newHandler;
            do
            {
                originalHandler = this.m_PropertyChanged;
                newHandler = (PropertyChangedEventHandler)Delegate.Combine(originalHandler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref this.m_PropertyChanged, newHandler, originalHandler) != originalHandler);
        }
        remove
        {
            PropertyChangedEventHandler originalHandler, newHandler;
            do
            {
                originalHandler = this.m_PropertyChanged;
                newHandler = (PropertyChangedEventHandler)Delegate.Remove(originalHandler, value);
            }
            while (System.Threading.Interlocked.CompareExchange(ref this.m_PropertyChanged, newHandler, originalHandler) != originalHandler);
        }
    }
    #endregion
}
