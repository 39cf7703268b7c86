/*
 * Builds the sonar image mesh for the time window ending at the viewer position and spanning
 * Width_ms before it. Each index entry that overlaps the window is split at its
 * ping_times into quads. A quad's x comes from ping times and its y from the entry's upper and
 * lower limits, both mapped to -1..1 over the index's time and range extents. Texture extents come
 * from extentProvider, and all quads are built by SegmentMeshBuilder (which records where each
 * block of the tile grid starts) and uploaded to imageRenderer in one UploadGeometry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using LorroZo.Models;
using LorroZo.Models.Sonar;

/// <summary>
/// Builds the sonar image geometry for the pings inside the displayed time window.
/// </summary>
internal sealed class SonarImageLayer : SonarRenderBase
{
    internal SonarImageLayer(SonarPlotBase plot, SonarChannelViewModel channel)
        : base(plot, channel, 2048, 512)
    {
    }

    protected override float ComputeDisplayScale()
    {
        // Pixels per ping shown: width 1024, ping rate 10 and a 5000 ms window give 1024/50 =
        // 20.48; a zero rate or window yields infinity.
        return (float)(displayWidth / (pingRate * sonarWindow.Width_ms / 1000d));
    }

    protected override IViewportMetrics CreateSonarCell(Rect dataBlock)
    {
        return new SonarCellGeometry(
            new Rect(
                new Point((double)sonarIndex.sonar_index_info.min_time, sonarIndex.sonar_index_info.min_range),
                new Point((double)sonarIndex.sonar_index_info.max_time, sonarIndex.sonar_index_info.max_range)),
            dataBlock);
    }

    protected override void BuildGeometry()
    {
        var lowerTime = (int)Math.Round(sonarWindow.SonarViewerViewModel.Position - sonarWindow.Width_ms);
        var upperTime = (int)Math.Round(sonarWindow.SonarViewerViewModel.Position);

        List<SonarPingBlock> blockList = new List<SonarPingBlock>();
        int index;
        foreach (var entry in sonarIndex.SonarFileIndexEntries.Where((x) =>
            {
                // Every entry that overlaps the window is drawn, the one under way at the position
                // included.
                return x.end_time >= lowerTime && x.time_offset_ms <= upperTime;
            }))
        {
            int blockIndex = 0;
            float bottomTexture;
            float pingTextureScale;

            // Get the entry's texture extents and the block it is stored in.
            extentProvider.GetExtents(entry, out bottomTexture, out pingTextureScale, out blockIndex);

            float depth_ratio = (float)Math.Abs(entry.lower_limit);
            for (index = 0; index < entry.ping_times.Count; index++)
            {
                var pingIndex = entry.ping_times[index].Item1;
                var pingTime = entry.ping_times[index].Item2;

                var nextPingIndex = entry.num_pings;
                var nextPingStart = entry.end_time;
                // Each segment ends where the next one starts; the last runs to end_time and
                // num_pings. Example: ping_times (0,1000),(40,1800), num_pings 100, end_time 2500
                // give spans 1000..1800 and 1800..2500, with texture fractions 0..0.4 and 0.4..1.0
                // times pingTextureScale.
                if (index < (entry.ping_times.Count - 1))
                {
                    nextPingIndex = entry.ping_times[index + 1].Item1;
                    nextPingStart = entry.ping_times[index + 1].Item2;
                }

                // Times are divided by 1000 for the x values stored with the frames and the block.
                float leftTopXPos = pingTime / 1000f;
                float nextPingStartPos = nextPingStart / 1000f;
                float leftTopTexture = ((float)pingIndex / entry.num_pings) * pingTextureScale;
                float rightBottomTexture = ((float)nextPingIndex / entry.num_pings) * pingTextureScale;

                // Top corners take 0 and bottom corners bottomTexture in the same texture slot,
                // while left corners take leftTopTexture and right corners rightBottomTexture.
                blockList.Add(new SonarPingBlock(blockIndex, leftTopXPos, ePortStarboard.Port,
                    // Left top
                    new PositionFrame(PositionToWorld(pingTime), PositionToWorld(entry.upper_limit), 0f, 0f, leftTopTexture, blockIndex, leftTopXPos, (float)entry.upper_limit, depth_ratio),
                    // Right top
                    new PositionFrame(PositionToWorld(nextPingStart), PositionToWorld(entry.upper_limit), 0f, 0f, rightBottomTexture, blockIndex, nextPingStartPos, (float)entry.upper_limit, depth_ratio),
                    // Right bottom
                    new PositionFrame(PositionToWorld(nextPingStart), PositionToWorld(entry.lower_limit), 0f, bottomTexture, rightBottomTexture, blockIndex, nextPingStartPos, (float)entry.upper_limit, depth_ratio),
                    // Left bottom
                    new PositionFrame(PositionToWorld(pingTime), PositionToWorld(entry.lower_limit), 0f, bottomTexture, leftTopTexture, blockIndex, leftTopXPos, (float)entry.upper_limit, depth_ratio)));
            }
        }

        List<PositionFrame> vertices;
        List<uint> indices;
        // The whole window is rebuilt and uploaded on every call.
        SegmentMeshBuilder.BuildMesh(blockList, out vertices, out indices, tileGrid);
        imageRenderer.UploadGeometry(vertices.ToArray(), indices.ToArray());
    }

    private float PositionToWorld(int x)
    {
        // Time maps linearly so min_time goes to -1 and min_time+time_range to 1: min 0, range
        // 10000, x 2500 gives 0.25*2-1 = -0.5.
        return (float)((double)(x - sonarIndex.sonar_index_info.min_time) / (double)sonarIndex.sonar_index_info.time_range) * 2f - 1f;
    }

    private float PositionToWorld(double x)
    {
        // Range maps with a flip, so min_range goes to +1 and the far end to -1: min 0,
        // limits_range 50, x 10 gives (0.4-1)*-1 = 0.6.
        return (float)((x - sonarIndex.sonar_index_info.min_range) / sonarIndex.sonar_index_info.limits_range * 2d - 1d) * -1f;
    }
}
