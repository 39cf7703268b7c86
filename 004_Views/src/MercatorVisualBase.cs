/*
 * Base for WPF drawing visuals drawn through a map projector, with helpers that place geographic
 * points in pixels using the web mercator projection. ProjectExtent projects an extent's corners
 * once, and those corners are then passed to ProjectPoint for each point.
 */
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using GalteZo;
using System.Windows;
using System.Windows.Media;

public abstract class MercatorVisualBase : System.Windows.Media.DrawingVisual
{
    public abstract void Draw(Views.MapProjector projector);
    protected MercatorVisualBase()
    {
    }
    internal static void ProjectExtent(GeographicExtent extent, out Point topLeft, out Point bottomRight)
    {
        // Longitude and latitude pairs in radians for the top-left and bottom-right corners,
        // projected in place as two points.
        double[] coordinates = new double[] { MathUtils.to_radians(extent.MinLongitude), MathUtils.to_radians(extent.MaxLatitude), MathUtils.to_radians(extent.MaxLongitude), MathUtils.to_radians(extent.MinLatitude) };
        web_mercator_projection.TransformForward(coordinates, 0, 2);
        topLeft = new Point
        {
            X = coordinates[0],
            Y = coordinates[1]
        };
        bottomRight = new Point
        {
            X = coordinates[2],
            Y = coordinates[3]
        };
    }
    internal static Point ProjectPoint(Size size, Point topLeft, Point bottomRight, Point location)
    {
        double[] coordinates = new double[] { MathUtils.to_radians(location.X), MathUtils.to_radians(location.Y) };
        web_mercator_projection.TransformForward(coordinates, 0, 1);
        // The projected point is scaled linearly between the corners. Y is flipped because
        // mercator northing grows northward while screen Y grows downward, so the top-left corner
        // maps to (0, 0) and the bottom-right corner to (width, height).
        return new Point
        {
            X = ((coordinates[0] - topLeft.X) / (bottomRight.X - topLeft.X)) * size.Width,
            Y = (1.0 - (coordinates[1] - bottomRight.Y) / (topLeft.Y - bottomRight.Y)) * size.Height
        };
    }
}
