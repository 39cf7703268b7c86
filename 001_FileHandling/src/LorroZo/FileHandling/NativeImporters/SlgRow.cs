using System;
using System.IO;
using LorroZo.FileHandling.NativeImporters.Utils;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// One fixed-length row of a Lowrance slg log (little-endian). A flag word says which fields follow;
    /// the samples fill the rest of the row. Reading a row always moves the reader past it.
    /// </summary>
    internal sealed class SlgRow
    {
        // fields present when their flag is set, in the order they are stored
        private const ushort has_depth = 0x0200, has_surface_depth = 0x0400, has_temperature = 0x0010, has_water_speed = 0x0080,
                             has_position = 0x0100, has_top_of_bottom = 0x0800, has_temperature2 = 0x0020, has_temperature3 = 0x0040,
                             has_time = 0x2000, has_speed_track = 0x4000, has_altitude = 0x0001;

        private const double cm_per_foot = 30.48;

        internal readonly long _start;
        private readonly bool _valid;
        private readonly double _latitude, _longitude, _depth_cm, _bottom_depth_cm, _speed_knots;
        private readonly int _header_length;
        private readonly byte[] _ping_bytes;

        public SlgRow(BinaryReader reader, short row_length)
        {
            Stream stream = reader.BaseStream;
            _start = stream.Position;
            if (row_length <= 0 || stream.Length - _start < row_length)
            {
                stream.Seek(0, SeekOrigin.End);
                return;
            }
            ushort flags = reader.ReadUInt16();
            if ((flags & (has_depth | has_surface_depth)) != 0)
            {
                _bottom_depth_cm = reader.ReadSingle() * cm_per_foot;
                _depth_cm = reader.ReadSingle() * cm_per_foot;
            }
            skip_if(reader, flags, has_temperature, 4);
            skip_if(reader, flags, has_water_speed, 4);
            if ((flags & has_position) != 0)
            {
                _longitude = LowranceUtils.lowrance_mercator_meter_to_longitude_degree(reader.ReadInt32());
                _latitude = LowranceUtils.lowrance_mercator_meter_to_latitude_degree(reader.ReadInt32());
                _valid = true;
            }
            skip_if(reader, flags, has_surface_depth, 4);
            skip_if(reader, flags, has_top_of_bottom, 4);
            skip_if(reader, flags, has_temperature2, 4);
            skip_if(reader, flags, has_temperature3, 4);
            if ((flags & has_time) != 0)
                TimeOffset = (int)reader.ReadUInt32();
            if ((flags & has_speed_track) != 0)
            {
                _speed_knots = reader.ReadSingle();
                reader.ReadSingle();
            }
            skip_if(reader, flags, has_altitude, 4);
            reader.ReadUInt16(); // packet size: the samples run to the end of the row

            _header_length = (int)(stream.Position - _start);
            _ping_bytes = reader.ReadBytes(Math.Max(0, row_length - _header_length));
            stream.Seek(_start + row_length, SeekOrigin.Begin);
        }

        private static void skip_if(BinaryReader reader, ushort flags, ushort flag, int length)
        {
            if ((flags & flag) != 0)
                reader.BaseStream.Seek(length, SeekOrigin.Current);
        }

        /// <summary>
        /// Milliseconds from the start of the log
        /// </summary>
        public int TimeOffset { get; }

        /// <summary>
        /// A whole row with a position
        /// </summary>
        public bool IsValid() { return _valid; }

        public double GetLatitude() { return _latitude; }

        public double GetLongitude() { return _longitude; }

        /// <summary>
        /// cm
        /// </summary>
        public double GetDepth() { return _depth_cm; }

        /// <summary>
        /// The lower limit of the samples, cm
        /// </summary>
        public double GetBottomDepth() { return _bottom_depth_cm; }

        public double GetSpeed() { return _speed_knots; }

        public byte[] GetPingBytes() { return _ping_bytes; }

        public long GetPingLength() { return _ping_bytes.Length; }

        public int GetHeaderLength() { return _header_length; }
    }
}
