/*
 * Reads a Humminbird sonar log as a series of records and turns each one into an hb_ping_data.
 * Every record is a run of tagged header fields followed by a block of sonar bytes. The
 * constructors fix the speed of sound, either from water temperature and type or as given, and the
 * channel, from the file name; both are copied into every ping. GetEnumerator opens the file and
 * calls get_ping until the stream ends, so each get_ping call must consume exactly one whole
 * record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroZo.Models.Sonar;
using LorroZo.Core.Utils;
using LorroZo.Core;
using System.Linq;
using LorroZo.Models;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Class representing a single Humminbird *.DAT sonar log file
    /// </summary>
    public class native_hb_log_reader : native_sonar_log_reader
    {
        private string _file;
        private double _speed_of_sound;
        private int _channel;

        public native_hb_log_reader(string full_filename, sonar_log_import_options options)
        {
            _file = full_filename;
            _speed_of_sound = ComputeSpeedOfSound(options.WaterTempC, options.WaterType);
            _channel = determine_primary_channel(full_filename);
        }

        public native_hb_log_reader(string full_filename, double speed_of_sound)
        {
            _file = full_filename;
            _speed_of_sound = speed_of_sound;
            _channel = determine_primary_channel(full_filename);
        }

        /// <summary>
        /// Inverts the scale used by hb_ping_data, where lower_limit = ping_length * sos / 76923,
        /// to recover sos from an index entry. For example, ping_length 2000 and lower_limit 38.1
        /// give about 1465 m/s. Without an entry, the result is fresh water at 20 °C.
        /// </summary>
        public static double speed_of_sound_from_index_entry(SonarFileIndexEntry index_entry)
        {
            var sos = ComputeSpeedOfSound(20, eWaterType.Fresh);
            if (index_entry != null)
            {
                sos = 76923.0 / (index_entry.ping_length / index_entry.lower_limit);
            }
            return sos;
        }

        private int determine_primary_channel(string fname)
        {
            // The checks are case-sensitive and the first match wins, so a name containing both
            // _DownScan and _Side_Scan maps to HumminbirdDown. A name with no match gives NA.
            if (fname.Contains("_DownScan"))
                return (int)eSonarType.HumminbirdDown;
            if (fname.Contains("_Side_Scan"))
                return (int)eSonarType.HumminbirdSideScan;
            if (fname.Contains("_SI_DI"))
                return (int)eSonarType.HumminbirdDownSI;
            if (fname.Contains("_LSi"))
                return (int)eSonarType.HumminbirdLSI;
            if (fname.Contains("_MSi"))
                return (int)eSonarType.HumminbirdMSI;
            return (int)eSonarType.NA;
        }

        internal static double ComputeSpeedOfSound(double temperature_c, eWaterType water_type)
        {
            // Salt water uses salinity 35, which cancels both salinity terms; any other water type
            // uses 0. For example, fresh water at 15 °C gives about 1465.2 m/s, and salt water at
            // 15 °C about 1506.7 m/s.
            double salinity = water_type == eWaterType.Salt? 35 : 0;
            return 1448.96 + 4.591 * temperature_c - 0.05304 * temperature_c * temperature_c +
                2.374 * 1e-4 * Math.Pow(temperature_c, 3) + 1.340 * (salinity - 35) + 0.0163 -
                0.01025 * temperature_c * (salinity - 35);
        }

        /// <summary>
        /// Get the channel that contains the most interesting data
        /// </summary>
        public override int getPrimaryChannel()
        {
            return _channel;
        }

        /// <summary>
        /// Read a single ping from the given file 
        /// </summary>
        public override ping_data get_ping(BinaryReader reader)
        {

            byte val;

            // Start of the record, kept as file_index and used to measure header_length.
            long position = reader.BaseStream.Position;
            byte[] header = reader.ReadBytes(4);
            //85 xx 55 AA ?? ?? ?? xx
            val = reader.ReadByte();
            header = reader.ReadBytes(4);

            val = reader.ReadByte();
            int packet_length;

            int time_ms = reader.ReadInt32().swap_bytes(); //this seems inaccurate.  1, 12, 201, or even time since the start of the sonar log, not midnight

            //85 xx 60 ?? ?? ?? ?? 00                
            val = reader.ReadByte();
            // Each multi-byte value in the record is passed through swap_bytes before use. The tag
            // byte read before each value is not compared.
            double longitude = HumminbirdUtils.easting_to_longitude(reader.ReadInt32().swap_bytes());

            //85 xx 61 ?? ?? ?? ?? 00                
            val = reader.ReadByte();
            double latitude = HumminbirdUtils.northing_to_latitude(reader.ReadInt32().swap_bytes());

            //85 xx 65 00 00 00 00 00              
            val = reader.ReadByte();
            int some_0_00_01 = reader.ReadInt16().swap_bytes();
            // Heading is stored in tenths of a degree, so 1800 becomes 180° and then π radians.
            double heading = MathUtils.to_radians(reader.ReadInt16().swap_bytes() / 10.0);

            //85 xx 67 ?? ?? ?? ?? 00               
            val = reader.ReadByte();
            var some_what = reader.ReadInt16().swap_bytes();
            int speed_knots = reader.ReadInt16().swap_bytes();

            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)       
            //(85 xx 7A 85 xx 7F 00 00 00 32 00 ?? ?? ?? ?? ?? ?? 00 ?? ??
            val = reader.ReadByte();
            // When this tag is 0x86, a 4-byte field and another tag byte come before the depth
            // value.
            if (val == 0x86)
            {
                header = reader.ReadBytes(4);
                val = reader.ReadByte();
            }

            //85 xx 72 ?? ?? ?? ?? 00                
            int depth_x10 = reader.ReadInt32().swap_bytes();
            val = reader.ReadByte();

            // Skips 5-byte groups (4 data bytes plus the next tag) until tag 0x50. If the stream
            // ends first, ReadByte throws EndOfStreamException and enumeration stops.
            if (val != 0x50)
            {
                do
                {
                    header = reader.ReadBytes(4); //85 xx ?? ?? ?? ?? ?? 00 (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
                    val = reader.ReadByte();
                } while (val != 0x50);
            }

            //50 xx ?? ?? ??            
            reader.ReadByte();
            val = reader.ReadByte();
            header = reader.ReadBytes(1);

            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            int some_1_55_ms = reader.ReadInt32().swap_bytes();
            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            header = reader.ReadBytes(1);
            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            header = reader.ReadBytes(1);
            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            header = reader.ReadBytes(4);
            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            header = reader.ReadBytes(1);
            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            header = reader.ReadBytes(1);

            //85 xx ?? ?? ?? ?? ?? 00  (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
            val = reader.ReadByte();
            // Same skipping as before, this time until the 0xA0 tag that precedes the payload
            // length.
            if (val != 0xa0)
            {
                do
                {
                    header = reader.ReadBytes(4); //85 xx ?? ?? ?? ?? ?? 00 (-- 85 xx 7A 85 xx 7F 00 00 00 F2 00 ?? --?)             
                    val = reader.ReadByte();
                } while (val != 0xa0);
            }

            //85 xx A1 ?? ?? ?? ?? 00  
            packet_length = (reader.ReadInt32().swap_bytes());
            val = reader.ReadByte();
            // Everything consumed since position counts as header, including the length field and
            // the byte after it.
            long header_length = reader.BaseStream.Position - position;
            long bytes_remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // Clamps the length so a corrupt or truncated record cannot make ReadBytes throw on a
            // negative count. For example, a length of 5000 with 1200 bytes left reads 1200.
            if (packet_length < 0)
                packet_length = 0;
            else if (packet_length > bytes_remaining)
                packet_length = (int)bytes_remaining;
            byte[] log_packet = reader.ReadBytes(packet_length);
            
            // speed_of_sound and ping_length are assigned before is_initialized, which derives the
            // byte scale and lower_limit from them. A depth_x10 of 123 gives depth_m 12.3.
            return new hb_ping_data()
            {
                speed_of_sound = _speed_of_sound,
                file_index = position,
                latitude = latitude,
                longitude = longitude,
                depth_m = depth_x10 / 10.0,
                time_ms = time_ms,
                ping_bytes = log_packet,
                ping_length = log_packet.Length,
                header_length = (int)header_length,
                heading = heading,
                has_valid_sonar = true,
                has_valid_position = true,
                speed_knots = speed_knots,
                channel = (eSonarType)_channel,
                is_initialized = true
            };
        }


        public override IEnumerator<ping_data> GetEnumerator()
        {
            using (BinaryReader reader = new BinaryReader(new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    // Percentage of the file already read before this record, for example 50 at
                    // the midpoint.
                    Progress = 100 * reader.BaseStream.Position / (double)reader.BaseStream.Length;
                    var ping = get_ping(reader);
                    yield return ping;
                }
                // Reached only when enumeration runs to the end. The using block closes the stream
                // either way.
                close();
            }
        }
    }
}
