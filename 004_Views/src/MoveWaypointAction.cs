/*
 * A waypoint's move, as an undoable action: undo puts it back where it was, redo where it was moved to.
 */
using System;

public sealed class MoveWaypointAction : IUndoAction
{
    private readonly WaypointCollectionViewModel _layer;
    private readonly WaypointViewModel _waypoint;
    private readonly double _fromLongitude, _fromLatitude, _toLongitude, _toLatitude;

    /// <summary>
    /// The waypoint has already moved from (longitude, latitude) to where it is now.
    /// </summary>
    public MoveWaypointAction(WaypointCollectionViewModel layer, WaypointViewModel waypoint, double longitude, double latitude)
    {
        _layer = layer;
        _waypoint = waypoint;
        _fromLongitude = longitude;
        _fromLatitude = latitude;
        _toLongitude = waypoint.Longitude;
        _toLatitude = waypoint.Latitude;
    }

    public Action undo => () => MoveTo(_fromLongitude, _fromLatitude);

    public void redo()
    {
        MoveTo(_toLongitude, _toLatitude);
    }

    public string title()
    {
        return _waypoint.Name;
    }

    private void MoveTo(double longitude, double latitude)
    {
        _waypoint.Longitude = longitude;
        _waypoint.Latitude = latitude;
        _layer.WaypointsChangedSinceSave = true;
    }
}
