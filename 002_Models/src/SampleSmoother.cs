using System;
using System.Collections.Generic;

internal sealed class SampleSmoother
{
    public SampleSmoother()
    {
    }

    internal static List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>> SmoothSamples(List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>> heights, int windowSize)
    {
        if (heights == null || heights.Count < 10)
        {
            return heights;
        }

        double prevSpeed = 0;

        var filtered = new List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>>();
        for (var i = 0; i < heights.Count; i++)
        {
            // collect the points in the window
            var divisor = 0;
            double sumOfHeights = 0;

            for (var j = -windowSize; j <= windowSize; j++)
            {
                var index = i + j;
                if (index >= 0 && index < heights.Count && heights[index].value > 0)
                {
                    var weight = windowSize - Math.Abs(j);  // Weight high for close points, low for far points
                    sumOfHeights += weight * heights[index].value;
                    divisor += weight;
                }
            }

            if (divisor <= windowSize && prevSpeed > 0)
            {
                var g = new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(heights[i].time_ms(), prevSpeed);
                filtered.Add(g);
            }
            else if (divisor > 0)
            {
                var filteredPoint = new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(heights[i].time_ms(), sumOfHeights / divisor);
                filtered.Add(filteredPoint);
                prevSpeed = filteredPoint.value;
            }
            else
            {
                filtered.Add(new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(heights[i].time_ms(), heights[i].value));
            }
        }

        return filtered;
    }
}
