using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.TrackUtils;

namespace LorroZo.ViewModels.Sonar
{
    public class port_sidescan_segment : sidescan_segment
    {

        public port_sidescan_segment(int start_time, int end_time, double range, track_metrics track_metrics, bool slant_range_correct, int latency)
            : base(start_time, end_time, range, ePortStarboard.Port, track_metrics, slant_range_correct, latency)
        {
        }

        protected override void create_geometry(bool slant_range_correct)
        {
            //the geometry for a port segment is a quad made up of 4 gpscoordinates
            this.geometry = new GPSCoordinate[4];

            //work out the bearings relative to north and convert to radians
            var startBearing = MathUtils.to_radians((this.track_metrics.bearing_at_time(start_time + latency_ms) - 90d));
            var endBearing = MathUtils.to_radians((this.track_metrics.bearing_at_time(end_time + latency_ms) - 90d));

            //now get the start ping and the end ping positions
            var startPt = this.track_metrics.position_at_time(start_time + latency_ms, true);
            var endPt = this.track_metrics.position_at_time(end_time + latency_ms, true);

            //create the 4 portside points
            this.geometry[0] = GPSCoordinate.position_at_distance_and_bearing(startPt, width_start_m(slant_range_correct), startBearing);
            this.geometry[1] = GPSCoordinate.position_at_distance_and_bearing(endPt, width_end_m(slant_range_correct), endBearing);
            this.geometry[2] = endPt;
            this.geometry[3] = startPt;

        }
    }
}
