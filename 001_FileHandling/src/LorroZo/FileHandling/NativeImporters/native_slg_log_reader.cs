/*
 * Reads an .slg log, whose header gives a fixed row length, and yields a down-structure
 * lowrance_ping_data for each valid SlgRow. The file constructor reads the header once to get the
 * row length and the sonar flag. The enumerator reads the header again when starting from the top
 * of the file, or seeks straight to a stored start offset. Heading and upper limit are always
 * zero, and every ping is on the RawDownStructure channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroZo.Core;
using LorroZo.Core.Utils;
using LorroZo.Models;

namespace LorroZo.FileHandling.NativeImporters
{
    public class native_slg_log_reader : native_sonar_log_reader
    {
        private readonly string _full_filename;
        private short _row_length;
        private bool _has_valid_sonar;
        private long _start;

        public native_slg_log_reader(string full_filename, long start_index = 0)
        {
            _full_filename = full_filename;
            _start = start_index;
            using (var reader = new BinaryReader(new FileStream(_full_filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                reader.ReadInt32();
                // Header as read here: an int, the row length as a short, a short that is zero
                // when sonar data is valid, and one more short, ten bytes in all.
                _row_length = reader.ReadInt16();
                _has_valid_sonar = reader.ReadInt16() == 0;
                reader.ReadInt16();
            }
        }

        /// <summary>
        /// Sets only the row length; no file name or start offset is kept.
        /// </summary>
        public native_slg_log_reader(short row_length)
        {
            _row_length = row_length;
        }

        public override int getPrimaryChannel()
        {
            return (int)eSonarType.RawDownStructure;
        }

        public override IEnumerator<ping_data> GetEnumerator()
        {
            using (var reader = new BinaryReader(new FileStream(_full_filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                // A start of zero means reading from the top, so the header is consumed to place
                // the stream on the first row; otherwise the stream jumps to the given byte offset
                // and the header values from the constructor are kept.
                if (_start == 0)
                {
                    reader.ReadInt32();
                    _row_length = reader.ReadInt16();
                    _has_valid_sonar = reader.ReadInt16() == 0;
                    reader.ReadInt16();
                }
                else
                    reader.BaseStream.Seek(_start, SeekOrigin.Begin);
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ping_data ping = get_ping(reader);
                    Progress = 100.0 * (reader.BaseStream.Position) / (double) (reader.BaseStream.Length);
                    if (ping != null)
                        yield return ping;
                }
            }
        }

        public override ping_data get_ping(BinaryReader reader)
        {
            var row = new SlgRow(reader, _row_length);
            // Invalid rows yield null, which the enumerator skips; for valid rows
            // has_valid_position below is therefore always true.
            if (row.IsValid())
            {
                return new lowrance_ping_data(eSonarType.RawDownStructure)
                {
                    latitude = row.GetLatitude(),
                    longitude = row.GetLongitude(),
                    heading = 0,
                    depth_m = row.GetDepth() / 100.0,
                    time_ms = row.TimeOffset,
                    ping_bytes = row.GetPingBytes(),
                    upper_limit = 0,
                    lower_limit = row.GetBottomDepth() / 100.0,
                    file_index = row._start,
                    ping_length = (int)row.GetPingLength(),
                    header_length = row.GetHeaderLength(),
                    has_valid_sonar = _has_valid_sonar,
                    speed_knots = row.GetSpeed(),
                    has_valid_position = row.IsValid(),
                    channel = eSonarType.RawDownStructure,
                    is_initialized = true,
                };
            }
            else
                return null;
        }
    }
}
