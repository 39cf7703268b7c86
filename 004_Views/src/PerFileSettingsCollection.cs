using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GalteZo.UserSettings;

/// <summary>
/// Per-file settings kept in a serializable list keyed by lowercased file name, where a file
/// without an entry gets a clone of a shared template entry.
/// </summary>
public sealed class PerFileSettingsCollection
{
    List<PerFileSettings> _perFileSettings;

    public PerFileSettingsCollection()
    {
    }

    /// <summary>
    /// The list is created on first access, so a freshly deserialized or constructed collection
    /// never exposes null to callers or to XmlSerializer.
    /// </summary>
    [XmlArrayItem(typeof(PerFileSettings))]
    public List<PerFileSettings> FileSettings { get { if (_perFileSettings == null) _perFileSettings = new List<PerFileSettings>(); return _perFileSettings; } set => _perFileSettings = value; }

    /// <summary>
    /// Returns the entry used as the template for new files, adding a new entry to the list when
    /// the lookup finds none; later lookups find that entry.
    /// </summary>
    PerFileSettings GetDefaultSettings()
    {
        var defaultSettings = FileSettings.FirstOrDefault(i => i.FileName == "<Default Containing Folder>");
        if (defaultSettings == null)
        {
            defaultSettings = new PerFileSettings() { FileName = "<Default Containing Folder>" };
            FileSettings.Add(defaultSettings);
        }
        return defaultSettings;
    }

    public PerFileSettings GetFileSettings(string file)
    {
        // Names are compared and stored lowercased, so paths that differ only in letter case share
        // one entry.
        var item = FileSettings.FirstOrDefault(o => o.FileName == file.ToLower());
        if (item == null)
        {
            // The template is cloned, so changing one file's settings never alters the template or
            // other files. The new entry is added to the list, and later calls return this same
            // instance.
            item = GetDefaultSettings().Clone() as PerFileSettings;
            item.FileName = file.ToLower();
            FileSettings.Add(item);
        }

        return item;
    }
}
