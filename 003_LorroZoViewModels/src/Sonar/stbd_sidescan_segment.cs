using LorroZo.Models.Sonar;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.TrackUtils;

namespace LorroZo.ViewModels.Sonar
{
    /// <summary>
    /// A segment of a starboard sonar ping channel (at a single zoom level), consisting of a sequence of consecutive sonar pings.
    /// start_time and end_time measure times from the beginning of the file.
    /// </summary>
    public class stbd_sidescan_segment : sidescan_segment
    {
        /// <summary>
        /// The sidescan segment's corresponding track metrics properties (coordinates at time, etc.).
        /// </summary>
        /// <param name="start_time"></param>
        /// <param name="end_time"></param>

        public stbd_sidescan_segment( int start_time, int end_time, double range, track_metrics track_metrics, bool slant_range_correct, int latency) :
            base( start_time, end_time, range, ePortStarboard.Starboard, track_metrics, slant_range_correct, latency )
        {

        }

        protected override void create_geometry( bool slant_range_correct ) {
            geometry = new GPSCoordinate[ 4 ];
            double start_bearing = track_metrics.bearing_at_time( start_time + latency_ms ) + 90;
            double end_bearing = track_metrics.bearing_at_time( end_time + latency_ms ) + 90;
            GPSCoordinate start_position = track_metrics.position_at_time( start_time + latency_ms, apply_transducer_offset: true );
            GPSCoordinate end_position = track_metrics.position_at_time( end_time + latency_ms, apply_transducer_offset: true );
            geometry[ 0 ] = GPSCoordinate.position_at_distance_and_bearing( start_position, width_start_m( slant_range_correct ), start_bearing.to_radians() );
            geometry[ 1 ] = GPSCoordinate.position_at_distance_and_bearing( end_position, width_end_m( slant_range_correct ), end_bearing.to_radians() );
            geometry[ 2 ] = end_position;
            geometry[ 3 ] = start_position;
        }
    }
}
