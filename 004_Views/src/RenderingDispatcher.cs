/*
 * Forwards WPF's CompositionTarget.Rendering event to one shared multicast delegate. The static
 * event stays hooked only while at least one handler is subscribed. Handlers are added and removed
 * with a lock-free compare-and-swap loop, and each distinct RenderingTime is passed on once.
 */
using System;
using System.Windows.Media;

public static class RenderingDispatcher
{
    /// <summary>
    /// Hooks the WPF event while the list is still empty, so the first subscriber starts the frame
    /// callbacks.
    /// </summary>
    public static void Subscribe(EventHandler<RenderingEventArgs> handler)
    {
        if (_onRendering == null)
        {
            CompositionTarget.Rendering += OnRenderingImpl;
        }
        AddToRenderingQueue(handler);
    }

    /// <summary>
    /// Removes the handler first so the check below sees the emptied list and unhooks after the
    /// last one leaves; removing a handler that was never added changes nothing.
    /// </summary>
    public static void Unsubscribe(EventHandler<RenderingEventArgs> handler)
    {
        RemoveFromRenderingQueue(handler);
        if (_onRendering == null)
        {
            CompositionTarget.Rendering -= OnRenderingImpl;
        }
    }


    // handlers called once per rendered frame
    private static EventHandler<RenderingEventArgs> _onRendering;

    /// <summary>
    /// WPF can raise Rendering more than once for one frame; repeated times are dropped by
    /// comparing against this value.
    /// </summary>
    private static TimeSpan _lastRenderingTime = TimeSpan.Zero;

    private static void AddToRenderingQueue(EventHandler<RenderingEventArgs> handler)
    {
        EventHandler<RenderingEventArgs> initialHandler;
        EventHandler<RenderingEventArgs> currentHandler = _onRendering;

        // Delegates are immutable, so each try builds a new list and retries if another thread
        // replaced _onRendering after it was read.
        do
        {
            initialHandler = currentHandler;
            EventHandler<RenderingEventArgs> newHandler = (EventHandler<RenderingEventArgs>)Delegate.Combine(initialHandler, handler);
            currentHandler = System.Threading.Interlocked.CompareExchange(ref _onRendering, newHandler, initialHandler);
        } while (currentHandler != initialHandler);
    }

    private static void RemoveFromRenderingQueue(EventHandler<RenderingEventArgs> handler)
    {
        EventHandler<RenderingEventArgs> initialHandler;
        EventHandler<RenderingEventArgs> currentHandler = _onRendering;

        do
        {
            initialHandler = currentHandler;
            EventHandler<RenderingEventArgs> newHandler = (EventHandler<RenderingEventArgs>)Delegate.Remove(initialHandler, handler);
            currentHandler = System.Threading.Interlocked.CompareExchange(ref _onRendering, newHandler, initialHandler);
        } while (currentHandler != initialHandler);
    }

    private static void OnRenderingImpl(object sender, EventArgs args)
    {
        // The cast relies on WPF passing RenderingEventArgs for this event.
        RenderingEventArgs renderingArgs = (RenderingEventArgs)args;
        if (renderingArgs.RenderingTime == _lastRenderingTime)
        {
            return;
        }

        _lastRenderingTime = renderingArgs.RenderingTime;

        _onRendering(sender, renderingArgs);
    }
}
