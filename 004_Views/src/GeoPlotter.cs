/*
 * The map: draws the web map tiles of the visible extent, a layer's visuals (the track and its mosaic,
 * the boat), the map elements of the survey items (waypoint pins) and a position pin through one
 * MapProjector. Tiles come through one MapTileProvider for the whole program and a MapTileLoader that keeps them in a tile cache.
 * The mouse pans (drag), zooms (wheel), selects, hovers and drags pins, drops pins in the drop-pin tool, measures with the
 * ruler tool (a RulerVisual layer), and opens the
 * context menu that the ContextMenuGenerator builds for the clicked position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.Core.Geo;
using Views;

/// <summary>
/// Visual children are rebuilt on every Redraw in a fixed back-to-front order: tiles, layer and
/// ruler visuals, survey item elements, then the position pin.
/// </summary>
public sealed class GeoPlotter : FrameworkElement
{
    private readonly IGeoVisualLayer _layer;
    private readonly MapProjector _projector = new MapProjector();
    private readonly VisualCollection _children;
    /// <summary>
    /// Holds the visuals reported by both the layer and the ruler, in the order they were added, so
    /// ruler visuals are drawn above earlier layer visuals.
    /// </summary>
    private readonly List<MercatorVisualBase> _components = new List<MercatorVisualBase>();
    private readonly List<SurveyItemPlottable> _surveyItems = new List<SurveyItemPlottable>();
    private readonly DrawingVisual _pin = new DrawingVisual();
    private readonly DrawingVisual _tileLayer = new DrawingVisual();
    /// <summary>
    /// Brushes are kept by tile URI across views, so a tile seen before reuses its brush instead of
    /// getting a new one.
    /// </summary>
    private readonly Dictionary<string, TileBrush> _tiles = new Dictionary<string, TileBrush>();
    private List<TileBrush> _shownTiles = new List<TileBrush>();
    /// <summary>
    /// Static, so all GeoPlotter instances share one provider and one tile cache file; it is
    /// created on the first DrawTiles call.
    /// </summary>
    private static MapTileProvider _tileProvider;
    private readonly RulerVisual _ruler = new RulerVisual();
    /// <summary>
    /// Set only while a ruler gesture is in progress; it holds the geographic start point.
    /// </summary>
    private Point? _rulerFrom;
    /// <summary>
    /// The visible rectangle for which _shownTiles was last requested; tiles are fetched again only
    /// when it changes.
    /// </summary>
    private Rect _tilesFor;
    private GPSCoordinate _pinPosition;
    /// <summary>
    /// _shown keeps OnLoaded from running twice. _zoomed makes the view zoom to the layer extent
    /// only once, so later extent changes do not move the view.
    /// </summary>
    private bool _shown, _zoomed;
    /// <summary>
    /// Set only while panning; it holds the screen point of the last mouse move.
    /// </summary>
    private Point? _panFrom;
    private MapElement _dragged, _hovered;
    /// <summary>
    /// A geographic point, with X as longitude and Y as latitude, like every other point returned
    /// by ScreenToGeo here.
    /// </summary>
    private Point _dragStart;

    /// <summary>
    /// The layer's and the ruler's component events both go to OnComponentsChanged, so one list
    /// collects both sets of visuals. Item changes only trigger a redraw.
    /// </summary>
    public GeoPlotter(IGeoVisualLayer layer)
    {
        _layer = layer;
        _children = new VisualCollection(this);
        ClipToBounds = true;
        Focusable = true;
        layer.VisualComponentsChangedEvent += OnComponentsChanged;
        layer.VisualComponentItemChangedEvent += (sender, e) => Redraw();
        _ruler.VisualComponentsChangedEvent += OnComponentsChanged;
        _ruler.VisualComponentItemChangedEvent += (sender, e) => Redraw();
        Loaded += OnLoaded;
    }

    public AssetContextMenuBuilder ContextMenuGenerator { get; set; }

    public AssetSelectionManager SelectionManager { get; } = new AssetSelectionManager();

    /// <summary>
    /// A pin was dropped at a position (drop-pin tool).
    /// </summary>
    public event PinDroppedHandler GeoPlotterVisualPinDropped;

    public event DragHandler GeoPlotterVisualMouseDown;

    public DragHandler GeoPlotterVisualMouseUp;

    /// <summary>
    /// Adds the map elements of a survey item, drawn above the layer's visuals, lower priorities first.
    /// </summary>
    public void AddSurveyItemPlottable(int priority, SurveyItemPlottable surveyItem)
    {
        // Items are drawn in the order they are added, and each change that an item reports
        // redraws the whole map.
        _surveyItems.Add(surveyItem);
        surveyItem.Changed += (sender, e) => Redraw();
        Redraw();
    }

    /// <summary>
    /// Shows the position pin there.
    /// </summary>
    public void SetPinPosition(double latitude, double longitude)
    {
        // Latitude and longitude are stored as given; a position that GeoToScreen cannot map is
        // simply not drawn.
        _pinPosition = new GPSCoordinate(latitude, longitude);
        Redraw();
    }

    public void CenterOn(double latitude, double longitude)
    {
        _projector.CenterOn(latitude, longitude);
        Redraw();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_shown)
            return;
        _shown = true;
        // This asks the layer to report its visuals again through OnComponentsChanged. With the
        // extent layer, an existing box comes back as added and fills _components.
        _layer.ClearVisualComponents();
        Redraw();
    }

    private void OnComponentsChanged(object sender, ComponentInfo e)
    {
        foreach (MercatorVisualBase removed in e.Removed)
            _components.Remove(removed);
        _components.AddRange(e.Added);
        Redraw();
    }

    private IEnumerable<MapElement> Elements()
    {
        // Each item's elements are copied with ToList, so Redraw and HitTest iterate snapshots.
        // Elements come in draw order, with later items on top.
        return _surveyItems.SelectMany(s => s.Elements.ToList()).Cast<MapElement>();
    }

    /// <summary>
    /// Draws everything again for the current view.
    /// </summary>
    public void Redraw()
    {
        // Nothing is drawn before layout gives a size; OnRenderSizeChanged calls Redraw again once
        // one exists.
        if (ActualWidth <= 0 || ActualHeight <= 0)
            return;
        _projector.RenderSize = new Size(ActualWidth, ActualHeight);
        // The projector needs RenderSize before zooming, which is why the zoom to extent comes
        // after the size is set.
        if (!_zoomed && _layer.Extent != null)
        {
            _projector.ZoomToExtent(_layer.Extent);
            _zoomed = true;
        }
        _children.Clear();
        DrawTiles();
        _children.Add(_tileLayer);
        foreach (MercatorVisualBase component in _components)
        {
            component.Draw(_projector);
            _children.Add(component);
        }
        foreach (MapElement element in Elements())
        {
            element.Draw(_projector);
            _children.Add(element);
        }
        using (DrawingContext dc = _pin.RenderOpen())
        {
            // GeoToScreen takes longitude first. The pin visual is added even when empty, so a pin
            // without a position draws nothing.
            Point? at = _pinPosition == null ? null : _projector.GeoToScreen(_pinPosition.Longitude, _pinPosition.Latitude);
            if (at != null)
                dc.DrawEllipse(Brushes.OrangeRed, new Pen(Brushes.White, 2), at.Value, 6, 6);
        }
        _children.Add(_pin);
    }

    /// <summary>
    /// Asks for the tiles of the visible extent when the view has changed, and draws each tile's
    /// brush over the tile's extent.
    /// </summary>
    private void DrawTiles()
    {
        if (_tileProvider == null)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GalteZo");
            _tileProvider = new MapTileProvider(new MapTileLoader(new MapQuestOsmTileSource(), new FileDbObjectCache("tiles", folder)));
        }
        var extent = _projector.GetVisibleExtent();
        var view = new Rect(extent.MinLongitude, extent.MinLatitude, extent.Width, extent.Height);
        // Tiles are re-requested only when the view rectangle changed and has a positive width.
        // Otherwise the previous brushes are simply drawn again at the new screen positions.
        if (view != _tilesFor && extent.Width > 0)
        {
            _tilesFor = view;
            _shownTiles = new List<TileBrush>();
            foreach (MapTile tile in _tileProvider.GetTiles(extent, _projector.RenderSize))
            {
                if (!_tiles.TryGetValue(tile.Uri.ToString(), out TileBrush brush))
                    _tiles[tile.Uri.ToString()] = brush = new TileBrush(tile);
                _shownTiles.Add(brush);
            }
            _tileProvider.RequestTiles(_shownTiles.Select(b => b.Tile).ToList());
        }
        using (DrawingContext dc = _tileLayer.RenderOpen())
        {
            foreach (TileBrush brush in _shownTiles)
            {
                var tileExtent = brush.Tile.Extent;
                // The top-left corner uses the maximum latitude because latitude grows upward
                // while screen y grows downward. The Rect is built from the two corners.
                Point? topLeft = _projector.GeoToScreen(tileExtent.MinLongitude, tileExtent.MaxLatitude);
                Point? bottomRight = _projector.GeoToScreen(tileExtent.MaxLongitude, tileExtent.MinLatitude);
                if (topLeft != null && bottomRight != null)
                    dc.DrawRectangle(brush.GetBrush(), null, new Rect(topLeft.Value, bottomRight.Value));
            }
        }
    }

    protected override int VisualChildrenCount => _children.Count;

    protected override Visual GetVisualChild(int index) => _children[index];

    protected override void OnRender(DrawingContext dc)
    {
        // a background that takes the mouse everywhere
        dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        Redraw();
    }

    private MapElement HitTest(Point screen)
    {
        Point? geo = _projector.ScreenToGeo(screen);
        // Elements are searched in reverse, so the element drawn last, on top, wins when pins
        // overlap.
        return geo == null ? null : Elements().Reverse().FirstOrDefault(e => e.HitTest(geo.Value) != null);
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        // Each wheel notch scales the view by 1.25 or by 0.8 around the cursor, and 1.25 × 0.8 =
        // 1, so one notch in and one out restore the scale.
        _projector.ZoomAt(e.GetPosition(this), e.Delta > 0 ? 1.25 : 0.8);
        Redraw();
        e.Handled = true;
    }

    /// <summary>
    /// A hit element is handled first, even in the drop-pin or ruler tool. Then come the drop-pin
    /// tool and the ruler tool, and otherwise the click clears the selection and starts a pan. The
    /// mouse is captured so that moves and the release outside the control still arrive here.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        Focus();
        Point position = e.GetPosition(this);
        Point? geo = _projector.ScreenToGeo(position);
        GeoPlotterVisualMouseDown?.Invoke(this, new SampleEventArgs { IsValid = geo != null });
        MapElement hit = HitTest(position);
        if (hit != null)
        {
            SelectionManager.SelectAsset(hit.Asset, false);
            if (hit.IsDraggable && geo != null)
            {
                _dragged = hit;
                _dragStart = geo.Value;
                hit.OnDragStarted();
            }
        }
        else if (TrackWorkspace.Instance.VisualPlotterMouseMode == MapTool.DropPin && geo != null)
        {
            // Latitude is passed first as geo.Y and longitude second as geo.X.
            GeoPlotterVisualPinDropped?.Invoke(this, new PinDroppedEventArgs(geo.Value.Y, geo.Value.X));
        }
        else if (TrackWorkspace.Instance.VisualPlotterMouseMode == MapTool.Ruler && geo != null)
        {
            _rulerFrom = geo;
            _ruler.UpdateEndpoints(geo, null);
        }
        else
        {
            SelectionManager.SelectAsset(null, false);
            _panFrom = position;
        }
        CaptureMouse();
        Redraw();
        e.Handled = true;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Point position = e.GetPosition(this);
        Point? geo = _projector.ScreenToGeo(position);
        if (geo != null)
            TrackWorkspace.Instance.SetMouseGpsCoordinate(new GPSCoordinate(geo.Value.Y, geo.Value.X));
        if (_dragged != null && geo != null)
        {
            // The offset is measured from the drag start, not from the last move, so a drag from
            // (10, 50) to (10.2, 50.1) reports (0.2, 0.1).
            _dragged.OnDragMoved(new Point(geo.Value.X - _dragStart.X, geo.Value.Y - _dragStart.Y));
            Redraw();
        }
        else if (_rulerFrom != null && geo != null)
        {
            _ruler.UpdateEndpoints(_rulerFrom, geo);
        }
        else if (_panFrom != null)
        {
            // Each move pans by the screen change since the previous move, then resets the start,
            // so a move from (100,100) to (110,95) pans by (10,-5).
            _projector.Pan(position - _panFrom.Value);
            _panFrom = position;
            Redraw();
        }
        else
        {
            // Hover is tracked only when no gesture is active. The previous element gets back
            // Selected or Normal, and the new one is highlighted only if it allows mouse-over and
            // is not selected.
            MapElement hit = HitTest(position);
            if (hit != _hovered)
            {
                if (_hovered != null)
                    _hovered.DisplayMode = _hovered.Asset.IsSelected ? Asset.WaypointDisplayState.Selected : Asset.WaypointDisplayState.Normal;
                if (hit != null && hit.Asset.CanMouseOver && !hit.Asset.IsSelected)
                    hit.DisplayMode = Asset.WaypointDisplayState.Hover;
                _hovered = hit;
                Redraw();
            }
        }
    }

    /// <summary>
    /// The release ends any drag, pan or ruler gesture, clears all three states whichever was
    /// active, and frees the mouse capture.
    /// </summary>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        GeoPlotterVisualMouseUp?.Invoke(this, new SampleEventArgs { IsValid = _projector.ScreenToGeo(e.GetPosition(this)) != null });
        if (_dragged != null)
        {
            _dragged.OnDragCompleted();
            _dragged = null;
        }
        _panFrom = null;
        _rulerFrom = null;
        ReleaseMouseCapture();
        Redraw();
    }

    protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
    {
        Point? geo = _projector.ScreenToGeo(e.GetPosition(this));
        if (geo != null && ContextMenuGenerator != null)
        {
            // The builder may return null, in which case no menu opens; the event is marked
            // handled either way.
            var menu = ContextMenuGenerator.BuildContextMenu(new GPSCoordinate(geo.Value.Y, geo.Value.X));
            if (menu != null)
            {
                menu.PlacementTarget = this;
                menu.IsOpen = true;
            }
        }
        e.Handled = true;
    }
}
