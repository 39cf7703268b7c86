/*
 * The add-waypoint dialog: name and position of a new waypoint; OK adds it to the layer.
 */
using System.Windows.Input;

public sealed class WaypointDialogViewModel : ViewModelBase
{
    private readonly WaypointCollectionViewModel _layer;

    public WaypointDialogViewModel(WaypointViewModel waypoint, WaypointCollectionViewModel layer)
    {
        Waypoint = waypoint;
        _layer = layer;
    }

    public string Title { get; set; }

    public WaypointViewModel Waypoint { get; }

    public ICommand OkCommand => new RelayCommand(x =>
    {
        _layer.AddWaypoint(Waypoint.Model, false);
        RequestClose();
    });
}
