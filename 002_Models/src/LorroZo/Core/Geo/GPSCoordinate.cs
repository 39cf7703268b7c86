using System;
using LorroZo.Core.Utils;

namespace LorroZo.Core.Geo
{
    /// <summary>
    /// A position in degrees, with the spherical-earth geodesy the track code uses.
    /// </summary>
    public class GPSCoordinate
    {
        public const double earth_radius_metres = 6371008.8;

        public GPSCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// The position reached from 'from' after 'metres' along the bearing (radians from north, clockwise).
        /// </summary>
        public static void position_at_distance_and_bearing(GPSCoordinate from, double metres, double bearing_rad, out double latitude, out double longitude)
        {
            double angle = metres / earth_radius_metres;
            double lat1 = MathUtils.to_radians(from.Latitude);
            double lon1 = MathUtils.to_radians(from.Longitude);
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angle) + Math.Cos(lat1) * Math.Sin(angle) * Math.Cos(bearing_rad));
            double lon2 = lon1 + Math.Atan2(Math.Sin(bearing_rad) * Math.Sin(angle) * Math.Cos(lat1), Math.Cos(angle) - Math.Sin(lat1) * Math.Sin(lat2));
            latitude = MathUtils.to_degrees(lat2);
            longitude = MathUtils.to_degrees(lon2);
        }

        public static GPSCoordinate position_at_distance_and_bearing(GPSCoordinate from, double metres, double bearing_rad)
        {
            position_at_distance_and_bearing(from, metres, bearing_rad, out double latitude, out double longitude);
            return new GPSCoordinate(latitude, longitude);
        }

        /// <summary>
        /// Initial bearing in degrees, 0 to 360 clockwise from north.
        /// </summary>
        public static double bearing_point_to_point_degrees(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double lat1 = MathUtils.to_radians(latitude1);
            double lat2 = MathUtils.to_radians(latitude2);
            double dlon = MathUtils.to_radians(longitude2 - longitude1);
            double y = Math.Sin(dlon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dlon);
            return (MathUtils.to_degrees(Math.Atan2(y, x)) + 360.0) % 360.0;
        }

        /// <summary>
        /// Great-circle distance (haversine).
        /// </summary>
        public static double distance_point_to_point_metres(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dlat = MathUtils.to_radians(latitude2 - latitude1);
            double dlon = MathUtils.to_radians(longitude2 - longitude1);
            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2)
                       + Math.Cos(MathUtils.to_radians(latitude1)) * Math.Cos(MathUtils.to_radians(latitude2)) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
            return 2 * earth_radius_metres * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
        }

        /// <summary>
        /// East-west distance of a longitude from the origin, in metres at the origin's latitude.
        /// </summary>
        public static double distance_from_origin_x_metres(GPSCoordinate origin, double longitude)
        {
            return MathUtils.to_radians(longitude - origin.Longitude) * earth_radius_metres * Math.Cos(MathUtils.to_radians(origin.Latitude));
        }

        /// <summary>
        /// North-south distance of a latitude from the origin, in metres.
        /// </summary>
        public static double distance_from_origin_y_metres(GPSCoordinate origin, double latitude)
        {
            return MathUtils.to_radians(latitude - origin.Latitude) * earth_radius_metres;
        }
    }
}
