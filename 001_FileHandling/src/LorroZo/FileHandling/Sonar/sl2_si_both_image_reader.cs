/*
 * Draws a full side-scan ping as one image row, with port samples in the left half and starboard
 * samples in the right half. Both halves are mapped so that a column's distance from the centre
 * line in metres matches the same distance in the ping. Column spacing comes from the segment's
 * range and sample spacing from the ping's own range, so pings of different range line up across
 * rows. Columns beyond the ping's range are left unwritten.
 */
using System;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class sl2_si_both_image_reader : sonar_image_reader
    {
        public sl2_si_both_image_reader(SonarFileImageLoader loader, eSonarType channel)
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
                // Integer halves: with an odd width the extra column falls into the right-hand
                // loop.
                int image_cutoff = width / 2;
                int ping_cutoff = ping_length / 2;
                int image_x, ping_x_left, ping_x_right;

                //left side
                double image_x_left_m = Math.Abs(segment_lower_limit) / image_cutoff;
                double ping_x_left_m = Math.Abs(ping.lower_limit) / ping_cutoff;

                for (image_x = 0; image_x < image_cutoff; image_x++)
                {
                    // image coordinate in meters
                    double image_x_left = (image_cutoff - image_x - 1) * image_x_left_m;

                    // ping sample coordinate
                    ping_x_left = (ping_cutoff - 1) - (int)(image_x_left / ping_x_left_m);
                    if (ping_x_left >= 0 && ping_x_left < ping_cutoff)
                        image_data[current_ping * width + image_x] = ping.ping_bytes[ping_x_left];
                }

                //right side 
                for (image_x = image_cutoff; image_x < width; image_x++)
                {
                    // image coordinate in meters
                    double image_x_right = (image_x - image_cutoff) * image_x_left_m;

                    // ping sample coordinate
                    ping_x_right = ping_cutoff + (int)(image_x_right / ping_x_left_m);
                    int data_index = current_ping * width + image_x;
                    if (ping_x_right >= ping_cutoff && ping_x_right < ping_length)
                        image_data[data_index] = ping.ping_bytes[ping_x_right];
                }

                return true;
            }

            return false;
        }
    }
}
