using System;

namespace LorroZo.Models
{
    /// <summary>
    /// A longitude/latitude box in degrees.
    /// </summary>
    public class GeographicExtent
    {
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
        /// The smallest extent holding both.
        /// </summary>
        public GeographicExtent Union(GeographicExtent other)
        {
            return new GeographicExtent(Math.Min(MinLongitude, other.MinLongitude), Math.Min(MinLatitude, other.MinLatitude),
                                        Math.Max(MaxLongitude, other.MaxLongitude), Math.Max(MaxLatitude, other.MaxLatitude));
        }
    }
}
