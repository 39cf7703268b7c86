/*
 * Reads a Garmin sonar log made of a header, described by a tree of HeaderField descriptors,
 * followed by ping packets. The constructor builds that tree and lets
 * RsdFieldReader.read_structure walk the file header. During the walk, the callbacks record the
 * device type, band count, channel types and the offset where pings begin. The constructor then
 * samples the first pings to choose a primary channel. GetEnumerator seeks to that offset and
 * reads packets through PingRecordReader, which shares the channelTypes map filled during the
 * header walk.
 */
using LorroZo.Core;
using LorroZo.Models.Sonar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Class representing a single Garmin *.RSD sonar log file
    /// </summary>
    public class native_rsd_log_reader : native_sonar_log_reader
    {
        private string _file;
        private int _primary_channel;
        private readonly bool _for_sonar_viewer;
        private HeaderField[] _root_packet;
        /// <summary>
        /// Maps channel ids to sonar types. read_channel_info fills it, and it is handed to every
        /// PingRecordReader.
        /// </summary>
        protected Dictionary<int, eSonarType> channelTypes = new Dictionary<int, eSonarType>();
        private long _seabed_packet_offset;
        private int _num_bands;
        private int _deepscan_channel_type;
        /// <summary>
        /// Starts at long.MaxValue so the smallest offset reported during the header walk wins. If
        /// no offset is reported, read_rsd_file_header throws.
        /// </summary>
        private long _seabed_packet_end = long.MaxValue;

        public native_rsd_log_reader(string full_filename, bool for_sonar_viewer) : base()
        {
            _file = full_filename;
            _for_sonar_viewer = for_sonar_viewer;

            // The descriptors must exist before the header walk. The walk must set
            // _seabed_packet_end before the foreach below, which reopens the file through
            // GetEnumerator.
            init_log_structure();

            int num_pings_sampled = 0;
            int locked_in_channel = int.MaxValue;

            using (BinaryReader reader = new BinaryReader(new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                read_rsd_file_header(reader);
            }

            // Keeps the lowest channel id among sampled pings with a non-zero depth. The
            // post-increment check breaks after the 102nd ping. If no sampled ping has a depth,
            // the primary channel stays int.MaxValue.
            foreach (var ping in this)
            {
                if (ping.depth_m != 0)
                    locked_in_channel = Math.Min((int)ping.channel, locked_in_channel);

                if (num_pings_sampled++ > 100)
                    break;
            }
            _primary_channel = locked_in_channel;
        }

        /// <summary>
        /// Get the channel that contains the most interesting data
        /// </summary>
        public override int getPrimaryChannel()
        {
            return _primary_channel;
        }

        public override IEnumerator<ping_data> GetEnumerator()
        {
            using (BinaryReader reader = new BinaryReader(new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                // Reading starts at the first ping packet, past the header.
                reader.BaseStream.Seek(_seabed_packet_end, SeekOrigin.Begin);
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ping_data ping = get_ping(reader);
                    // Packets without a valid position come back as null and are skipped, but
                    // Progress still advances.
                    Progress = 100 * reader.BaseStream.Position / (double)reader.BaseStream.Length;
                    if (ping == null)
                        continue;
                    yield return ping;
                }
                close();
            }
        }

        protected void read_rsd_file_header(BinaryReader reader)
        {
            RsdFieldReader.read_structure(reader, _root_packet);

            // Outside the sonar viewer, the Int32 that follows the header must pass
            // RsdFieldReader.crc_matches over offsets 0 to the end of the header. Otherwise the
            // file is rejected.
            if (_for_sonar_viewer == false)
            {
                //read the packet offset table at the end of the file
                long next_offset = reader.BaseStream.Position;
                if (!RsdFieldReader.crc_matches(reader, 0, next_offset, reader.ReadInt32()))
                    throw new Exception("Unable to read packet offset table");
            }
            //jump to the first seabed packet

            if (_seabed_packet_end < reader.BaseStream.Length)
            {
                reader.BaseStream.Seek(_seabed_packet_end, SeekOrigin.Begin);
                return;
            }
            throw new Exception("Unable to read packet offset table");
        }

        /// <summary>
        /// Read a single ping from the given file 
        /// </summary>
        public override ping_data get_ping(BinaryReader reader)
        {
            PingRecordReader packet = new PingRecordReader(reader, channelTypes, !_for_sonar_viewer);
            if (packet.has_valid_position())
            {
                // lower_limit and ping_length come before is_initialized, so the byte scale is
                // computed from this packet's range and length.
                return new garmin_ping_data()
                {
                    latitude = packet.latitude(),
                    longitude = packet.longitude(),
                    heading = packet.heading(),
                    depth_m = packet.depth(),
                    time_ms = packet.time(),
                    ping_bytes = packet.ping_buffer(),
                    upper_limit = 0,
                    lower_limit = packet.range(),
                    file_index = packet.packet_start(),
                    ping_length = packet.ping_buffer_length(),
                    header_length = packet.full_header_length(),
                    has_valid_sonar = true,
                    has_valid_position = packet.has_valid_position(),
                    channel = packet.channel(),
                    is_initialized = true
                };
            }
            return null;
        }

        private void init_log_structure()
        {
            // Each HeaderField gives a name, a kind, and either a callback for its value or an
            // array of child fields. The arrays nest as root, then header records and packet
            // offset table, then channel fields, system data packet fields and band fields.
            HeaderField[] header_records = {
                new HeaderField("Sonar Channel Type Count", FieldKind.Int32, (Delegate)null),
                new HeaderField("Seafloor Packet Id", FieldKind.Int32, (Delegate)null),
                new HeaderField("Sonar Data Channel Id", FieldKind.Int32, (Delegate)null),
                new HeaderField("First Channel Ping Offset", FieldKind.Int32, new FieldCallback(read_first_seabed_packet_offset))
            };

            HeaderField[] band_fields = {
                new HeaderField("WIDTH", FieldKind.Int32, new FieldCallback(skip_width)),
                new HeaderField("PHASE", FieldKind.Float, new FieldCallback(skip_phase)),
                new HeaderField("GAIN", FieldKind.Float, new FieldCallback(skip_gain))
            };

            HeaderField[] packet_fields = {
                new HeaderField("StructureChart Download Record ID", FieldKind.Int32, new FieldCallback(record_structure_chart_download)),
                new HeaderField("Seabed Packet Offset Table", FieldKind.Int8, band_fields),
                new HeaderField("Chirp Generator", FieldKind.Int32, new FieldCallback(skip_chirp)),
                new HeaderField("Device Info Tag", FieldKind.Int32, (Delegate)null)
            };

            HeaderField[] channel_fields = {
                new HeaderField("Sonar Channel Data", FieldKind.Int16, new FieldCallback(read_channel_info)),
                new HeaderField("Last Packet Offset Location", FieldKind.Int32, new FieldCallback(record_final_packet_offset_table)),
                new HeaderField("System Data Header", FieldKind.Int16, packet_fields)
            };

            _root_packet = new HeaderField[] {
                new HeaderField("Long Skip Block", FieldKind.Int32, new FieldCallback(skip_config_data)),
                new HeaderField("File Size", FieldKind.Int32, (Delegate)null),
                new HeaderField("ProductInfoProvider Source", FieldKind.Int32, new FieldCallback(set_device_type)),
                new HeaderField("Product", FieldKind.Int32, (Delegate)null),
                null,
                new HeaderField("Header Records", FieldKind.Int8, header_records),
                new HeaderField("Packet Offset Table", FieldKind.Array, channel_fields, new FieldCallback(set_num_bands))
            };
        }

        private void record_structure_chart_download(long val)
        {
            
        }

        private void skip_width(long val)
        {
        }

        private void skip_phase(long val)
        {
        }

        private void skip_gain(long val)
        {
        }

        private void skip_chirp(long val)
        {
        }

        private void skip_config_data(long val)
        {
            // Only the low 32 bits are compared, so a value widened from a negative Int32 with its
            // high bits set still matches. Any other value stops the header read with an
            // exception.
            if ((val & 4294967295) != 3643165564)
                throw new Exception("Failed to skip configuration data block");
        }

        private void set_num_bands(long val)
        {
            _num_bands = (int)val;
        }

        private void set_device_type(long val)
        {
            _deepscan_channel_type = (int)val;
        }

        private void read_channel_info(long channel_id)
        {
            // The first type registered for an id is kept. Id 1 becomes Unsupported. Otherwise,
            // device type 1 gives Garmin66Cv, an even band count gives GarminDown and an odd one
            // gives GarminDownCHIRP. The band count is whatever _num_bands holds at that moment; 0
            // before set_num_bands runs counts as even.
            if (!(channelTypes.TryGetValue((int)channel_id, out eSonarType type_id)))
            {
                if (channel_id == 1)//seabed mix
                    channelTypes.Add((int)channel_id, eSonarType.Unsupported);
                else if (_deepscan_channel_type == 1)//DEEPSCAN device 
                    channelTypes.Add((int)channel_id, eSonarType.Garmin66Cv);
                else if (_num_bands % 2 == 0)
                    channelTypes.Add((int)channel_id, eSonarType.GarminDown);
                else
                    channelTypes.Add((int)channel_id, eSonarType.GarminDownCHIRP);
            }
        }

        private void read_first_seabed_packet_offset(long val)
        {
            _seabed_packet_offset = val;
        }

        private void record_final_packet_offset_table(long val)
        {
            // Keeps the smallest value seen; for example, 5000 then 4200 leaves 4200.
            if (val < _seabed_packet_end)
                _seabed_packet_end = val;
        }

        /// <summary>
        /// Callback signature used by HeaderField; each value arrives widened to long.
        /// </summary>
        private delegate void FieldCallback(long value);
    }
}
