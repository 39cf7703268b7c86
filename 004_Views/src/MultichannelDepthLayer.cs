/*
 * The plot layer of a multichannel (3D) sonar: the channel's recorded depth over the time window, as a
 * line.
 */
using System.Windows;
using System.Windows.Media;
using LorroZo.Models;

internal sealed class MultichannelDepthLayer : LayerVisualBase
{
    /// <summary>
    /// Shared by every instance and frozen once in the static constructor, so the pen cannot be
    /// changed afterwards and may be used by layers on any thread.
    /// </summary>
    private static readonly Pen DepthPen;
    private readonly SonarChannelViewModel _channel;

    static MultichannelDepthLayer()
    {
        DepthPen = new Pen(Brushes.Orange, 2);
        DepthPen.Freeze();
    }

    public MultichannelDepthLayer(SonarPlotBase plot, SonarChannelViewModel channel)
        : base(plot)
    {
        _channel = channel;
    }

    public override void Refresh()
    {
        // The window covers the last Width_ms milliseconds up to Owner.Position, with both ends
        // included: a Position of 10000 and a Width_ms of 4000 keep points from 6000 to 10000.
        double start = Owner.Position - Owner.Width_ms;
        var line = new StreamGeometry();
        using (StreamGeometryContext context = line.Open())
        {
            bool started = false;
            foreach (TrackPoint point in _channel.TrackChannel.Track_points)
            {
                if (point.TimeOffsetMS < start || point.TimeOffsetMS > Owner.Position)
                    continue;
                // Depth_cm is divided by 100 before plotting, so 250 is plotted at 2.5.
                Point? at = Owner.ToScreenPoint(point.TimeOffsetMS, point.Depth_cm / 100.0);
                // A point that ToScreenPoint cannot place is skipped, and the line runs straight
                // from the point before it to the next one.
                if (at == null)
                    continue;
                // The first point that is kept starts an open, unfilled figure, and each later
                // point adds a stroked segment; with no points in the window the geometry stays
                // empty.
                if (started)
                    context.LineTo(at.Value, true, true);
                else
                    context.BeginFigure(at.Value, false, false);
                started = true;
            }
        }
        using (DrawingContext dc = RenderOpen())
            dc.DrawGeometry(null, DepthPen, line);
    }
}
