/*
 * Checks that the file-backed object cache keeps entries across runs. Values set in one instance
 * are written out when its process-exit handler runs and are read back by a new instance on the
 * same folder. The test cannot end its own process, so EndProcess calls that private handler by
 * reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Caching;
using Xunit;

public class TileCacheTests
{
    // what the cache does when the process ends: write and close its file
    private static void EndProcess(FileDbObjectCache cache)
    {
        typeof(FileDbObjectCache).GetMethod("OnProcessExit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cache, new object[] { null, EventArgs.Empty });
    }

    [Fact]
    public void CacheKeepsValuesAcrossRunsUntilTheyExpire()
    {
        string folder = Path.Combine(Path.GetTempPath(), "lorrozo-" + Guid.NewGuid().ToString("N"));
        var cache = new FileDbObjectCache("tiles", folder);
        // an hour ahead, stated in a time zone far from this machine's
        DateTimeOffset inAnHour = DateTimeOffset.UtcNow.AddHours(1).ToOffset(TimeSpan.FromHours(-11));
        cache.Set("tile/1", new byte[] { 1, 2, 3 }, new CacheItemPolicy { AbsoluteExpiration = inAnHour });
        // This entry has already expired when it is set, so the reopened cache must not return it,
        // which leaves a count of one.
        cache.Set("tile/2", new byte[] { 4 }, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddSeconds(-1) });
        // Setting tile/1 again must replace the first value, not add a second entry.
        cache.Set("tile/1", new byte[] { 5, 6 }, new CacheItemPolicy { AbsoluteExpiration = inAnHour });

        Assert.Equal(new byte[] { 5, 6 }, (byte[])cache.Get("tile/1"));
        Assert.Null(cache.Get("tile/3"));
        EndProcess(cache);

        var reopened = new FileDbObjectCache("tiles", folder);
        Assert.Equal(new byte[] { 5, 6 }, (byte[])reopened.Get("tile/1"));
        Assert.Null(reopened.Get("tile/2"));
        Assert.Equal(1, reopened.GetCount());
        EndProcess(reopened);
    }
}
