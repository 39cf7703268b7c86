/*
 * Keeps a WaypointCollection model and a list of WaypointViewModel wrappers in step. Waypoint
 * edits go through AddWaypoint, RemoveWaypoint and ClearWaypoints, which change the model and the
 * wrapper list together and set a changed-since-save flag. Removal requested from the UI goes
 * through the undo manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.Models.Waypoints;
using Views;
using Waypoint = LorroZo.Models.Waypoints.Waypoint;

/// <summary>
/// Exposes one WaypointCollection to the map as bindable wrappers, display options and context-menu
/// entries.
/// </summary>
public sealed class WaypointCollectionViewModel : ObservableBase, IMenuItemProvider
{
    /// <summary>
    /// Stays null until UndoManager is first read.
    /// </summary>
    private UndoRedoManager _undoManager;
    /// <summary>
    /// Wraps OnDisplayOptionsChanged, the handler that re-announces the four display options.
    /// </summary>
    private readonly WeakEventForwarder<EventArgs> _displayOptionsListener;

    private readonly WeakEventForwarder<PropertyChangedEventArgs>
        _waypointPropertyListener;

    private WaypointCollection _model;
    private List<WaypointViewModel> _selectedWaypoints;
    private WaypointViewModel _selectedWaypoint;
    private PinSize _pinSize;
    private bool _showLabels;
    private ObservableList<WaypointViewModel> _waypoints;
    /// <summary>
    /// Waypoints start visible; _lockWaypoints further down likewise starts true.
    /// </summary>
    private bool _showWaypoints = true;

    /// <summary>
    /// Model must be set before InitialiseWpts, which reads Model.Waypoints. The wrapper list is
    /// filled from the model only here; after that the two stay in step only through this class's
    /// add, remove and clear methods.
    /// </summary>
    public WaypointCollectionViewModel(WaypointCollection m)
    {
        Model = m;
        InitialiseWpts();

        _displayOptionsListener =
            new WeakEventForwarder<EventArgs>(OnDisplayOptionsChanged);
    }

    /// <summary>
    /// Created on first access, so every caller shares one undo history per layer.
    /// </summary>
    public UndoRedoManager UndoManager
    {
        get
        {
            if (_undoManager == null)
            {
                _undoManager = new UndoRedoManager();
            }
            return _undoManager;
        }
    }

    /// <summary>
    /// Builds a new Waypoint at the given coordinates, stamped with the local time, and shows it in
    /// a modal dialog centred on the main window; ShowDialog blocks until the dialog closes. The
    /// waypoint's WaypointCollection comes from the workspace view model, not from this layer's
    /// Model. This method does not call AddWaypoint itself.
    /// </summary>
    public void AddWaypointAt(double Latitude, double Longitude)
    {
        var view = new WaypointDialogWindow();
        var vm = new WaypointDialogViewModel(new WaypointViewModel(new Waypoint(null)
        {
            Latitude = Latitude,
            Longitude = Longitude,
            Name = "",
            Time = DateTime.Now,
            WaypointCollection = TrackWorkspace.Instance.WaypointCollectionViewModel.Model
        }, this), this)
        {
            Title = StringResources.AddWaypointTitle()
        };
        view.DataContext = vm;
        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        view.Owner = Application.Current.MainWindow;
        view.ShowDialog();
    }

    /// <summary>
    /// Handler for GeoPlotterVisualPinDropped, subscribed in the SidescanLayer constructor; the
    /// sender is ignored and the dropped pin's coordinates open the add-waypoint dialog.
    /// </summary>
    public void OnMapClicked(object sender, PinDroppedEventArgs e)
    {
        AddWaypointAt(e.Latitude, e.Longitude);
    }

    public bool LockWaypoints
    {
        get { return _lockWaypoints; }
        set
        {
            _lockWaypoints = value;
            RaisePropertyChanged("LockWaypoints");
        }
    }

    /// <summary>
    /// Changes no values: it raises change notifications so that bindings read these four options
    /// again.
    /// </summary>
    private void OnDisplayOptionsChanged(object sender, EventArgs e)
    {
        RaisePropertyChanged("ShowWaypoints");
        RaisePropertyChanged("LockWaypoints");
        RaisePropertyChanged("ShowLabels");
        RaisePropertyChanged("PinSize");
    }

    public WaypointCollection Model
    {
        get { return _model; }
        set { _model = value; }
    }

    /// <summary>
    /// Raises both names because views bound to either selection property should refresh together.
    /// </summary>
    public List<WaypointViewModel> SelectedWaypoints
    {
        get { return _selectedWaypoints; }
        set
        {
            _selectedWaypoints = value;
            RaisePropertyChanged("SelectedWaypoints");
            RaisePropertyChanged("SelectedWaypoint");
        }
    }

    public WaypointViewModel SelectedWaypoint
    {
        get { return _selectedWaypoint; }
        set
        {
            // The equality guard stops repeated notifications when the same wrapper is set again;
            // SelectedWaypoints has no such guard.
            if (value != _selectedWaypoint)
            {
                _selectedWaypoint = value;
                RaisePropertyChanged("SelectedWaypoint");
                RaisePropertyChanged("SelectedWaypoints");
            }
        }
    }

    public PinSize PinSize
    {
        get { return _pinSize; }
        set
        {
            _pinSize = value;
            RaisePropertyChanged("PinSize");
        }
    }

    public bool ShowLabels
    {
        get { return _showLabels; }
        set
        {
            _showLabels = value;
            RaisePropertyChanged("ShowLabels");
        }
    }

    public bool ShowWaypoints
    {
        get { return _showWaypoints; }
        set
        {
            _showWaypoints = value;
            RaisePropertyChanged("ShowWaypoints");
        }
    }

    /// <summary>
    /// Read straight from the model, so no change notification accompanies it.
    /// </summary>
    public GeographicExtent Extent
    {
        get { return Model.Extent; }
    }

    /// <summary>
    /// Stored on the model; this layer keeps no copy.
    /// </summary>
    public int ColourID
    {
        get { return Model.ColourID; }
        set
        {
            Model.ColourID = value;
            RaisePropertyChanged("ColourID");
        }
    }

    /// <summary>
    /// Adds to the model first and then appends a fresh wrapper, so adding the same Waypoint twice
    /// yields two wrappers. Passing true for hasBeenAdded leaves WaypointsChangedSinceSave as it
    /// was; false sets it.
    /// </summary>
    public void AddWaypoint(Waypoint w, bool hasBeenAdded)
    {
        Model.AddWaypoint(w);
        Waypoints.Add(new WaypointViewModel(w, this));
        if (!hasBeenAdded)
            WaypointsChangedSinceSave = true;
    }

    /// <summary>
    /// A wrapper that is not in Waypoints, including null, is ignored. Otherwise the removal runs
    /// as a RemoveWaypointAction through UndoManager so it can be undone, and the save flag is set
    /// here too.
    /// </summary>
    public void RequestRemoveWaypoint(WaypointViewModel waypoint)
    {
        if (Waypoints.Contains(waypoint))
        {
            UndoManager.Execute(new RemoveWaypointAction(this, waypoint.Model));
            WaypointsChangedSinceSave = true;
        }
    }

    /// <summary>
    /// Finds the wrapper by reference to its model Waypoint. If no wrapper matches, the model is
    /// left unchanged as well, so both lists stay in step.
    /// </summary>
    public void RemoveWaypoint(Waypoint waypoint)
    {
        var toDelete = Waypoints.FirstOrDefault(w => w.Model == waypoint);
        if (toDelete != null && Waypoints.Contains(toDelete))
        {
            Waypoints.Remove(toDelete);
            Model.DeleteWaypoint(waypoint);
            WaypointsChangedSinceSave = true;
        }
    }


    /// <summary>
    /// A new RelayCommand on each read; it is enabled only while at least one wrapper exists.
    /// </summary>
    public RelayCommand DeleteAll
    {
        get { return new RelayCommand(CmdDeleteAllWaypoints, CmdDeleteAllWaypoints_IsEnabled); }
    }

    /// <summary>
    /// Opens the waypoint manager as a modal dialog owned by the main window, with this layer as
    /// its data source.
    /// </summary>
    private void ShowWaypointManager()
    {
        var window = new WaypointManagerWindow();
        window.DataContext = new WaypointManagerViewModel(this);
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.Owner = Application.Current.MainWindow;
        window.ShowDialog();
    }

    /// <summary>
    /// Empties the model list directly, then copies the wrappers so the loop does not enumerate the
    /// list it removes from. The save flag is set even when there was nothing to clear.
    /// </summary>
    internal void ClearWaypoints()
    {
        Model.Waypoints.Clear();
        var wpts = new List<WaypointViewModel>(Waypoints);
        foreach (var w in wpts)
        {
            Waypoints.Remove(w);
        }
        WaypointsChangedSinceSave = true;
    }

    /// <summary>
    /// Created on first access; the constructor fills it through InitialiseWpts.
    /// </summary>
    public ObservableList<WaypointViewModel> Waypoints
    {
        get
        {
            if (_waypoints == null)
            {
                _waypoints = new ObservableList<WaypointViewModel>();
            }
            return _waypoints;
        }
    }

    private void InitialiseWpts()
    {
        foreach (Waypoint wpt in Model.Waypoints)
        {
            Waypoints.Add(new WaypointViewModel(wpt, this));
        }
    }

    /// <summary>
    /// Counts the model's waypoints, not the wrappers.
    /// </summary>
    public int NumWaypoints
    {
        get { return Model.Waypoints.Count; }
    }

    /// <summary>
    /// Queries the machine's installed time zones again on every read.
    /// </summary>
    public IEnumerable<TimeZoneInfo> TimeZones
    {
        get { return TimeZoneInfo.GetSystemTimeZones(); }
    }

    /// <summary>
    /// Acts on SelectedWaypoint. With no selection, RequestRemoveWaypoint finds nothing to remove.
    /// </summary>
    public ICommand DeleteWaypointCommand
    {
        get { return new RelayCommand(CmdDeleteWaypoint); }
    }

    private bool _lockWaypoints = true;

    public void CollectWaypointModels(IEnumerable<WaypointViewModel> waypoints)
    {
        List<Waypoint> newWaypoints = new List<Waypoint>();
        foreach (var waypoint in waypoints)
        {
            newWaypoints.Add(waypoint.Model);
        }
    }

    private bool _waypointsChangedSinceSave;

    /// <summary>
    /// Plain flag with no PropertyChanged, so bound views do not see it change.
    /// </summary>
    public bool WaypointsChangedSinceSave
    {
        get { return _waypointsChangedSinceSave; }
        set { _waypointsChangedSinceSave = value; }
    }

    /// <summary>
    /// The first entries open the manager, delete all, and add a waypoint at the clicked coord,
    /// which the lambda keeps. They act on the workspace's waypoint collection view model, while
    /// the lock and label checkboxes bind to this instance. The last entry adds the undo items
    /// after a separator.
    /// </summary>
    public IEnumerable<object> BuildContextMenuItems(ContextMenu menu, GPSCoordinate coord)
    {
        var items = new List<object>
        {
            new MenuItem
            {
                Header = StringResources.WaypointManagerHeader(),
                Command =
                    new RelayCommand(
                        (x) => TrackWorkspace.Instance.WaypointCollectionViewModel.ShowWaypointManager()),
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/OkCircle.png")),
                    Height = 20,
                    Width = 20
                },
            }
        };
        items.Add(new MenuItem()
        {
            Header = StringResources.LocalizedText99,
            Command = new RelayCommand(
                (x) => TrackWorkspace.Instance.WaypointCollectionViewModel.CmdDeleteAllWaypoints(x),
                (x) => TrackWorkspace.Instance.WaypointCollectionViewModel.CmdDeleteAllWaypoints_IsEnabled(x)),
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/Delete.png")),
                Height = 20,
                Width = 20
            }
        });
        items.Add(new Separator());
        items.Add(new MenuItem()
        {
            Header = StringResources.AddWaypointHeader(),
            Command = new RelayCommand(
                (x) => TrackWorkspace.Instance.WaypointCollectionViewModel.AddWaypointAt(coord.Latitude, coord.Longitude)),
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/alert_32.png")),
                Height = 20,
                Width = 20
            }
        });
        // Binding with Source set to this lets the check mark follow this layer's LockWaypoints.
        var lockWaypoints = new MenuItem() {Header = StringResources.LockWaypointsHeader, IsCheckable = true};
        lockWaypoints.SetBinding(MenuItem.IsCheckedProperty,
            new Binding("LockWaypoints") {Source = this});
        items.Add(lockWaypoints);
        var showLabels = new MenuItem() {Header = StringResources.ShowLabelsHeader, IsCheckable = true};
        showLabels.SetBinding(MenuItem.IsCheckedProperty,
            new Binding("ShowLabels") {Source = this});
        items.Add(showLabels);
        // Uses this layer's DeleteAll, so it is enabled only while this layer has waypoints.
        items.Add(new MenuItem()
        {
            Header = StringResources.LocalizedText96,
            Command = DeleteAll,
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Images/Delete.png")),
                Height = 20,
                Width = 20
            }
        });
        items.Add(new Separator());
        // Undo and redo entries come from the workspace view model's UndoManager, not from this
        // layer's.
        items.AddRange(TrackWorkspace.Instance.WaypointCollectionViewModel.UndoManager.CreateMenuItems());
        return items;
    }

    /// <summary>
    /// Opens the waypoint manager dialog.
    /// </summary>
    private void CmdDeleteAllWaypoints(object obj)
    {
        ShowWaypointManager();
    }

    /// <summary>
    /// Disables the delete-all commands when the wrapper list is empty.
    /// </summary>
    private bool CmdDeleteAllWaypoints_IsEnabled(object x)
    {
        return Waypoints.Count > 0;
    }

    private void CmdDeleteWaypoint(object obj)
    {
        RequestRemoveWaypoint(SelectedWaypoint);
    }
}
