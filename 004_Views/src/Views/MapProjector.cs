/*
 * The map's view: a web mercator centre and scale for a viewport of RenderSize, projecting longitude
 * and latitude to screen points and back.
 */
using System;
using System.Windows;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;

namespace Views
{
    public sealed class MapProjector
    {
        /// <summary>
        /// The well-known latitude limit of web mercator; positions beyond it are not projected.
        /// </summary>
        private const double max_latitude = 85.05112878;
        /// <summary>
        /// The view's centre, in projected metres.
        /// </summary>
        private double _centreX, _centreY;
        private double _metresPerPixel = 10;

        public Size RenderSize { get; set; }

        /// <summary>
        /// Metres of web mercator per screen pixel.
        /// </summary>
        public double MetresPerPixel => _metresPerPixel;

        public Point? GeoToScreen(double longitude, double latitude)
        {
            // NaN coordinates and latitudes past the limit give null rather than a point.
            if (double.IsNaN(longitude) || double.IsNaN(latitude) || Math.Abs(latitude) > max_latitude)
                return null;
            double[] xy = { MathUtils.to_radians(longitude), MathUtils.to_radians(latitude) };
            // The degrees are turned into radians in the array, and the projected metres are then
            // read back out of it.
            web_mercator_projection.TransformForward(xy, 0, 1);
            // The centre maps to the middle of the viewport, and Y is negated because screen Y
            // grows downward. At 10 m/px in an 800-pixel-wide view, a point 500 m east of centre
            // lands at 400 + 50 = 450.
            return new Point(RenderSize.Width / 2 + (xy[0] - _centreX) / _metresPerPixel,
                             RenderSize.Height / 2 - (xy[1] - _centreY) / _metresPerPixel);
        }

        public Point? TransformToCanvas(double longitude, double latitude)
        {
            return GeoToScreen(longitude, latitude);
        }

        /// <summary>
        /// The position under a screen point, longitude as X and latitude as Y.
        /// </summary>
        public Point? ScreenToGeo(Point screen)
        {
            // This inverts GeoToScreen: the pixel offset from the middle, times the scale, gives
            // projected metres, and latitude comes from the inverse mercator, 2·atan(e^(y/R)) −
            // π/2.
            double x = _centreX + (screen.X - RenderSize.Width / 2) * _metresPerPixel;
            double y = _centreY - (screen.Y - RenderSize.Height / 2) * _metresPerPixel;
            double longitude = MathUtils.to_degrees(x / web_mercator_projection.radius_metres);
            double latitude = MathUtils.to_degrees(2 * Math.Atan(Math.Exp(y / web_mercator_projection.radius_metres)) - Math.PI / 2);
            // Only longitude is checked: a point left or right of the world returns null.
            if (Math.Abs(longitude) > 180)
                return null;
            return new Point(longitude, latitude);
        }

        public GeographicExtent GetVisibleExtent()
        {
            // A corner that falls off the world is replaced by the world's edge; the top-left
            // supplies the west and north, the bottom-right the east and south.
            Point topLeft = ScreenToGeo(new Point(0, 0)) ?? new Point(-180, max_latitude);
            Point bottomRight = ScreenToGeo(new Point(RenderSize.Width, RenderSize.Height)) ?? new Point(180, -max_latitude);
            return new GeographicExtent(topLeft.X, bottomRight.Y, bottomRight.X, topLeft.Y);
        }

        public void CenterOn(double latitude, double longitude)
        {
            // Latitude is clamped to the limit so that the centre can always be projected. Unlike
            // GeoToScreen, this takes latitude first.
            double[] xy = { MathUtils.to_radians(longitude), MathUtils.to_radians(Math.Max(-max_latitude, Math.Min(max_latitude, latitude))) };
            web_mercator_projection.TransformForward(xy, 0, 1);
            _centreX = xy[0];
            _centreY = xy[1];
        }

        /// <summary>
        /// Shows the whole extent, with a margin.
        /// </summary>
        public void ZoomToExtent(GeographicExtent extent)
        {
            CenterOn((extent.MinLatitude + extent.MaxLatitude) / 2, (extent.MinLongitude + extent.MaxLongitude) / 2);
            double[] corners = { MathUtils.to_radians(extent.MinLongitude), MathUtils.to_radians(extent.MinLatitude), MathUtils.to_radians(extent.MaxLongitude), MathUtils.to_radians(extent.MaxLatitude) };
            web_mercator_projection.TransformForward(corners, 0, 2);
            // The larger of the horizontal and vertical metres per pixel is used so that both
            // spans fit, and Max(1, …) guards against a zero size. For example, 12,000 m over 600
            // px gives 20, and the 20% margin makes it 24 m/px, never below 0.05.
            double span = Math.Max((corners[2] - corners[0]) / Math.Max(1, RenderSize.Width), (corners[3] - corners[1]) / Math.Max(1, RenderSize.Height));
            _metresPerPixel = Math.Max(0.05, span * 1.2);
        }

        public void Pan(Vector pixels)
        {
            // Dragging content right moves the centre west; the Y sign is flipped because screen Y
            // grows downward.
            _centreX -= pixels.X * _metresPerPixel;
            _centreY += pixels.Y * _metresPerPixel;
        }

        /// <summary>
        /// Zooms by the factor (above 1 zooms in), keeping the point under the screen position where it is.
        /// </summary>
        public void ZoomAt(Point screen, double factor)
        {
            // This is the projected point under the cursor before zooming. The centre is then
            // recomputed so that this point stays under the cursor; for example, a factor of 2 at
            // 10 m/px gives 5 m/px, within the limits of 0.05 and 1e5.
            double x = _centreX + (screen.X - RenderSize.Width / 2) * _metresPerPixel;
            double y = _centreY - (screen.Y - RenderSize.Height / 2) * _metresPerPixel;
            _metresPerPixel = Math.Max(0.05, Math.Min(1e5, _metresPerPixel / factor));
            _centreX = x - (screen.X - RenderSize.Width / 2) * _metresPerPixel;
            _centreY = y + (screen.Y - RenderSize.Height / 2) * _metresPerPixel;
        }
    }
}
