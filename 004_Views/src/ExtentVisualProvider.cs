/*
 * A layer of at most one extent box, whose added, removed or changed visual is reported through
 * handler properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LorroZo.Models;

public sealed partial class ExtentVisualProvider : ObservableBase, IVisualComponentNotifier, IGeoVisualLayer, INotifyPropertyChanged
{
    /// <summary>
    /// Holds at most one extent box: _boundary exists exactly when _extent is set, and changes to
    /// it are reported through the two handler properties.
    /// </summary>
    ExtentLayerOptions options;
    GeographicExtent _extent;
    GeographicItem _boundary;
    public ExtentVisualProvider(ExtentLayerOptions options)
    {
        this.options = options;
    }

    public bool ExtentProvider => false;

    /// <summary>
    /// When a box exists, it is replaced by a new visual for the same extent, which is reported as
    /// added with nothing removed.
    /// </summary>
    public void ClearVisualComponents()
    {
        if (_boundary != null && _extent != null)
        {
            _boundary = new ExtentVisual(_extent);
            if (VisualComponentsChangedEvent != null)
                VisualComponentsChangedEvent(this, new ComponentInfo(_boundary, null));
        }
    }

    /// <summary>
    /// The count is either 0 or 1.
    /// </summary>
    public int VisualComponentCount => (_boundary != null ? 1 : 0);


    /// <summary>
    /// Only index 0 is valid, and it returns null when there is no box.
    /// </summary>
    public MercatorVisualBase GetVisualComponent(int index)
    {
        if (index == 0)
            return _boundary;

        throw new Exception("Index is Out of Range");
    }

    /// <summary>
    /// The setter handles three transitions: setting an extent for the first time adds a box,
    /// clearing it removes the box, and changing it moves the existing box. Setting null when
    /// nothing is set does nothing.
    /// </summary>
    public GeographicExtent Extent
    {
        get
        {
            return _extent;
        }
        set
        {
            // The removal is reported before the fields are cleared, so listeners still get the
            // old visual.
            if (value == null && _extent != null)
            {
                var removed = new List<MercatorVisualBase>();
                removed.Add(_boundary);

                VisualComponentsChangedEvent?.Invoke(this, new ComponentInfo(null, removed));

                _boundary = null;
                _extent = null;
            }
            else if (value != null && this._extent == null)
            {
                // The new visual is created from the stored extent and reported as the only added
                // component.
                this._extent = value;
                _boundary = new ExtentVisual(_extent);

                var added = new List<MercatorVisualBase>();
                added.Add(_boundary);

                VisualComponentsChangedEvent?.Invoke(this, new ComponentInfo(added, null));
            }
            else if (_extent != null)
            {
                // The same visual is kept and its extent is updated in place, so listeners see an
                // item change rather than a remove and an add.
                this._extent = value;
                _boundary.Extent(value);

                VisualComponentItemChangedEvent?.Invoke(this, new AssetsChangedEventArgs(_boundary));
            }
        }
    }

    ItemChangedHandler _visualComponentChangedEventHandler;
    ComponentsChangedHandler _visualComponentsChangedEvent;

    public ItemChangedHandler VisualComponentItemChangedEvent { get => _visualComponentChangedEventHandler; set => _visualComponentChangedEventHandler = value; }
    public ComponentsChangedHandler VisualComponentsChangedEvent { get => _visualComponentsChangedEvent; set => _visualComponentsChangedEvent = value; }
}
