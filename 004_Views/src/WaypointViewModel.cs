/*
 * One waypoint of a waypoint layer as the map and the waypoint dialogs show it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using LorroZo.Core.Geo;
using LorroZo.Models.Waypoints;
using Views;

public sealed class WaypointViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Selection is kept only in this view model, not in the Waypoint model, and starts false for
    /// each new view model.
    /// </summary>
    private bool _selected;

    public WaypointViewModel(Waypoint model, WaypointCollectionViewModel layer)
    {
        Model = model;
        WaypointCollectionViewModel = layer;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public Waypoint Model { get; }

    public WaypointCollectionViewModel WaypointCollectionViewModel { get; }

    public string Name
    {
        get { return Model.Name; }
        set
        {
            // Unlike the coordinate setters, a rename is not passed to the model's
            // WaypointCollection; only the model and the bindings see it.
            Model.Name = value;
            RaisePropertyChanged("Name");
        }
    }

    public double Latitude
    {
        get { return Model.Latitude; }
        set
        {
            Model.Latitude = value;
            // After the value is set, the collection the model belongs to, if any, is handed the
            // changed model; a waypoint with no collection just takes the value.
            Model.WaypointCollection?.UpdateWaypoint(Model);
            RaisePropertyChanged("Latitude");
            // LatitudeLongitude is built from both coordinates, so it is raised too; otherwise
            // bound text would keep showing the old position.
            RaisePropertyChanged("LatitudeLongitude");
        }
    }

    public double Longitude
    {
        get { return Model.Longitude; }
        set
        {
            Model.Longitude = value;
            Model.WaypointCollection?.UpdateWaypoint(Model);
            RaisePropertyChanged("Longitude");
            RaisePropertyChanged("LatitudeLongitude");
        }
    }

    public string LatitudeLongitude
    {
        get
        {
            // The display format is read from the shared workspace on every get; a change of that
            // setting alone raises no PropertyChanged here, so bindings refresh only when a
            // coordinate changes.
            var setting = TrackWorkspace.Instance.GPSDisplaySetting;
            return GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Latitude, Latitude, setting) + ", "
                   + GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Longitude, Longitude, setting);
        }
    }

    /// <summary>
    /// Read through from the layer on every get; this class raises no change notification for it.
    /// </summary>
    public bool ShowLabels => WaypointCollectionViewModel.ShowLabels;

    public bool Selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            RaisePropertyChanged("Selected");
        }
    }

    /// <summary>
    /// Centres the map on the waypoint.
    /// </summary>
    public void BringModelIntoView()
    {
        // With no track display the call is skipped and nothing happens.
        TrackWorkspace.Instance.TrackDisplay?.VisualProvider.CenterOn(Latitude, Longitude);
    }

    /// <summary>
    /// The waypoint's own entries: remove it.
    /// </summary>
    public IEnumerable<object> BuildContextMenu(ContextMenu menu, object location)
    {
        return new List<object>
        {
            new MenuItem
            {
                // The command hands this view model to the layer's RequestRemoveWaypoint rather
                // than removing the waypoint itself.
                Header = "Delete waypoint",
                Command = new RelayCommand(x => WaypointCollectionViewModel.RequestRemoveWaypoint(this))
            }
        };
    }

    private void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
