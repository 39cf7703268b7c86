/*
 * Moves positions by a transducer's fore/aft and port/starboard offsets: first backwards along the
 * heading, then at a quarter turn from it. ApplyTransducerOffsets does this for a whole track,
 * taking each point's bearing from track_metrics. OffsetPosition does it for a single coordinate.
 */
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.Models.TrackUtils;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TransducerOffsetUtils
{
    internal static List<TrackPoint> ApplyTransducerOffsets(
        List<TrackPoint> trackpoints,
        sonar_log_import_options options,
        List<Tuple<int, float>> depth_estimates)
    {
        // Fewer than 10 depth estimates, or a null list, are replaced by an empty list before
        // track_metrics is built.
        if (depth_estimates == null || depth_estimates.Count < 10)
            depth_estimates = new List<Tuple<int, float>>();
        var metrics = new track_metrics(trackpoints, depth_estimates, new List<Tuple<int, GPSCoordinate>>(), options);

        var new_trackpoints = new List<TrackPoint>();

        // Converts the centimetre options to metres; for example, 150 gives 1.5.
        float fore_aft = (float)options.TransducerForeAftCM / 100;
        float port_stbd = (float)options.TransducerPortStarboardCM / 100;

        foreach (var tp in trackpoints)
        {
            double lat = tp.Latitude;
            double lon = tp.Longitude;
            double bearing = MathUtils.to_radians(metrics.bearing_at_time(tp.TimeOffsetMS));

            // The distance is negated, so a positive fore/aft offset moves the point opposite the
            // bearing. A zero offset skips this step.
            if (fore_aft != 0f)
            {
                // move the position along the heading by the fore/aft offset
                GPSCoordinate.position_at_distance_and_bearing(new GPSCoordinate(tp.Latitude, tp.Longitude),
                    -1.0 * fore_aft, bearing, out lat, out lon);
            }

            // Starts from the already shifted lat/lon, so the two moves combine.
            if (port_stbd != 0f)
            {
                // move the position sideways by the port/starboard offset
                GPSCoordinate.position_at_distance_and_bearing(new GPSCoordinate(lat, lon),
                    port_stbd, bearing + Math.PI / 2, out lat, out lon);
            }

            // The result holds clones with the new coordinates, in input order.
            var new_tp = tp.Clone();
            new_tp.Latitude = lat;
            new_tp.Longitude = lon;

            new_trackpoints.Add(new_tp);
        }
        return new_trackpoints;
    }

    internal static GPSCoordinate OffsetPosition(
        GPSCoordinate coordinate,
        float fore_aft,
        float port_stbd, double heading)
    {
        double lat = coordinate.Latitude;
        double lon = coordinate.Longitude;

        // Offsets and heading are used as given, with no unit conversion. With both offsets zero,
        // the result has the input's coordinates.
        if (fore_aft != 0f)
        {
            // move the position along the heading by the fore/aft offset
            GPSCoordinate.position_at_distance_and_bearing(coordinate,
                -1.0 * fore_aft, heading, out lat, out lon);
        }

        if (port_stbd != 0f)
        {
            // move the position sideways by the port/starboard offset
            GPSCoordinate.position_at_distance_and_bearing(new GPSCoordinate(lat, lon),
                port_stbd, heading + Math.PI / 2, out lat, out lon);
        }

        return new GPSCoordinate(lat, lon);
    }
}
