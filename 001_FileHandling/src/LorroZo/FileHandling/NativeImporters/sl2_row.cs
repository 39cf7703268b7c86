using System;
using System.IO;
using LorroZo.FileHandling.NativeImporters.Utils;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// One frame of a Lowrance sl2 log: a fixed header (little-endian) followed by the ping's samples.
    /// Reading a row always moves the reader past the frame, valid or not.
    /// </summary>
    internal class sl2_row
    {
        /// <summary>
        /// Byte offsets of the header fields; the sizes and the channel are 16 bit, the rest 32 bit.
        /// </summary>
        protected sealed class frame_layout
        {
            public int header_length, frame_size, channel, packet_size, upper_limit, lower_limit, depth, speed, longitude, latitude, heading, time;
        }

        private static readonly frame_layout sl2_layout = new frame_layout
        {
            header_length = 144, frame_size = 28, channel = 32, packet_size = 34, upper_limit = 40, lower_limit = 44,
            depth = 64, speed = 100, longitude = 108, latitude = 112, heading = 128, time = 140
        };

        private const double cm_per_foot = 30.48;

        private readonly byte[] _ping_bytes;
        private readonly double _top_depth_cm;
        private readonly double _bottom_depth_cm;
        private readonly double _speed_knots;

        public sl2_row(BinaryReader reader, long start_index, bool is_reading_to_end, bool do_not_seek_to, sonar_log_import_options options)
            : this(reader, start_index, do_not_seek_to, sl2_layout)
        {
        }

        /// <summary>
        /// Reads the frame at the reader's position. A reader opened on a slice of the log (do_not_seek_to)
        /// starts at the file offset start_index, so that start stays a file offset.
        /// </summary>
        protected sl2_row(BinaryReader reader, long start_index, bool do_not_seek_to, frame_layout layout)
        {
            Stream stream = reader.BaseStream;
            long position = stream.Position;
            start = (do_not_seek_to ? start_index : 0) + position;
            header_length = layout.header_length;

            if (stream.Length - position < layout.header_length)
            {
                stream.Seek(0, SeekOrigin.End);
                return;
            }
            byte[] header = reader.ReadBytes(layout.header_length);
            int frame_size = BitConverter.ToUInt16(header, layout.frame_size);
            ping_length = BitConverter.ToUInt16(header, layout.packet_size);

            // a frame that does not hold its samples, or whose samples are cut off, ends the readable log
            if (frame_size < layout.header_length + ping_length || stream.Length - stream.Position < ping_length)
            {
                stream.Seek(0, SeekOrigin.End);
                return;
            }
            _ping_bytes = reader.ReadBytes((int)ping_length);
            stream.Seek(Math.Min(position + frame_size, stream.Length), SeekOrigin.Begin);

            Channel = BitConverter.ToUInt16(header, layout.channel);
            _top_depth_cm = BitConverter.ToSingle(header, layout.upper_limit) * cm_per_foot;
            _bottom_depth_cm = BitConverter.ToSingle(header, layout.lower_limit) * cm_per_foot;
            Depth = BitConverter.ToSingle(header, layout.depth) * cm_per_foot;
            _speed_knots = BitConverter.ToSingle(header, layout.speed);
            Longitude = LowranceUtils.lowrance_mercator_meter_to_longitude_degree(BitConverter.ToInt32(header, layout.longitude));
            Latitude = LowranceUtils.lowrance_mercator_meter_to_latitude_degree(BitConverter.ToInt32(header, layout.latitude));
            Heading = BitConverter.ToSingle(header, layout.heading);
            TimeOffset = (int)BitConverter.ToUInt32(header, layout.time);
            Valid = true;
        }

        public bool Valid { get; }

        /// <summary>
        /// Milliseconds from the start of the log
        /// </summary>
        public int TimeOffset { get; }

        /// <summary>
        /// cm
        /// </summary>
        public double Depth { get; }

        public int Channel { get; }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// radians
        /// </summary>
        public double Heading { get; }

        /// <summary>
        /// File offset of the frame
        /// </summary>
        public long start { get; }

        public long ping_length { get; }

        public int header_length { get; }

        public byte[] GetPingBytes() { return _ping_bytes; }

        public double GetTopDepth() { return _top_depth_cm; }

        public double GetBottomDepth() { return _bottom_depth_cm; }

        public double GetSpeed() { return _speed_knots; }
    }
}
