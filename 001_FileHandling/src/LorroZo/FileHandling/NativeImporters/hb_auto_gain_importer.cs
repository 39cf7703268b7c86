/*
 * Adds each ping's nonzero samples at and beyond the bottom to the auto-gain bands, keyed by
 * distance past the bottom. Pings with depth at or below 0 or above 1000 m are skipped.
 */
namespace LorroZo.FileHandling.NativeImporters
{
    public class hb_auto_gain_importer : sidescan_auto_gain_importer
    {
        public hb_auto_gain_importer(int num_bands) : base(num_bands)
        {

        }

        public override void process_ping(ping_data ping)
        {
            //ignore invalid depths
            if (ping.depth_m <= 0 || ping.depth_m > 1000)
                return;
            int bottom = ping.index_for_depth_m(ping.depth_m);
            // Passing i - bottom measures each sample from the bottom rather than from the
            // surface.
            for (int i = bottom; i < ping.ping_length; i++)
            {
                //ignore invalid sidescan values
                if (ping.ping_bytes[i] > 0)
                    add_sample(_returns_by_distance, ping.ping_bytes[i], ping.depth_m_for_index(i - bottom));
            }
        }
    }
}
