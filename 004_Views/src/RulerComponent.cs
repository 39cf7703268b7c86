/*
 * A ruler on the map: a line between two positions (longitude as X, latitude as Y) with its length.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo;
using Views;

public sealed class RulerComponent : MercatorVisualBase
{
    private readonly bool _alternateStyle;

    public RulerComponent(Point start, Point? end, bool alternateStyle)
    {
        Start = start;
        // A missing end point falls back to the start, so the ruler begins with zero length and
        // its label reads 0.0 m until End is moved.
        End = end ?? start;
        _alternateStyle = alternateStyle;
    }

    public Point Start { get; set; }

    public Point End { get; set; }

    public override void Draw(MapProjector projector)
    {
        Point? from = projector.GeoToScreen(Start.X, Start.Y);
        Point? to = projector.GeoToScreen(End.X, End.Y);
        // Nothing is drawn when either end has no screen position.
        if (from == null || to == null)
            return;
        // The distance call takes latitude before longitude, so each Point's Y is passed ahead of
        // its X.
        double metres = GPSCoordinate.distance_point_to_point_metres(Start.Y, Start.X, End.Y, End.X);
        var pen = new Pen(_alternateStyle ? Brushes.Cyan : Brushes.White, 2);
        // The "F1" format keeps one decimal: 1234.56 metres is shown as "1234.6 m", with the
        // current culture's decimal separator.
        var text = new FormattedText(metres.ToString("F1", CultureInfo.CurrentCulture) + " m", CultureInfo.CurrentCulture,
                                     FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, pen.Brush, 1.0);
        using (DrawingContext dc = RenderOpen())
        {
            dc.DrawLine(pen, from.Value, to.Value);
            // The label's top-left corner sits at the end point.
            dc.DrawText(text, to.Value);
        }
    }
}
