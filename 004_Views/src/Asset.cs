/*
 * Something on the map that the user can point at, select and drag: the model behind a map element.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using LorroZo.Models;

public class Asset
{
    public enum WaypointDisplayState
    {
        Normal,
        Hover,
        Highlighted,
        Selected,
        Dragging
    }

    public Asset()
    {
    }

    /// <summary>
    /// The model object the asset shows.
    /// </summary>
    public object Model { get; protected set; }

    public bool CanDrag { get; set; }

    public bool CanSelect { get; set; }

    public bool CanMultiSelect { get; set; }

    public bool CanMouseOver { get; set; }

    public bool IsSelected { get; private set; }

    /// <summary>
    /// Called with the asset when it needs drawing again.
    /// </summary>
    public StatusHandler VisualAssetChanged;

    public virtual bool ContainsExtent(GeographicExtent extent)
    {
        return false;
    }

    public virtual void Refresh()
    {
    }

    public virtual IEnumerable<object> GetContextMenuItems(ContextMenu menu)
    {
        return null;
    }

    /// <summary>
    /// Selects or deselects the asset; an asset that cannot be selected refuses with false.
    /// </summary>
    public bool SetSelected(bool selected)
    {
        if (selected && !CanSelect)
            return false;
        if (IsSelected != selected)
        {
            IsSelected = selected;
            VisualAssetChanged?.Invoke(this);
        }
        return true;
    }
}
