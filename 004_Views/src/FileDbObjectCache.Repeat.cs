/*
 * Stores serialized objects in a FileDb file as an ObjectCache: each record holds a key, the
 * BinaryFormatter bytes of the value and an expiry time. The constructor opens the file and
 * deletes records already past their expiry. If opening fails, it replaces the file with a new
 * empty one, and it hooks the process-exit handler only when the file ended up open. When a FileDb
 * read, count or write throws, RecoverReopenCache reindexes the file or, if that fails, recreates
 * it, and the call is tried once more. Regions are refused with NotSupportedException, and a
 * closed file makes reads return null or zero and makes writes do nothing.
 */
using System;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.Serialization.Formatters.Binary;
using FileDbNs;

public sealed partial class FileDbObjectCache : ObjectCache
{
    private readonly BinaryFormatter formatter = new BinaryFormatter();
    /// <summary>
    /// AutoFlush is off, so writes stay pending until FlushDatabase or the exit handler flushes
    /// them.
    /// </summary>
    private readonly FileDb db = new FileDb { AutoFlush = false, AutoCleanThreshold = -1 };

    public FileDbObjectCache(string cacheName, string path)
    {
        if (string.IsNullOrWhiteSpace(cacheName))
        {
            throw new ArgumentException(StringTable.Get(-961178692));
        }

        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentException(StringTable.Get(-961178876));
        }

        this.cacheName = cacheName;
        // The name is trimmed before it becomes the file name, so a cacheName of " tiles " with
        // path "C:\data" gives "C:\data\tiles" before any extension is added.
        this.filePath = Path.Combine(path, cacheName.Trim());

        // A default extension is appended only when the combined path has none; a name that
        // already has one is kept as given.
        if (string.IsNullOrEmpty(Path.GetExtension(this.filePath)))
        {
            this.filePath += StringTable.Get(-961178805);
        }

        // Any failure while opening or purging, including a corrupt file, sends control to
        // OpenNewCacheFile, so the cache starts empty rather than failing. If that recreation
        // throws too, the constructor throws.
        try
        {
            this.db.Open(this.filePath, false);
            System.Diagnostics.Trace.TraceInformation(StringTable.Get(-961178788), this.db.NumRecords, this.filePath);

            // remove expired cache items
            this.db.DeleteRecords(new FilterExpression(StringTable.Get(-961178980), DateTime.UtcNow, EqualityEnum.LessThanOrEqual));
            // The filter uses the same field id as the DateTime field in OpenNewCacheFile, so
            // records whose expiry is at or before now are deleted. Clean runs only when at least
            // one record was removed.
            if (this.db.NumDeleted > 0)
            {
                System.Diagnostics.Trace.TraceInformation(StringTable.Get(-961178974), this.db.NumDeleted);
                this.db.Clean();
            }
        }
        catch
        {
            this.OpenNewCacheFile();
        }

        // If the file could not be opened, no exit handler is hooked, and every later call sees
        // IsOpen false.
        if (this.db.IsOpen)
        {
            AppDomain.CurrentDomain.ProcessExit += this.OnShutdownCloseCacheFile;
        }
    }

    /// <summary>
    /// Returns 0 when the file is closed or when recovery fails; a region name always throws, even
    /// on a closed file.
    /// </summary>
    public override long GetCount(string region = null)
    {
        if (region != null)
        {
            throw new NotSupportedException(StringTable.Get(-961178927));
        }

        long count = 0;
        if (this.db.IsOpen)
        {
            try
            {
                count = this.db.NumRecords;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961179132), e.Message);
                // A throwing count is retried once, and only after recovery succeeded; a recreated
                // file then counts 0.
                if (this.RecoverReopenCache())
                {
                    count = this.db.NumRecords;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns null when the file is closed, the key is absent, or both the lookup and its retry
    /// after recovery fail to produce a record.
    /// </summary>
    private Record GetRecord(string key)
    {
        Record record = null;

        if (this.db.IsOpen)
        {
            try
            {
                // Only one field is requested, the byte-array field, whose string id is the same
                // as in OpenNewCacheFile. This is why Get can read the serialized value as
                // record[0].
                record = this.db.GetRecordByKey(key, new[] { StringTable.Get(-961179081) }, false);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961179077), key, e.Message);

                if (this.RecoverReopenCache())
                {
                    record = this.db.GetRecordByKey(key, new[] { StringTable.Get(-961179081) }, false);
                }
            }
        }

        return record;
    }

    /// <summary>
    /// The expiry column is not read here; records past their time are dropped only when the
    /// constructor opens the file.
    /// </summary>
    public override object Get(string key, string region = null)
    {
        if (key == null)
        {
            throw new ArgumentNullException(StringTable.Get(-961179009));
        }

        if (region != null)
        {
            throw new NotSupportedException(StringTable.Get(-961178927));
        }

        object item = null;
        Record record = this.GetRecord(key);
        if (record != null)
        {
            // A record whose bytes cannot be deserialized is deleted, and null is returned as
            // though the key were missing. If deleting also fails, that is only traced.
            try
            {
                using (var dataStream = new MemoryStream((byte[])record[0]))
                {
                    item = this.formatter.Deserialize(dataStream);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176159), key, e.Message);
                try
                {
                    this.db.DeleteRecordByKey(key);
                }
                catch (Exception e2)
                {
                    System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176103), key, e2.Message);
                }
            }
        }

        return item;
    }

    /// <summary>
    /// The key, value and region are checked before IsOpen, so bad arguments throw even when the
    /// file is closed. A closed file makes the call a silent no-op.
    /// </summary>
    public override void Set(string key, object value, CacheItemPolicy policy, string region = null)
    {
        if (key == null)
        {
            throw new ArgumentNullException(StringTable.Get(-961179009));
        }

        if (value == null)
        {
            throw new ArgumentNullException(StringTable.Get(-961176290));
        }

        if (region != null)
        {
            throw new NotSupportedException(StringTable.Get(-961178927));
        }

        if (this.db.IsOpen)
        {
            byte[] buffer = null;
            try
            {
                using (var dataStream = new MemoryStream())
                {
                    this.formatter.Serialize(dataStream, value);
                    buffer = dataStream.ToArray();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176254), key, e.Message);
            }

            // A value that could not be serialized is only traced and nothing is written, so the
            // key keeps its earlier value.
            if (buffer != null)
            {
                // An absolute expiration wins over a sliding one, and with neither the record
                // never expires. A 10-minute sliding policy becomes a fixed time of now plus 10
                // minutes, and reads do not move it.
                DateTime expiration = DateTime.MaxValue;
                if (policy.AbsoluteExpiration != ObjectCache.InfiniteAbsoluteExpiration)
                {
                    expiration = policy.AbsoluteExpiration.UtcDateTime;
                }
                else if (policy.SlidingExpiration != ObjectCache.NoSlidingExpiration)
                {
                    expiration = DateTime.UtcNow + policy.SlidingExpiration;
                }

                try
                {
                    this.InsertRecord(key, buffer, expiration);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176200), key, e.Message);
                    // The write is retried once after a successful recovery. If the file was
                    // recreated, the new record is its only content.
                    if (this.RecoverReopenCache())
                    {
                        this.InsertRecord(key, buffer, expiration);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Get runs first, so a null key throws and a region is refused. An entry that fails to
    /// deserialize is already deleted by Get, and the result is null.
    /// </summary>
    public override object Remove(string key, string region = null)
    {
        object item = this.Get(key, region);
        if (item != null)
        {
            try
            {
                this.db.DeleteRecordByKey(key);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176103), key, e.Message);
            }
        }

        return item;
    }

    /// <summary>
    /// Errors are traced and swallowed, so callers can flush at any time without handling
    /// exceptions; a closed file is skipped.
    /// </summary>
    public void FlushDatabase()
    {
        try
        {
            if (this.db.IsOpen)
            {
                this.db.Flush();
            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176391), e.Message);
        }
    }

    public void CleanDatabase()
    {
        try
        {
            if (this.db.IsOpen)
            {
                this.db.Clean();
            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176337), e.Message);
        }
    }

    /// <summary>
    /// Any existing file at the path is deleted, and all its records are lost. Only when no file
    /// exists is the directory created, so a missing folder is built before Create.
    /// </summary>
    private void OpenNewCacheFile()
    {
        // since we've failed to open the cache, delete it
        // note: this will throw if the file is in use, or if we have a corrupt file system
        if (this.db.IsOpen)
        {
            this.db.Close();
        }

        if (File.Exists(this.filePath))
        {
            File.Delete(this.filePath);
        }
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));
        }

        // The three fields are a string primary key, a byte array for the serialized value and a
        // DateTime for the expiry. The string ids here must match those used by GetRecord and the
        // constructor's filter.
        this.db.Create(
            this.filePath,
            new Field(StringTable.Get(-961176547), DataTypeEnum.String) { IsPrimaryKey = true },
            new Field(StringTable.Get(-961179081), DataTypeEnum.Byte) { IsArray = true },
            new Field(StringTable.Get(-961178980), DataTypeEnum.DateTime));

        // Failing to set the file attribute is ignored, since the new file is already usable.
        try
        {
            this.ApplyNoIndexAttribute(this.filePath);
        }
        catch (Exception)
        {
        }

        System.Diagnostics.Trace.TraceInformation(StringTable.Get(-961176537), this.filePath);
    }

    /// <summary>
    /// Returns true after a successful reindex or recreation, and false only when both fail. When
    /// recreation succeeds, callers retry their call against an empty file.
    /// </summary>
    private bool RecoverReopenCache()
    {
        try
        {
            this.db.Reindex();
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176497), e.Message);
            try
            {
                this.OpenNewCacheFile();
            }
            catch (Exception e2)
            {
                System.Diagnostics.Trace.TraceWarning(StringTable.Get(-961176449), this.filePath, e2.Message);
                return false;
            }
        }

        return true;
    }
}
