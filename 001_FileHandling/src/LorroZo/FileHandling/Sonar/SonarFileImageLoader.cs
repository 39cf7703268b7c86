using System.IO;
using LorroZo.Core;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.Sonar
{
    /// <summary>
    /// Reads the recorded bytes of a channel's index entries from its log file.
    /// </summary>
    public class SonarFileImageLoader
    {
        public SonarFileImageLoader(eSonarType channel, string filename)
        {
            Channel = channel;
            Filename = filename;
        }

        /// <summary>
        /// The channel whose pings the log holds
        /// </summary>
        public eSonarType Channel { get; }

        public string Filename { get; }

        /// <summary>
        /// The bytes from the entry's first ping to the end of its last ping.
        /// </summary>
        public byte[] load_segment_bytes(SonarFileIndexEntry index_entry)
        {
            using (FileStream stream = new FileStream(index_entry.file_name ?? Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                stream.Seek(index_entry.file_index, SeekOrigin.Begin);
                byte[] bytes = new byte[index_entry.end_index - index_entry.file_index];
                int read = 0;
                while (read < bytes.Length)
                {
                    int count = stream.Read(bytes, read, bytes.Length - read);
                    if (count == 0)
                        break;
                    read += count;
                }
                return bytes;
            }
        }
    }
}
