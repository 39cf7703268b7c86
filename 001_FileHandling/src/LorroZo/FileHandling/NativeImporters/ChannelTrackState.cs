using System.Collections.Generic;
using LorroZo.Models;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// The track points of one channel: one for each ping with a position, in time order.
    /// </summary>
    internal sealed class ChannelTrackState
    {
        private readonly List<TrackPoint> _positions = new List<TrackPoint>();

        internal void add_ping(ping_data ping)
        {
            if (ping.has_valid_position && (_positions.Count == 0 || ping.time_ms > _positions[_positions.Count - 1].TimeOffsetMS))
            {
                _positions.Add(new TrackPoint(ping.latitude, ping.longitude, ping.depth_m * 100.0, ping.time_ms));
            }
        }

        internal List<TrackPoint> GetPositions()
        {
            return _positions;
        }
    }
}
