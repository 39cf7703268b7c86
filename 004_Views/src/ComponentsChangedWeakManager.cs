using System;
using System.Windows;

/// <summary>
/// Weak event manager for the components-changed event of visual component notifiers, so
/// subscribing does not keep listeners alive through the source.
/// </summary>
internal sealed class ComponentsChangedWeakManager : WeakEventManager
{
    public ComponentsChangedWeakManager()
    {
    }

    /// <summary>
    /// One manager is shared per type, created on first use and stored through the base class
    /// registry.
    /// </summary>
    static ComponentsChangedWeakManager GetManager()
    {
        Type managerType = typeof(ComponentsChangedWeakManager);
        var manager = GetCurrentManager(managerType) as ComponentsChangedWeakManager;
        if (manager == null)
        {
            manager = new ComponentsChangedWeakManager();
            SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    public static void AddListener(IVisualComponentNotifier source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(IVisualComponentNotifier source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The base class calls this when a source gets its first listener and StopListening when it
    /// loses its last, so each source is hooked at most once.
    /// </summary>
    protected override void StartListening(object source)
    {
        var notifier = (IVisualComponentNotifier)source;
        notifier.VisualComponentsChangedEvent += OnComponentsChanged;
    }

    protected override void StopListening(object source)
    {
        var notifier = (IVisualComponentNotifier)source;
        notifier.VisualComponentsChangedEvent -= OnComponentsChanged;
    }

    /// <summary>
    /// Passes the event to every listener of this source that is still alive.
    /// </summary>
    void OnComponentsChanged(object sender, EventArgs e)
    {
        DeliverEvent(sender, e);
    }
}
