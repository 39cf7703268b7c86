/*
 * Draws one down-looking image row for each ping of the chosen channel, resampling the ping across
 * the image width. The log parser is picked by the loader's file extension. Pings of other
 * channels are rejected with false and write nothing.
 */
using System;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class sl2_2d_image_reader : sonar_image_reader
    {
        public sl2_2d_image_reader(SonarFileImageLoader loader, eSonarType channel)
            : base(loader, channel)
        { }

        protected override native_sonar_log_reader create_ping_reader(SonarFileIndexEntry index_entry)
        {
            // Lower-casing makes the match case-insensitive, so ".SL3" also picks the sl3 parser;
            // any other extension, including none, gets the sl2 parser.
            var ext = System.IO.Path.GetExtension(_loader.Filename).ToLower();

            return ext == ".sl3" ? new native_sl3_log_reader(index_entry.file_index) : new native_sl2_log_reader(index_entry.file_index);
        }

        protected override bool add_ping_to_image(ping_data ping, byte[] image_data, int ping_length, int width, int height, int current_ping, double segment_upper_limit, double segment_lower_limit)
        {
            // Only pings of this reader's channel are drawn; returning false means this ping wrote
            // nothing into image_data.
            if (ping.channel == _channel)
            {
                // Scale the ping to fit the width
                for (int x = 0; x < width; x++)
                {
                    int ping_x = (int)((float)x / (float)width * ping_length);
                    image_data[current_ping * width + x] = ping.ping_bytes[ping_x];
                }

                return true;
            }

            return false;
        }
    }
}
