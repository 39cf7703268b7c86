using System;
using System.Windows;

internal static class PointExtensions
{
    /// <summary>
    /// Straight-line Euclidean distance; for example, (0,0) to (3,4) gives 5.
    /// </summary>
    public static double DistanceTo(this Point p, Point other)
    {
        double dx = p.X - other.X;
        double dy = p.Y - other.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }
}
