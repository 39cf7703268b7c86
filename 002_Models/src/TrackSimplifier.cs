using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

internal sealed class TrackSimplifier
{
    public TrackSimplifier()
    {
    }

    public static List<LorroZo.Core.Geo.GPSCoordinate> Simplify(
        List<LorroZo.Core.Geo.GPSCoordinate> coordinates,
        double epsilon)
    {
        if (coordinates == null || coordinates.Count == 0)
        {
            return new List<LorroZo.Core.Geo.GPSCoordinate>();
        }

        var offset = new LorroZo.Core.Geo.GPSCoordinate(coordinates[0].Latitude, coordinates[0].Longitude);
        var points = new List<Point>();

        // project the gps points into a plane
        foreach (var item in coordinates)
        {
            points.Add(Project(offset, item.Latitude, item.Longitude));
        }

        // find the indexes to keep
        var keepIndexes = FindKeepIndexes(points, epsilon);
        keepIndexes.Sort();

        // generate the list
        var result = new List<LorroZo.Core.Geo.GPSCoordinate>();
        foreach (var index in keepIndexes)
        {
            result.Add(coordinates[index]);
        }

        return result;
    }

    public static List<LorroZo.Models.TrackPoint> Simplify(List<LorroZo.Models.TrackPoint> coordinates, double epsilon)
    {
        if (coordinates == null || coordinates.Count == 0)
        {
            return new List<LorroZo.Models.TrackPoint>();
        }

        var offset = new LorroZo.Core.Geo.GPSCoordinate(coordinates[0].Latitude, coordinates[0].Longitude);
        var points = new List<Point>();

        // project the gps points into a plane
        foreach (var item in coordinates)
        {
            points.Add(Project(offset, item.Latitude, item.Longitude));
        }

        // find the indexes to keep
        var keepIndexes = FindKeepIndexes(points, epsilon);
        keepIndexes.Sort();

        // generate the list
        var result = new List<LorroZo.Models.TrackPoint>();
        foreach (var index in keepIndexes)
        {
            result.Add(coordinates[index]);
        }

        return result;
    }

    private static List<int> FindKeepIndexes(List<Point> points, double epsilon)
    {
        // return the indexes of the selected points
        if (points == null || points.Count < 10)
        {
            return Enumerable.Range(0, points.Count).ToList();
        }

        // the first and last indexes are always kept
        var indexFirst = 0;
        var indexLast = points.Count - 1;
        var result = new List<int>();
        result.Add(indexFirst);
        result.Add(indexLast);

        SimplifyRange(points, indexFirst, indexLast, epsilon, ref result);
        return result;
    }

    private static Point Project(LorroZo.Core.Geo.GPSCoordinate offset, double lat, double lng)
    {
        // convert
        return new Point
        {
            X = LorroZo.Core.Geo.GPSCoordinate.distance_from_origin_x_metres(offset, lng),
            Y = LorroZo.Core.Geo.GPSCoordinate.distance_from_origin_y_metres(offset, lat)
        };
    }

    private static void SimplifyRange(List<Point> nodelist, int first, int last, double epsilon, ref List<int> result)
    {
        var dist = 0.0;
        var index = 0;
        for (var i = first; i < last; i++) // compute all points between first and last for the line from first to last
        {
            var height = TrackSimplifier.TriangleHeight(nodelist[first], nodelist[last], nodelist[i]);
            if (height > dist)
            {
                dist = height;
                index = i;
            }
        }

        // continue the procedure recursively if error bound is violated
        if (dist > epsilon && index != 0)
        {
            result.Add(index);
            SimplifyRange(nodelist, first, index, epsilon, ref result);
            SimplifyRange(nodelist, index, last, epsilon, ref result);
        }
    }

    /// <summary>
    /// computes the distance of the point p3
    /// from the line given by p1 - p2
    /// </summary>
    public static double TriangleHeight(Point p1, Point p2, Point p3)
    {
        // handle the case where p1 = p2
        if (p1 == p2)
        {
            return Math.Sqrt(((p1.X - p3.X) * (p1.X - p3.X)) + ((p1.Y - p3.Y) * (p1.Y - p3.Y)));
        }

        var trianglearea = Math.Abs(0.5 * ((p1.X * p2.Y) + (p2.X * p3.Y) + (p3.X * p1.Y) -
                                         (p2.X * p1.Y) - (p3.X * p2.Y) - (p1.X * p3.Y)));
        var lineLength = Math.Sqrt(((p1.X - p2.X) * (p1.X - p2.X)) + ((p1.Y - p2.Y) * (p1.Y - p2.Y)));
        return trianglearea / lineLength * 2;
    }
}
