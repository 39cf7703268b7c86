/*
 * Checks three things the user settings must keep: an XML round trip of the sonar layout after one
 * channel is removed, a clone of one channel's settings, and a recent-files menu that loads a file
 * each time it is chosen. The recent-files test writes a one-byte log through SonarLogs.Write so
 * that the listed path exists on disk. The menu hands each chosen path to the callback given to
 * its constructor, and the test collects those paths in a list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GalteZo.UserSettings;
using Xunit;

/// <summary>
/// What the user settings keep between runs: the sonar layout read back from XML, a channel's
/// settings copied to another log, and the recent files that open a log again.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void SonarLayoutReadsBackAsSaved()
    {
        var saved = new SonarLayoutSettings();
        // The read-back must give indices 0, 1, 2, so the saved list has to keep its order and
        // lose only the removed entry.
        saved.SonarChannelLayoutSettings.RemoveAt(3);
        var serializer = new XmlSerializer(typeof(SonarLayoutSettings));
        var text = new StringWriter();
        serializer.Serialize(text, saved);

        var read = (SonarLayoutSettings)serializer.Deserialize(new StringReader(text.ToString()));

        Assert.Equal(new[] { 0, 1, 2 }, read.SonarChannelLayoutSettings.Select(s => s.Index));
    }

    [Fact]
    public void ChannelSettingsCloneKeepsVisibilityZoomAndPosition()
    {
        var settings = new SonarChannelSettings { Visible = false, HorizontalZoom = 120, Position = 5000 };

        var clone = (SonarChannelSettings)settings.Clone();

        Assert.Equal(new object[] { false, 120.0, 5000.0 }, new object[] { clone.Visible, clone.HorizontalZoom, clone.Position });
    }

    [Fact]
    public void ChoosingARecentFileAgainLoadsItAgain()
    {
        string path = SonarLogs.Write(new byte[] { 1 }, ".sl2");
        var list = new RecentFileList();
        list.RecentFiles.Add(new RecentFileDetails { FileName = path, FileType = eFileType.SonarLog });
        var loaded = new List<string>();
        var menu = new RecentFilesMenu("recent", list, loaded.Add);

        menu.SelectedFileDetails = menu.RecentFileDetails[0];
        // Assigning the same entry a second time sets the property to the value it already holds;
        // the test still expects a second load.
        menu.SelectedFileDetails = menu.RecentFileDetails[0];

        Assert.Equal(new[] { path, path }, loaded);
    }
}
