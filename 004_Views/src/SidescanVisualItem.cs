/*
 * The track on the map: the primary channel's track line, and the side-scan mosaic of the track's
 * mosaic view model under it.
 */
using System.Windows;
using System.Windows.Media;
using LorroZo.Models;
using LorroZo.ViewModels;
using Views;

public sealed class SidescanVisualItem : MercatorVisualBase
{
    private static readonly Pen TrackPen;
    private readonly SidescanLayer _layer;
    private readonly SidescanMosaicViewModel _mosaic;

    static SidescanVisualItem()
    {
        TrackPen = new Pen(Brushes.Yellow, 2) { LineJoin = PenLineJoin.Round };
        TrackPen.Freeze();
    }

    public SidescanVisualItem(SidescanLayer layer, SidescanMosaicViewModel mosaic)
    {
        _layer = layer;
        _mosaic = mosaic;
    }

    public override void Draw(MapProjector projector)
    {
        using (DrawingContext dc = RenderOpen())
        {
            var line = new StreamGeometry();
            using (StreamGeometryContext context = line.Open())
            {
                bool started = false;
                foreach (TrackPoint point in _layer.TrackViewModel.TrackPoints)
                {
                    Point? at = projector.GeoToScreen(point.Longitude, point.Latitude);
                    if (at == null)
                        continue;
                    if (!started)
                        context.BeginFigure(at.Value, false, false);
                    else
                        context.LineTo(at.Value, true, true);
                    started = true;
                }
            }
            dc.DrawGeometry(null, TrackPen, line);
        }
    }
}
