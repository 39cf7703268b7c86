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
    }
}
