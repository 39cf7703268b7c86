/*
 * The track on the map: the primary channel's track line, and the side-scan mosaic of the track's
 * mosaic view model under it. The constructor hands the texture manager's patches (and the side-scan
 * channel's auto gain) to the Direct3D sonar renderer; each Draw projects the segments' corners
 * through the map's projector into mesh cells that sample their patch, passes the mosaic settings on,
 * and draws the renderer's picture over the map. A track without side-scan shows the line only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.ViewModels;
using LorroZo.ViewModels.Sonar;
using Views;

public sealed class SidescanVisualItem : MercatorVisualBase
{
    private static readonly Pen TrackPen;
    private readonly SidescanLayer _layer;
    private readonly SidescanMosaicViewModel _mosaic;
    private readonly SonarShaderRenderer _renderer;
    private readonly TileGrid _grid;
    private readonly DirectXImageHost _host;
    private Palette _palette;

    static SidescanVisualItem()
    {
        TrackPen = new Pen(Brushes.Yellow, 2) { LineJoin = PenLineJoin.Round };
        TrackPen.Freeze();
    }

    public SidescanVisualItem(SidescanLayer layer, SidescanMosaicViewModel mosaic)
    {
        _layer = layer;
        _mosaic = mosaic;
        List<byte[]> patches = null;
        if (mosaic.HasSidescan)
            mosaic.texture_manager.consume_sidescan_texture_array(out patches);
        if (patches == null || patches.Count == 0)
            return;
        try
        {
            var target = new D3DRenderTarget();
            var surface = new DirectXComponentRenderer();
            surface.SetTarget(target);
            var renderer = new SonarShaderRenderer(target);
            surface.AddComponent(renderer);
            _grid = new TileGrid(patches.Count);
            renderer.SetTileGrid(_grid);
            renderer.ProcessPings(patches, mosaic.PATCH_WIDTH, mosaic.PATCH_HEIGHT, layer.NoiseReduction, layer.NoiseReductionPasses);
            if (mosaic.SidescanTrack.auto_gain != null)
                renderer.UploadGainTable(mosaic.SidescanTrack.auto_gain);
            _host = new DirectXImageHost(layer.VisualProvider, surface);
            _renderer = renderer;
        }
        catch (Exception error)
        {
            // A failed device or shader (their entry points are hidden strings) leaves the map
            // without the mosaic; the reason goes to the application log.
            TrackWorkspace.AppendApplicationLog(error.Message);
        }
    }

    public override void Draw(MapProjector projector)
    {
        if (_renderer != null)
            UpdateMosaic(projector);
        using (DrawingContext dc = RenderOpen())
        {
            if (_renderer != null)
                dc.DrawImage(_host.Image, new Rect(projector.RenderSize));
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

    /// <summary>
    /// One cell per segment, its corners where the projector puts them (in -1..1 over the map) and
    /// ordered as the sonar plot orders its quads: the near edge (at the track) first, start then end,
    /// then the far edge, end then start. A corner's texture is across the row (where the reader put
    /// the near and the far sample), along the rows (the segment's times in its patch) and the patch;
    /// its time and ranges decide which strip wins where strips overlap.
    /// </summary>
    private void UpdateMosaic(MapProjector projector)
    {
        if (_palette != _mosaic.SelectedPalette)
        {
            _palette = _mosaic.SelectedPalette;
            _renderer.UploadPalette(_palette.PaletteColors.ToArray());
        }
        float contrast = Math.Max(0.05f, _mosaic.Contrast);
        float lowest = 0.5f - (0.5f + _mosaic.Brightness) / contrast;
        _renderer.SetDisplayOptions(_mosaic.Opacity, lowest, lowest + 1f / contrast, _mosaic.SidescanDisplayMode, false, _mosaic.Gamma, _mosaic.AGInfluence);
        // Screen pixels per texel across a row, for the tile level.
        _renderer.DisplayScale((float)(_mosaic.SegmentManager.max_range / _mosaic.PATCH_WIDTH / projector.MetresPerPixel));

        var blocks = new List<SonarPingBlock>();
        int firstTime = int.MaxValue, lastTime = int.MinValue;
        foreach (sidescan_segment segment in _mosaic.SidescanSegments)
        {
            _mosaic.texture_manager.texture_coordinates_for_index_entry(segment, _mosaic.PATCH_HEIGHT, out float top, out float bottom, out int slice);
            // The composite and Humminbird readers put the near sample at the right of the row, a
            // single-side Lowrance channel at the left.
            eSonarType channel = segment.index_entry.channel;
            float near = channel == eSonarType.LowrancePortSideScan || channel == eSonarType.LowranceStbdSideScan ? 0f : 1f;
            float range = (float)Math.Abs(segment.lower_limit_metres);
            PositionFrame?[] corners =
            {
                Corner(projector, segment.geometry[3], near, top, slice, segment.start_time, range, near),
                Corner(projector, segment.geometry[2], near, bottom, slice, segment.end_time, range, near),
                Corner(projector, segment.geometry[1], 1f - near, bottom, slice, segment.end_time, range, near),
                Corner(projector, segment.geometry[0], 1f - near, top, slice, segment.start_time, range, near)
            };
            if (corners.Any(c => c == null))
                continue;
            blocks.Add(new SonarPingBlock(slice, segment.start_time / 1000f, segment.port_starboard, corners[0].Value, corners[1].Value, corners[2].Value, corners[3].Value));
            firstTime = Math.Min(firstTime, segment.start_time);
            lastTime = Math.Max(lastTime, segment.end_time);
        }
        SegmentMeshBuilder.BuildMesh(blocks, out List<PositionFrame> vertices, out List<uint> indices, _grid);
        _renderer.UploadGeometry(vertices.ToArray(), indices.ToArray());
        _renderer.UpdateSweepConstants(firstTime / 1000f, 0f, _mosaic.SegmentManager.max_range, lastTime / 1000f, _mosaic.SidescanTrack.auto_gain);
        _host.SetSize(projector.RenderSize);
    }

    /// <summary>
    /// Ranges carry the range (metres) at the left and at the right of the row.
    /// </summary>
    private static PositionFrame? Corner(MapProjector projector, GPSCoordinate at, float across, float along, int slice, int time, float range, float near)
    {
        Point? screen = projector.GeoToScreen(at.Longitude, at.Latitude);
        if (screen == null)
            return null;
        return new PositionFrame((float)(screen.Value.X / projector.RenderSize.Width * 2 - 1), (float)(1 - screen.Value.Y / projector.RenderSize.Height * 2), 0f,
            across, along, slice, time / 1000f, range * near, range * (1f - near));
    }
}
