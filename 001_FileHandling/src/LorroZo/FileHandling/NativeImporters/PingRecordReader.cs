using System;
using System.Collections.Generic;
using System.IO;
using LorroZo.Core;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Reads one record of a Garmin rsd log, valid or not, and leaves the reader after it. A record is a header
    /// structure (0 magic, 4 data size, 5 time ms) and its CRC-32, the data (a ping structure: 0 channel id,
    /// 1 depth mm, 4 range mm, all three variable-length integers, the last two zigzag encoded, 7 sample count, 9 and
    /// 10 latitude and longitude in 2^32 parts of a circle; then the samples, 16-bit little-endian values) and a
    /// 12-byte trailer.
    /// </summary>
    internal sealed class PingRecordReader
    {
        private const uint record_magic = 0xB7E9DA86;
        private const int trailer_length = 12;

        private readonly long _packet_start;
        private readonly bool _valid;
        private long _magic, _data_size, _time, _channel_id, _depth_mm, _range_mm, _sample_count, _latitude, _longitude;
        private bool _has_position;
        private readonly byte[] _samples;
        private readonly int _full_header_length;
        private readonly eSonarType _channel = eSonarType.Unsupported;

        public PingRecordReader(BinaryReader reader, Dictionary<int, eSonarType> channelTypes, bool verify)
        {
            Stream stream = reader.BaseStream;
            _packet_start = stream.Position;
            try
            {
                RsdFieldReader.read_structure(reader, new[] { field(v => _magic = v), null, null, null, field(v => _data_size = v), field(v => _time = v) });
                long header_end = stream.Position;
                long crc = reader.ReadUInt32();
                long data_start = stream.Position;
                if (_magic == record_magic && (!verify || RsdFieldReader.crc_matches(reader, _packet_start, header_end, crc)))
                {
                    RsdFieldReader.read_structure(reader, new[] { field(v => _channel_id = v, FieldKind.VarInt), field(v => _depth_mm = v, FieldKind.VarInt), null, null,
                                                        field(v => _range_mm = v, FieldKind.VarInt), null, null, field(v => _sample_count = v), null,
                                                        field(v => { _latitude = v; _has_position = true; }), field(v => _longitude = v) });
                    _full_header_length = (int)(stream.Position - _packet_start);
                    _samples = reader.ReadBytes((int)Math.Max(0, Math.Min(2 * _sample_count, data_start + _data_size - stream.Position)));
                    _channel = channelTypes.TryGetValue((int)_channel_id, out eSonarType type) ? type : eSonarType.Unsupported;
                    _valid = _samples.Length == 2 * _sample_count;
                }
                stream.Seek(Math.Min(data_start + _data_size + trailer_length, stream.Length), SeekOrigin.Begin);
            }
            catch (EndOfStreamException)
            {
                stream.Seek(0, SeekOrigin.End);
                _valid = false;
            }
        }

        private static HeaderField field(Action<long> callback, FieldKind kind = FieldKind.Int32)
        {
            return new HeaderField(null, kind, callback);
        }

        private static long zigzag(long value)
        {
            return (value >> 1) ^ -(value & 1);
        }

        private static double circle_to_degrees(long value)
        {
            return (int)(uint)value * (360.0 / 4294967296.0);
        }

        public bool has_valid_position() { return _valid && _has_position; }

        public double latitude() { return circle_to_degrees(_latitude); }

        public double longitude() { return circle_to_degrees(_longitude); }

        /// <summary>
        /// The record carries no heading.
        /// </summary>
        public double heading() { return 0; }

        /// <summary>
        /// metres
        /// </summary>
        public double depth() { return zigzag(_depth_mm) / 1000.0; }

        public int time() { return (int)_time; }

        public byte[] ping_buffer() { return _samples; }

        public int ping_buffer_length() { return _samples.Length; }

        /// <summary>
        /// The range of the samples, metres
        /// </summary>
        public double range() { return zigzag(_range_mm) / 1000.0; }

        public long packet_start() { return _packet_start; }

        public int full_header_length() { return _full_header_length; }

        public eSonarType channel() { return _channel; }
    }
}
