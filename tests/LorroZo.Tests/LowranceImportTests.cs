using System;
using System.Linq;
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.FileHandling;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.FileHandling.NativeImporters.Utils;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using Xunit;

public class LowranceImportTests
{
    private static Track Import(string path, sonar_log_import_options options = null)
    {
        return native_sonar_log_importer.import_sonar_log_file(path, options ?? new sonar_log_import_options());
    }

    [Fact]
    public void Sl2LogImportsIntoATrackOfItsChannels()
    {
        var pings = SonarLogs.Pings(12, 0, 5);
        foreach (var ping in pings.Where(p => p.Channel == 0)) ping.DepthFt = 10 + ping.Step;
        Track track = Import(SonarLogs.Sl2(pings));

        Assert.Equal(new[] { eSonarChannel.Primary, eSonarChannel.SportSidescan }, track.TrackChannels.Keys.OrderBy(k => k).ToArray());
        TrackChannel primary = track.TrackChannels[eSonarChannel.Primary];
        Assert.Same(primary, track.PrimaryTrack);
        Assert.Equal(12, primary.Track_points.Count);
        Assert.Equal(60, primary.Track_points[0].Latitude, 5);
        Assert.Equal(10, primary.Track_points[0].Longitude, 5);
        Assert.True(primary.Track_points[11].Latitude > primary.Track_points[10].Latitude);
        Assert.Equal(Enumerable.Range(0, 12).Select(i => Math.Round((10 + i) * 30.48, 6)), primary.Track_points.Select(p => Math.Round(p.Depth_cm, 6)));
        Assert.Equal(Enumerable.Range(0, 12).Select(i => i * 1000), primary.Track_points.Select(p => p.TimeOffsetMS));

        SonarFileIndexEntry entry = Assert.Single(primary.SonarFileIndexEntries);
        Assert.Equal(eSonarType.LowrancePrimary, entry.channel);
        Assert.Equal(12, entry.num_pings);
        Assert.Equal(0, entry.time_offset_ms);
        Assert.Equal(11000, entry.end_time);
        Assert.Equal(8, entry.file_index);
        Assert.Equal(6.096, entry.lower_limit, 6);
        Assert.Equal(11, entry.ping_times.Last().Item1);
    }

    [Fact]
    public void Sl3AndSlgLogsImport()
    {
        foreach (string path in new[] { SonarLogs.Sl2(SonarLogs.Pings(12, 2), ".sl3"), SonarLogs.Slg(SonarLogs.Pings(12, 0)) })
        {
            TrackChannel channel = Import(path).TrackChannels[eSonarChannel.Downscan];
            Assert.Equal(12, channel.Track_points.Count);
            Assert.Equal(60, channel.Track_points[0].Latitude, 5);
            Assert.Equal(304.8, channel.Track_points[5].Depth_cm, 6);
            Assert.Equal(5000, channel.Track_points[5].TimeOffsetMS);
            Assert.Equal(6.096, Assert.Single(channel.SonarFileIndexEntries).lower_limit, 6);
        }

        // a reader opened at a row's offset starts with that row (the header is 10 bytes, rows 40)
        var pings = SonarLogs.Pings(3, 0);
        var from_second = new native_slg_log_reader(SonarLogs.Slg(pings), 50);
        Assert.Equal(new[] { pings[1].Time, pings[2].Time }, from_second.Select(p => p.time_ms));
    }

    [Fact]
    public void SounderProfileCloneKeepsEverySetting()
    {
        var profile = new GPSSounderProfile { WaterType = eWaterType.Salt, WaterTemperature = 4, BottomHardnessOffset = 2, BottomHardnessScale = 3, ConeAngle = 30 };

        var clone = (GPSSounderProfile)profile.Clone();

        Assert.Equal(new object[] { eWaterType.Salt, 4.0, 2.0, 3.0, 30 }, new object[] { clone.WaterType, clone.WaterTemperature, clone.BottomHardnessOffset, clone.BottomHardnessScale, clone.ConeAngle });
    }

    [Fact]
    public void CompositeSidescanChannelYieldsItsAutoGainTable()
    {
        var pings = SonarLogs.Pings(12, 5);
        foreach (var ping in pings)
        {
            ping.DepthFt = 1; // 5 samples of the 50 on each side lie above the bottom
            ping.Samples = SonarLogs.Samples(100, ping.Step);
        }
        sidescan_auto_gain gain = Import(SonarLogs.Sl2(pings)).TrackChannels[eSonarChannel.SportSidescan].auto_gain;

        Assert.NotNull(gain);
        Assert.Equal(3, gain.width_bins); // returns from 0 to 2.7 m fill the first three 1 m bins
        Assert.Equal(3 / 50f, gain.depth_multiplier);
        Assert.Equal(50, gain.normalized_value_lookup_table.GetLength(0));

        foreach (var ping in pings) ping.Samples = new byte[100]; // no returns at all
        Assert.Equal(0, Import(SonarLogs.Sl2(pings)).TrackChannels[eSonarChannel.SportSidescan].auto_gain.width_bins);
    }

    [Fact]
    public void TransducerOffsetIsAppliedOnce()
    {
        var options = new sonar_log_import_options { TransducerPortStarboardCM = 500 };
        TrackChannel channel = Import(SonarLogs.Sl2(SonarLogs.Pings(12, 0)), options).PrimaryTrack;
        double recorded_lat = LowranceUtils.lowrance_mercator_meter_to_latitude_degree(SonarLogs.LowranceY + 220); // half way, at 5.5 s
        double recorded_lon = LowranceUtils.lowrance_mercator_meter_to_longitude_degree(SonarLogs.LowranceX);

        GPSCoordinate sonar = channel.track_metrics.position_at_time(5500, true);

        Assert.Equal(recorded_lon, channel.Track_points[5].Longitude, 9);
        Assert.Equal(5, GPSCoordinate.distance_point_to_point_metres(recorded_lat, recorded_lon, sonar.Latitude, sonar.Longitude), 1);
        Assert.Equal(90, GPSCoordinate.bearing_point_to_point_degrees(recorded_lat, recorded_lon, sonar.Latitude, sonar.Longitude), 0);
    }

    [Fact]
    public void ImageReadersDrawOneRowPerPingOfTheEntry()
    {
        var pings = SonarLogs.Pings(2, 0, 5);
        string path = SonarLogs.Sl2(pings);
        Track track = Import(path);
        byte[] Rows(eSonarChannel channel, eSonarType type, int width)
        {
            SonarFileIndexEntry entry = track.TrackChannels[channel].SonarFileIndexEntries[0];
            var reader = sonar_image_reader_factory.create_sonar_reader(new SonarFileImageLoader(entry.channel, path), type, false);
            return reader.read_bytes_for_segment(entry, width, 3);
        }
        byte[] Expected(params byte[][] rows) => rows.SelectMany(r => r).Concat(new byte[rows[0].Length]).ToArray();
        byte[] primary0 = pings[0].Samples, primary1 = pings[2].Samples, side0 = pings[1].Samples, side1 = pings[3].Samples;

        Assert.Equal(Expected(primary0, primary1), Rows(eSonarChannel.Primary, eSonarType.LowrancePrimary, 8));
        Assert.Equal(Expected(side0, side1), Rows(eSonarChannel.SportSidescan, eSonarType.RawSideStructure, 8));
        Assert.Equal(Expected(side0.Take(4).ToArray(), side1.Take(4).ToArray()), Rows(eSonarChannel.SportSidescan, eSonarType.LowrancePortSideScan, 4));
        Assert.Equal(Expected(side0.Skip(4).Reverse().ToArray(), side1.Skip(4).Reverse().ToArray()), Rows(eSonarChannel.SportSidescan, eSonarType.LowranceStbdSideScan, 4));

        var slg = SonarLogs.Pings(2, 0);
        path = SonarLogs.Slg(slg);
        track = Import(path);
        Assert.Equal(Expected(slg[0].Samples, slg[1].Samples), Rows(eSonarChannel.Downscan, eSonarType.RawDownStructure, 8));
    }

    [Fact]
    public void ImportRejectsWhatItCannotRead()
    {
        Assert.Contains("unsupported file extension", Assert.Throws<Exception>(() => Import(SonarLogs.TempPath("log.dat"))).Message);

        var no_depth = SonarLogs.Pings(12, 0);
        foreach (var ping in no_depth) ping.DepthFt = 0;
        Assert.Contains("No sonar data", Assert.Throws<Exception>(() => Import(SonarLogs.Sl2(no_depth))).Message);

        TrackChannel truncated = Import(SonarLogs.Sl2(SonarLogs.Pings(12, 0), cut: 5)).PrimaryTrack;
        Assert.Equal(11, truncated.Track_points.Count);
    }
}
