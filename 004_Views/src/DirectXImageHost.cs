/*
 * Shows a Direct3D renderer in WPF for a visual that is not an element (a sonar plot layer, a map
 * item): the DXElement role of the SharpDX.WPF design, driven through the element that shows the
 * visual. It owns the DirectXImageSource that the visual draws over its rect. While the element is
 * loaded it renders a frame on every WPF frame (RenderingDispatcher) and marks the image dirty; a new
 * pixel size resets the renderer, which sizes its target and hands it to the image. The element's
 * mouse and key input goes on to the renderer when it handles input.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using SharpDX.WPF;

internal sealed class DirectXImageHost
{
    private readonly FrameworkElement _element;
    private readonly IDirect3D _renderer;
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private TimeSpan _lastFrame;
    private Size _pixelSize, _resetSize;
    private bool _subscribed;

    internal DirectXImageHost(FrameworkElement element, IDirect3D renderer)
    {
        _element = element;
        _renderer = renderer;
        Image = new DirectXImageSource();
        // A lost front buffer (a locked screen, a device change) takes the back buffer with it, so the
        // next frame resets the renderer again.
        Image.IsFrontBufferAvailableChanged += (sender, e) => _resetSize = default(Size);
        element.Loaded += (sender, e) => Subscribe(true);
        element.Unloaded += (sender, e) => Subscribe(false);
        Subscribe(element.IsLoaded);
        if (renderer is IDirectInputHandler input)
        {
            element.MouseDown += (sender, e) => input.HandleMouseButton(element, e);
            element.MouseMove += (sender, e) => input.HandleMouseMove(element, e);
            element.MouseUp += (sender, e) => input.HandleMouseButtonUp(element, e);
            element.MouseWheel += (sender, e) => input.HandleMouseWheel(element, e);
            element.KeyDown += (sender, e) => input.HandleKey(element, e);
            element.KeyUp += (sender, e) => input.HandleKeyUp(element, e);
        }
    }

    /// <summary>
    /// The picture, for the visual to draw over its rect.
    /// </summary>
    internal DirectXImageSource Image { get; }

    /// <summary>
    /// The size the visual draws the image at, in device-independent units; the target gets it in
    /// pixels.
    /// </summary>
    internal void SetSize(Size size)
    {
        DpiScale dpi = VisualTreeHelper.GetDpi(_element);
        _pixelSize = new Size(Math.Ceiling(size.Width * dpi.DpiScaleX), Math.Ceiling(size.Height * dpi.DpiScaleY));
        ResetIfResized();
    }

    private void Subscribe(bool loaded)
    {
        if (loaded == _subscribed)
            return;
        _subscribed = loaded;
        if (loaded)
            RenderingDispatcher.Subscribe(OnRendering);
        else
            RenderingDispatcher.Unsubscribe(OnRendering);
    }

    /// <summary>
    /// False while there is nothing to draw into: no size yet, or no front buffer.
    /// </summary>
    private bool ResetIfResized()
    {
        if (_pixelSize.Width < 1 || _pixelSize.Height < 1 || !Image.IsFrontBufferAvailable)
            return false;
        if (_pixelSize != _resetSize)
        {
            _renderer.Reset(NextFrame());
            _resetSize = _pixelSize;
        }
        return true;
    }

    private void OnRendering(object sender, RenderingEventArgs e)
    {
        if (!ResetIfResized())
            return;
        _renderer.Render(NextFrame());
        Image.Refresh();
    }

    /// <summary>
    /// Timestamp is the time since the host started and Elapsed the time since the last frame, as
    /// Direct3DRenderer reads them.
    /// </summary>
    private FrameEventArgs NextFrame()
    {
        var frame = new FrameEventArgs();
        TimeSpan now = _clock.Elapsed;
        frame.Timestamp(now);
        frame.Elapsed(now - _lastFrame);
        _lastFrame = now;
        frame.RenderSize(_pixelSize);
        frame.RenderContext(Image);
        return frame;
    }
}
