using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using Views;

/// <summary>
/// A dashed, translucent box covering a geographic extent, redrawn from the extent's current bounds
/// each time Draw runs.
/// </summary>
public sealed class ExtentVisual : GeographicItem
{
    readonly static Brush RectangleBrush;
    readonly static ImageBrush ImageBrush;
    readonly static Pen RectanglePen;

    static ExtentVisual()
    {
        RectangleBrush = new SolidColorBrush(Colors.DarkGray);
        RectangleBrush.Opacity = 0.2;
        RectangleBrush.Freeze();
        var RectanglePenBrush = new SolidColorBrush(Colors.Black);
        RectanglePenBrush.Opacity = 0.5;
        RectanglePenBrush.Freeze();

        RectanglePen = new Pen(RectanglePenBrush, 1.0);
        RectanglePen.DashStyle = DashStyles.Dash;
        RectanglePen.Freeze();

        ImageBrush = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Images/animals.png")));
        ImageBrush.Opacity = 0.1;
        ImageBrush.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(ImageBrush, CachingHint.Cache);
        ImageBrush.Freeze();
    }

    public ExtentVisual(GeographicExtent extent)
    {
        Extent(extent);
    }

    public override void Draw(MapProjector p)
    {
        // The top-left corner pairs minimum longitude with maximum latitude, because latitude
        // grows northward while canvas Y grows downward.
        var topLeft = p.TransformToCanvas(Extent().MinLongitude, Extent().MaxLatitude);
        var bottomRight = p.TransformToCanvas(Extent().MaxLongitude, Extent().MinLatitude);
        // Both corners must project; otherwise the previous drawing is left as it is.
        if (topLeft.HasValue && bottomRight.HasValue)
        {
            var dc = RenderOpen();
            var r = new Rect(topLeft.Value, bottomRight.Value);
            dc.DrawRectangle(RectangleBrush, RectanglePen, r);
            dc.DrawRectangle(ImageBrush, null, r);
            dc.Close();
        }
    }
}
