using System;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.Models.TrackUtils;

namespace LorroZo.ViewModels.Sonar
{
    public abstract class sidescan_segment
    {
        /// <summary>
        /// Constructor. Takes start and end time, the lower limit or max range, and the port/starboard flag, along with the
        /// track metrics and latency used to build the geometry.
        /// </summary>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>
        /// <param name="lower_limit"></param>
        /// <param name="port_starboard"></param>
        /// <param name="track_metrics"></param>
        /// <param name="slant_range_correct"></param>
        /// <param name="latency"></param>

        public sidescan_segment(int start_time, int end_time, double lower_limit, ePortStarboard port_starboard, track_metrics track_metrics, bool slant_range_correct, int latency)
        {
            this.start_time = start_time;
            this.end_time = end_time;
            this.port_starboard = port_starboard;
            this.lower_limit_metres = lower_limit;
            this.track_metrics = track_metrics;
            this.latency_ms = latency;

            //now create the geometry for this segment.
            create_geometry(slant_range_correct);
            

            //create the extent object here based on the geometry set
            create_extent();
        }

        private void create_extent()
        {
            double minLat = double.MaxValue;
            double minLon = double.MaxValue;
            double maxLon = double.MinValue;
            double maxLat = double.MinValue;

            foreach(var point in this.geometry)
            {
                minLat = Math.Min(minLat, point.Latitude);
                minLon = Math.Min(minLon, point.Longitude);

                maxLat = Math.Max(maxLat, point.Latitude);
                maxLon = Math.Max(maxLon, point.Longitude);
            }
            
            this.extent = new GeographicExtent(minLon, minLat, maxLon, maxLat);
        }


        protected abstract void create_geometry(bool slant_range_correct);

        public int start_time { get; private set; }
        public int end_time { get; set; }
        public ePortStarboard port_starboard { get; private set; }
        public SonarFileIndexEntry index_entry { get; set; }
        public GPSCoordinate[] geometry { get; protected set; }
        public GeographicExtent extent { get; protected set; }
        public double lower_limit_metres { get; protected set; }
        protected track_metrics track_metrics { get; private set; }
        protected int latency_ms { get; private set; }
        // Utilities for slant range correcting.
        // The slant range (range from the sonar to the bottom) is converted to a horizontal
        // component using the flat earth model.
        // S^2 = H^2 + D^2
        // S = slant range
        // H = horizontal range
        // D = depth
        protected double width_start_m(bool slant_range_correct=true)
        {
            if (!slant_range_correct)
            {
                return this.lower_limit_metres;
            }

            var depth_m = Math.Min((this.track_metrics.depth_at_time(this.start_time) / 100d), this.lower_limit_metres);

            return Math.Sqrt(this.lower_limit_metres * this.lower_limit_metres - depth_m * depth_m);
        }

        protected double width_end_m(bool slant_range_correct=true)
        {
            if (!slant_range_correct)
            {
                return this.lower_limit_metres;
            }
            var depth_m = Math.Min((this.track_metrics.depth_at_time(this.end_time) / 100d), this.lower_limit_metres);

            return Math.Sqrt(this.lower_limit_metres * this.lower_limit_metres - depth_m * depth_m);
        }
    }
}
