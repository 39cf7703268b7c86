using System;
using System.Linq;
using LorroZo.Core.Utils;

namespace LorroZo.FileHandling.NativeImporters.Utils
{
    public static class LowranceUtils
    {
        private const double LOWRANCE_MM_PER_DEGREE = 6356752.3142;
        private static DateTimeOffset _2001 = new DateTimeOffset(2000, 01, 01, 0, 0, 0, TimeSpan.Zero);
        public static double lowrance_mercator_meter_to_latitude_degree(long latitude_mm)
        {
            return MathUtils.to_degrees(2 * Math.Atan(Math.Exp(latitude_mm / LOWRANCE_MM_PER_DEGREE)) - Math.PI / 2);
        }

        public static int latitude_degree_to_lowrance_mercator_meter(double latitude)
        {
            return (int)(LOWRANCE_MM_PER_DEGREE * Math.Log(Math.Tan((MathUtils.to_radians(latitude) + Math.PI / 2) / 2)));
        }

        public static double lowrance_mercator_meter_to_longitude_degree(long longitude_mm)
        {
            return MathUtils.to_degrees(longitude_mm / LOWRANCE_MM_PER_DEGREE);
        }

        public static int longitude_degree_to_lowrance_mercator_meter(double longitude)
        {
            return (int)Math.Round((MathUtils.to_radians(longitude) * LOWRANCE_MM_PER_DEGREE));
        }

        /// <summary>
        /// Converts time from seconds since 1 January 2000 UTC
        /// </summary>
        public static DateTimeOffset time_from_seconds_since_2000(int seconds)
        {
            return _2001.AddSeconds(seconds);

        }

        public static int seconds_since_2000(DateTimeOffset time)
        {
            return (int)(time - _2001).TotalSeconds;
        }
    }
}
