/*
 * Base of the sonar plot's image layer: the channel's rows, one texture slice per index entry, drawn
 * by the Direct3D sonar renderer over the time and depth window of the plot. The constructor reads
 * every entry's rows through the image reader for its channel into the renderer's tiles (a channel
 * without a reader, such as a Garmin one, gets no image), with the channel's palette and auto gain.
 * Each Refresh passes the channel's display settings and the plot's window to the renderer, lets the
 * subclass build the geometry of the window, and draws the renderer's picture over the plot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.ViewModels;
using Views;

internal abstract class SonarRenderBase : LayerVisualBase
{
    protected readonly SonarChannelViewModel sonarWindow;
    protected readonly TrackChannel sonarIndex;
    protected readonly SonarRenderBase extentProvider;
    protected readonly int gridWidth, gridHeight;
    /// <summary>
    /// The slices of the channel's rows, one per index entry, 512 to a block.
    /// </summary>
    protected readonly TileGrid tileGrid;
    protected SonarShaderRenderer imageRenderer;
    protected IViewportMetrics sonarCell;
    protected double displayWidth;
    private readonly DirectXImageHost _host;
    private Palette _palette;

    /// <summary>
    /// Pings a second, over the channel's whole recording.
    /// </summary>
    protected double pingRate;

    protected SonarRenderBase(SonarPlotBase plot, SonarChannelViewModel channel, int gridWidth, int gridHeight)
        : base(plot)
    {
        sonarWindow = channel;
        sonarIndex = channel.TrackChannel;
        extentProvider = this;
        this.gridWidth = gridWidth;
        this.gridHeight = gridHeight;
        int pings = sonarIndex.SonarFileIndexEntries.Sum(e => e.num_pings);
        pingRate = sonarIndex.sonar_index_info.time_range > 0 ? pings * 1000.0 / sonarIndex.sonar_index_info.time_range : 0;

        try
        {
            var rows = new List<byte[]>();
            foreach (SonarFileIndexEntry entry in sonarIndex.SonarFileIndexEntries)
            {
                sonar_image_reader reader = sonar_image_reader_factory.create_sonar_reader(new SonarFileImageLoader(entry.channel, entry.file_name), entry.channel, true);
                // No image reader for the channel (Garmin): no image.
                if (reader == null)
                    return;
                rows.Add(reader.read_bytes_for_segment(entry, gridWidth, gridHeight));
            }
            if (rows.Count == 0)
                return;
            var target = new D3DRenderTarget();
            var surface = new DirectXComponentRenderer();
            surface.SetTarget(target);
            var renderer = new SonarShaderRenderer(target);
            surface.AddComponent(renderer);
            tileGrid = new TileGrid(rows.Count);
            renderer.SetTileGrid(tileGrid);
            renderer.ProcessPings(rows, gridWidth, gridHeight, channel.NoiseReduction, channel.NoiseReductionPasses);
            if (sonarIndex.auto_gain != null)
                renderer.UploadGainTable(sonarIndex.auto_gain);
            renderer.UpdateSweepConstants(sonarIndex.sonar_index_info.min_time / 1000f, (float)sonarIndex.sonar_index_info.min_range,
                (float)sonarIndex.sonar_index_info.max_range, sonarIndex.sonar_index_info.max_time / 1000f, sonarIndex.auto_gain);
            _host = new DirectXImageHost(plot, surface);
            imageRenderer = renderer;
        }
        catch (Exception error)
        {
            // An unreadable log, or a failed device or shader (their entry points are hidden
            // strings), leaves the plot without an image; the reason goes to the application log.
            TrackWorkspace.AppendApplicationLog(error.Message);
        }
    }

    protected abstract float ComputeDisplayScale();

    protected abstract IViewportMetrics CreateSonarCell(Rect dataBlock);

    protected abstract void BuildGeometry();

    /// <summary>
    /// Where an entry's rows lie: its slice (one per entry, in order), the share of the slice's rows its
    /// pings fill, and how far across the slice its samples reach (the whole row, from the upper to the
    /// lower limit).
    /// </summary>
    internal void GetExtents(SonarFileIndexEntry entry, out float bottomTexture, out float pingTextureScale, out int blockIndex)
    {
        blockIndex = sonarIndex.SonarFileIndexEntries.IndexOf(entry);
        bottomTexture = 1f;
        pingTextureScale = Math.Min(1f, entry.num_pings / (float)gridHeight);
    }

    public override void Refresh()
    {
        displayWidth = Owner.RenderSize.Width;
        var window = new Rect(new Point(Owner.Position - sonarWindow.Width_ms, sonarWindow.UpperLimit), new Point(Owner.Position, sonarWindow.LowerLimit));
        if (window.Width <= 0 || window.Height <= 0)
            return;
        sonarCell = CreateSonarCell(window);
        if (imageRenderer == null)
            return;
        if (_palette != sonarWindow.Palette)
        {
            _palette = sonarWindow.Palette;
            imageRenderer.UploadPalette(_palette.PaletteColors.ToArray());
        }
        // Contrast and brightness make the window of values that the palette spans.
        float contrast = Math.Max(0.05f, sonarWindow.Contrast);
        float lowest = 0.5f - (0.5f + sonarWindow.Brightness) / contrast;
        imageRenderer.SetDisplayOptions(1f, lowest, lowest + 1f / contrast, eSidescanDisplayMode.Latest, false, 1f, sonarWindow.AutoGain);
        imageRenderer.SetViewRect(sonarCell.Scale(), sonarCell.Zoom(), sonarCell.OffsetX(), sonarCell.OffsetY());
        imageRenderer.DisplayScale(ComputeDisplayScale());
        BuildGeometry();
        _host.SetSize(Owner.RenderSize);
        using (DrawingContext dc = RenderOpen())
            dc.DrawImage(_host.Image, new Rect(Owner.RenderSize));
    }
}
