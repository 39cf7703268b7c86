/*
 * Estimates depth from one sonar ping by smoothing its samples with a forward sliding mean and
 * returning the depth of the strongest mean. The search starts at a fifth of the ping's lower
 * limit, and the window spans the samples down to maxDepth.
 */
using System;
using System.Linq;
using System.Windows;
using LorroZo.FileHandling.NativeImporters;


public sealed class DepthEstimator : IDepthReader {
    
    private double maxDepth;
    
    public DepthEstimator(double maxDepth) {
        this.maxDepth = maxDepth;
    }
    
    public double ReadDepth(LorroZo.FileHandling.NativeImporters.ping_data ping) {
        int ix;
        int jx;
        int[] colData = new int[ping.ping_bytes.Length];
        int startingIndex = ping.index_for_depth_m((ping.lower_limit / 5d));
        int width = (1 + ping.index_for_depth_m(this.maxDepth));
        for (ix = startingIndex; (ix < ping.ping_bytes.Length); ix++) {
            int count = 0;
            int sum = 0;
            // Near the end of the data the window is cut short, so fewer values are averaged.
            for (jx = ix; (jx < Math.Min(ping.ping_bytes.Length, (ix + width))); jx++) {
                sum = (sum + ping.ping_bytes[jx]);
                count = (count + 1);
            }
            colData[ix] = ((byte)((sum / count)));
        }
        int bestVal = int.MinValue;
        int bestIndex = -1;
        for (ix = startingIndex; (ix < (colData.Length - 1)); ix++) {
            // Strict comparison keeps the first index on ties.
            if ((colData[ix] > bestVal)) {
                bestIndex = ix;
                bestVal = colData[ix];
            }
        }
        return ping.depth_m_for_index(bestIndex);
    }
}
