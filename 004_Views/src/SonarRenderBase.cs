/*
 * Base of the sonar plot's image layer: the channel's rows, one texture slice per index entry, drawn
 * by the Direct3D sonar renderer over the time and depth window of the plot. The subclass builds the
 * geometry of the window; this base answers where each entry's rows lie in the textures.
 */
using System;
using System.Linq;
using System.Windows;
using LorroZo.Models;
using LorroZo.Models.Sonar;

internal abstract class SonarRenderBase : LayerVisualBase
{
    protected readonly SonarChannelViewModel sonarWindow;
    protected readonly TrackChannel sonarIndex;
    protected readonly SonarRenderBase extentProvider;
    protected readonly int gridWidth, gridHeight;
    protected SonarShaderRenderer meshBuffer;
    protected IViewportMetrics sonarCell;
    protected double displayWidth;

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
    }

    protected abstract float ComputeDisplayScale();

    protected abstract IViewportMetrics CreateSonarCell(Rect dataBlock);

    protected abstract void BuildGeometry();

    /// <summary>
    /// Where an entry's rows lie: its slice (one per entry, in order), the share of the slice's rows its
    /// pings fill, and how far across the slice its samples reach.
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
        if (meshBuffer != null)
            BuildGeometry();
    }
}
