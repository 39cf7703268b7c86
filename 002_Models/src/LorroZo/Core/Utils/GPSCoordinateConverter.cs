using System;
using System.Globalization;

namespace LorroZo.Core.Utils
{
    public static class GPSCoordinateConverter
    {
        public enum eLatitudeLongitude
        {
            Latitude,
            Longitude
        }

        /// <summary>
        /// Degrees as hemisphere, whole degrees and decimal minutes, e.g. "N 60° 30.000'".
        /// </summary>
        public static string double_to_gps_string(eLatitudeLongitude latitude_longitude, double value)
        {
            string hemisphere = latitude_longitude == eLatitudeLongitude.Latitude ? (value < 0 ? "S" : "N") : (value < 0 ? "W" : "E");
            double degrees = Math.Abs(value);
            int whole = (int)degrees;
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}° {2:00.000}'", hemisphere, whole, (degrees - whole) * 60.0);
        }
    }
}
