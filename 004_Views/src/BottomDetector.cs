using System;
using LorroZo.FileHandling.NativeImporters;

/// <summary>
/// Estimates the bottom depth of one ping by sliding a window of sample sums along the ping and
/// picking the place where the sum rises most steeply.
/// </summary>
public sealed class BottomDetector : IDepthReader
{
    private double m_depth;

    public BottomDetector(double detectionDepth)
    {
        // A depth in metres that sets the window length, in samples, through the ping's own
        // depth-to-index conversion.
        m_depth = detectionDepth;
    }

    /// <summary>
    /// Returns the depth in meters of the returning ping 
    /// </summary>
    public double ReadDepth(ping_data pingData)
    {
        // Samples shallower than 1.5 m are never considered, so returns near the transducer cannot
        // be picked as the bottom.
        int minPingDepthIndex = pingData.index_for_depth_m(1.5);

        // The window length in samples; for example, if the configured depth maps to index 3, each
        // window covers 4 samples.
        var windowLength = 1 + pingData.index_for_depth_m(m_depth);

        // Entries below the start index stay zero and are never compared.
        var windowSums = new int[pingData.ping_bytes.Length];

        // Forward sweep
        for (var i = minPingDepthIndex; i < pingData.ping_bytes.Length; i++)
        {
            var sum = 0;
            var populationSize = 0;

            // Near the end of the ping the window is cut short by the array length, so the last
            // sums cover fewer samples and tend to fall. Each sum costs one pass over the window,
            // so the sweep takes samples times window length steps.
            for (var j = i; j < Math.Min(pingData.ping_bytes.Length, i+windowLength); j++)
            {
                sum += pingData.ping_bytes[j];
                populationSize++;
            }

            // The raw sum is stored, not an average; since all full windows have the same length,
            // comparing sums ranks them the same way.
            windowSums[i] = sum;
        }

        var maxIndex = -1;
        var maxDelta = int.MinValue;

        // With full windows, the difference between neighbouring sums equals the sample entering
        // the window minus the sample leaving it. For example, with window 2 and bytes
        // 0,0,10,50,50 the sums are 0,10,60,100,50 and the differences are 10,50,40,-50, so index
        // 1 wins.
        for (var i = minPingDepthIndex; i < windowSums.Length - 1; i++)
        {
            // A strict comparison keeps the first of equal rises, which is the shallowest
            // candidate.
            if (windowSums[i + 1] - windowSums[i] > maxDelta)
            {
                maxIndex = i;
                maxDelta = windowSums[i + 1] - windowSums[i];
            }
        }

        // If fewer than two samples lie at or past the start index, no comparison runs and -1 is
        // passed to the conversion.
        return pingData.depth_m_for_index(maxIndex);
    }
}
