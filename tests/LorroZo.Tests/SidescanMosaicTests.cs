/*
 * Imports small generated sonar logs and runs their sidescan channels through the segment manager
 * and the texture manager in the steps the mosaic view model takes. Build gathers the index
 * entries of whichever of the three sidescan channels the log has and adds segments for each
 * channel. It then builds one texture manager over all the entries and consumes its patch array
 * once. The tests then check segment corners against the expected swath and bearing, compare patch
 * bytes with a direct read of the file, and check the texture slot each segment maps to.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.FileHandling.Sonar;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.ViewModels.Sonar;
using Xunit;

/// <summary>
/// The segment and texture managers as SidescanMosaicViewModel drives them (the view model itself holds WPF
/// palettes, which Mono cannot load).
/// </summary>
public class SidescanMosaicTests
{
    /// <summary>
    /// Holds what Build produces, so that one test can check segments, textures and patches
    /// together; Patches is filled by the consume call, not when the texture manager is
    /// constructed.
    /// </summary>
    private sealed class Mosaic
    {
        public List<SonarFileIndexEntry> Entries = new List<SonarFileIndexEntry>();
        public sidescan_segment_manager Segments = new sidescan_segment_manager();
        public sidescan_texture_manager Textures;
        public List<byte[]> Patches;
    }

    private static Mosaic Build(string path)
    {
        Track track = native_sonar_log_importer.import_sonar_log_file(path, new sonar_log_import_options());
        // When none of these channels is present, the loop below never runs, so channels[0] is
        // never read.
        var channels = track.TrackChannels.Keys.Where(c => c == eSonarChannel.DportSidescan || c == eSonarChannel.DstbdSidescan || c == eSonarChannel.SportSidescan).ToList();
        var mosaic = new Mosaic();
        foreach (var channel in channels)
        {
            mosaic.Entries.AddRange(track.TrackChannels[channel].SonarFileIndexEntries);
            // Every channel is given the track metrics of the first channel found.
            mosaic.Segments.add_sidescan_segments(track.TrackChannels[channel].SonarFileIndexEntries, track.TrackChannels[channels[0]].track_metrics, true, 0);
        }
        // Patches are 1024 by 512, the same sizes the texture test passes to
        // read_bytes_for_segment, so bytes can be compared directly.
        mosaic.Textures = new sidescan_texture_manager(1024, 512, 3, mosaic.Entries);
        mosaic.Textures.consume_sidescan_texture_array(out mosaic.Patches);
        return mosaic;
    }

    [Fact]
    public void CompositeLogGivesQuadsOnBothSidesAtTheSwathWidth()
    {
        Mosaic mosaic = Build(SonarLogs.Sl2(SonarLogs.Pings(12, 5)));
        // The ground swath is the horizontal leg of the slant range: 20 ft is 6.096 m and 10 ft is
        // 3.048 m, so sqrt(37.161 − 9.290) ≈ 5.279 m.
        double swath = System.Math.Sqrt(6.096 * 6.096 - 3.048 * 3.048); // range 20 ft, depth 10 ft

        Assert.True(mosaic.Segments.sidescan_segments.Count >= 8);
        foreach (sidescan_segment segment in mosaic.Segments.sidescan_segments)
        {
            // geometry[3] is taken as the point on the track and geometry[0] as the outer edge;
            // the boat moves north, so port must lie at 270 degrees and starboard at 90.
            GPSCoordinate track = segment.geometry[3], outer = segment.geometry[0];
            Assert.Equal(swath, GPSCoordinate.distance_point_to_point_metres(track.Latitude, track.Longitude, outer.Latitude, outer.Longitude), 2);
            Assert.Equal(segment.port_starboard == ePortStarboard.Port ? 270 : 90, GPSCoordinate.bearing_point_to_point_degrees(track.Latitude, track.Longitude, outer.Latitude, outer.Longitude), 0);
        }
        // The test expects equal numbers of port and starboard segments from the composite
        // channel.
        Assert.Equal(mosaic.Segments.sidescan_segments.Count / 2, mosaic.Segments.sidescan_segments.Count(s => s.port_starboard == ePortStarboard.Starboard));
    }

    [Fact]
    public void TextureArrayHoldsEachSideOfEachEntryAndEverySegmentFindsItsPatch()
    {
        string path = SonarLogs.Sl2(SonarLogs.Pings(12, 5));
        Mosaic mosaic = Build(path);
        SonarFileIndexEntry entry = Assert.Single(mosaic.Entries);
        // Side reads one side of the entry straight from the log at patch size, giving the
        // reference each patch must equal.
        byte[] Side(eSonarType side) => sonar_image_reader_factory.create_sonar_reader(new SonarFileImageLoader(entry.channel, path), side, false).read_bytes_for_segment(entry, 1024, 512);

        Assert.Equal(2, mosaic.Textures.num_texture_patches);
        Assert.Equal(Side(eSonarType.LowrancePortSideScan), mosaic.Patches[0]);
        Assert.Equal(Side(eSonarType.LowranceStbdSideScan), mosaic.Patches[1]);
        // Generated samples are never all zero, so this rules out two matching empty patches.
        Assert.Contains(mosaic.Patches[1], b => b != 0);
        foreach (sidescan_segment segment in mosaic.Segments.sidescan_segments)
        {
            mosaic.Textures.texture_coordinates_for_index_entry(segment, 512, out float top, out float bottom, out int slot);
            Assert.Equal(segment.port_starboard == ePortStarboard.Port ? 0 : 1, slot);
            // Twelve pings may take at most 12 of a patch's 512 rows, so top and bottom must lie
            // in order between 0 and 12/512.
            Assert.InRange(top, 0, bottom);
            Assert.InRange(bottom, top, 12 / 512f);
        }
    }

    [Fact]
    public void SeparateSidesAndHumminbirdSidescanGiveBothSides()
    {
        var sides = SonarLogs.Pings(12, 3, 4);
        foreach (var ping in sides)
        {
            // Starboard pings come 500 ms after the port ones, so the two sides' entries have
            // distinct times.
            ping.Time += ping.Channel == 4 ? 500 : 0;
            ping.LowerFt = ping.Step < 6 ? 20 : 30; // a range change starts a second entry on each side
        }
        foreach (string path in new[] { SonarLogs.Sl2(sides), HumminbirdGarminImportTests.HbDownAndSideScan(out _, out _) })
        {
            Mosaic mosaic = Build(path);
            Assert.Contains(mosaic.Segments.sidescan_segments, s => s.port_starboard == ePortStarboard.Port);
            Assert.Contains(mosaic.Segments.sidescan_segments, s => s.port_starboard == ePortStarboard.Starboard);
            // The test expects a Humminbird sidescan entry to give two patches, one per side, and
            // every other entry to give one.
            Assert.Equal(mosaic.Entries.Count * (mosaic.Entries[0].channel == eSonarType.HumminbirdSideScan ? 2 : 1), mosaic.Patches.Count);
        }

        // the patches lie in time order
        Mosaic separate = Build(SonarLogs.Sl2(sides));
        // With these pings, the port entries start at 0 and 6000 ms and the starboard ones at 500
        // and 6500 ms, so sorting by time interleaves the sides and each segment's slot must be
        // its entry's place in that order.
        var by_time = separate.Entries.OrderBy(e => e.time_offset_ms).ToList();
        foreach (sidescan_segment segment in separate.Segments.sidescan_segments)
        {
            separate.Textures.texture_coordinates_for_index_entry(segment, 512, out _, out _, out int slot);
            Assert.Equal(by_time.IndexOf(segment.index_entry), slot);
        }
    }

    [Fact]
    public void DownOnlyLogHasNoSidescan()
    {
        // The test expects pings on channels 0 and 2 to give none of the sidescan channels Build
        // takes; the texture manager must then give an empty patch list.
        Mosaic mosaic = Build(SonarLogs.Sl2(SonarLogs.Pings(12, 0, 2)));

        Assert.Empty(mosaic.Entries);
        Assert.Empty(mosaic.Patches);
    }
}
