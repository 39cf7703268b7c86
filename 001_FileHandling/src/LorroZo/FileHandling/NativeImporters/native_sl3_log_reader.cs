/*
 * Reads .sl3 log rows in turn and yields a lowrance_ping_data for each valid row whose time fits
 * the previous accepted one. Its constructor scans up to about 10,000 rows through the same
 * enumerator, picks the lowest channel with depth as primary, then resets the time state that the
 * scan changed. Unlike the .sl2 reader, depth is taken as read, so zero depths stay zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroZo.Core;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    public class native_sl3_log_reader : native_sonar_log_reader
    {
        private readonly string _full_filename;
        private readonly bool _is_reading_to_end;
        private readonly int _primary_channel;
        private readonly long _start_index;
        private readonly bool _do_not_seek_to;
        private readonly sonar_log_import_options _options;

        /// <summary>
        /// -1 means no row has been accepted yet, so the next valid row passes the time check.
        /// </summary>
        private int _last_time_offset = -1;

        public native_sl3_log_reader(string full_filename, sonar_log_import_options options)
        {
            _full_filename = full_filename;
            _is_reading_to_end = false;
            _options = options;

            int count = 0;
            int min_primary_channel = int.MaxValue;
            foreach (var row in this)
            {
                if (row.depth_m != 0)
                    min_primary_channel = Math.Min((int)row.channel, min_primary_channel);
                // The scan stops after about 10,000 rows; if no non-zero depth was seen, the
                // primary channel is int.MaxValue.
                if (count++ > 10000)
                    break;
            }

            // get_ping moved this during the scan, so it is cleared before real reading starts.
            _last_time_offset = -1;
            _primary_channel = min_primary_channel;
        }

        public native_sl3_log_reader(long start_index)
        {
            // Only sets what sl3_row needs to read from start_index; the instance keeps no file
            // name or options.
            _do_not_seek_to = true;
            _is_reading_to_end = false;
            _start_index = start_index;
        }

        public override int getPrimaryChannel()
        {
            return _primary_channel;
        }

        public override ping_data get_ping(BinaryReader reader)
        {
            var row = new sl3_row(reader, _start_index, _is_reading_to_end, _do_not_seek_to, _options);
            if (row.Valid)
            {
                // A gap of 120,000 ms or more from the last accepted time drops the row and leaves
                // that time unchanged.
                if (_last_time_offset == -1 || Math.Abs(row.TimeOffset - _last_time_offset) < 120000)
                {
                    _last_time_offset = row.TimeOffset;

                    // Depth and both limits arrive in hundredths of a metre, so 850 becomes 8.5 m.
                    return new lowrance_ping_data(((eSonarType) row.Channel))
                    {
                        latitude = row.Latitude,
                        longitude = row.Longitude,
                        heading = row.Heading,
                        depth_m = row.Depth / 100.0,
                        time_ms = row.TimeOffset,
                        ping_bytes = row.GetPingBytes(),
                        upper_limit = row.GetTopDepth() / 100.0,
                        lower_limit = row.GetBottomDepth() / 100.0,
                        file_index = row.start,
                        ping_length = (int) row.ping_length,
                        header_length = row.header_length,
                        channel = (eSonarType) row.Channel,
                        has_valid_sonar = true,
                        speed_knots = row.GetSpeed(),
                        has_valid_position = true,
                        is_initialized = true,
                    };
                }
            }

            return null;
        }

        public override IEnumerator<ping_data> GetEnumerator()
        {
            using (var reader = new BinaryReader(new FileStream(_full_filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                // Skips the 8-byte file header before the first row.
                reader.ReadBytes(8);
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ping_data ping = get_ping(reader);
                    Progress = 100.0 * (reader.BaseStream.Position) / (double) (reader.BaseStream.Length);
                    if (ping != null)
                        yield return ping;
                }
            }
        }
    }
}
