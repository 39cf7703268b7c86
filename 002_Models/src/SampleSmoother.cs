/*
 * Smooths a series of timed values with a triangle-weighted moving average over windowSize samples
 * on each side. Only positive values take part, and the output has one sample per input with the
 * same times. Where little weight is found nearby, the last averaged value is carried forward
 * instead.
 */
using System;
using System.Collections.Generic;

internal sealed class SampleSmoother
{
    public SampleSmoother()
    {
    }

    internal static List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>> SmoothSamples(List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>> samples, int windowSize)
    {
        // A null list returns null, and a list under 10 samples returns the same list unchanged.
        if (samples == null || samples.Count < 10)
        {
            return samples;
        }

        double prevValue = 0;

        var filtered = new List<LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>>();
        for (var i = 0; i < samples.Count; i++)
        {
            // collect the points in the window
            var divisor = 0;
            double weightedSum = 0;

            for (var j = -windowSize; j <= windowSize; j++)
            {
                var index = i + j;
                if (index >= 0 && index < samples.Count && samples[index].value > 0)
                {
                    // With windowSize 3 the weights are 0,1,2,3,2,1,0, so the window's outermost
                    // samples add nothing.
                    var weight = windowSize - Math.Abs(j);  // Weight high for close points, low for far points
                    weightedSum += weight * samples[index].value;
                    divisor += weight;
                }
            }

            // divisor <= windowSize means at most the centre's worth of weight was found, so the
            // previous average is repeated, once one exists.
            if (divisor <= windowSize && prevValue > 0)
            {
                filtered.Add(new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(samples[i].time_ms(), prevValue));
            }
            else if (divisor > 0)
            {
                var filteredPoint = new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(samples[i].time_ms(), weightedSum / divisor);
                filtered.Add(filteredPoint);
                prevValue = filteredPoint.value;
            }
            else
            {
                // Reached when no positive sample has weight, which includes every sample when
                // windowSize is 0.
                filtered.Add(new LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>(samples[i].time_ms(), samples[i].value));
            }
        }

        return filtered;
    }
}
