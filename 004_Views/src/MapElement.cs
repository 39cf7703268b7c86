/*
 * The drawing of an asset on the map. The plotter hit-tests, drags and redraws it through these members.
 */
using System.Windows;
using Views;

public class MapElement : MercatorVisualBase
{
    private bool _draggable;
    private Asset.WaypointDisplayState _displayMode;

    public MapElement(Asset asset)
    {
        Asset = asset;
    }

    public Asset Asset { get; }

    public bool IsDraggable => _draggable && Asset.CanDrag;

    public void SetDraggable(bool draggable)
    {
        _draggable = draggable;
    }

    public virtual Asset.WaypointDisplayState DisplayMode
    {
        get { return _displayMode; }
        set { _displayMode = value; }
    }

    /// <summary>
    /// The asset under the point (longitude as X, latitude as Y), or null.
    /// </summary>
    public new virtual Asset HitTest(Point location)
    {
        return Asset;
    }

    public virtual void OnDragStarted()
    {
        DisplayMode = Asset.WaypointDisplayState.Dragging;
    }

    /// <summary>
    /// The drag has moved by the offset (degrees of longitude as X, latitude as Y) from where it started.
    /// </summary>
    public virtual void OnDragMoved(Point offset)
    {
    }

    public virtual void OnDragCompleted()
    {
        DisplayMode = Asset.IsSelected ? Asset.WaypointDisplayState.Selected : Asset.WaypointDisplayState.Normal;
    }

    public virtual void OnRender(MapProjector projector)
    {
    }

    public override void Draw(MapProjector projector)
    {
        OnRender(projector);
    }
}
