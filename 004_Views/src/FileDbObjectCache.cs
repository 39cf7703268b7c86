/*
 * Persists cached objects in a FileDb file as an ObjectCache with no regions. Values are
 * binary-serialized into a byte-array field under a string key, with an expiry stored beside them.
 * Opening purges expired records, and if opening fails a fresh file is created. Get, Set and
 * GetCount catch FileDb errors, call Repair and retry once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Caching;
using System.Runtime.Serialization.Formatters.Binary;
using FileDbNs;

public sealed partial class FileDbObjectCache : ObjectCache
{
    /// <summary>
    /// Shared by Get and Set for every value, so cached types must be serializable by
    /// BinaryFormatter.
    /// </summary>
    private readonly BinaryFormatter _formatter = new BinaryFormatter();
    /// <summary>
    /// AutoFlush off leaves writing to Flush. An AutoCleanThreshold of -1 turns off automatic
    /// cleaning, so deleted space is reclaimed only by Clean, as called in the constructor and
    /// Compact.
    /// </summary>
    private readonly FileDb _fileDb = new FileDb { AutoFlush = false, AutoCleanThreshold = -1 };

    public FileDbObjectCache(string name, string directory)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException(ResourceStringLoader.GetString(535847648));

        if (string.IsNullOrWhiteSpace(directory))
            throw new ArgumentException(ResourceStringLoader.GetString(535847592));

        _name = name;
        // The name is trimmed before joining, so " tiles " and "tiles" map to the same file.
        _path = Path.Combine(directory, name.Trim());

        if (string.IsNullOrEmpty(Path.GetExtension(_path)))
            _path += ResourceStringLoader.GetString(535847453);

        try
        {
            _fileDb.Open(_path, false);
            Trace.TraceInformation(ResourceStringLoader.GetString(535847424), _fileDb.NumRecords, _path);

            // Deletes every record whose expiry, the DateTime field CreateDatabase defines, is at
            // or before the current UTC time. Nothing else filters on expiry.
            _fileDb.DeleteRecords(new FilterExpression(ResourceStringLoader.GetString(535847872), DateTime.UtcNow, EqualityEnum.LessThanOrEqual));

            if (_fileDb.NumDeleted > 0)
            {
                Trace.TraceInformation(ResourceStringLoader.GetString(535847922), _fileDb.NumDeleted);
                _fileDb.Clean();
            }
        }
        catch
        {
            // Any failure to open or purge, such as a missing or unreadable file, replaces the
            // file with an empty database. Errors from CreateDatabase itself escape the
            // constructor.
            CreateDatabase();
        }

        if (_fileDb.IsOpen)
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
    }

    /// <summary>
    /// Returns 0 when the database is closed. After a read error it repairs and reads once more,
    /// and returns 0 if the repair fails.
    /// </summary>
    public override long GetCount(string regionName = null)
    {
        if (regionName != null)
            throw new NotSupportedException(ResourceStringLoader.GetString(535847815));

        long count = 0;

        if (_fileDb.IsOpen)
        {
            try
            {
                count = _fileDb.NumRecords;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStringLoader.GetString(535847848), ex.Message);

                if (Repair())
                    count = _fileDb.NumRecords;
            }
        }

        return count;
    }

    /// <summary>
    /// Fetches only the value field by key, so the record holds the byte array at index 0. Returns
    /// null when the database is closed.
    /// </summary>
    private Record GetRecord(string key)
    {
        Record record = null;

        if (_fileDb.IsOpen)
        {
            try
            {
                record = _fileDb.GetRecordByKey(key, new[] { ResourceStringLoader.GetString(535847801) }, false);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStringLoader.GetString(535847789), key, ex.Message);

                if (Repair())
                    record = _fileDb.GetRecordByKey(key, new[] { ResourceStringLoader.GetString(535847801) }, false);
            }
        }

        return record;
    }

    /// <summary>
    /// Returns null when there is no record. A record that can't be deserialized is logged and
    /// deleted, so later calls miss instead of failing again. The stored expiry isn't checked here.
    /// </summary>
    public override object Get(string key, string regionName = null)
    {
        if (key == null)
            throw new ArgumentNullException(ResourceStringLoader.GetString(535847713));

        if (regionName != null)
            throw new NotSupportedException(ResourceStringLoader.GetString(535847815));

        object value = null;
        Record record = GetRecord(key);

        if (record != null)
        {
            try
            {
                using (var stream = new MemoryStream((byte[])record[0]))
                {
                    value = _formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStringLoader.GetString(535847159), key, ex.Message);

                try
                {
                    _fileDb.DeleteRecordByKey(key);
                }
                catch (Exception deleteEx)
                {
                    Trace.TraceWarning(ResourceStringLoader.GetString(535847055), key, deleteEx.Message);
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Stores nothing, without throwing, when the database is closed or serialization fails.
    /// </summary>
    public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
    {
        if (key == null)
            throw new ArgumentNullException(ResourceStringLoader.GetString(535847713));

        if (value == null)
            throw new ArgumentNullException(ResourceStringLoader.GetString(535846990));

        if (regionName != null)
            throw new NotSupportedException(ResourceStringLoader.GetString(535847815));

        if (!_fileDb.IsOpen)
            return;

        byte[] buffer = null;

        try
        {
            using (var stream = new MemoryStream())
            {
                _formatter.Serialize(stream, value);
                buffer = stream.ToArray();
            }
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ResourceStringLoader.GetString(535846930), key, ex.Message);
        }

        if (buffer == null)
            return;

        // An absolute expiry wins. Otherwise a sliding window becomes a fixed time, so a 10-minute
        // window stores UtcNow plus 10 minutes and reads never renew it. With neither, the entry
        // never expires (DateTime.MaxValue).
        DateTime expires = DateTime.MaxValue;

        if (policy.AbsoluteExpiration != InfiniteAbsoluteExpiration)
            expires = policy.AbsoluteExpiration.UtcDateTime;
        else if (policy.SlidingExpiration != NoSlidingExpiration)
            expires = DateTime.UtcNow + policy.SlidingExpiration;

        try
        {
            // A successful Repair allows one retry, and an exception from that retry propagates.
            AddOrUpdateRecord(key, buffer, expires);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ResourceStringLoader.GetString(535846956), key, ex.Message);

            if (Repair())
                AddOrUpdateRecord(key, buffer, expires);
        }
    }

    /// <summary>
    /// Reads through Get, so a null key or a region throws there, and a missing or unreadable entry
    /// returns null without a second delete.
    /// </summary>
    public override object Remove(string key, string regionName = null)
    {
        object value = Get(key, regionName);

        if (value != null)
        {
            try
            {
                _fileDb.DeleteRecordByKey(key);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStringLoader.GetString(535847055), key, ex.Message);
            }
        }

        return value;
    }

    /// <summary>
    /// Writes buffered changes, since AutoFlush is off. Errors are only traced.
    /// </summary>
    public void Flush()
    {
        try
        {
            if (_fileDb.IsOpen)
                _fileDb.Flush();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ResourceStringLoader.GetString(535847407), ex.Message);
        }
    }

    public void Compact()
    {
        try
        {
            if (_fileDb.IsOpen)
                _fileDb.Clean();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ResourceStringLoader.GetString(535847345), ex.Message);
        }
    }

    /// <summary>
    /// Recreates the file from scratch, losing every entry: an existing file is deleted, or the
    /// directory is created when the file is absent. Its fields are a string primary key, the
    /// byte-array value that GetRecord reads and the DateTime expiry the constructor filters on.
    /// </summary>
    private void CreateDatabase()
    {
        if (_fileDb.IsOpen)
            _fileDb.Close();

        if (File.Exists(_path))
            File.Delete(_path);
        else
            Directory.CreateDirectory(Path.GetDirectoryName(_path));

        _fileDb.Create(_path, new[]
        {
            new Field(ResourceStringLoader.GetString(535847235), DataTypeEnum.String) { IsPrimaryKey = true },
            new Field(ResourceStringLoader.GetString(535847801), DataTypeEnum.Byte) { IsArray = true },
            new Field(ResourceStringLoader.GetString(535847872), DataTypeEnum.DateTime)
        });

        try
        {
            PrepareFile(_path);
        }
        catch (Exception)
        {
        }

        Trace.TraceInformation(ResourceStringLoader.GetString(535847241), _path);
    }

    /// <summary>
    /// Tries a reindex first and falls back to recreating the file, which drops all entries.
    /// Returns false only when recreating fails, which tells callers not to retry.
    /// </summary>
    private bool Repair()
    {
        try
        {
            _fileDb.Reindex();
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ResourceStringLoader.GetString(535847185), ex.Message);

            try
            {
                CreateDatabase();
            }
            catch (Exception createEx)
            {
                Trace.TraceWarning(ResourceStringLoader.GetString(535847201), _path, createEx.Message);
                return false;
            }
        }

        return true;
    }
}
