/*
 * Turns each ping handed in into one image row by resampling its bytes across the image width.
 * Pings come from a native_hb_log_reader that is built with an empty file name and a speed of
 * sound taken from the index entry. No channel check is made, so every ping is drawn.
 */
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class hb_2d_image_reader : sonar_image_reader
    {
        public hb_2d_image_reader(SonarFileImageLoader loader, eSonarType channel)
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
                // Truncation picks the lower sample, and x / width stays below 1, so the index
                // stays under ping_length; e.g. width 400, ping_length 1000, x 399 gives 997.
                int ping_x = (int)((float)x / (float)width * ping_length);
                image_data[current_ping * width + x] = ping.ping_bytes[ping_x];
            }
            return true;
        }
    }
}
