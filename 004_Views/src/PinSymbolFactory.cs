/*
 * Draws the waypoint symbols: a pin (anchored at its foot) for the pin and flag symbols, a disc
 * (anchored at its centre) for the others, in the collection's colour and marked with the symbol's
 * initial. Pictures are made once per colour and symbol.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.Models.Waypoints;

public static class PinSymbolFactory
{
    /// <summary>
    /// Eight colours; a colour id picks one by its remainder, so ids 0 and 8 both give red.
    /// </summary>
    private static readonly Color[] colours = { Colors.Red, Colors.Blue, Colors.Green, Colors.Orange, Colors.Purple, Colors.Teal, Colors.Brown, Colors.Black };

    /// <summary>
    /// Entries are added and never removed, and each cached symbol is returned to every caller that
    /// asks for the same colour and symbol.
    /// </summary>
    private static readonly Dictionary<int, PinSymbol> cache = new Dictionary<int, PinSymbol>();

    public static PinSymbol Create(int colourId, WaypointSymbol.eWaypointSymbolId symbol)
    {
        // Colour 3 with symbol value 5 gives key 305; keys stay distinct only while symbol values
        // are between 0 and 99.
        int key = colourId * 100 + (int)symbol;
        if (!cache.TryGetValue(key, out PinSymbol pin))
        {
            bool is_pin = symbol == WaypointSymbol.eWaypointSymbolId.RoundPin || symbol == WaypointSymbol.eWaypointSymbolId.PushPin
                          || symbol == WaypointSymbol.eWaypointSymbolId.Flag;
            // The double remainder also maps negative ids into range: -1 gives (-1 % 8 + 8) % 8 =
            // 7, which is black.
            Color colour = colours[((colourId % colours.Length) + colours.Length) % colours.Length];
            // The large picture is 30 units square and the small one is 16.
            pin = new PinSymbol(is_pin ? PinSymbol.AnchorMode.Bottom : PinSymbol.AnchorMode.Center,
                                Draw(symbol, colour, is_pin, 30), Draw(symbol, colour, is_pin, 16));
            cache[key] = pin;
        }
        return pin;
    }

    private static ImageSource Draw(WaypointSymbol.eWaypointSymbolId symbol, Color colour, bool is_pin, double size)
    {
        var brush = new SolidColorBrush(colour);
        var pen = new Pen(Brushes.White, size / 15);
        var group = new DrawingGroup();
        // The transparent square spans the full size, so the picture's bounds are always size by
        // size whatever the shape, and the pin's tip lies on its bottom edge.
        group.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, size, size))));
        // At size 30 the pen is 2 thick. A pin then has radius 10.5 and centre height 12.5, while
        // a disc has radius 13 and its centre at 15.
        double radius = is_pin ? size * 0.35 : size / 2 - pen.Thickness;
        Point centre = new Point(size / 2, is_pin ? radius + pen.Thickness : size / 2);
        if (is_pin)
        {
            var foot = new StreamGeometry();
            using (var context = foot.Open())
            {
                // The foot is a filled triangle from below the circle's sides down to the bottom
                // middle point, which is where the Bottom anchor is placed.
                context.BeginFigure(new Point(size / 2 - radius * 0.6, centre.Y + radius * 0.6), true, true);
                context.LineTo(new Point(size / 2, size), true, false);
                context.LineTo(new Point(size / 2 + radius * 0.6, centre.Y + radius * 0.6), true, false);
            }
            group.Children.Add(new GeometryDrawing(brush, null, foot));
        }
        group.Children.Add(new GeometryDrawing(brush, pen, new EllipseGeometry(centre, radius, radius)));
        // The label is the first letter of the enum name in white, sized at 1.2 times the radius
        // and centred by its measured width and height.
        var text = new FormattedText(symbol.ToString().Substring(0, 1), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                     new Typeface("Segoe UI"), radius * 1.2, Brushes.White, 1.0);
        group.Children.Add(new GeometryDrawing(Brushes.White, null, text.BuildGeometry(new Point(centre.X - text.Width / 2, centre.Y - text.Height / 2))));
        var image = new DrawingImage(group);
        // The picture is frozen so the cached copy cannot be changed by anyone it is handed to.
        image.Freeze();
        return image;
    }
}
