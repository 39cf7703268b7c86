/*
 * Converts Lowrance integer Mercator metres to and from degrees on a sphere of radius
 * LOWRANCE_EARTH_RADIUS_METERS. It also converts times to and from whole seconds counted from the
 * _year_2000 reference.
 */
using System;
using System.Linq;
using LorroZo.Core.Utils;

namespace LorroZo.FileHandling.NativeImporters.Utils
{
    public static class LowranceUtils
    {
        private const double LOWRANCE_EARTH_RADIUS_METERS = 6356752.3142;
        private static DateTimeOffset _year_2000 = new DateTimeOffset(2000, 01, 01, 0, 0, 0, TimeSpan.Zero);
        public static double lowrance_mercator_meter_to_latitude_degree(long northing)
        {
            // Inverse spherical Mercator: northing 0 gives 0°, and larger northings approach 90°
            // without reaching it.
            return MathUtils.to_degrees(2 * Math.Atan(Math.Exp(northing / LOWRANCE_EARTH_RADIUS_METERS)) - Math.PI / 2);
        }

        public static int latitude_degree_to_lowrance_mercator_meter(double latitude)
        {
            // The int cast truncates toward zero instead of rounding, unlike
            // longitude_degree_to_lowrance_mercator_meter.
            return (int)(LOWRANCE_EARTH_RADIUS_METERS * Math.Log(Math.Tan((MathUtils.to_radians(latitude) + Math.PI / 2) / 2)));
        }

        public static double lowrance_mercator_meter_to_longitude_degree(long easting)
        {
            return MathUtils.to_degrees(easting / LOWRANCE_EARTH_RADIUS_METERS);
        }

        public static int longitude_degree_to_lowrance_mercator_meter(double longitude)
        {
            return (int)Math.Round((MathUtils.to_radians(longitude) * LOWRANCE_EARTH_RADIUS_METERS));
        }

        /// <summary>
        /// Converts time from seconds since 1 January 2000 UTC
        /// </summary>
        public static DateTimeOffset time_from_seconds_since_2000(int seconds)
        {
            return _year_2000.AddSeconds(seconds);

        }

        public static int seconds_since_2000(DateTimeOffset time)
        {
            // The int cast drops fractional seconds. For example, one day after the reference
            // gives 86400.
            return (int)(time - _year_2000).TotalSeconds;
        }
    }
}
