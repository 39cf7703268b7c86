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

    public RulerComponent(Point topLeft, Point? bottomRight, bool alternateStyle)
    {
        TopLeft = topLeft;
        BottomRight = bottomRight ?? topLeft;
        _alternateStyle = alternateStyle;
    }

    public Point TopLeft { get; set; }

    public Point BottomRight { get; set; }

    public override void Draw(MapProjector projector)
    {
        Point? from = projector.GeoToScreen(TopLeft.X, TopLeft.Y);
        Point? to = projector.GeoToScreen(BottomRight.X, BottomRight.Y);
        if (from == null || to == null)
            return;
        double metres = GPSCoordinate.distance_point_to_point_metres(TopLeft.Y, TopLeft.X, BottomRight.Y, BottomRight.X);
        var pen = new Pen(_alternateStyle ? Brushes.Cyan : Brushes.White, 2);
        var text = new FormattedText(metres.ToString("F1", CultureInfo.CurrentCulture) + " m", CultureInfo.CurrentCulture,
                                     FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, pen.Brush, 1.0);
        using (DrawingContext dc = RenderOpen())
        {
            dc.DrawLine(pen, from.Value, to.Value);
            dc.DrawText(text, to.Value);
        }
    }
}
