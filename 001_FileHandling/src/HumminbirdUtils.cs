/*
 * Converts between degrees and the integer easting/northing values found in Humminbird records.
 * Longitude maps linearly onto easting. Latitude goes through two stages: a tangent-scaling
 * conversion, then a spherical Mercator projection on a sphere of radius _radius_meters. The
 * inverse undoes those stages in reverse order.
 */
using LorroZo.Core.Utils;
using System;

public static class HumminbirdUtils
{
    private static double _half_equatorial_circumference = 20038297.0;
    private static double _radius_meters = 6378388.0;
    internal static DateTimeOffset UnixEpoch = new DateTimeOffset(1970, 01, 01, 0, 0, 0, TimeSpan.Zero);

    public static double easting_to_longitude(double easting)
    {
        // Linear scale where an easting equal to the half circumference is 180°, so 10019148.5
        // gives 90°.
        return easting / _half_equatorial_circumference * 180;
    }

    public static double northing_to_latitude(double northing)
    {
        // The projection is undone before the conversion because latitude_to_northing applies them
        // in the opposite order.
        return inverse_mercator_conversion(inverse_mercator_projection(northing));
    }

    public static int longitude_to_easting(double longitude)
    {
        return (int)Math.Round(longitude / 180 * _half_equatorial_circumference);
    }

    public static int latitude_to_northing(double latitude)
    {
        // The result is rounded to the nearest int, so latitude 0 gives northing 0.
        return (int)Math.Round(mercator_projection(mercator_conversion(latitude)));
    }

    private static double inverse_mercator_projection(double northing)
    {
        return Math.Atan(Math.Sinh(northing / _radius_meters)) * 180 / Math.PI;
    }

    private static double mercator_projection(double latitude)
    {
        return Math.Log(Math.Tan(Math.PI / 4 + MathUtils.to_radians(latitude) / 2)) * _radius_meters;
    }

    private static double mercator_conversion(double latitude)
    {
        return MathUtils.to_degrees(Math.Atan(0.9932811271773374 * Math.Tan(MathUtils.to_radians(latitude))));
    }

    private static double inverse_mercator_conversion(double latitude)
    {
        return MathUtils.to_degrees(Math.Atan(Math.Tan(MathUtils.to_radians(latitude)) / 0.9932811271773374));
    }
}
