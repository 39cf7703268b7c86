/*
 * The rest of the FileDb cache: its name and file, the record upsert, the file's preparation, the
 * flush when the process ends, and the ObjectCache members. The cache has no regions, change monitors
 * or enumeration; asking for them throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Caching;
using FileDbNs;

public sealed partial class FileDbObjectCache
{
    private readonly string _name;
    private readonly string _path;

    public override string Name => _name;

    public override DefaultCacheCapabilities DefaultCacheCapabilities =>
        DefaultCacheCapabilities.AbsoluteExpirations | DefaultCacheCapabilities.SlidingExpirations;

    public override object this[string key]
    {
        get { return Get(key); }
        set { Set(key, value, InfiniteAbsoluteExpiration); }
    }

    public override bool Contains(string key, string regionName = null)
    {
        return Get(key, regionName) != null;
    }

    public override CacheItem GetCacheItem(string key, string regionName = null)
    {
        object value = Get(key, regionName);
        return value == null ? null : new CacheItem(key, value);
    }

    public override void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
    {
        Set(key, value, new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration }, regionName);
    }

    public override void Set(CacheItem item, CacheItemPolicy policy)
    {
        Set(item.Key, item.Value, policy, item.RegionName);
    }

    public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
    {
        return AddOrGetExisting(key, value, new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration }, regionName);
    }

    public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null)
    {
        object existing = Get(key, regionName);
        if (existing == null)
            Set(key, value, policy, regionName);
        return existing;
    }

    public override CacheItem AddOrGetExisting(CacheItem item, CacheItemPolicy policy)
    {
        object existing = AddOrGetExisting(item.Key, item.Value, policy, item.RegionName);
        return new CacheItem(item.Key, existing ?? item.Value);
    }

    public override IDictionary<string, object> GetValues(IEnumerable<string> keys, string regionName = null)
    {
        var values = new Dictionary<string, object>();
        foreach (string key in keys)
        {
            object value = Get(key, regionName);
            if (value != null)
                values[key] = value;
        }
        return values;
    }

    protected override IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        throw new NotSupportedException();
    }

    public override CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(IEnumerable<string> keys, string regionName = null)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Stores the value under the key, replacing what the key held.
    /// </summary>
    private void AddOrUpdateRecord(string key, byte[] data, DateTime expires)
    {
        var values = new FieldValues
        {
            { ResourceStringLoader.GetString(535847801), data },
            { ResourceStringLoader.GetString(535847872), expires }
        };
        if (_fileDb.GetRecordByKey(key, new string[0], false) != null)
        {
            _fileDb.UpdateRecordByKey(key, values);
        }
        else
        {
            values.Add(ResourceStringLoader.GetString(535847235), key);
            _fileDb.AddRecord(values);
        }
    }

    /// <summary>
    /// Keeps the cache file out of the system's content index.
    /// </summary>
    private static void PrepareFile(string path)
    {
        File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.NotContentIndexed);
    }

    /// <summary>
    /// Writes what is still pending and closes the file when the process ends.
    /// </summary>
    private void OnProcessExit(object sender, EventArgs e)
    {
        Flush();
        if (_fileDb.IsOpen)
            _fileDb.Close();
    }
}
