/*
 * SidescanLayer passes sonar display settings to the track's mosaic view model. It registers a
 * waypoint plotter on its GeoPlotter and sends pin drops and context menus to the workspace's
 * waypoint collection view model. Each sidescan setting change raises PropertyChanged and then asks
 * listeners to redraw the track visual and boat marker, which exist only after ClearVisualComponents
 * has run on a track with at least two points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.ViewModels;
using GalteZo.UserSettings;
using Views;

/// <summary>
/// Side-scan map layer: its display settings live on the track's SidescanMosaicViewModel, and it
/// supplies the track visual and boat marker to a GeoPlotter.
/// </summary>
public sealed class SidescanLayer : ObservableBase, IVisualComponentNotifier, IGeoVisualLayer,
    IVisualProviderHost, IMenuItemProvider, INotifyPropertyChanged
{
    private TrackViewModel _trackViewModel;
    /// <summary>
    /// Holds the SurveyItemPlottable that carries the waypoint layer's pins, added to VisualProvider at 100.
    /// </summary>
    private SurveyItemPlottable _waypointPlottable;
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
        VisualProvider.ContextMenuGenerator = new MapContextMenuBuilder(this, VisualProvider.SelectionManager);
        _waypointPlottable = new SurveyItemPlottable();
        _waypointLayer = new WaypointLayer(TrackWorkspace.Instance.WaypointCollectionViewModel);
        _waypointPlottable.AddWaypointCollectionPlotter(100, _waypointLayer);
        VisualProvider.AddSurveyItemPlottable(100, _waypointPlottable);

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
