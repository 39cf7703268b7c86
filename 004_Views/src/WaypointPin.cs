/*
 * Renders one waypoint as a pin symbol on the map and lets the user drag it. The pin can also show
 * a bold name bar, or a larger card with the name and coordinates while it is selected or dragged.
 * OnRender turns the waypoint's geographic position into a pixel-centred screen point and picks
 * what to draw from DisplayMode. It also stores the icon's screen rectangle back in geographic
 * units so HitTest can answer later. Dragging runs OnDragStarted, OnDragMoved and OnDragCompleted
 * in that order: the start records the original longitude and latitude, each move adds an offset
 * to it, and completion pushes an undo action holding the original position. Name text and its
 * glyph run are cached until the name changes, while the coordinate text is rebuilt on every use.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.ViewModels;
using LorroZo.Models;
using LorroZo.Core.Geo;


/// \brief Visual representation of a waypoint on the main display.
/// Handles rendering of the waypoint pin, label, and interaction behavior.
/// Supports drag operations and coordinates with undo/redo through UndoManager.
public sealed class WaypointPin : MapElement {
    
    // Static resources
    private static System.Windows.Media.Brush HighlightBackground;
    private static System.Windows.Media.Brush NormalBackground;
    private static System.Windows.Media.Pen NormalBorder;
    private static System.Windows.Media.Pen HighlightBorder;
    
    // Instance fields
    private PinSymbol symbol;
    private WaypointViewModel waypoint;
    /// <summary>
    /// Holds longitude as X and latitude as Y from when the current drag began. It is null when no
    /// drag is active or when waypoints were locked at drag start, and then OnDragMoved does
    /// nothing.
    /// </summary>
    private Nullable<System.Windows.Point> dragOrigin;
    /// <summary>
    /// Built lazily and cleared by OnRender whenever the waypoint name differs from renderedName.
    /// </summary>
    private System.Windows.Media.FormattedText nameText;
    private System.Windows.Media.GlyphRun nameGlyphRun;
    private System.Windows.Media.FormattedText boldNameText;
    /// <summary>
    /// Holds the geographic rectangle covered by the icon as last drawn. It is null until a render
    /// reaches the drawing branches, so HitTest misses until then.
    /// </summary>
    private LorroZo.Models.GeographicExtent hitExtent;
    /// <summary>
    /// Holds the name the cached text was built from, compared with the current name on each
    /// render.
    /// </summary>
    private string renderedName;
    
    /// \brief Static constructor initializes shared brushes and pens.
    static WaypointPin() {
        // Create semi-transparent white background for pin
        NormalBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        NormalBackground.Opacity = 0.85;
        // Freezing makes the brush read-only, so one instance can be shared by the drawings of
        // every pin.
        NormalBackground.Freeze();
        
        // Dark gray border for normal state
        NormalBorder = new System.Windows.Media.Pen(System.Windows.Media.Brushes.DarkGray, 1);
        NormalBorder.Freeze();
        
        // Gray border for highlighted states
        HighlightBorder = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1);
        HighlightBorder.Freeze();
        
        // Pink background for highlighted pin
        HighlightBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Pink);
        HighlightBackground.Opacity = 0.85;
        HighlightBackground.Freeze();
    }
    
    /// \brief Initializes a new waypoint visual element.
    /// Sets up the visual representation and configures interaction capabilities.
    public WaypointPin(WaypointAsset asset) : 
            base(asset) {
        SetDraggable(true);
        Waypoint(asset.Waypoint);
        // Created here so it is non-null before the first render; OnRender recreates it each time.
        symbol = PinSymbolFactory.Create(Waypoint().WaypointCollectionViewModel.Model.ColourID, Waypoint().Model.Symbol);
    }
    
    /// \brief Gets the waypoint view model associated with this visual element.
    public WaypointViewModel Waypoint() {
        return waypoint;
    }
    
    /// \brief Sets the waypoint view model for this visual element.
    public void Waypoint(WaypointViewModel value) {
        waypoint = value;
    }
    
    /// \brief Moves the waypoint by the given offset from the position where dragging started.
    public override void OnDragMoved(Point offset) {
        if (dragOrigin.HasValue) {
            // Each call expects the total offset since the drag began, in geographic units,
            // applied to the origin rather than to the last position. Example: origin longitude
            // 10, latitude 50 and offset (0.2, -0.1) give longitude 10.2 and latitude 49.9.
            Waypoint().Latitude = dragOrigin.Value.Y + offset.Y;
            Waypoint().Longitude = dragOrigin.Value.X + offset.X;
        }
    }
    
    /// \brief Records the waypoint position when a drag begins, unless waypoints are locked.
    public override void OnDragStarted() {
        if (!Waypoint().WaypointCollectionViewModel.LockWaypoints) {
            // Stores longitude as X and latitude as Y, which is how OnDragMoved and the undo
            // action read the point.
            dragOrigin = new Nullable<System.Windows.Point>(new System.Windows.Point(Waypoint().Model.Longitude, Waypoint().Model.Latitude));
        }
        base.OnDragStarted();
    }
    
    /// \brief Registers the completed move with the undo manager.
    public override void OnDragCompleted() {
        if (dragOrigin.HasValue && !Waypoint().WaypointCollectionViewModel.LockWaypoints) {
            // The action receives the pre-drag longitude and latitude; by now the waypoint already
            // holds its new position from OnDragMoved.
            Waypoint().WaypointCollectionViewModel.UndoManager.Push(new MoveWaypointAction(Waypoint().WaypointCollectionViewModel, Waypoint(), dragOrigin.Value.X, dragOrigin.Value.Y));
        }
        // Clearing the origin makes any later move events leave the waypoint alone.
        dragOrigin = default(Nullable<System.Windows.Point>);
        base.OnDragCompleted();
    }
    
    /// \brief Hit test against the geographic area covered by the last rendered pin.
    public override Asset HitTest(System.Windows.Point location) {
        // Reads the point as geographic, with X as longitude and Y as latitude. Only points inside
        // the last drawn icon reach the base test; everything else, including any point before the
        // first render, returns null.
        if (hitExtent != null && hitExtent.Contains(new LorroZo.Core.Geo.GPSCoordinate(location.Y, location.X))) {
            return base.HitTest(location);
        }
        return null;
    }
    
    /// \brief Display state of the pin.
    /// Only actual changes are passed on to the base class.
    public override Asset.WaypointDisplayState DisplayMode {
        get {
            return base.DisplayMode;
        }
        set {
            if (value != base.DisplayMode) {
                base.DisplayMode = value;
            }
        }
    }
    
    /// \brief Creates formatted text for geographic coordinates display.
    /// Formats latitude/longitude as text shown below the waypoint name.
    private System.Windows.Media.FormattedText CreateCoordinateText() {
        // Built fresh on every call rather than cached, so the shown coordinates follow the
        // waypoint while it is dragged.
        return new System.Windows.Media.FormattedText(string.Format(ResourceStringLoader.GetString(535848986), Waypoint().LatitudeLongitude), System.Globalization.CultureInfo.GetCultureInfo(ResourceStringLoader.GetString(535849918)), System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(ResourceStringLoader.GetString(535848960)), 10, System.Windows.Media.Brushes.Black);
    }
    
    /// \brief Gets or creates formatted text for the waypoint name in normal font weight.
    private System.Windows.Media.FormattedText GetNameText() {
        // Stays cached until OnRender clears it on a name change; here it is used only for its
        // Extent when placing the coordinate line.
        if ((this.nameText == null)) {
            this.nameText = new System.Windows.Media.FormattedText(Waypoint().Name, System.Globalization.CultureInfo.GetCultureInfo(ResourceStringLoader.GetString(535849918)), System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily(ResourceStringLoader.GetString(535849890)), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal), 14, System.Windows.Media.Brushes.Black);
        }
        return this.nameText;
    }
    
    /// \brief Gets or creates a glyph run for bold waypoint name rendering.
    /// Provides high-performance text rendering for bold labels.
    private System.Windows.Media.GlyphRun GetNameGlyphRun() {
        // Returns null when the name is null or empty, and DrawLabel then draws no text. A run
        // built once is reused until OnRender resets it.
        if (((this.nameGlyphRun == null) 
                    && ((Waypoint().Name != null) 
                    && (Waypoint().Name.Length > 0)))) {
            System.Windows.Media.Typeface typeface = new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily(ResourceStringLoader.GetString(535849890)), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal);
            int i;
            string name;
            System.Windows.Media.GlyphTypeface glyphTypeface;
            // Character-to-glyph mapping needs a glyph typeface, so without one the label cannot
            // be built and the method throws.
            if ((typeface.TryGetGlyphTypeface(out glyphTypeface) == false)) {
                throw new System.InvalidOperationException(ResourceStringLoader.GetString(535849010));
            }
            name = Waypoint().Name;
            ushort glyphIndex;
            double fontSize = 14;
            ushort[] glyphIndices = new ushort[name.Length];
            double[] advanceWidths = new double[name.Length];
            double totalWidth = 0;
            double calc;
            for (i = 0; (i < name.Length); i = (i + 1)) {
                // Each character starts as the '?' glyph. If the font has no entry for the
                // character, the dictionary lookup throws and the catch keeps '?' as the
                // substitute.
                glyphIndex = glyphTypeface.CharacterToGlyphMap[(int)'?'];
                try {
                    glyphIndex = glyphTypeface.CharacterToGlyphMap[((int)(name[i]))];
                }
                catch (System.Exception ) {
                }
                glyphIndices[i] = glyphIndex;
                // Glyph advance widths are given per unit of font size, so multiplying by 14 gives
                // device-independent pixels; for example, an advance of 0.6 becomes 8.4.
                calc = (glyphTypeface.AdvanceWidths[glyphIndex] * fontSize);
                advanceWidths[i] = calc;
                totalWidth = (totalWidth + calc);
            }
            // The baseline sits at the origin because DrawLabel positions the run with pushed
            // transforms.
            System.Windows.Point baselineLeft = new System.Windows.Point(0, 0);
            this.nameGlyphRun = new System.Windows.Media.GlyphRun(glyphTypeface, 0, false, fontSize, glyphIndices, baselineLeft, advanceWidths, null, null, null, null, null, null);
        }
        return this.nameGlyphRun;
    }
    
    /// \brief Gets or creates bold formatted text for waypoint name.
    /// Used for prominent display of waypoint names in pin rendering.
    private System.Windows.Media.FormattedText GetBoldNameText() {
        // Supplies both the label measurements and the text drawn on the Selected and Dragging
        // card.
        if ((this.boldNameText == null)) {
            this.boldNameText = new System.Windows.Media.FormattedText(Waypoint().Name, System.Globalization.CultureInfo.GetCultureInfo(ResourceStringLoader.GetString(535849918)), System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily(ResourceStringLoader.GetString(535849890)), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal), 14, System.Windows.Media.Brushes.Black);
        }
        return this.boldNameText;
    }
    
    /// \brief Calculates total height needed for waypoint pin with labels.
    /// Sums coordinate text height plus name text height for pin sizing.
    private double GetLabelHeight() {
        // Example: a bold name extent of 16 and a coordinate extent of 11 give 16 + 3 + 11 = 30,
        // where 3 is the gap between the two lines.
        return (CreateCoordinateText().Extent + (GetBoldNameText().Extent + 3));
    }
    
    /// \brief Calculates maximum width needed for waypoint pin labels.
    /// Finds the wider of coordinate text or name text for pin sizing.
    private double GetLabelWidth() {
        return System.Math.Max(CreateCoordinateText().Width, GetBoldNameText().Width);
    }
    
    /// \brief Gets the base icon size for waypoint pins.
    /// Large pins are 30px, small pins are 16px.
    private double GetIconSize(PinSize pinSize) {
        if ((pinSize == PinSize.Small)) {
            return 16;
        }
        return 30;
    }
    
    /// \brief Creates the pin icon rectangle positioned above waypoint center.
    /// Offsets icon vertically so pin tip points to actual coordinate location.
    private System.Windows.Rect GetIconRect(System.Windows.Point position, PinSize pinSize, System.Windows.Point anchorOffset) {
        // Example: a Large pin at screen point (100.5, 200.5) with no anchor offset gives a 30×30
        // rectangle at (100, 170), so its bottom-left corner sits on the waypoint pixel. A Center
        // offset of (-15, 15) moves it to (85, 185), centred on that pixel. The -0.5 removes the
        // half pixel that OnRender added.
        double iconSize = (pinSize == PinSize.Small ? 16 : 30);
        return new System.Windows.Rect(new System.Windows.Point(((position.X + (anchorOffset.X - 0.5)) 
                                + 0),
                                (((position.Y - iconSize) + (anchorOffset.Y - 0.5)) 
                                + 0)), new System.Windows.Size(iconSize, iconSize));
    }
    
    /// \brief Creates the outer pin rectangle with border padding.
    private System.Windows.Rect GetFrameRect(System.Windows.Point position, PinSize pinSize, System.Windows.Point anchorOffset) {
        // Adds 3 pixels on every side of the icon; a Small pin at (100, 200) with zero offset
        // yields a 22×22 rectangle at (97, 181).
        return new System.Windows.Rect(new System.Windows.Point(((position.X - 3) 
                                + anchorOffset.X),
                                (((position.Y - (this.GetIconSize(pinSize) + 3)) 
                                + anchorOffset.Y))), new System.Windows.Size((this.GetIconSize(pinSize) + (3 + 3)),
                                ((this.GetIconSize(pinSize) + (3 + 3)))));
    }
    
    /// \brief Creates the complete pin background rectangle including text labels.
    /// Calculates total pin size based on icon and text content dimensions.
    private System.Windows.Rect GetBackgroundRect(System.Windows.Point position, bool labelOnLeft, bool withLabel, PinSize pinSize, bool large, double labelWidth, PinSymbol.AnchorMode anchor) {
        System.Windows.Point offset;
        // Centre-anchored symbols shift left and down by half an icon, the same offset GetIconRect
        // receives, so the background stays around the icon.
        if ((anchor == PinSymbol.AnchorMode.Center)) {
            offset = new System.Windows.Point();
            offset.X = (-(this.GetIconSize(pinSize)) / 2);
            offset.Y = (this.GetIconSize(pinSize) / 2);
        }
        else {
            offset = new System.Windows.Point(0, 0);
        }
        if (withLabel) {
            PinSize iconSize = (large 
                        ? PinSize.Large 
                        : PinSize.Small);
            // The layout is padding, icon, padding, label, padding. A Large icon with label width
            // 80 gives 3+30+3+80+3 = 119 wide and 3+30+3 = 36 tall.
            double width = (3 
                        + (this.GetIconSize(iconSize) 
                        + (3 + (labelWidth + 3))));
            double left;
            double height = (3 
                        + (this.GetIconSize(iconSize) + 3));
            // A left-side label starts the rectangle label width plus 6 before the pin point,
            // which puts the icon at its right end. A right-side label starts it 3 before the pin.
            // Example: position X 100.5 and label width 80 give a left edge of 14.5 versus 97.5.
            if ((labelOnLeft == true)) {
                left = ((position.X - (3 + (3 + labelWidth))) 
                            + offset.X);
            }
            else {
                left = ((position.X - (3 + 0)) 
                            + offset.X);
            }
            double top = ((position.Y - (3 + this.GetIconSize(iconSize))) 
                        + offset.Y);
            return new System.Windows.Rect(new System.Windows.Point(left, 
                            top), new System.Windows.Size(width, height));
        }
        // Without a label, only the padded frame around the icon is returned.
        return this.GetFrameRect(position, pinSize, offset);
    }
    
    /// \brief Draws the waypoint name in bold on a rounded background beside the pin icon.
    private void DrawLabel(System.Windows.Point position, bool labelOnLeft, System.Windows.Media.DrawingContext context) {
        // Calculate label dimensions based on text content
        double nameWidth = this.GetBoldNameText().Width;
        // The bar always uses the Small icon height, 16+3+3 = 22, whatever the pin size. Its width
        // is 3 + 16 + 3 + name width + 6, plus 4 for Large pins. Example: a name width of 50 gives
        // 78, or 82 with Large pins.
        double barWidth = (3 
                    + (this.GetIconSize(PinSize.Small) 
                    + (3 + (nameWidth + (3 + 3)))));
        if ((Waypoint().WaypointCollectionViewModel.PinSize == PinSize.Large)) {
            barWidth = (barWidth + 4);
        }
        double barHeight = (this.GetIconSize(PinSize.Small) 
                    + (3 + 3));
        System.Windows.Media.Brush background;
        if ((this.DisplayMode == Asset.WaypointDisplayState.Normal)) {
            background = NormalBackground;
        }
        else {
            background = HighlightBackground;
        }
        System.Windows.Media.Pen border;
        if ((this.DisplayMode == Asset.WaypointDisplayState.Normal)) {
            border = NormalBorder;
        }
        else {
            border = HighlightBorder;
        }
        System.Windows.Point anchorOffset = new System.Windows.Point(0, 0);
        // For centre-anchored symbols the whole label moves half a small icon left and down; this
        // is the outermost of three pushed transforms.
        if ((this.symbol.GetAnchorMode() == PinSymbol.AnchorMode.Center)) {
            anchorOffset = new System.Windows.Point();
            anchorOffset.X = (-this.GetIconSize(PinSize.Small) / 2);
            anchorOffset.Y = this.GetIconSize(PinSize.Small) / 2;
        }
        context.PushTransform(new System.Windows.Media.TranslateTransform(anchorOffset.X, 
                        anchorOffset.Y));
        double offset;
        offset = 0;
        // With Large pins and the label on the left, the bar shifts 4 pixels further left so its
        // extra width extends away from the icon.
        if ((this.Waypoint().WaypointCollectionViewModel.PinSize == PinSize.Large)) {
            if ((labelOnLeft == true)) {
                offset = -4;
            }
        }
        // Sets the bar's top-left corner. Left-side labels start name width plus 6 before the pin
        // point, right-side labels 3 before it, and the top is 19 above the point (barHeight - 3).
        // Example: point (100.5, 200.5), name width 50, right side gives (97.5, 181.5).
        context.PushTransform(new System.Windows.Media.TranslateTransform(((offset + (labelOnLeft ? ((position.X - (3 
                                    + (nameWidth + 3))) 
                                    + 0) : (position.X - (3 + 0)))) 
                                    + 0), 
                    (position.Y - (barHeight - 3))));
        // The variable is reused for the text inset: Large pins with a right-side label move the
        // text 4 pixels right, matching the bar's extra 4 pixels.
        if (((this.Waypoint().WaypointCollectionViewModel.PinSize == PinSize.Large) 
                    && (labelOnLeft == false))) {
            offset = 4;
        }
        else {
            offset = (0 + 0);
        }
        context.DrawRoundedRectangle(background, border, new System.Windows.Rect(new System.Windows.Size(barWidth, 
                            barHeight)), 1, 1);
        // Sets the text inset inside the bar. It is 3 pixels for left-side labels, or 22 (past the
        // small icon) for right-side ones, plus half a pixel. The y value of 16.5 is the text
        // baseline, because the glyph run's baseline is at its origin.
        context.PushTransform(new System.Windows.Media.TranslateTransform(((offset + (labelOnLeft ? (3 + 0) : (3 
                            + (this.GetIconSize(PinSize.Small) 
                            + (3 + 0))))) 
                    + 0.5), ((barHeight - (3 + 3)) 
                    + 0.5)));
        if ((this.GetNameGlyphRun() != null)) {
            context.DrawGlyphRun(System.Windows.Media.Brushes.Black, this.GetNameGlyphRun());
        }
        // The three pops undo the text, bar and anchor transforms in reverse order. Without all
        // three, everything drawn after DrawLabel would be shifted.
        context.Pop();
        context.Pop();
        context.Pop();
    }
    
    /// \brief Main rendering method for waypoint pin display and labeling.
    /// Handles pin rendering, text labels, selection states, and lock indicators.
    public override void OnRender(Views.MapProjector projector) {
        // A name change invalidates all three cached text objects, so labels and measurements use
        // the new name.
        if ((Waypoint().Name != this.renderedName)) {
            this.renderedName = Waypoint().Name;
            this.nameText = null;
            this.boldNameText = null;
            this.nameGlyphRun = null;
        }
        Nullable<System.Windows.Point> screenPosition = projector.GeoToScreen(Waypoint().Model.Longitude, Waypoint().Model.Latitude);
        // A position the projector cannot map returns before any drawing is opened.
        if ((screenPosition.HasValue == false)) {
            return;
        }
        Nullable<System.Windows.Point> pixelCentre;
        System.Windows.Point point = screenPosition.Value;
        // Rounding and then adding half a pixel puts the point on a pixel centre, so 1-pixel
        // borders draw crisply; for example, (100.3, 200.7) becomes (100.5, 201.5).
        double pixelX = (System.Math.Round(point.X) + 0.5);
        point = screenPosition.Value;
        pixelCentre = new Nullable<System.Windows.Point>(new System.Windows.Point(pixelX, (System.Math.Round(point.Y) + 0.5)));
        System.Windows.Media.DrawingContext drawingContext = this.RenderOpen();
        try {
            // Out-of-view waypoints, and all waypoints when they are hidden, close the opened
            // context with nothing drawn, leaving this element empty.
            if ((projector.GetVisibleExtent().Contains(new LorroZo.Core.Geo.GPSCoordinate(Waypoint().Model.Latitude, Waypoint().Model.Longitude)) == false)) {
                drawingContext.Close();
                return ;
            }
            if ((Waypoint().WaypointCollectionViewModel.ShowWaypoints == false)) {
                drawingContext.Close();
                return ;
            }
            // Recreated on each render so a changed colour or symbol is picked up.
            symbol = PinSymbolFactory.Create(Waypoint().WaypointCollectionViewModel.Model.ColourID, Waypoint().Model.Symbol);
            PinSize pinSize = Waypoint().WaypointCollectionViewModel.PinSize;
            System.Windows.Point anchorOffset = new System.Windows.Point(0, 0);
            if ((symbol.GetAnchorMode() == PinSymbol.AnchorMode.Center)) {
                point = default(System.Windows.Point);
                point.X = (-this.GetIconSize(pinSize) / 2);
                point.Y = (this.GetIconSize(pinSize) / 2);
                anchorOffset = point;
            }
            // Waypoints east of the view's middle longitude get their label on the left, so the
            // label extends toward the centre of the view.
            double middleLongitude = ((projector.GetVisibleExtent().MinLongitude 
                        + projector.GetVisibleExtent().MaxLongitude) / 2);
            bool labelOnLeft = (Waypoint().Model.Longitude > middleLongitude);
            Nullable<System.Windows.Point> geo;
            System.Windows.Rect iconRect = this.GetIconRect(pixelCentre.Value, pinSize, anchorOffset);
            LorroZo.Models.GeographicExtent iconExtent = new LorroZo.Models.GeographicExtent();
            // The icon's screen corners are converted back to geographic coordinates. Bottom-left
            // is stored as the minimum longitude and latitude and top-right as the maximums,
            // giving the extent HitTest checks.
            geo = projector.ScreenToGeo(iconRect.BottomLeft);
            point = geo.Value;
            iconExtent.MinLongitude = point.X;
            geo = projector.ScreenToGeo(iconRect.BottomLeft);
            point = geo.Value;
            iconExtent.MinLatitude = point.Y;
            geo = projector.ScreenToGeo(iconRect.TopRight);
            point = geo.Value;
            iconExtent.MaxLongitude = point.X;
            geo = projector.ScreenToGeo(iconRect.TopRight);
            point = geo.Value;
            iconExtent.MaxLatitude = point.Y;
            this.hitExtent = iconExtent;
            Asset.WaypointDisplayState state = this.DisplayMode;
            if ((state == Asset.WaypointDisplayState.Normal)
                        || ((state == Asset.WaypointDisplayState.Hover)
                        || (state == Asset.WaypointDisplayState.Highlighted))) {
                // A label is drawn when labels are enabled, or when the pin is hovered or
                // highlighted even with labels off.
                if (((this.Waypoint().ShowLabels == true) 
                            || ((this.DisplayMode == Asset.WaypointDisplayState.Hover) 
                            || (this.DisplayMode == Asset.WaypointDisplayState.Highlighted)))) {
                    // Draw the name label beside the pin
                    this.DrawLabel(pixelCentre.Value, labelOnLeft, drawingContext);
                }
                // Without a label, centre-anchored symbols get a white disc 1 pixel smaller than
                // the icon, drawn first so the symbol image lands on top.
                if (((this.Waypoint().ShowLabels == false) 
                            && (this.symbol.GetAnchorMode() == PinSymbol.AnchorMode.Center))) {
                    drawingContext.DrawEllipse(System.Windows.Media.Brushes.White, HighlightBorder, new System.Windows.Point((iconRect.Left 
                                    + (iconRect.Width / 2)), (iconRect.Top 
                                    + (iconRect.Height / 2))), (iconRect.Width / 2) - 1, (iconRect.Width / 2) - 1);
                }
                // The icon is drawn last so it sits above the label bar and the disc.
                drawingContext.DrawImage(((pinSize == PinSize.Large) 
                                ? this.symbol.GetLargeImage() 
                                : this.symbol.GetSmallImage()), iconRect);
                return ;
            }
            else if ((state == Asset.WaypointDisplayState.Selected)
                        || (state == Asset.WaypointDisplayState.Dragging)) {
                // Selected and dragged pins always use the Large icon, so the hit extent is
                // recomputed from that rectangle and replaces the one stored above.
                iconRect = this.GetIconRect(pixelCentre.Value, PinSize.Large, anchorOffset);
                LorroZo.Models.GeographicExtent largeIconExtent = new LorroZo.Models.GeographicExtent();
                geo = projector.ScreenToGeo(iconRect.BottomLeft);
                point = geo.Value;
                largeIconExtent.MinLongitude = point.X;
                geo = projector.ScreenToGeo(iconRect.BottomLeft);
                point = geo.Value;
                largeIconExtent.MinLatitude = point.Y;
                geo = projector.ScreenToGeo(iconRect.TopRight);
                point = geo.Value;
                largeIconExtent.MaxLongitude = point.X;
                geo = projector.ScreenToGeo(iconRect.TopRight);
                point = geo.Value;
                largeIconExtent.MaxLatitude = point.Y;
                this.hitExtent = largeIconExtent;
                if ((this.symbol.GetAnchorMode() == PinSymbol.AnchorMode.Center)) {
                    point = default(System.Windows.Point);
                    point.X = (-this.GetIconSize(PinSize.Large) / 2);
                    point.Y = (this.GetIconSize(PinSize.Large) / 2);
                    anchorOffset = point;
                }
                // The card's label width is the wider of the name and the coordinate text.
                System.Windows.Rect cardRect = this.GetBackgroundRect(pixelCentre.Value, 
                        labelOnLeft, true, PinSize.Large, 
                        true, this.GetLabelWidth(), this.symbol.GetAnchorMode());
                drawingContext.DrawRoundedRectangle(NormalBackground, HighlightBorder, cardRect, 1, 1);
                drawingContext.DrawImage(this.symbol.GetLargeImage(), this.GetIconRect(pixelCentre.Value, PinSize.Large, anchorOffset));
                // Text starts 3 pixels inside the card for left-side labels, or after the icon
                // (3+30+3 = 36) for right-side ones.
                double textLeft = (cardRect.X 
                            + (labelOnLeft ? (3 + 0) : (3 + (this.GetIconSize(PinSize.Large) 
                            + (3 + 0)))));
                point = default(System.Windows.Point);
                point.X = textLeft;
                // Centres the two text lines vertically in the 36-pixel card; a label height of 30
                // starts them 3 pixels below the card top.
                point.Y = (cardRect.Y 
                            + ((cardRect.Height - this.GetLabelHeight()) 
                            / 2));
                System.Windows.Point textOrigin = point;
                drawingContext.DrawText(this.GetBoldNameText(), textOrigin);
                // The coordinate line sits below the name, offset by the name extent plus the same
                // 3-pixel gap.
                drawingContext.DrawText(this.CreateCoordinateText(), new System.Windows.Point(textLeft, 
                            (textOrigin.Y + (this.GetNameText().Extent + 3))));
                // Dragging while waypoints are locked shows a 150×150 image at 40% opacity,
                // centred on the projector's render area. The waypoint does not move, because no
                // drag origin was recorded.
                if (((this.DisplayMode == Asset.WaypointDisplayState.Dragging) 
                            && Waypoint().WaypointCollectionViewModel.LockWaypoints)) {
                    ImageBrush lockedBrush = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri(ResourceStringLoader.GetString(535849431))));
                    lockedBrush.Opacity = 0.4;
                    lockedBrush.Freeze();
                    System.Windows.Rect lockedRect = new System.Windows.Rect(new System.Windows.Point((projector.RenderSize.Width / 2) - 75, 
                                    (projector.RenderSize.Height / 2) - 75), new System.Windows.Size(150, 150));
                    drawingContext.DrawRectangle(lockedBrush, null, lockedRect);
                }
                return ;
            }
            // Any other display state draws nothing.
            return ;
        }
        finally {
            // Disposing ends the drawing on every path, including the early returns above.
            if ((drawingContext != null)) {
                ((System.IDisposable)(drawingContext)).Dispose();
            }
        }
    }
}
