/*
 * The sonar plot: time runs left to right, ending at Position, over the channel's Width_ms; depth runs
 * down from UpperLimit at the top to LowerLimit at the bottom.
 */
using System;
using System.Windows;
using LorroZo.Core.Geo;

public sealed class SonarPlot : SonarPlotBase
{
    private double WindowStart => Position - Width_ms;

    public override double PointToTime(Point screenPt)
    {
        return WindowStart + screenPt.X / RenderSize.Width * Width_ms;
    }

    public override double PointToValue(Point screenPt)
    {
        return UpperLimit + screenPt.Y / RenderSize.Height * (LowerLimit - UpperLimit);
    }

    /// <summary>
    /// The screen point of a time (index) and depth (position).
    /// </summary>
    public override Point? ToScreenPoint(int index, double position)
    {
        if (Width_ms <= 0 || LowerLimit == UpperLimit)
            return null;
        return new Point((index - WindowStart) / Width_ms * RenderSize.Width,
                         (position - UpperLimit) / (LowerLimit - UpperLimit) * RenderSize.Height);
    }

    /// <summary>
    /// Depth per pixel, for a depth span shown over the plot's height.
    /// </summary>
    protected override double HeightToValue(double height)
    {
        return height / RenderSize.Height;
    }

    /// <summary>
    /// Milliseconds per pixel, for a time span shown over the plot's width.
    /// </summary>
    protected override double TimePerPixel(double width)
    {
        return width / RenderSize.Width;
    }

    /// <summary>
    /// Where the boat was at the time (index).
    /// </summary>
    public override GPSCoordinate ToGeoCoordinate(double position, int index)
    {
        return GetViewModel().TrackChannel.track_metrics.position_at_time(index, true);
    }

    public override GPSCoordinate WorldCoordinatesAt(Point screenPt)
    {
        return ToGeoCoordinate(PointToValue(screenPt), (int)PointToTime(screenPt));
    }

    /// <summary>
    /// Metres travelled between the times of the two points.
    /// </summary>
    public override double SpanBetween(Point point1, Point point2)
    {
        GPSCoordinate from = WorldCoordinatesAt(point1), to = WorldCoordinatesAt(point2);
        return GPSCoordinate.distance_point_to_point_metres(from.Latitude, from.Longitude, to.Latitude, to.Longitude);
    }

    protected override AxisRenderBase CreateAxis()
    {
        return new VerticalDepthRulerRenderer(this);
    }
}
