/*
 * Estimates bottom depth from one ping. It smooths the echo bytes from the one-metre index onward
 * with a moving average and takes the index of the largest smoothed value. It then converts that
 * index to metres, subtracts the depth of _windowSize samples and clamps the result at zero.
 */
using System;
using LorroZo.FileHandling.NativeImporters;

/// <summary>
/// Finds the bottom as the strongest smoothed return below one metre.
/// </summary>
public sealed class StrongestReturnDetector : IDepthReader
{
    private int _windowSize;

    public StrongestReturnDetector(int windowSize)
    {
        _windowSize = windowSize;
    }

    public double ReadDepth(ping_data ping)
    {
        byte[] bytes = ping.ping_bytes;
        byte[] smoothed = new byte[bytes.Length];
        int start = ping.index_for_depth_m(1d);

        // moving average around each sample
        for (int i = start; i < bytes.Length; i++)
        {
            int sum = 0;
            int count = 0;
            // The window runs from i − w up to i + w − 1, so w = 2 and i = 10 average samples 8 to
            // 11. Near either end of the ping, fewer samples are averaged. A _windowSize of 0
            // leaves count at zero, and the division throws.
            int from = Math.Max(0, i - _windowSize);
            int to = Math.Min(bytes.Length, i + _windowSize);
            for (int k = from; k < to; k++)
            {
                sum += bytes[k];
                count++;
            }
            smoothed[i] = (byte)(sum / count);
        }

        // strongest return
        int bottomIndex = -1;
        byte strongest = 0;
        for (int i = start; i < smoothed.Length; i++)
        {
            if (smoothed[i] > strongest)
            {
                bottomIndex = i;
                strongest = smoothed[i];
            }
        }

        // The depth of _windowSize samples is subtracted from the peak depth, and any negative
        // result is raised to 0.
        double offset = ping.depth_m_for_index(_windowSize);
        return Math.Max(0d, ping.depth_m_for_index(bottomIndex) - offset);
    }
}
