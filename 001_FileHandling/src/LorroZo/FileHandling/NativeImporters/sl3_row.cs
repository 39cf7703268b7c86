using System.IO;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// One frame of a Lowrance sl3 log: the sl2 frame with a 168-byte header laid out differently.
    /// </summary>
    internal sealed class sl3_row : sl2_row
    {
        private static readonly frame_layout sl3_layout = new frame_layout
        {
            header_length = 168, frame_size = 8, channel = 12, packet_size = 44, upper_limit = 20, lower_limit = 24,
            depth = 48, speed = 84, longitude = 92, latitude = 96, heading = 112, time = 124
        };

        public sl3_row(BinaryReader reader, long start_index, bool is_reading_to_end, bool do_not_seek_to, sonar_log_import_options options)
            : base(reader, start_index, do_not_seek_to, sl3_layout)
        {
        }
    }
}
