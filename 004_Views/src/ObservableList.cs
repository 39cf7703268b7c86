/*
 * A list that reports changes to its contents and to the properties of the items it holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

/// <summary>
/// Each item that is inserted or assigned is subscribed to, and each item that is removed is
/// unsubscribed, so ItemChanged comes only from items the list still holds. An item held twice is
/// subscribed twice and reports each change twice.
/// </summary>
public class ObservableList<T> : IList<T>, INotifyCollectionChanged
{
    private readonly List<T> _items = new List<T>();

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// A held item changed a property: the sender is the list, and the arguments carry the item and
    /// the property's name.
    /// </summary>
    public event ItemEventHandler ItemChanged;

    public T this[int index]
    {
        get { return _items[index]; }
        set
        {
            // The old item is unsubscribed before the slot is overwritten, and the Replace notice
            // carries the new item, the old item and the index.
            T old = _items[index];
            Unwatch(old);
            _items[index] = value;
            Watch(value);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
        }
    }

    public int Count => _items.Count;

    public bool IsReadOnly => false;

    public void Add(T item)
    {
        // Add goes through Insert at the end, so subscribing and the Add notice happen in one
        // place.
        Insert(_items.Count, item);
    }

    public void Insert(int index, T item)
    {
        _items.Insert(index, item);
        Watch(item);
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    public bool Remove(T item)
    {
        // Only the first occurrence is removed; any other copies stay held and subscribed.
        int index = _items.IndexOf(item);
        if (index < 0)
            return false;
        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        T item = _items[index];
        _items.RemoveAt(index);
        Unwatch(item);
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
    }

    public void Clear()
    {
        // Every item is unsubscribed before the list is emptied. A Reset notice names no items, so
        // listeners must read the list again.
        foreach (T item in _items)
            Unwatch(item);
        _items.Clear();
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public bool Contains(T item) => _items.Contains(item);

    public int IndexOf(T item) => _items.IndexOf(item);

    public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

    private void Watch(T item)
    {
        // Items that do not implement INotifyPropertyChanged, including null, are held but never
        // raise ItemChanged.
        if (item is INotifyPropertyChanged notifier)
            notifier.PropertyChanged += OnItemPropertyChanged;
    }

    private void Unwatch(T item)
    {
        if (item is INotifyPropertyChanged notifier)
            notifier.PropertyChanged -= OnItemPropertyChanged;
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ItemChanged?.Invoke(this, new ValueChangedEventArgs(sender, e.PropertyName));
    }
}
