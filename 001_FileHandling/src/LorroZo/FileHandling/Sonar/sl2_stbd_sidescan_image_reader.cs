/*
 * Draws the starboard half of a side-scan ping as one image row, mapped by distance in metres.
 * Starboard samples run upward from ping_length / 2 as distance grows. The row is written
 * mirrored, so the sample nearest the centre lands at the right edge, and columns beyond the
 * ping's range stay unwritten. The file extension picks the sl2 or sl3 parser.
 */
using System;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class sl2_stbd_sidescan_image_reader : sonar_image_reader
    {
        public sl2_stbd_sidescan_image_reader(SonarFileImageLoader loader, eSonarType channel)
            : base(loader, channel)
        { }

        protected override native_sonar_log_reader create_ping_reader(SonarFileIndexEntry index_entry)
        {
            var ext = System.IO.Path.GetExtension(_loader.Filename).ToLower();

            return ext == ".sl3" ? new native_sl3_log_reader(index_entry.file_index) : new native_sl2_log_reader(index_entry.file_index);
        }

        protected override bool add_ping_to_image(ping_data ping, byte[] image_data, int ping_length, int width, int height, int current_ping, double segment_upper_limit, double segment_lower_limit)
        {
            if (ping.channel == _channel)
            {
                // Scale the ping to fit the width
                for (int x = 0; x < width; x++)
                {
                    int ping_y = ping_length / 2;
                    int ping_x;

                    // image coordinate in meters
                    double image_x_m = Math.Abs(segment_lower_limit) / width;
                    // Step x = 0 is 0 m and maps to index ping_y; larger x means farther out.
                    double image_x = x * image_x_m;

                    // ping coordinate in meters
                    double ping_x_m = Math.Abs(ping.lower_limit) / ping_y;

                    // ping sample coordinate
                    ping_x = ping_y + (int)(image_x / ping_x_m);
                    // Example: segment range 20 m, width 200, ping range 40 m, ping_y 500: x = 50
                    // is about 5 m, 62 samples out, so index 562 is written to column 149.
                    if (ping_x >= ping_y && ping_x < ping_length)
                        image_data[current_ping * width + (width - x - 1)] = ping.ping_bytes[ping_x];
                }

                return true;
            }

            return false;
        }
    }
}
