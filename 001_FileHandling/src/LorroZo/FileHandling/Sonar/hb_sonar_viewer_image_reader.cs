/*
 * Turns each ping from a native_hb_log_reader into one image row, scaling the ping's samples to
 * the image width in left-to-right order. There is no channel filter, so every ping passed in is
 * written and success is always reported.
 */
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class hb_sonar_viewer_image_reader : sonar_image_reader
    {
        public hb_sonar_viewer_image_reader(SonarFileImageLoader loader, eSonarType channel)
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
                // Integer truncation maps each column to the lower sample at the same fraction of
                // the ping; e.g. width 500, ping_length 2000 takes every fourth sample.
                int ping_x = (int)((float)x / (float)width * ping_length);
                image_data[current_ping * width + x] = ping.ping_bytes[ping_x];
            }
            return true;
        }
    }
}
