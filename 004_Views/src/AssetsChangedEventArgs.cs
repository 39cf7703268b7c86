/*
 * Carries the map visuals affected by an asset change. They are copied into a new list, so later
 * changes to the caller's collection do not show up here.
 */
using System;
using System.Collections.Generic;

public sealed class AssetsChangedEventArgs : EventArgs
{
    private List<MercatorVisualBase> items;

    public AssetsChangedEventArgs(ICollection<MercatorVisualBase> visuals)
    {
        if (visuals != null)
        {
            this.SetItems(new List<MercatorVisualBase>());
            using (IEnumerator<MercatorVisualBase> enumerator = visuals.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MercatorVisualBase item = enumerator.Current;
                    this.GetItems().Add(item);
                }
            }
        }
    }

    public AssetsChangedEventArgs(MercatorVisualBase visual)
    {
        if (visual != null)
        {
            this.SetItems(new List<MercatorVisualBase>());
            this.GetItems().Add(visual);
        }
    }

    /// <summary>
    /// Returns null when the constructor received null; an empty collection yields an empty list.
    /// </summary>
    public List<MercatorVisualBase> GetItems()
    {
        return this.items;
    }

    public void SetItems(List<MercatorVisualBase> value)
    {
        this.items = value;
    }
}
