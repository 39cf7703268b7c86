/*
 * Converts stored depths in centimetres, speeds in metres per second and temperatures in Celsius
 * to the chosen display units, and builds the matching suffix strings. Each method decides by the
 * enum value alone, with metres, knots or Celsius for any value not tested for. The depth and
 * temperature conversions each come with an exact inverse for reading values typed in display
 * units.
 */
using System.Globalization;
using LorroZo.Core.Geo;

namespace LorroZo.Core.Utils
{
    /// <summary>
    /// Converts depths (cm), speeds (m/s) and temperatures (°C) to and from the units the user chose.
    /// </summary>
    public static class UnitsFormatter
    {
        private const double cm_per_foot = 30.48;

        public static double depth_in_unit(double depth_cm, eDepthUnitsSetting units)
        {
            // E.g. 305 cm gives 10.0 with Feet and 3.05 with Metric; depth_in_units_to_depth_cm
            // multiplies by the same factors to undo it.
            return units == eDepthUnitsSetting.Feet ? depth_cm / cm_per_foot : depth_cm / 100.0;
        }

        public static double depth_in_units_to_depth_cm(double depth, eDepthUnitsSetting units)
        {
            return units == eDepthUnitsSetting.Feet ? depth * cm_per_foot : depth * 100.0;
        }

        public static string short_depth_suffix(eDepthUnitsSetting units)
        {
            return units == eDepthUnitsSetting.Feet ? "ft" : "m";
        }

        /// <summary>
        /// A depth in cm as text in the chosen units, with its suffix when asked.
        /// </summary>
        public static string FormatDepth(double depth_cm, bool with_suffix, eDepthUnitsSetting units)
        {
            // One decimal place in the current culture, so 250 cm shows as "2.5 m" or "2,5 m"
            // depending on the locale.
            string depth = depth_in_unit(depth_cm, units).ToString("F1", CultureInfo.CurrentCulture);
            return with_suffix ? depth + " " + short_depth_suffix(units) : depth;
        }

        public static double speed_metres_per_second_to_speed_in_units(double speed_mps, eSpeedUnitsSetting units)
        {
            switch (units)
            {
                case eSpeedUnitsSetting.KilometresPerHour: return speed_mps * 3.6;
                case eSpeedUnitsSetting.MilesPerHour: return speed_mps * 3600.0 / 1609.344;
                // Knots use 1852 m per nautical mile: 1 m/s is 3600/1852, about 1.94 kn; miles use
                // 1609.344 m.
                default: return speed_mps * 3600.0 / 1852.0;
            }
        }

        public static string speed_units_string(eSpeedUnitsSetting units)
        {
            switch (units)
            {
                case eSpeedUnitsSetting.KilometresPerHour: return "km/h";
                case eSpeedUnitsSetting.MilesPerHour: return "mph";
                default: return "kn";
            }
        }

        public static double temperature_c_to_temperature_in_units(double temperature_c, eTemperatureUnitsSetting units)
        {
            // E.g. 20 °C gives 68 °F, and the inverse maps 68 back to 20.
            return units == eTemperatureUnitsSetting.Fahrenheit ? temperature_c * 9.0 / 5.0 + 32.0 : temperature_c;
        }

        public static double temperature_in_units_to_temperature_c(double temperature, eTemperatureUnitsSetting units)
        {
            return units == eTemperatureUnitsSetting.Fahrenheit ? (temperature - 32.0) * 5.0 / 9.0 : temperature;
        }
    }
}
