/*
 * Turns each ping into one image row like the 2D reader, but mirrored horizontally so that the
 * ping's first sample lands at the right edge. Pings come from a native_hb_log_reader built with
 * an empty file name. Every ping is drawn, and the method always reports success.
 */
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class hb_sidescan_image_reader : sonar_image_reader
    {
        public hb_sidescan_image_reader(SonarFileImageLoader loader, eSonarType channel)
            : base(loader, channel)
        { }

        protected override native_sonar_log_reader create_ping_reader(SonarFileIndexEntry index_entry)
        {
            return new native_hb_log_reader(string.Empty, native_hb_log_reader.speed_of_sound_from_index_entry(index_entry));
        }

        protected override bool add_ping_to_image(ping_data ping, byte[] image_data, int ping_length, int width, int height, int current_ping, double segment_upper_limit, double segment_lower_limit)
        {
            for (int x = 0; x < width; x++)
            {
                int ping_x = (int)((float)x / (float)width * ping_length);
                // The column is mirrored: x = 0 writes column width - 1, so with width 400 sample
                // 0 goes to column 399.
                image_data[current_ping * width + (width - x - 1)] = ping.ping_bytes[ping_x];
            }
            return true;
        }
    }
}
