/*
 * Rebuilds a track point by point, keeping each point's distance from the previous rebuilt point
 * but turning the heading only gradually toward where the raw track goes next. The heading carries
 * over from point to point, so turns are spread over several points. Null or lists under 10 points
 * come back unchanged; otherwise every output point is a Clone() with its position rewritten, the
 * first keeping its own.
 */
using System.Collections.Generic;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using System;

internal sealed class TrackSmoother
{
    public TrackSmoother()
    {
    }

    public static List<TrackPoint> SmoothTrack(List<TrackPoint> track_points, double max_error_meters)
    {

        if (track_points == null || track_points.Count < 10)
        {
            return track_points;
        }

        var result = new List<TrackPoint>();

        SmoothTrackInto(track_points, max_error_meters, ref result);

        return result;
    }

    protected static void SmoothTrackInto(List<TrackPoint> track_points, double max_error_meters, ref List<TrackPoint> smoothed)
    {
        // -1 marks the heading as unset until the first averaged bearing is known.
        var heading = -1.0;
        double newLatitude=0.0, newLongitude=0.0;


        smoothed.Add(track_points[0].Clone());

        // After the first step this is the rebuilt point, so bearings and distances are taken from
        // the smoothed position.
        var previousPoint = track_points[0];

        for (var j = 1; j < track_points.Count; j++)
        {

            var trackPoint = track_points[j].Clone();

            var averageBearing = 0.0;

            var firstBearing = -1.0;

            var bearingCount = 0;

            // Averages bearings to raw points j, j+1 and j+2; near the end fewer are in range, but
            // j itself always is.
            for (var k = 0; k < 3; k++)
            {

                if (j + k >= track_points.Count)
                {
                    continue;
                }

                var bearing = GPSCoordinate.bearing_point_to_point_degrees(previousPoint.Latitude, previousPoint.Longitude, track_points[j + k].Latitude, track_points[j + k].Longitude);

                // Keeps the average from splitting across north: first 350, then 10 adds 360
                // before the 10, giving 720/2 = 360, which the modulo below turns into 0.
                if (firstBearing == -1.0)
                {
                    firstBearing = bearing;
                }
                else if (firstBearing < 90.0 && bearing > 270.0)
                {
                    averageBearing -= 360.0;
                }
                else if (firstBearing > 270.0 && bearing < 90.0)
                {
                    averageBearing += 360.0;
                }

                averageBearing += bearing;

                bearingCount++;
            }

            averageBearing /= bearingCount;

            averageBearing += 360.0;

            averageBearing %= 360.0;

            if (heading == -1.0)
            {
                heading = averageBearing;
            }

            var fromDistance = GPSCoordinate.distance_point_to_point_metres(previousPoint.Latitude, previousPoint.Longitude, trackPoint.Latitude, trackPoint.Longitude);

            // Takes the shorter turn: heading 350 to bearing 10 gives -340, corrected to 20.
            var headingChange = averageBearing - heading;

            if (Math.Abs(headingChange) > 180.0)
            {
                if (headingChange > 0.0)
                {
                    headingChange -= 360.0;
                }
                else
                {
                    headingChange = 360.0 + headingChange;
                }
            }

            var step = 0.2;

            var error = 999.0;

            var iterations = 0;

            // error starts at 999, so the loop runs at least once unless max_error_meters is 999
            // or more. Each pass turns a further fraction of the same headingChange: with a change
            // of 20, 4 degrees, then 2 degrees each, at most 16 in all over 7 passes.
            while (error > max_error_meters && iterations < 7)
            {
                heading = (heading + step * headingChange + 360.0) % 360.0;

                GPSCoordinate.position_at_distance_and_bearing(new GPSCoordinate(previousPoint.Latitude, previousPoint.Longitude), fromDistance, MathUtils.to_radians(heading), out newLatitude, out newLongitude);

                iterations++;

                error = GPSCoordinate.distance_point_to_point_metres(trackPoint.Latitude, trackPoint.Longitude, newLatitude, newLongitude);

                step = 0.1;
            }

            trackPoint.Latitude = newLatitude;

            trackPoint.Longitude = newLongitude;

            smoothed.Add(trackPoint);

            previousPoint = trackPoint;
        }
    }
}
