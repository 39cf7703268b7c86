/*
 * Weak event manager that tells its listeners when an ObservableList is emptied (a reset), without the list
 * keeping them alive.
 */
using System.Collections.Specialized;
using System.Windows;

/// <summary>
/// Passes only Reset notifications from an ObservableList's CollectionChanged event to weakly held
/// listeners. One manager per element type T is created on first use and kept in the base class
/// registry. The base class hooks a list when it gains its first listener and unhooks it when it
/// loses its last.
/// </summary>
public sealed class CollectionResetEventManager<T> : WeakEventManager
{
    private static CollectionResetEventManager<T> GetManager()
    {
        var manager = (CollectionResetEventManager<T>)GetCurrentManager(typeof(CollectionResetEventManager<T>));
        if (manager == null)
        {
            manager = new CollectionResetEventManager<T>();
            SetCurrentManager(typeof(CollectionResetEventManager<T>), manager);
        }
        return manager;
    }

    public static void AddListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The cast holds because AddListener only accepts ObservableList&lt;T&gt; sources.
    /// </summary>
    protected override void StartListening(object source)
    {
        ((ObservableList<T>)source).CollectionChanged += OnCollectionChanged;
    }

    protected override void StopListening(object source)
    {
        ((ObservableList<T>)source).CollectionChanged -= OnCollectionChanged;
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Add, remove, replace and move notifications are dropped here, so listeners hear only
        // resets.
        if (e.Action == NotifyCollectionChangedAction.Reset)
            DeliverEvent(sender, e);
    }
}
