/*
 * Formats one coordinate value as text with a hemisphere letter, in either eGPSDisplaySetting
 * layout, using the invariant culture so the decimal separator is always a dot.
 */
using System;
using System.Globalization;

namespace LorroZo.Core.Geo
{
    public static class GPSCoordinateConverter
    {
        public enum eLatitudeLongitude
        {
            Latitude,
            Longitude
        }

        /// <summary>
        /// Degrees as hemisphere and either whole degrees with decimal minutes ("N 60° 30.000'") or decimal degrees
        /// ("N 60.500000°").
        /// </summary>
        public static string double_to_gps_string(eLatitudeLongitude latitude_longitude, double value, eGPSDisplaySetting setting = eGPSDisplaySetting.DegreesMinutesDecimal)
        {
            // The sign picks the letter and is then dropped; zero counts as N or E.
            string hemisphere = latitude_longitude == eLatitudeLongitude.Latitude ? (value < 0 ? "S" : "N") : (value < 0 ? "W" : "E");
            double degrees = Math.Abs(value);
            if (setting == eGPSDisplaySetting.DecimalDegrees)
                return string.Format(CultureInfo.InvariantCulture, "{0} {1:0.000000}°", hemisphere, degrees);
            // Truncation splits whole degrees from minutes, e.g. latitude -60.5 gives "S 60°
            // 30.000'".
            int whole = (int)degrees;
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}° {2:00.000}'", hemisphere, whole, (degrees - whole) * 60.0);
        }
    }
}
