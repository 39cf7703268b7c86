/*
 * Draws the port half of a side-scan ping as one image row, mapped by distance in metres rather
 * than by sample count. Columns are spaced by the segment's range and samples by the ping's own
 * range, so pings of shorter range leave the outer pixels unwritten. The file extension picks the
 * sl2 or sl3 parser.
 */
using System;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class sl2_port_sidescan_image_reader : sonar_image_reader
    {
        public sl2_port_sidescan_image_reader(SonarFileImageLoader loader, eSonarType channel)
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
                    // Port samples occupy indices 0 to ping_y - 1, with 0 m mapped to index ping_y
                    // - 1.
                    int ping_y = ping_length / 2;
                    int ping_x;

                    // image coordinate in meters
                    double image_x_m = Math.Abs(segment_lower_limit) / width;
                    // The rightmost column (x = width - 1) is 0 m, and the leftmost approaches the
                    // segment's range.
                    double image_x = (width - x - 1) * image_x_m;

                    // ping coordinate in meters
                    double ping_x_m = Math.Abs(ping.lower_limit) / ping_y;

                    // ping sample coordinate
                    ping_x = (ping_y - 1) - (int)(image_x / ping_x_m);
                    // Example: segment range 20 m, width 200, ping range 10 m, ping_y 500: x = 0
                    // is 19.9 m, index 499 - 995 = -496, outside the ping, so the pixel keeps its
                    // value.
                    if (ping_x >= 0 && ping_x < ping_y)
                        image_data[current_ping * width + x] = ping.ping_bytes[ping_x];
                }

                return true;
            }

            return false;
        }
    }
}
