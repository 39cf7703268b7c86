using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GalteZo.UserSettings;

/// <summary>
/// Shows the recent-files list as a menu and loads a file through the supplied action when an item
/// is chosen, keeping the stored list and the displayed items in the same order.
/// </summary>
public sealed class RecentFilesMenu : ObservableBase
{
    RecentFileList _recentFileList;

    Action<string> loadFileAction;

    string _header;

    ObservableCollection<RecentFileItem> _recentFileDetails;

    RecentFileItem _loadingItem;

    public RecentFilesMenu(string header, RecentFileList items, Action<string> loadFileAction)
    {
        this.Header = header;
        _recentFileList = items;
        this.loadFileAction = loadFileAction;
        RecentFileDetails = new ObservableCollection<RecentFileItem>();

        // Only entries whose file or folder still exists are shown; missing ones stay in the
        // stored list but get no menu item.
        foreach (var file in items.RecentFiles)
        {
            if ((file.FileType == eFileType.Folder && Directory.Exists(file.FileName)) || 
                (file.FileType != eFileType.Folder && File.Exists(file.FileName)))
                RecentFileDetails.Add(new RecentFileItem(file));
        }
    }

    public RecentFileList FileList => _recentFileList;

    public string Header { get => _header; private set => _header = value; }
    public ObservableCollection<RecentFileItem> RecentFileDetails { get => _recentFileDetails; set => _recentFileDetails = value; }

    /// <summary>
    /// Acts as a trigger rather than a stored selection: setting an item loads it, and reading
    /// always gives null.
    /// </summary>
    public RecentFileItem SelectedFileDetails
    {
        // Because the getter returns null, the PropertyChanged raised by the setter makes bound
        // selectors clear their selection, so the same row can be clicked again.
        get => null;
        set
        {
            if (value != null)
            {
                // The item is remembered only while it loads, so choosing it again loads it again.
                if (value != this._loadingItem)
                {
                    _loadingItem = value;
                    loadFileAction(value.FilePath);
                    _loadingItem = null;
                }
            }

            // Raised even for a null value or a repeated item, so the cleared selection is always
            // pushed back to the view.
            RaisePropertyChanged("SelectedFileDetails");
        }
    }

    /// <summary>
    /// Removes the entry from the stored list by reference and the matching displayed item by
    /// case-insensitive path.
    /// </summary>
    void RemoveRecentFile(RecentFileDetails rfi)
    {
        _recentFileList.RecentFiles.Remove(rfi);
        var search = RecentFileDetails.FirstOrDefault(i => string.Equals(rfi.FileName, i.FilePath, StringComparison.CurrentCultureIgnoreCase));
        if (search != null)
            RecentFileDetails.Remove(search);
    }

    /// <summary>
    /// Moves a file to the front: any existing entry with the same name, ignoring case, is removed
    /// first, so a file appears only once.
    /// </summary>
    public void AddRecentFile(string fileName, eFileType type)
    {
        var rfiToRemove = _recentFileList.RecentFiles.FirstOrDefault(i => string.Equals(i.FileName, fileName, StringComparison.CurrentCultureIgnoreCase));
        if (rfiToRemove != null)
            RemoveRecentFile(rfiToRemove);

        RecentFileDetails rfi = new RecentFileDetails() { FileName = fileName, FileType = type };
        _recentFileList.RecentFiles.Insert(0, rfi);
        RecentFileDetails.Insert(0, new RecentFileItem(rfi));

        var items = new List<RecentFileDetails>();
        // Everything from index 25 on is trimmed, so the stored list keeps at most 25 entries; for
        // example, 26 entries after the insert lose the last one.
        for (int i = 25; i < _recentFileList.RecentFiles.Count; i++)
            items.Add(_recentFileList.RecentFiles[i]);

        // The excess entries are gathered first and removed afterwards, since removing inside the
        // index loop would shift later entries.
        foreach (var item in items)
            _recentFileList.RecentFiles.Remove(item);
    }
}
