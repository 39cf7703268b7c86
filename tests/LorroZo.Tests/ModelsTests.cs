using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.Models.TrackUtils;
using LorroZo.Models.Waypoints;
using Xunit;
using Sample = LorroZo.Models.TrackUtils.track_metrics.TimedSample<double>;
using Symbol = LorroZo.Models.Waypoints.WaypointSymbol.eWaypointSymbolId;

public class ModelsTests
{
    // 20 points heading north, 0.0001 degrees (about 11.1 m) a second, depth rising 10 cm a second
    internal static List<TrackPoint> NorthboundTrack(int count = 20)
    {
        return Enumerable.Range(0, count).Select(i => new TrackPoint(60 + i * 0.0001, 10, 1000 + 10 * i, i * 1000)).ToList();
    }

    [Fact]
    public void TrackMetricsAnswersPositionSpeedBearingAndDepthAtATime()
    {
        var metrics = new track_metrics(NorthboundTrack(), new List<Tuple<int, float>>(), null, new sonar_log_import_options());

        GPSCoordinate mid = metrics.position_at_time(9500);
        Assert.Equal(60.00095, mid.Latitude, 6);
        Assert.Equal(10, mid.Longitude, 6);
        Assert.Equal(11.12, metrics.speed_mps_at_time(9500), 1);
        double bearing = metrics.bearing_at_time(9500);
        Assert.True(bearing < 0.5 || bearing > 359.5, bearing.ToString());
        Assert.Equal(1095, metrics.depth_at_time(9500), 6);

        // the recorded positions, when there are more than ten, give the motion instead
        var positions = NorthboundTrack().Select(p => Tuple.Create(p.TimeOffsetMS, new GPSCoordinate(p.Latitude, p.Longitude))).ToList();
        metrics = new track_metrics(NorthboundTrack(), new List<Tuple<int, float>>(), positions, null);
        Assert.Equal(60.00095, metrics.position_at_time(9500).Latitude, 6);
        Assert.Equal(11.12, metrics.speed_mps_at_time(9500), 1);
        bearing = metrics.course_over_ground_at_time(9500);
        Assert.True(bearing < 0.5 || bearing > 359.5, bearing.ToString());
    }

    [Fact]
    public void HeadingsInterpolateAcrossNorth()
    {
        // 350 degrees until 5 s, then 10 degrees: half way between is north, not south
        var headings = Enumerable.Range(0, 12).Select(i => Tuple.Create(i * 1000, (float)((i <= 5 ? 350 : 10) * Math.PI / 180))).ToList();
        var metrics = new track_metrics(NorthboundTrack(), headings, null, null);

        Assert.Equal(0, metrics.heading_at_time(5500), 3);
        Assert.Equal(10, metrics.bearing_at_time(8000), 3);
    }

    [Fact]
    public void SimplifierKeepsOnlyTheCorner()
    {
        var points = new List<TrackPoint>();
        for (int i = 0; i < 6; i++) points.Add(new TrackPoint(60, 10 + i * 0.0002, 0, i));
        for (int i = 1; i <= 6; i++) points.Add(new TrackPoint(60 + i * 0.0001, 10.001, 0, 5 + i));

        var kept = TrackSimplifier.Simplify(points, 1.5);

        Assert.Equal(new[] { 0, 5, 11 }, kept.Select(p => p.TimeOffsetMS));
    }

    [Fact]
    public void SmootherSkipsZeroSamplesAndAveragesTheRest()
    {
        var samples = Enumerable.Range(0, 12).Select(i => new Sample(i * 1000, i == 6 ? 0 : 100)).ToList();

        var smoothed = SampleSmoother.SmoothSamples(samples, 3);

        Assert.All(smoothed, s => Assert.Equal(100, s.value, 6));
        Assert.Same(samples.Take(5).ToList().GetType(), SampleSmoother.SmoothSamples(samples.Take(5).ToList(), 3).GetType());
    }

    [Fact]
    public void TrackSmootherPullsAStrayPointTowardsTheTrack()
    {
        var points = NorthboundTrack(12);
        points[6] = new TrackPoint(points[6].Latitude, 10.00036, points[6].Depth_cm, points[6].TimeOffsetMS); // about 20 m east

        var smoothed = TrackSmoother.SmoothTrack(points, 0.3);

        Assert.Equal(points.Count, smoothed.Count);
        Assert.Equal(points[0].Latitude, smoothed[0].Latitude);
        Assert.InRange(smoothed[6].Longitude - 10, 0, 0.00036 / 2);
    }

    [Fact]
    public void BezierPathFollowsItsControlPoints()
    {
        Assert.Equal(new Point(5, 7.5), BezierPath.EvaluateBezier(0.5, new Point(0, 0), new Point(0, 10), new Point(10, 10), new Point(10, 0)));

        var path = new BezierPath();
        path.BuildOffsetPoints(new List<Point> { new Point(0, 0), new Point(10, 0), new Point(20, 0) }, 0.3);
        var samples = path.SampleCurve();

        Assert.Equal(21, samples.Count);
        Assert.Equal(new Point(0, 0), samples.First());
        Assert.Equal(new Point(20, 0), samples.Last());
        Assert.All(samples, p => Assert.Equal(0, p.Y, 9));

        // two points keep both ends: one segment of four control points
        path.SimplifyPath(new List<Point> { new Point(0, 0), new Point(10, 0) }, 1, 1, 0.3);
        Assert.Equal(4, path.GetControlPoints().Count);
    }

    [Fact]
    public void WaypointCloneHasItsOwnSymbol()
    {
        var waypoint = new Waypoint { Name = "a", Symbol = Symbol.Anchor };

        var clone = (Waypoint)waypoint.Clone();
        clone.Symbol = Symbol.Fish;

        Assert.Equal(Symbol.Anchor, waypoint.Symbol);
        Assert.Equal("a", clone.Name);
    }

    [Fact]
    public void WaypointSymbolsMapNamesAndNumbersBothWays()
    {
        Assert.Equal(Symbol.Home, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.GPX, "Home"));
        Assert.Equal(Symbol.Bait, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.GPX, "bait")); // falls back to the LorroZo names
        Assert.Equal(Symbol.RoundPin, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.Garmin, "no such symbol"));
        Assert.Equal(Symbol.Anchor, WaypointSymbol.NumberToLorroZoSymbol(eGPSOriginType.Garmin, 10035));
        Assert.Equal(Symbol.RoundPin, WaypointSymbol.NumberToLorroZoSymbol(eGPSOriginType.Lowrance, 3));

        var symbol = new WaypointSymbol { LorrozoSymbol = Symbol.Anchor };
        Assert.Equal("heart", symbol.LorroZoToOriginTypeString(eGPSOriginType.Garmin, false));
        Assert.Equal("anchor", symbol.LorroZoToOriginTypeString(eGPSOriginType.LorroZo, false));
        Assert.Equal(6, symbol.LorroZoToOriginTypeNumber(eGPSOriginType.GPX, false));
        Assert.Equal(-1, symbol.LorroZoToOriginTypeNumber(eGPSOriginType.Humminbird, false));

        symbol.LorrozoSymbol = Symbol.FishHook; // no Garmin name: the round pin's
        Assert.Equal("diamond", symbol.LorroZoToOriginTypeString(eGPSOriginType.Garmin, false));
        symbol.OriginalType = eGPSOriginType.Garmin;
        symbol.OriginalName = "Fishing Hole";
        Assert.Equal("Fishing Hole", symbol.LorroZoToOriginTypeString(eGPSOriginType.Garmin, true));

        Assert.Equal(eGPSOriginType.Garmin, WaypointSymbol.guess_origin("Garmin Desktop App"));
        Assert.Equal(eGPSOriginType.Undefined, WaypointSymbol.guess_origin("something else"));
    }

    [Fact]
    public void EverySymbolSurvivesARoundTrip()
    {
        foreach (Symbol id in Enum.GetValues(typeof(Symbol)))
        {
            var symbol = new WaypointSymbol { LorrozoSymbol = id };
            Assert.Equal(id, WaypointSymbol.StringToLorroZoSymbol(eGPSOriginType.LorroZo, symbol.LorroZoToOriginTypeString(eGPSOriginType.LorroZo, false)));
            foreach (var origin in new[] { eGPSOriginType.GPX, eGPSOriginType.Garmin })
            {
                int number = symbol.LorroZoToOriginTypeNumber(origin, false);
                if (id == Symbol.RoundPin || number != new WaypointSymbol().LorroZoToOriginTypeNumber(origin, false))
                    Assert.Equal(id, WaypointSymbol.NumberToLorroZoSymbol(origin, number));
            }
        }
    }

    [Fact]
    public void CoordinateDistanceAndBearingMatchKnownValues()
    {
        Assert.Equal(111195, GPSCoordinate.distance_point_to_point_metres(0, 0, 1, 0), 0);
        Assert.Equal(5575, GPSCoordinate.distance_point_to_point_metres(51.5007, -0.1246, 40.6892, -74.0445) / 1000, 0); // London - New York
        Assert.Equal(0, GPSCoordinate.bearing_point_to_point_degrees(0, 0, 1, 0), 9);
        Assert.Equal(90, GPSCoordinate.bearing_point_to_point_degrees(0, 0, 0, 1), 9);
        Assert.Equal(180, GPSCoordinate.bearing_point_to_point_degrees(0, 0, -1, 0), 9);
        Assert.Equal(270, GPSCoordinate.bearing_point_to_point_degrees(0, 0, 0, -1), 9);

        var start = new GPSCoordinate(60, 10);
        GPSCoordinate.position_at_distance_and_bearing(start, 1000, Math.PI / 2, out double lat, out double lon);
        Assert.Equal(1000, GPSCoordinate.distance_point_to_point_metres(60, 10, lat, lon), 6);
        Assert.Equal(90, GPSCoordinate.bearing_point_to_point_degrees(60, 10, lat, lon), 2);
        Assert.Equal(GPSCoordinate.distance_from_origin_y_metres(new GPSCoordinate(0, 0), 1) / 2, GPSCoordinate.distance_from_origin_x_metres(start, 11), 6);
    }

    [Fact]
    public void TrackChannelHoldsItsExtentAndDepthRange()
    {
        var points = NorthboundTrack(12);
        points[3].Longitude = 9.5;
        var channel = new TrackChannel(points, new List<SonarFileIndexEntry>(), new List<Tuple<int, float>>(), null, null, null);

        Assert.Equal(60, channel.MinLatitude);
        Assert.Equal(60.0011, channel.MaxLatitude, 9);
        Assert.Equal(9.5, channel.MinLongitude);
        Assert.Equal(10, channel.MaxLongitude);
        Assert.Equal(1000, channel.MinDepth);
        Assert.Equal(1110, channel.MaxDepth);
        Assert.Equal(11000, channel.EndTimeMS);

        var empty = new TrackChannel(new List<TrackPoint>(), new List<SonarFileIndexEntry>(), new List<Tuple<int, float>>(), null, null, null);
        Assert.Null(empty.Extent);
    }
}
