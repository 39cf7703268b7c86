/*
 * Lets listeners subscribe to a notifier's VisualComponentItemChangedEvent without the notifier
 * keeping them alive, using WPF's WeakEventManager. Callers use the static AddListener and
 * RemoveListener; both go through the one manager registered for the current thread, created
 * lazily. WPF calls StartListening when a source gets its first listener and StopListening when it
 * has none, so the real event is hooked once per source. Each raised event is forwarded through
 * DeliverEvent to the still-live listeners' ReceiveWeakEvent.
 */
using System;
using System.Windows;

/// <summary>
/// Weakly subscribes to the VisualComponentItemChangedEvent of a visual component notifier.
/// </summary>
internal sealed class VisualComponentWeakManager : WeakEventManager
{
    /// <summary>
    /// Gets the manager for the current thread, creating and registering it on first use.
    /// <see href="http://msdn.microsoft.com/en-us/library/ms589475(v=vs.110).aspx">MSDN</see>
    /// </summary>
    /// <returns>The current manager for this type and thread.</returns>
    private static VisualComponentWeakManager CurrentManager()
    {
        var t = typeof(VisualComponentWeakManager);
        // The manager is looked up by its type, so every call on this thread reuses the same
        // instance once it is registered below.
        var currentManager = (VisualComponentWeakManager)GetCurrentManager(t);
        if (currentManager == null)
        {
            currentManager = new VisualComponentWeakManager();
            SetCurrentManager(t, currentManager);
        }
        return currentManager;
    }

    /// <summary>
    /// Adds the specified listener to the collection of listeners. Listeners are stored weakly.
    /// <see href="http://msdn.microsoft.com/en-us/library/ms589839(v=vs.110).aspx">MSDN</see>
    /// </summary>
    /// <param name="source">The notifier that provides the event that listener is subscribed to.</param>
    /// <param name="listener">The object to add as a listener.</param>
    public static void AddListener(IVisualComponentNotifier source, System.Windows.IWeakEventListener listener)
    {
        CurrentManager().ProtectedAddListener(source, listener);
    }

    /// <summary>
    /// Removes the specified listener from the collection of listeners.
    /// <see href="http://msdn.microsoft.com/en-us/library/ms591332(v=vs.110).aspx">MSDN</see>
    /// </summary>
    /// <param name="source">The notifier that provides the event the listener was subscribed to.</param>
    /// <param name="listener">The IWeakEventListener to remove.</param>
    public static void RemoveListener(IVisualComponentNotifier source, System.Windows.IWeakEventListener listener)
    {
        CurrentManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// Begin listening for a particular event.
    /// <see href="http://msdn.microsoft.com/en-us/library/ms748194(v=vs.110).aspx">MSDN</see>
    /// </summary>
    /// <param name="source">The source to begin listening on.</param>
    protected override void StartListening(object source)
    {
        // The cast cannot fail through the public methods, which only accept
        // IVisualComponentNotifier sources.
        var typedSource = (IVisualComponentNotifier)source;
        typedSource.VisualComponentItemChangedEvent += this.VisualComponentItemChanged;
    }

    /// <summary>
    /// Stop listening for a particular event.
    /// <see href="http://msdn.microsoft.com/en-us/library/ms748227(v=vs.110).aspx">MSDN</see>
    /// </summary>
    /// <param name="source">The source to stop listening on.</param>
    protected override void StopListening(object source)
    {
        var typedSource = (IVisualComponentNotifier)source;
        typedSource.VisualComponentItemChangedEvent -= this.VisualComponentItemChanged;
    }

    /// <summary>
    /// Delivers the event to all registered subscribers.
    /// </summary>
    private void VisualComponentItemChanged(object sender, EventArgs e)
    {
        // The original sender and arguments are passed through unchanged.
        this.DeliverEvent(sender, e);
    }
}
