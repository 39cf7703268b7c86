/*
 * Draws one image row for each ping of the chosen channel from a native_slg_log_reader, which is
 * opened on the loader's file at the index entry's file_index. Each column takes the sample at the
 * same fraction of the ping, so the whole ping is stretched or squeezed to the image width.
 */
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    public class slg_image_reader : sonar_image_reader
    {
        public slg_image_reader(SonarFileImageLoader loader, eSonarType channel)
            : base(loader, channel)
        { }

        protected override native_sonar_log_reader create_ping_reader(SonarFileIndexEntry index_entry)
        {
            return new native_slg_log_reader(_loader.Filename, index_entry.file_index);
        }

        protected override bool add_ping_to_image(ping_data ping, byte[] image_data, int ping_length, int width, int height, int current_ping, double segment_upper_limit, double segment_lower_limit)
        {
            // Pings of any other channel write nothing and return false.
            if (ping.channel == _channel)
            {
                // Scale the ping to fit the width
                for (int x = 0; x < width; x++)
                {
                    // Truncation picks the lower sample; e.g. ping_length 3000 and width 1000 take
                    // every third sample.
                    int ping_x = (int)((float)x / (float)width * ping_length);
                    image_data[current_ping * width + x] = ping.ping_bytes[ping_x];
                }

                return true;
            }

            return false;
        }
    }
}
