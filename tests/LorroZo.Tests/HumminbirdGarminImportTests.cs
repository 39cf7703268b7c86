using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using Xunit;

public class HumminbirdGarminImportTests
{
    private static Track Import(string path)
    {
        return native_sonar_log_importer.import_sonar_log_file(path, new sonar_log_import_options());
    }

    internal static string HbDownAndSideScan(out List<SonarLogs.Ping> down, out List<SonarLogs.Ping> side)
    {
        down = SonarLogs.Pings(12, 0);
        side = SonarLogs.Pings(12, 1);
        foreach (var ping in down.Concat(side)) ping.DepthFt = 2.5f + ping.Step; // metres
        return OtherSonarLogs.Hb(new Dictionary<string, List<SonarLogs.Ping>> { { "_DownScan", down }, { "_Side_Scan", side } });
    }

    [Fact]
    public void HbFolderImportsEachRecordedLogAsAChannel()
    {
        Track track = Import(HbDownAndSideScan(out _, out _));

        Assert.Equal(new[] { eSonarChannel.Primary, eSonarChannel.SportSidescan }, track.TrackChannels.Keys.OrderBy(k => k).ToArray());
        foreach (TrackChannel channel in track.TrackChannels.Values)
        {
            Assert.Equal(12, channel.Track_points.Count);
            Assert.Equal(60, channel.Track_points[0].Latitude, 4);
            Assert.Equal(10, channel.Track_points[0].Longitude, 4);
            Assert.Equal(450, channel.Track_points[2].Depth_cm, 6);
            Assert.Equal(2000, channel.Track_points[2].TimeOffsetMS);
            Assert.Equal(12, Assert.Single(channel.SonarFileIndexEntries).num_pings);
        }
        Assert.NotNull(track.TrackChannels[eSonarChannel.SportSidescan].auto_gain);
    }

    [Fact]
    public void HumminbirdImageReadersDrawTheEntrysPings()
    {
        string path = HbDownAndSideScan(out var down, out var side);
        Track track = Import(path);
        byte[] Rows(eSonarChannel channel, bool for_viewer)
        {
            SonarFileIndexEntry entry = track.TrackChannels[channel].SonarFileIndexEntries[0];
            return sonar_image_reader_factory.create_sonar_reader(new SonarFileImageLoader(entry.channel, entry.file_name), entry.channel, for_viewer)
                .read_bytes_for_segment(entry, 4, 2);
        }
        byte[] Half(byte[] samples) => samples.Where((b, i) => i % 2 == 0).ToArray();

        Assert.Equal(Half(down[0].Samples).Concat(Half(down[1].Samples)), Rows(eSonarChannel.Primary, false));
        Assert.Equal(Rows(eSonarChannel.Primary, false), Rows(eSonarChannel.Primary, true));
        Assert.Equal(Half(side[0].Samples).Reverse().Concat(Half(side[1].Samples).Reverse()), Rows(eSonarChannel.SportSidescan, false));
    }

    [Fact]
    public void RsdImportsEachChannel()
    {
        var pings = SonarLogs.Pings(12, 1, 2);
        foreach (var ping in pings)
        {
            ping.DepthFt = 3.25f + ping.Step; // metres
            ping.LowerFt = 20;
        }
        Track track = Import(OtherSonarLogs.Rsd(pings));

        Assert.Equal(2, track.TrackChannels.Count);
        TrackChannel channel = track.TrackChannels[eSonarType.GarminDown.display_channel_for_channel()];
        Assert.Equal(12, channel.Track_points.Count);
        Assert.Equal(60.0002, channel.Track_points[2].Latitude, 6);
        Assert.Equal(10, channel.Track_points[2].Longitude, 6);
        Assert.Equal(525, channel.Track_points[2].Depth_cm, 6);
        Assert.Equal(2000, channel.Track_points[2].TimeOffsetMS);
        SonarFileIndexEntry entry = Assert.Single(channel.SonarFileIndexEntries);
        Assert.Equal(eSonarType.GarminDown, entry.channel);
        Assert.Equal(20, entry.lower_limit, 6);
        Assert.Equal(12, entry.num_pings);
        Assert.Equal(16, entry.ping_length); // 8 samples of 16 bits
    }

    [Fact]
    public void RsdWithABadMagicNumberOrHeaderCheckIsRefused()
    {
        var pings = SonarLogs.Pings(12, 2);
        Assert.Contains("configuration", Assert.Throws<Exception>(() => Import(OtherSonarLogs.Rsd(pings, magic: 0x12345678))).Message);
        Assert.Contains("offset table", Assert.Throws<Exception>(() => Import(OtherSonarLogs.Rsd(pings, good_check: false))).Message);
    }
}
