using System;
using System.Collections.Generic;
using LorroZo.Core.Geo;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// What the import options take from the pings: when the headings come from the log itself, the recorded
    /// heading (radians) and position at each new position fix, so the track follows the recorded heading
    /// rather than one derived from the positions.
    /// </summary>
    internal sealed class ChannelHeadingState
    {
        private readonly sonar_log_import_options _options;
        private readonly List<Tuple<int, float>> _headings = new List<Tuple<int, float>>();
        private readonly List<Tuple<int, GPSCoordinate>> _positions = new List<Tuple<int, GPSCoordinate>>();

        internal ChannelHeadingState(sonar_log_import_options options)
        {
            _options = options;
        }

        internal void add_ping(ping_data ping)
        {
            if (_options == null || _options.HeadingSource != eHeadingsSource.Heading || !ping.has_valid_position)
                return;

            GPSCoordinate last = _positions.Count == 0 ? null : _positions[_positions.Count - 1].Item2;
            if (last == null || last.Latitude != ping.latitude || last.Longitude != ping.longitude)
            {
                _headings.Add(new Tuple<int, float>(ping.time_ms, (float)ping.heading));
                _positions.Add(new Tuple<int, GPSCoordinate>(ping.time_ms, new GPSCoordinate(ping.latitude, ping.longitude)));
            }
        }

        internal IEnumerable<Tuple<int, float>> GetHeadings()
        {
            return _headings;
        }

        internal List<Tuple<int, GPSCoordinate>> GetPositions()
        {
            return _positions;
        }
    }
}
