/*
 * Feeds the auto-gain histograms from side-structure pings, reading each side of the beam outward
 * from the bottom.
 */
namespace LorroZo.FileHandling.NativeImporters
{
    public class sl2_auto_gain_importer : sidescan_auto_gain_importer
    {
        public sl2_auto_gain_importer(int num_bands) : base(num_bands)
        { }

        public override void process_ping(ping_data ping)
        {
            if (ping.channel != Core.eSonarType.RawSideStructure || ping.depth_m <= 0 || ping.depth_m > 1000)
                return;

            //use the center of the beam
            var zero_index = ping.index_for_depth_m(ping.depth_m);
            // The beam centre is at ping_length / 2, and the samples between it and the bottom are
            // skipped, with distance counted from the bottom outward. With ping_length 1000 and
            // zero_index 50, the left side runs 450 down to 0 and byte 440 lands at offset 10; the
            // right side runs 550 to 999 and byte 560 is also at offset 10.
            for (int i = (ping.ping_length / 2 - zero_index); i >= 0; i--)
            {
                if (i < ping.ping_length && ping.ping_bytes[i] > 0)
                {
                    add_sample(_returns_by_distance, ping.ping_bytes[i], ping.depth_m_for_index((int)((ping.ping_length / 2 - zero_index) - i)));
                }
            }
            for (int i = (ping.ping_length / 2 + zero_index); i < ping.ping_length; i++)
            {
                if (i < ping.ping_length && ping.ping_bytes[i] > 0)
                {
                    add_sample(_returns_by_distance, ping.ping_bytes[i], ping.depth_m_for_index((int)(i - (ping.ping_length / 2 + zero_index))));
                }
            }
        }
    }
}
