using System.IO;
using LorroZo.Core;
using LorroZo.Models.Sonar;
using LorroZo.FileHandling.NativeImporters;

namespace LorroZo.FileHandling.Sonar
{
    /// <summary>
    /// Draws the pings of an index entry into an image, one ping per row, top row first.
    /// </summary>
    public abstract class sonar_image_reader
    {
        protected readonly SonarFileImageLoader _loader;
        protected readonly eSonarType _channel;

        protected sonar_image_reader(SonarFileImageLoader loader, eSonarType channel)
        {
            _loader = loader;
            _channel = channel;
        }

        /// <summary>
        /// A reader that parses pings out of the entry's bytes.
        /// </summary>
        protected abstract native_sonar_log_reader create_ping_reader(SonarFileIndexEntry index_entry);

        /// <summary>
        /// Draws the ping into row current_ping; false when the ping is not drawn.
        /// </summary>
        protected abstract bool add_ping_to_image(ping_data ping, byte[] image_data, int ping_length, int width, int height, int current_ping, double segment_upper_limit, double segment_lower_limit);

        /// <summary>
        /// A width x height image of the entry's pings; rows past the last ping stay 0.
        /// </summary>
        public byte[] read_bytes_for_segment(SonarFileIndexEntry index_entry, int width, int height)
        {
            byte[] image_data = new byte[width * height];
            native_sonar_log_reader ping_reader = create_ping_reader(index_entry);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(_loader.load_segment_bytes(index_entry))))
            {
                int current_ping = 0;
                while (current_ping < height && reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    ping_data ping = ping_reader.get_ping(reader);
                    if (ping != null && add_ping_to_image(ping, image_data, ping.ping_length, width, height, current_ping, index_entry.upper_limit, index_entry.lower_limit))
                        current_ping++;
                }
            }
            return image_data;
        }
    }
}
