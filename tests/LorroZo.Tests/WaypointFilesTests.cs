/*
 * Tests waypoint import and export on GPX files on disk: files from two devices with different
 * symbol tables, an export of one waypoint per symbol read back field by field, and input that
 * must throw. xUnit makes a new instance for each test, so each test gets its own folder under the
 * temp path, created in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.FileHandling.Waypoints;
using LorroZo.Models;
using LorroZo.Models.Waypoints;
using Xunit;
using Symbol = LorroZo.Models.Waypoints.WaypointSymbol.eWaypointSymbolId;

public class WaypointFilesTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public WaypointFilesTests() { Directory.CreateDirectory(_folder); }

    public void Dispose() { Directory.Delete(_folder, true); }

    private string Write(string fileName, string text)
    {
        string path = Path.Combine(_folder, fileName);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void GpxFromTwoDevicesImportsWithTheirOwnSymbolTables()
    {
        // GPX 1.1 from a Garmin, depth in the Garmin waypoint extension
        string garmin = Write("garmin.GPX",
            "<?xml version=\"1.0\"?><gpx xmlns=\"http://www.topografix.com/GPX/1/1\" xmlns:gpxx=\"http://www.garmin.com/xmlschemas/GpxExtensions/v3\" version=\"1.1\" creator=\"Garmin Desktop App\">" +
            "<wpt lat=\"59.123456789\" lon=\"-10.5\"><time>2023-06-01T08:30:15Z</time><name>Reef</name><sym>Heart</sym>" +
            "<extensions><gpxx:WaypointExtension><gpxx:Depth>12.34</gpxx:Depth></gpxx:WaypointExtension></extensions></wpt>" +
            "<wpt lat=\"59.2\" lon=\"-10.6\"><name>Hole</name><sym>Dot</sym></wpt></gpx>");
        // GPX 1.0 from a Lowrance: no table of its own, so only LorroZo names are known
        string lowrance = Write("lowrance.gpx",
            "<gpx xmlns=\"http://www.topografix.com/GPX/1/0\" version=\"1.0\" creator=\"Lowrance HDS\">" +
            "<wpt lat=\"60.5\" lon=\"11.25\"><time>2023-06-02T10:00:00+02:00</time><name>Weeds</name><sym>weed</sym></wpt>" +
            "<wpt lat=\"60.6\" lon=\"11.35\"><name>Other</name><sym>heart</sym></wpt></gpx>");

        var g = WaypointImporter.import_waypoints(garmin);
        var l = WaypointImporter.import_waypoints(lowrance);

        Assert.Equal(new[] { "Reef", "Hole" }, g.Select(w => w.Name));
        // Latitude must keep all nine decimals; doubles are compared exactly here.
        Assert.Equal(59.123456789, g[0].Latitude);
        Assert.Equal(-10.5, g[0].Longitude);
        // The Z suffix means UTC, so the expected time has a zero offset.
        Assert.Equal(new DateTimeOffset(2023, 6, 1, 8, 30, 15, TimeSpan.Zero), g[0].Time);
        // The extension gives 12.34 m, which is 1234 cm; Hole has no depth element and is expected
        // to get 0.
        Assert.Equal(1234, g[0].Depth_cm, 6);
        Assert.Equal(0, g[1].Depth_cm);
        // The test expects Garmin's own table to map Heart to Anchor and Dot to Fish.
        Assert.Equal(new List<Symbol> { Symbol.Anchor, Symbol.Fish }, g.Select(w => w.Symbol)); // a List: Mono's enum arrays compare as int
        Assert.Equal(eGPSOriginType.Garmin, g[0].WaypointSymbol.OriginalType);
        // Translating the symbol back to Garmin must give the file's original name.
        Assert.Equal("Heart", g[0].WaypointSymbol.LorroZoToOriginTypeString(eGPSOriginType.Garmin, true));

        Assert.Equal(new[] { "Weeds", "Other" }, l.Select(w => w.Name));
        Assert.Equal(60.5, l[0].Latitude);
        Assert.Equal(11.25, l[0].Longitude);
        // The +02:00 offset is kept, and 10:00 at +02:00 is the same instant as 08:00 UTC, which
        // the next assertion checks, since DateTimeOffset equality compares instants.
        Assert.Equal(TimeSpan.FromHours(2), l[0].Time.Offset);
        Assert.Equal(new DateTimeOffset(2023, 6, 2, 8, 0, 0, TimeSpan.Zero), l[0].Time);
        // The test expects weed to match a known name and heart, unknown here, to fall back to
        // RoundPin.
        Assert.Equal(new List<Symbol> { Symbol.Weed, Symbol.RoundPin }, l.Select(w => w.Symbol));
        Assert.Equal(eGPSOriginType.Lowrance, l[1].WaypointSymbol.OriginalType);
    }

    [Fact]
    public void ExportThenImportKeepsEveryWaypointAndAll32Symbols()
    {
        var start = new DateTimeOffset(2024, 3, 4, 5, 6, 7, 890, TimeSpan.FromHours(-5));
        // One waypoint per symbol, with coordinates to twelve decimals and times in millisecond
        // steps at −5 h; waypoint 1, for example, falls at 05:07:09.390. Waypoint 3's name holds
        // <, &, > and a quote, which must survive the XML.
        var waypoints = ((Symbol[])Enum.GetValues(typeof(Symbol))).Select((id, i) => new Waypoint
        {
            Name = "wp " + i + (i == 3 ? " <&> \"" : ""),
            Latitude = -45.123456789012 + i / 7.0,
            Longitude = 170.98765432101 - i / 3.0,
            Time = start.AddSeconds(i * 61.5),
            Depth_cm = 150.5 * (i + 1),
            Symbol = id
        }).ToList();
        // The enum must have exactly 32 values; adding or removing a symbol fails the test here
        // first.
        Assert.Equal(32, waypoints.Count);
        string path = Path.Combine(_folder, "all.gpx");

        WaypointExporter.export_waypoints(waypoints, path);
        var read = WaypointImporter.import_waypoints(path);

        Assert.Equal(waypoints.Select(w => w.Name), read.Select(w => w.Name));
        Assert.Equal(waypoints.Select(w => w.Latitude), read.Select(w => w.Latitude));
        Assert.Equal(waypoints.Select(w => w.Longitude), read.Select(w => w.Longitude));
        // Only the instants are compared, so a time written with a different offset still passes.
        Assert.Equal(waypoints.Select(w => w.Time), read.Select(w => w.Time));
        Assert.Equal(waypoints.Select(w => w.Symbol), read.Select(w => w.Symbol));
        for (int i = 0; i < waypoints.Count; i++)
            Assert.Equal(waypoints[i].Depth_cm, read[i].Depth_cm, 6);
    }

    [Fact]
    public void UnreadableFilesAndUnknownExtensionsThrow()
    {
        // The wpt and gpx elements are never closed, so the XML cannot be parsed.
        string broken = Write("broken.gpx", "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"><wpt lat=\"1\" lon=\"2\">");
        string other = Write("points.txt", "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"/>");

        Assert.ThrowsAny<Exception>(() => WaypointImporter.import_waypoints(broken));
        // The content is valid GPX; the error must come from the extension and name it.
        Assert.Contains(".txt", Assert.ThrowsAny<Exception>(() => WaypointImporter.import_waypoints(other)).Message);
        Assert.ThrowsAny<Exception>(() => WaypointExporter.export_waypoints(new List<Waypoint>(), Path.Combine(_folder, "out.kml")));
        // The failed .kml export must not leave a file behind.
        Assert.False(File.Exists(Path.Combine(_folder, "out.kml")));
    }
}
