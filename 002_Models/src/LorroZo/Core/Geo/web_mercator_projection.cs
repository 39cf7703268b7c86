using System;

namespace LorroZo.Core.Geo
{
    /// <summary>
    /// The spherical (web) mercator projection, in metres, northing growing northwards.
    /// </summary>
    public static class web_mercator_projection
    {
        public const double radius_metres = 6378137.0;

        /// <summary>
        /// Projects point_count (longitude, latitude) pairs in radians, from coordinates[start], in place.
        /// </summary>
        public static void TransformForward(double[] coordinates, int start, int point_count)
        {
            for (int i = start; i < start + 2 * point_count; i += 2)
            {
                coordinates[i] = radius_metres * coordinates[i];
                coordinates[i + 1] = radius_metres * Math.Log(Math.Tan(Math.PI / 4 + coordinates[i + 1] / 2));
            }
        }
    }
}
