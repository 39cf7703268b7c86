/*
 * A map overlay visual that redraws itself on request: Draw opens its own drawing context and
 * converts longitude and latitude to canvas points through the MapProjector it is given; if a point
 * cannot be projected, the drawing is skipped.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo;
using Views;

/// <summary>
/// Draws a 50 by 50 textured square at the layer's boat position, rotated by the layer's heading;
/// the layer is read again on every Draw, so the marker follows it only when Draw is called again.
/// </summary>
public sealed class BoatMarker : MercatorVisualBase
{
    /// <summary>
    /// These two transforms are created once per marker and mutated on each Draw rather than
    /// reallocated; the rotation turns the marker and the translation places it on the canvas.
    /// </summary>
    readonly RotateTransform BoatTransform;
    readonly TranslateTransform BoatPositionTransform;

    readonly static Brush BoatBrush;
    readonly static Pen BoatPen;
    readonly static PathGeometry BoatShape;

    readonly static Pen WheelPen;

    readonly static Brush WheelBrush;

    readonly static ImageBrush SharkTexture;
    readonly SidescanLayer Layer;

    /// <summary>
    /// All brushes, pens and geometry are frozen so they are immutable and can be shared by every
    /// marker instance without change notifications.
    /// </summary>
    static BoatMarker()
    {
        WheelPen = new Pen(Brushes.Gray, 1);
        WheelPen.LineJoin = PenLineJoin.Miter;
        WheelPen.Freeze();

        WheelBrush = new SolidColorBrush(Colors.Lime);
        WheelBrush.Opacity = 0.5;
        WheelBrush.Freeze();

        // Arrow dimensions in canvas units: the shaft is w wide and f long, and the head is h wide
        // and 50 deep. For example, with w = 10, h = 26 and f = 150, the shaft runs from y = 25 up
        // to y = -125 and the tip sits at y = -175.
        var w = 10.0;
        var h = 26.0;
        var f = 150.0;

        PathFigureCollection arrows = new PathFigureCollection();
        {
            PathFigure pf = new PathFigure(new Point(-w/2, 25),
                                           new[] {
                      new LineSegment(new Point(-w/2, 25 - f), true),
                      new LineSegment(new Point(-h/2, 25 - f), true),
                      new LineSegment(new Point(0, 25 - (50 + f)), true),
                      new LineSegment(new Point(h/2, 25 - f), true),
                      new LineSegment(new Point(w/2, 25 - f), true),
                      new LineSegment(new Point(w/2, 25), true),
                  },
                                           true);
            pf.IsClosed = true;
            arrows.Add(pf);
        }
        BoatShape = new PathGeometry(arrows);
        BoatShape.Freeze();

        SharkTexture = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        SharkTexture.Opacity = 1.0;
        SharkTexture.Freeze();

        BoatBrush = new SolidColorBrush(Colors.LightGreen);
        BoatBrush.Opacity = 0.7;
        BoatBrush.Freeze();

        BoatPen = new Pen(Brushes.DarkGreen, 2);
        BoatPen.LineJoin = PenLineJoin.Round;
        BoatPen.Freeze();
    }

    public BoatMarker(SidescanLayer layer)
    {
        this.Layer = layer;
        this.BoatPositionTransform = new TranslateTransform();
        BoatTransform = new RotateTransform();
    }

    public override void Draw(MapProjector p)
    {
        GPSCoordinate position = Layer.BoatPosition;

        // The angle is in degrees, and WPF rotates clockwise for positive angles; it is updated
        // even when the position is missing.
        BoatTransform.Angle = Layer.BoatHeading;

        // Without a position nothing new is rendered.
        if (position != null)
        {
            var tp = p.TransformToCanvas(position.Longitude, position.Latitude);
            // A projection that yields no point stops Draw before RenderOpen, so the visual's
            // content is only replaced once a valid point exists.
            if (tp == null)
                return;

            var dc = RenderOpen();
            BoatPositionTransform.X = tp.Value.X;
            BoatPositionTransform.Y = tp.Value.Y;
            // The translation is pushed first, so the rotation applies in the marker's local
            // frame: the square turns about its own centre and then moves to the projected point.
            dc.PushTransform(BoatPositionTransform);
            dc.PushTransform(BoatTransform);

            // The rectangle spans -25 to 25 on both axes, so it is centred on the origin that the
            // rotation pivots around.
            dc.DrawRectangle(SharkTexture, null, new Rect(new Point(-25, -25), new Size(50,50)));

            // One Pop for each of the two pushes; Close then commits the new content to the
            // visual.
            dc.Pop();
            dc.Pop();
            dc.Close();

        }
    }
}
