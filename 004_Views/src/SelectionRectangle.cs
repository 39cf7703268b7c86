using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// A rubber-band selection box on a sonar plot, stored as two plot-space corners and converted to
/// screen coordinates by the owning plot each time it is refreshed.
/// </summary>
public sealed class SelectionRectangle : LayerVisualBase
{
    readonly static Brush RectangleBrush;
    readonly static ImageBrush ImageBrush;
    readonly static Pen RectanglePen;

    Point StartPoint;
    Point StopPoint;

    public SelectionRectangle(SonarPlotBase plot, Point startPoint) : base(plot)
    {
        StartPoint = startPoint;
        // Start and end begin equal, so the first Refresh draws a zero-size box until SetEndPoint
        // moves the end.
        StopPoint = StartPoint;
    }

    static SelectionRectangle()
    {
        RectangleBrush = new SolidColorBrush(Colors.White);
        RectangleBrush.Opacity = 0.3;
        RectangleBrush.Freeze();
        var RectanglePenBrush = new SolidColorBrush(Colors.Gray);
        RectanglePenBrush.Opacity = 0.7;
        RectanglePenBrush.Freeze();

        RectanglePen = new Pen(RectanglePenBrush, 1.0);
        RectanglePen.DashStyle = DashStyles.Dash;
        RectanglePen.Freeze();

        ImageBrush = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        ImageBrush.Opacity = 0.3;
        ImageBrush.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(ImageBrush, CachingHint.Cache);
        ImageBrush.Freeze();
    }

    /// <summary>
    /// Only stores the point; the box is not redrawn until Refresh is called.
    /// </summary>
    public void SetEndPoint(Point p)
    {
        StopPoint = p;
    }

    public override void Refresh()
    {
        var dc = RenderOpen();
        // The X coordinate is truncated to an int before conversion. Rect built from two points
        // normalises them, so the box is correct whichever direction the drag goes.
        var r = new Rect(Owner.ToScreenPoint((int)StartPoint.X, StartPoint.Y).Value,
            Owner.ToScreenPoint((int)StopPoint.X, StopPoint.Y).Value);

        dc.DrawRectangle(RectangleBrush, RectanglePen, r);
        // The texture is drawn over the translucent fill, inside the same rectangle, with no
        // outline.
        dc.DrawRectangle(ImageBrush, null, r);
        dc.Close();
    }
}
