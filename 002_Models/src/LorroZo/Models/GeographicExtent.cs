/*
 * Holds a longitude/latitude box in degrees as four independent bounds. Center averages the
 * bounds, Width and Height subtract them, Contains compares a point against all four, and Union
 * builds a new box from the outer bounds of two.
 */
using System;
using LorroZo.Core.Geo;

namespace LorroZo.Models
{
    /// <summary>
    /// A longitude/latitude box in degrees.
    /// </summary>
    public class GeographicExtent
    {
        /// <summary>
        /// All four bounds stay 0 until set.
        /// </summary>
        public GeographicExtent()
        {
        }

        /// <summary>
        /// Takes the lower corner first, longitude before latitude; min is not checked against max.
        /// </summary>
        public GeographicExtent(double minLongitude, double minLatitude, double maxLongitude, double maxLatitude)
        {
            MinLongitude = minLongitude;
            MinLatitude = minLatitude;
            MaxLongitude = maxLongitude;
            MaxLatitude = maxLatitude;
        }

        public double MinLongitude { get; set; }

        public double MinLatitude { get; set; }

        public double MaxLongitude { get; set; }

        public double MaxLatitude { get; set; }

        /// <summary>
        /// The latitude midpoint is passed to GPSCoordinate first, then the longitude midpoint.
        /// </summary>
        public GPSCoordinate Center => new GPSCoordinate((MinLatitude + MaxLatitude) / 2, (MinLongitude + MaxLongitude) / 2);

        /// <summary>
        /// Degrees of longitude
        /// </summary>
        public double Width => MaxLongitude - MinLongitude;

        /// <summary>
        /// Degrees of latitude
        /// </summary>
        public double Height => MaxLatitude - MinLatitude;

        public bool Contains(GPSCoordinate coordinate)
        {
            return Contains(coordinate.Latitude, coordinate.Longitude);
        }

        public bool Contains(double latitude, double longitude)
        {
            // Edges count as inside: a point exactly on MaxLatitude passes.
            return latitude >= MinLatitude && latitude <= MaxLatitude && longitude >= MinLongitude && longitude <= MaxLongitude;
        }

        /// <summary>
        /// The smallest extent holding both.
        /// </summary>
        public GeographicExtent Union(GeographicExtent other)
        {
            // Neither box changes; for example (0,0,1,1) with (2,-1,3,0.5) gives (0,-1,3,1).
            return new GeographicExtent(Math.Min(MinLongitude, other.MinLongitude), Math.Min(MinLatitude, other.MinLatitude),
                                        Math.Max(MaxLongitude, other.MaxLongitude), Math.Max(MaxLatitude, other.MaxLatitude));
        }
    }
}
