/*
 * Splits one channel's pings, fed in file order to add_ping, into index entries. A new entry
 * starts for the first ping, after 512 pings, or when a ping's upper or lower limit differs from
 * the current entry's. Each entry keeps its first ping's file offset and time, and every added
 * ping moves its end offset and end time forward. get_index_entries returns the live list itself.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Cuts one channel's pings into index entries: runs of pings with one range, at most one image
    /// patch (512 rows) long, each knowing where its bytes lie in the log.
    /// </summary>
    internal sealed class ChannelFileState
    {
        private const int max_pings_per_entry = 512;

        private readonly eSonarType _channel;
        private readonly string _filename;
        private readonly List<SonarFileIndexEntry> _entries = new List<SonarFileIndexEntry>();
        private SonarFileIndexEntry _current;

        internal ChannelFileState(eSonarType channel, string filename)
        {
            _channel = channel;
            _filename = filename;
        }

        internal void add_ping(ping_data ping)
        {
            if (_current == null || _current.num_pings >= max_pings_per_entry
                || _current.upper_limit != ping.upper_limit || _current.lower_limit != ping.lower_limit)
            {
                _current = new SonarFileIndexEntry(_filename, _channel, ping.time_ms, ping.time_ms, ping.file_index, ping.ping_length,
                                                   ping.header_length, ping.upper_limit, ping.lower_limit, 0)
                {
                    ping_times = new List<Tuple<int, int>>()
                };
                _entries.Add(_current);
            }
            // Pairs the ping's 0-based slot in the entry, taken before num_pings is incremented,
            // with its time.
            _current.ping_times.Add(new Tuple<int, int>(_current.num_pings, ping.time_ms));
            _current.num_pings++;
            _current.end_time = ping.time_ms;
            // Marks the byte just past this ping's header and samples as the entry's end.
            _current.end_index = ping.file_index + ping.header_length + ping.ping_length;
        }

        internal List<SonarFileIndexEntry> get_index_entries()
        {
            return _entries;
        }
    }
}
