/*
 * Holds summary values for a track. The constructor marks the depths and the start and end indexes
 * as unset with -1, sets maxIndex to int.MinValue and leaves pairs null.
 */
using System;
using System.Collections.Generic;

internal sealed class TrackSummary
{
    internal int maxIndex;
    internal double maxDepth;
    internal double minDepth;
    internal int startIndex;
    internal int endIndex;
    internal int binCount;
    internal int bucketSize;
    internal int count;
    internal List<Tuple<int, int>> pairs;

    internal TrackSummary(int bin_count, int bucket_size)
    {
        maxIndex = int.MinValue;
        maxDepth = -1;
        minDepth = -1;
        startIndex = -1;
        endIndex = -1;
        binCount = bin_count;
        bucketSize = bucket_size;
        count = 0;
    }
}
