/*
 * WeakCollectionEventManager delivers item property changes from an ObservableList to listeners
 * that WPF's weak event pattern does not keep alive.
 */
using System;
using System.ComponentModel;
using System.Windows;

/// <summary>
/// Delivers ItemPropertyChanged from an ObservableList&lt;T&gt; to listeners without the list
/// holding strong references to them.
/// </summary>
public sealed class WeakCollectionEventManager<T> : WeakEventManager where T : INotifyPropertyChanged
{
    /// <summary>
    /// Reuses the manager registered for this closed generic type, creating and registering one on
    /// first use.
    /// </summary>
    private static WeakCollectionEventManager<T> GetManager()
    {
        Type managerType = typeof(WeakCollectionEventManager<T>);
        var manager = (WeakCollectionEventManager<T>)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new WeakCollectionEventManager<T>();
            SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    /// <summary>
    /// The base class calls StartListening when a source gets its first listener.
    /// </summary>
    public static void AddListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The source must be an ObservableList&lt;T&gt;; any other object makes the cast throw.
    /// </summary>
    protected override void StartListening(object source)
    {
        ((ObservableList<T>)source).ItemChanged += new ItemEventHandler(OnItemChanged);
    }

    /// <summary>
    /// Removing with a new delegate works because delegates compare equal by target and method.
    /// </summary>
    protected override void StopListening(object source)
    {
        ((ObservableList<T>)source).ItemChanged -= new ItemEventHandler(OnItemChanged);
    }

    /// <summary>
    /// DeliverEvent passes the change on to every listener still alive for this sender.
    /// </summary>
    private void OnItemChanged(object sender, ValueChangedEventArgs e)
    {
        DeliverEvent(sender, e);
    }
}
