/*
 * Removing a waypoint from a layer, as an undoable action.
 */
using System;
using LorroZo.Models.Waypoints;

public sealed class RemoveWaypointAction : IUndoAction
{
    private readonly WaypointCollectionViewModel _layer;
    private readonly Waypoint _waypoint;

    public RemoveWaypointAction(WaypointCollectionViewModel layer, Waypoint waypoint)
    {
        _layer = layer;
        _waypoint = waypoint;
    }

    /// <summary>
    /// Undo adds back the same Waypoint instance that was held since construction, so a redo after
    /// the undo removes that same object.
    /// </summary>
    public Action undo => () => _layer.AddWaypoint(_waypoint, false);

    public void redo()
    {
        _layer.RemoveWaypoint(_waypoint);
    }

    public string title()
    {
        // The title is the waypoint's name when it is asked for.
        return _waypoint.Name;
    }
}
