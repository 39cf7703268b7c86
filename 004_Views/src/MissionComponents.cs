/*
 * Two map-layer view models share a property-notification base: WaypointLayer2 keeps a
 * WaypointCollection model and a list of WaypointViewModel wrappers in step, and SidescanLayer
 * passes sonar display settings to the track's mosaic view model. Waypoint edits go through
 * AddWaypoint, RemoveWaypoint and ClearWaypoints, which change the model and the wrapper list
 * together and set a changed-since-save flag. Removal requested from the UI goes through the undo
 * manager. SidescanLayer registers a waypoint plotter on its GeoPlotter and sends pin drops and
 * context menus to the workspace's waypoint collection view model. Each sidescan setting change
 * raises PropertyChanged and then asks listeners to redraw the track visual and boat marker, which
 * exist only after ClearVisualComponents has run on a track with at least two points.
 * WeakCollectionEventManager delivers item property changes from an ObservableList to listeners
 * that WPF's weak event pattern does not keep alive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LorroZo.Core.Geo;
using LorroZo.ViewModels;
using LorroZo;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Waypoints;
using GalteZo.UserSettings;
using Views;
using Waypoint = LorroZo.Models.Waypoints.Waypoint;

/// <summary>
/// Exposes one WaypointCollection to the map as bindable wrappers, display options and context-menu
/// entries.
/// </summary>
public sealed class WaypointLayer2 : ObservableBase, IMenuItemProvider
{
    /// <summary>
    /// Stays null until UndoManager is first read.
    /// </summary>
    private UndoRedoManager _undoManager;
    /// <summary>
    /// Wraps App_GPS_TimeoutChanged, the handler that re-announces the four display options.
    /// </summary>
    private readonly WeakEventForwarder<EventArgs> _gpsTimeoutChangedWeakEventManager;

    private readonly WeakEventForwarder<PropertyChangedEventArgs>
        _waypointViewModelPropertyChangedWeakEventManager;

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
    public WaypointLayer2(WaypointCollection m)
    {
        Model = m;
        InitialiseWpts();

        _gpsTimeoutChangedWeakEventManager =
            new WeakEventForwarder<EventArgs>(App_GPS_TimeoutChanged);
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
            Title = StringResources.LocalizedText93()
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
    public void OnMapClicked(object x, PinDroppedEventArgs y)
    {
        AddWaypointAt(y.Latitude, y.Longitude);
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
    private void App_GPS_TimeoutChanged(object sender, EventArgs e)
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
                Header = StringResources.LocalizedText54(),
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
            Header = StringResources.LocalizedText11(),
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
        var lockWaypoints = new MenuItem() {Header = StringResources.LocalizedText98, IsCheckable = true};
        lockWaypoints.SetBinding(MenuItem.IsCheckedProperty,
            new Binding("LockWaypoints") {Source = this});
        items.Add(lockWaypoints);
        var showLabels = new MenuItem() {Header = StringResources.LocalizedText97, IsCheckable = true};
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

/// <summary>
/// Base for view models that raise PropertyChanged by property name.
/// </summary>
public abstract class ObservableBase : INotifyPropertyChanged
{
    private bool _throwOnInvalidPropertyName;

    /// <summary>
    /// Because of Conditional("DEBUG"), calls to this method are removed from non-DEBUG builds,
    /// including evaluation of their arguments. The name is checked against the instance's
    /// properties through TypeDescriptor.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void VerifyPropertyName(string propertyName)
    {
        if (TypeDescriptor.GetProperties(this)[propertyName] == null)
        {
            string message = "Invalid property name: " + propertyName;
            if (ShouldThrowOnInvalidProperty())
            {
                throw new Exception(message);
            }
        }
    }

    /// <summary>
    /// Returns the field, which starts false, so an unknown name only builds a message unless a
    /// subclass overrides this.
    /// </summary>
    protected virtual bool ShouldThrowOnInvalidProperty()
    {
        return _throwOnInvalidPropertyName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copying the delegate to a local first means a handler removed between the null check and the
    /// call cannot cause a NullReferenceException.
    /// </summary>
    protected virtual void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            handler(this, e);
        }
    }
}

/// <summary>
/// Delivers ItemPropertyChanged from an ObservableList&lt;T&gt; to listeners without the list
/// holding strong references to them.
/// </summary>
public sealed class WeakCollectionEventManager<T> : WeakEventManager where T : INotifyPropertyChanged
{
    /// <summary>
    /// Reuses the manager registered for this closed generic type, creating and registering one on
    /// first use.
    /// </summary>
    private static WeakCollectionEventManager<T> GetManager()
    {
        Type managerType = typeof(WeakCollectionEventManager<T>);
        var manager = (WeakCollectionEventManager<T>)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new WeakCollectionEventManager<T>();
            SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    /// <summary>
    /// The base class calls StartListening when a source gets its first listener.
    /// </summary>
    public static void AddListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(ObservableList<T> source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The source must be an ObservableList&lt;T&gt;; any other object makes the cast throw.
    /// </summary>
    protected override void StartListening(object source)
    {
        ((ObservableList<T>)source).ItemChanged += new ItemEventHandler(OnItemChanged);
    }

    /// <summary>
    /// Removing with a new delegate works because delegates compare equal by target and method.
    /// </summary>
    protected override void StopListening(object source)
    {
        ((ObservableList<T>)source).ItemChanged -= new ItemEventHandler(OnItemChanged);
    }

    /// <summary>
    /// DeliverEvent passes the change on to every listener still alive for this sender.
    /// </summary>
    private void OnItemChanged(object sender, ValueChangedEventArgs e)
    {
        DeliverEvent(sender, e);
    }
}

/// <summary>
/// Side-scan map layer: its display settings live on the track's SidescanMosaicViewModel, and it
/// supplies the track visual and boat marker to a GeoPlotter.
/// </summary>
public sealed class SidescanLayer : ObservableBase, IVisualComponentNotifier, IGeoVisualLayer,
    IVisualProviderHost, IMenuItemProvider, INotifyPropertyChanged
{
    private TrackViewModel _trackViewModel;
    /// <summary>
    /// Holds the SidescanVisual that carries the waypoint plotter, added to VisualProvider at 100.
    /// </summary>
    private SidescanVisual _waypointManager;
    /// <summary>
    /// Kept for as long as the map lives: the waypoint collection holds its pin layer only weakly.
    /// </summary>
    private WaypointLayer _waypointLayer;
    private SidescanVisualItem _trackVisual;
    private BoatMarker _boat;
    private bool _showBoatPosition;
    private List<MercatorVisualBase> _visualComponents;
    private ItemChangedHandler _eventVisualItemChange;
    private ComponentsChangedHandler _eventVisualItemsChange;
    private GeoPlotter _visualProvider;
    /// <summary>
    /// Seconds, truncated to a whole number when positions are looked up.
    /// </summary>
    private double _sonarTime;
    private GPSCoordinate _boatPosition;
    private float _boatHeading;
    private bool _NoiseReduction;
    private GalteZo.SonarViewer.eNoiseReduction _NoiseReductionPasses;

    /// <summary>
    /// VisualProvider must exist before its context-menu generator and plottables are set. Pin
    /// drops on the plotter go to the workspace view model's OnMapClicked, not to this layer.
    /// </summary>
    public SidescanLayer(TrackViewModel trackViewModel)
    {
        TrackViewModel = trackViewModel;
        VisualProvider = new GeoPlotter(this);
        VisualProvider.ContextMenuGenerator = new SealedForwarder(this, VisualProvider.SelectionManager);
        _waypointManager = new SidescanVisual();
        _waypointLayer = new WaypointLayer(TrackWorkspace.Instance.WaypointCollectionViewModel);
        _waypointManager.AddWaypointCollectionPlotter(100, _waypointLayer);
        VisualProvider.AddSurveyItemPlottable(100, _waypointManager);

        VisualProvider.GeoPlotterVisualPinDropped += TrackWorkspace.Instance.WaypointCollectionViewModel.OnMapClicked;
    }

    public TrackViewModel TrackViewModel
    {
        get { return _trackViewModel; }
        private set { _trackViewModel = value; }
    }

    /// <summary>
    /// Each setter raises PropertyChanged and redraws, so one call can request up to nine redraws;
    /// SlantRangeCorrect and ShowBoatPosition act only when their value changes. LimitSwath is
    /// stored into ShowBoatPosition, and the palette is looked up by identifier for the side-scan
    /// channel.
    /// </summary>
    public void ApplyDisplaySettings(MapDisplaySettings settings)
    {
        Contrast = settings.SonarSettings.Contrast;
        Brightness = settings.SonarSettings.Brightness;
        SelectedPalette =
            PaletteServer.Instance.palette_for_identifier(settings.SonarSettings.PaletteIdentifier,
                eSonarChannel.SportSidescan);
        AGInfluence = settings.SonarSettings.AutoGain;
        SlantRangeCorrect = settings.SlantRangeCorrect;
        DisplayMode = settings.SidescanDisplayMode;
        ShowBoatPosition = settings.LimitSwath;
        NoiseReduction = settings.SonarSettings.NoiseReduction;
        NoiseReductionPasses = settings.SonarSettings.NoiseReductionPasses;
    }

    /// <summary>
    /// Reverses ApplyDisplaySettings. Opacity, Gamma and LatencyMS are not captured, and
    /// SelectedPalette must be non-null because its Identifier is read.
    /// </summary>
    public MapDisplaySettings CaptureDisplaySettings()
    {
        return new MapDisplaySettings()
        {
            SonarSettings = new SonarChannelSettings()
            {
                Contrast = Contrast,
                Brightness = Brightness,
                PaletteIdentifier = SelectedPalette.Identifier,
                AutoGain = AGInfluence,
                NoiseReduction = NoiseReduction,
                NoiseReductionPasses = NoiseReductionPasses,
            },
            SlantRangeCorrect = SlantRangeCorrect,
            SidescanDisplayMode = DisplayMode,
            LimitSwath = ShowBoatPosition
        };
    }

    /// <summary>
    /// Sends one item-changed notification for the track visual and one for the boat. Before
    /// ClearVisualComponents has built them, both fields are still null and are passed as null.
    /// </summary>
    private void TriggerFullRedraw()
    {
        if (VisualComponentItemChangedEvent != null)
        {
            VisualComponentItemChangedEvent(this, new AssetsChangedEventArgs(_trackVisual));
            VisualComponentItemChangedEvent(this, new AssetsChangedEventArgs(_boat));
        }
    }

    /// <summary>
    /// Like the settings below, this forwards to the mosaic view model, then notifies and redraws.
    /// </summary>
    public float AGInfluence
    {
        get { return TrackViewModel.SidescanMosaicViewModel.AGInfluence; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.AGInfluence = value;
            RaisePropertyChanged("AGInfluence");
            TriggerFullRedraw();
        }
    }

    public float Opacity
    {
        get { return TrackViewModel.SidescanMosaicViewModel.Opacity; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.Opacity = value;
            RaisePropertyChanged("Opacity");
            TriggerFullRedraw();
        }
    }

    public float Gamma
    {
        get { return TrackViewModel.SidescanMosaicViewModel.Gamma; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.Gamma = value;
            RaisePropertyChanged("Gamma");
            TriggerFullRedraw();
        }
    }

    public float Contrast
    {
        get { return TrackViewModel.SidescanMosaicViewModel.Contrast; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.Contrast = value;
            RaisePropertyChanged("Contrast");
            TriggerFullRedraw();
        }
    }

    public float Brightness
    {
        get { return TrackViewModel.SidescanMosaicViewModel.Brightness; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.Brightness = value;
            RaisePropertyChanged("Brightness");
            TriggerFullRedraw();
        }
    }

    public Palette SelectedPalette
    {
        get { return TrackViewModel.SidescanMosaicViewModel.SelectedPalette; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.SelectedPalette = value;
            RaisePropertyChanged("SelectedPalette");
            TriggerFullRedraw();
        }
    }

    public List<Palette> Palettes
    {
        get { return PaletteServer.Instance.Palettes; }
    }

    public int LatencyMS
    {
        get { return TrackViewModel.SidescanMosaicViewModel.LatencyMS; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.LatencyMS = value;
            RaisePropertyChanged("LatencyMS");
            TriggerFullRedraw();
        }
    }

    public eSidescanDisplayMode DisplayMode
    {
        get { return TrackViewModel.SidescanMosaicViewModel.SidescanDisplayMode; }
        set
        {
            TrackViewModel.SidescanMosaicViewModel.SidescanDisplayMode = value;
            RaisePropertyChanged("DisplayMode");
            TriggerFullRedraw();
        }
    }

    public bool SlantRangeCorrect
    {
        get { return TrackViewModel.SidescanMosaicViewModel.SlantRangeCorrect; }
        set
        {
            // Skips the notification and redraw when the value is unchanged.
            if (value != TrackViewModel.SidescanMosaicViewModel.SlantRangeCorrect)
            {
                TrackViewModel.SidescanMosaicViewModel.SlantRangeCorrect = value;
                RaisePropertyChanged("SlantRangeCorrect");
                TriggerFullRedraw();
            }
        }
    }

    public bool ShowBoatPosition
    {
        get { return _showBoatPosition; }
        set
        {
            // The position is recalculated before the redraw so the marker uses the current sonar
            // time; the plotter pin moves only while this is true.
            if (value != _showBoatPosition)
            {
                _showBoatPosition = value;
                RaisePropertyChanged("ShowBoatPosition");
                updateBoatPosition();
                TriggerFullRedraw();
            }
        }
    }

    /// <summary>
    /// Always true: this layer always reports an extent.
    /// </summary>
    public Boolean ExtentProvider { get { return true; } }

    /// <summary>
    /// Builds the track visual and boat marker only when the track has at least two points,
    /// announcing each one separately. Each qualifying call appends a new pair without removing
    /// earlier entries, so calling it twice leaves four components.
    /// </summary>
    public void ClearVisualComponents()
    {
        if (TrackViewModel.TrackPoints.Count > 1)
        {
            if (_visualComponents == null)
            {
                _visualComponents = new List<MercatorVisualBase>();
            }
            _trackVisual = new SidescanVisualItem(this, TrackViewModel.SidescanMosaicViewModel);
            _visualComponents.Add(_trackVisual);
            if (VisualComponentsChangedEvent != null)
            {
                VisualComponentsChangedEvent(this, new ComponentInfo(_trackVisual, null));
            }

            _boat = new BoatMarker(this);
            _visualComponents.Add(_boat);
            if (VisualComponentsChangedEvent != null)
            {
                VisualComponentsChangedEvent(this, new ComponentInfo(_boat, null));
            }
        }
    }

    /// <summary>
    /// Zero before any components have been built.
    /// </summary>
    public int VisualComponentCount
    {
        get
        {
            if (_visualComponents != null)
            {
                return _visualComponents.Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// An index at or past the end throws here; a negative index reaches the list indexer, which
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public MercatorVisualBase GetVisualComponent(int n)
    {
        if (_visualComponents == null || n >= _visualComponents.Count)
        {
            throw new Exception("Requested visual component is not available");
        }
        return _visualComponents[n];
    }

    /// <summary>
    /// These are delegate properties, not events: assigning one replaces any handler set before.
    /// </summary>
    public ItemChangedHandler VisualComponentItemChangedEvent
    { get { return _eventVisualItemChange; } set { _eventVisualItemChange = value; } }
    public ComponentsChangedHandler VisualComponentsChangedEvent
    { get { return _eventVisualItemsChange; } set { _eventVisualItemsChange = value; } }
    public Boolean HasSidescan { get { return TrackViewModel.SidescanMosaicViewModel.HasSidescan; } }
    /// <summary>
    /// Uses the mosaic's extent when side-scan data exists, otherwise the primary track's extent.
    /// </summary>
    public GeographicExtent Extent
    {
        get
        {
            if (TrackViewModel.SidescanMosaicViewModel.HasSidescan)
            {
                return TrackViewModel.SidescanMosaicViewModel.Extent;
            }
            else
            {
                return TrackViewModel.Track.PrimaryTrack.Extent;
            }
        }
    }

    public GeoPlotter VisualProvider
    {
        get { return _visualProvider; }
        set { _visualProvider = value; }
    }

    /// <summary>
    /// Setting this alone does not move the boat; SetSonarTime also updates the position and
    /// redraws.
    /// </summary>
    public double sonar_time
    {
        get { return _sonarTime; }
        set { _sonarTime = value; }
    }

    public GPSCoordinate BoatPosition
    {
        get { return _boatPosition; }
        private set { _boatPosition = value; }
    }

    public float BoatHeading
    {
        get { return _boatHeading; }
        private set { _boatHeading = value; }
    }

    /// <summary>
    /// The sonar time is truncated before lookup, e.g. 12.9 s becomes 12. Position and heading are
    /// always computed; only the pin move depends on ShowBoatPosition.
    /// </summary>
    private void updateBoatPosition()
    {
        BoatPosition = TrackViewModel.Track.PrimaryTrack.track_metrics.position_at_time((int)sonar_time, true);
        BoatHeading = (float)TrackViewModel.Track.PrimaryTrack.track_metrics.bearing_at_time((int)sonar_time);
        if (ShowBoatPosition)
        { VisualProvider.SetPinPosition(BoatPosition.Latitude, BoatPosition.Longitude); }
    }

    /// <summary>
    /// The position must be updated before the redraw so the marker is drawn at the new time.
    /// </summary>
    public void SetSonarTime(double seconds)
    {
        sonar_time = seconds;
        updateBoatPosition();
        TriggerFullRedraw();
    }

    /// <summary>
    /// Offers the same menu as the workspace's waypoint collection view model.
    /// </summary>
    public IEnumerable<object> BuildContextMenuItems(ContextMenu menu, GPSCoordinate coord)
    {
        return TrackWorkspace.Instance.WaypointCollectionViewModel.BuildContextMenuItems(menu, coord);
    }

    /// <summary>
    /// Unlike most settings here, kept on this layer rather than on the mosaic view model; it still
    /// triggers a redraw.
    /// </summary>
    public bool NoiseReduction
    {
        get { return _NoiseReduction; }
        set
        {
            _NoiseReduction = value;
            RaisePropertyChanged("NoiseReduction");
            TriggerFullRedraw();
        }
    }

    public GalteZo.SonarViewer.eNoiseReduction NoiseReductionPasses
    {
        get { return _NoiseReductionPasses; }
        set
        {
            _NoiseReductionPasses = value;
            RaisePropertyChanged("NoiseReductionPasses");
            TriggerFullRedraw();
        }
    }
}
