/*
 * Stores serialized objects in one FileDb file keyed by string and serves them as an ObjectCache
 * without region support. The constructor opens the file and purges expired records. If opening
 * fails, it recreates the file empty. Set serializes a value with BinaryFormatter and stores the
 * bytes with a UTC expiration, and Get deserializes them back. When a database call throws,
 * Reindex rebuilds the indexes or replaces the file, and the call is retried once. Most failures
 * are traced instead of thrown, so callers see a miss or a no-op.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.Serialization.Formatters.Binary;
using FileDbNs;

public sealed partial class FileObjectCache : ObjectCache
{
    private readonly BinaryFormatter formatter = new BinaryFormatter();
    /// <summary>
    /// AutoFlush is off, so writes reach disk through Flush. The automatic cleaning threshold is
    /// -1, and cleaning is done in the constructor and in CleanDatabase.
    /// </summary>
    private readonly FileDb db = new FileDb { AutoFlush = false, AutoCleanThreshold = -1 };

    public FileObjectCache(string cacheName, string dirPath)
    {
        if (string.IsNullOrWhiteSpace(cacheName))
            throw new ArgumentException("Cache name is null or empty");
        if (string.IsNullOrWhiteSpace(dirPath))
            throw new ArgumentException("Cache file directory path is null or empty");

        name = cacheName;
        // The trimmed name becomes the file name, and .json is added when it has no extension, so
        // "views" becomes dirPath/views.json.
        path = Path.Combine(dirPath, cacheName.Trim());
        if (string.IsNullOrEmpty(Path.GetExtension(path)))
            path += ".json";

        try
        {
            db.Open(path, false);
            Trace.TraceInformation("Opened cache with {0} entries from \"{1}\".", db.NumRecords, path);
            // Records expiring at or before now are removed on open, so they never survive a
            // restart; Clean runs only when something was deleted.
            db.DeleteRecords(new FilterExpression("expiration", DateTime.UtcNow, EqualityEnum.LessThanOrEqual));
            if (db.NumDeleted > 0)
            {
                Trace.TraceInformation("Deleted {0} expired cache entries.", db.NumDeleted);
                db.Clean();
            }
        }
        catch
        {
            // Any failure while opening or purging discards the file and starts an empty one; if
            // CreateDb also throws, the constructor throws.
            CreateDb();
        }

        if (db.IsOpen)
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
    }

    public override long GetCount(string regionName = null)
    {
        if (regionName != null)
            throw new NotSupportedException(kRegionsNotImplemented);

        var count = 0L;
        if (db.IsOpen)
        {
            try
            {
                count = db.NumRecords;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not get record count: {0}", ex.Message);
                // One reindex attempt is made before reading the count again; if that second read
                // throws, the exception escapes.
                if (Reindex())
                    count = db.NumRecords;
            }
        }

        return count;
    }

    private Record GetRecord(string key)
    {
        Record foundRecord = null;
        if (db.IsOpen)
        {
            try
            {
                // Only the data field is requested, which is why Get reads the byte array at
                // rec[0].
                foundRecord = db.GetRecordByKey(key, new[] { "data" }, false);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not get record with key \"{0}\": {1}", key, ex.Message);
                if (Reindex())
                    foundRecord = db.GetRecordByKey(key, new[] { "data" }, false);
            }
        }

        return foundRecord;
    }

    public override object Get(string key, string regionName = null)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));
        if (regionName != null)
            throw new NotSupportedException(kRegionsNotImplemented);

        object item = null;
        var rec = GetRecord(key);

        if (rec != null)
        {
            try
            {
                using (var stream = new MemoryStream((byte[])rec[0]))
                    item = formatter.Deserialize(stream);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not deserialize cached object with key \"{0}\": {1}", key, ex.Message);
                try
                {
                    // A record that cannot be deserialized is deleted so it cannot fail again, and
                    // Get returns null as for a miss.
                    db.DeleteRecordByKey(key);
                }
                catch (Exception exDelete)
                {
                    Trace.TraceWarning("Could not delete bad cache record with key \"{0}\": {1}", key, exDelete.Message);
                }
            }
        }

        return item;
    }

    public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));
        if (value == null)
            throw new ArgumentNullException(nameof(value));
        if (regionName != null)
            throw new NotSupportedException(kRegionsNotImplemented);

        if (db.IsOpen)
        {
            byte[] data = null;
            try
            {
                using (var stream = new MemoryStream())
                {
                    formatter.Serialize(stream, value);
                    data = stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // On failure data stays null, so nothing is stored and Set returns normally.
                Trace.TraceWarning("Could not serialize object with key \"{0}\": {1}", key, ex.Message);
            }

            if (data != null)
            {
                // Absolute expiration takes precedence over sliding. For example, a 10-minute
                // sliding policy set at 12:00 UTC stores 12:10 UTC. With neither set, MaxValue
                // keeps the record until removed. Reads never extend the stored time.
                var expirationTime = DateTime.MaxValue;
                if (policy.AbsoluteExpiration != InfiniteAbsoluteExpiration)
                    expirationTime = policy.AbsoluteExpiration.UtcDateTime;
                else if (policy.SlidingExpiration != NoSlidingExpiration)
                    expirationTime = DateTime.UtcNow + policy.SlidingExpiration;

                try
                {
                    UpsertRecord(key, data, expirationTime);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("Could not update or insert cached record with key \"{0}\": {1}", key, ex.Message);
                    if (Reindex())
                        UpsertRecord(key, data, expirationTime);
                }
            }
        }
    }

    public override object Remove(string key, string regionName = null)
    {
        // Get checks the arguments and deletes undeserializable records itself, so the delete
        // below runs only for keys that returned a value.
        var value = Get(key, regionName);
        if (value != null)
        {
            try
            {
                db.DeleteRecordByKey(key);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not delete bad cache record with key \"{0}\": {1}", key, ex.Message);
            }
        }

        return value;
    }

    public void Flush()
    {
        try
        {
            if (db.IsOpen)
                db.Flush();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("Could not flush cache file to disk: {0}", ex.Message);
        }
    }

    public void CleanDatabase()
    {
        try
        {
            if (db.IsOpen)
                db.Clean();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("Could not clean cache file: {0}", ex.Message);
        }
    }

    private void CreateDb()
    {
        if (db.IsOpen)
            db.Close();
        // An existing file is replaced; otherwise the directory is created so Create has somewhere
        // to write.
        if (File.Exists(path))
            File.Delete(path);
        else
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The expiration field is what the constructor's purge filter compares against the current
        // UTC time.
        db.Create(path,
            new Field("key", DataTypeEnum.String) { IsPrimaryKey = true },
            new Field("data", DataTypeEnum.Byte) { IsArray = true },
            new Field("expiration", DataTypeEnum.DateTime));

        try
        {
            // Failure to set attributes is ignored because the new file is still usable.
            SetDbFileAttributes(path);
        }
        catch (Exception)
        {
        }

        Trace.TraceInformation("Created cache file \"{0}\".", path);
    }

    /// <summary>
    /// Returns true after a successful reindex or recreation so the caller retries once; after
    /// recreation the file is empty, so a retried read finds nothing.
    /// </summary>
    private bool Reindex()
    {
        try
        {
            db.Reindex();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("Could not reindex database file: {0}", ex.Message);
            try
            {
                CreateDb();
            }
            catch (Exception exCreate)
            {
                Trace.TraceWarning("Could not create a new database file at \"{0}\": {1}", path, exCreate.Message);
                return false;
            }
        }

        return true;
    }
}
