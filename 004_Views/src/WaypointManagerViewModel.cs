/*
 * The waypoint manager: the layer's waypoints, with delete and delete all.
 */
using System.Windows.Input;

public sealed class WaypointManagerViewModel : ViewModelBase
{
    public WaypointManagerViewModel(WaypointCollectionViewModel layer)
    {
        Layer = layer;
    }

    public WaypointCollectionViewModel Layer { get; }

    public ObservableList<WaypointViewModel> Waypoints => Layer.Waypoints;

    public ICommand DeleteCommand => Layer.DeleteWaypointCommand;

    public ICommand DeleteAllCommand => new RelayCommand(x => Layer.ClearWaypoints(), x => Layer.Waypoints.Count > 0);
}
