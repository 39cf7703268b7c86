/*
 * Precomputes a 50 × 256 table of gain factors indexed by depth row and raw byte, built from
 * per-width-bin sample_bin objects. Row i stands for depth i × depth_multiplier, which spreads the
 * 50 rows over the full width_bins × width_bin_size range. The table is built in the constructor,
 * so each sample_bin must already have had create_normalized_bands called. Any bin without
 * normalized bands yields 1.
 */
using System;

namespace LorroZo.Models.Sonar
{
    public class sidescan_auto_gain
    {
        public float[,] normalized_value_lookup_table;

        public const int width_cell_size = 1;

        public const int reference_bin = 4;

        public readonly float depth_multiplier;

        public const int lookup_depth_width = 50;

        public const int signal_lookup_divisor = 1;

        private int num_bands_value;

        private int width_bins_value;

        private int width_bin_size_value;

        public sidescan_auto_gain(int num_bands_, int width_bins_, int width_bin_size_, sample_bin[] sample_bins)
        {
            assign_num_bands(num_bands_);
            assign_width_bins(width_bins_);
            assign_width_bin_size(width_bin_size_);
            // Example: 20 bins of size 5 give a multiplier of 2, so row 49 covers depth 98.
            depth_multiplier = (float)(width_bins * width_bin_size) / lookup_depth_width;
            build_lookup_table(sample_bins);
        }

        public int num_bands
        {
            get
            {
                return num_bands_value;
            }
        }

        private void assign_num_bands(int value)
        {
            num_bands_value = value;
        }

        public int width_bins
        {
            get
            {
                return width_bins_value;
            }
        }

        private void assign_width_bins(int value)
        {
            width_bins_value = value;
        }

        public int width_bin_size
        {
            get
            {
                return width_bin_size_value;
            }
        }

        private void assign_width_bin_size(int value)
        {
            width_bin_size_value = value;
        }

        private void build_lookup_table(sample_bin[] sample_bins)
        {
            normalized_value_lookup_table = new float[lookup_depth_width, 256];
            for (var i = 0; i < lookup_depth_width; i++)
            {
                for (var j = 0; j < 256; j++)
                {
                    normalized_value_lookup_table[i, j] = normalized_value(sample_bins, (byte)j, i * depth_multiplier);
                }
            }
        }

        /// <summary>
        /// The result is clamped to the range 0 to width_bins − 1, so depths outside the covered
        /// range reuse the edge bins.
        /// </summary>
        protected int bin_index_for_depth(double depth)
        {
            return (int)Math.Max(0.0, Math.Min(width_bins - 1, depth / width_bin_size));
        }

        /// <summary>
        /// Blends the bin at the depth with the next bin by the fractional part of depth /
        /// width_bin_size. sample_bins needs at least width_bins entries. At the last bin, both
        /// neighbours are the same bin. If the next bin has no normalized bands, the lower bin's
        /// value is returned without blending.
        /// </summary>
        public float normalized_value(sample_bin[] sample_bins, byte raw_value, double depth)
        {
            var position = (float)depth / width_bin_size;
            var fraction = position - (int)position;
            var index = bin_index_for_depth(depth);
            var next_index = Math.Max(0, Math.Min(width_bins - 1, index + 1));
            var lower_value = sample_bins[index].get_normalized_value(raw_value);
            var upper_value = sample_bins[next_index].get_normalized_value(raw_value);
            if (sample_bins[next_index].band_normalized_values != null)
            {
                return (lower_value * (1f - fraction)) + (upper_value * fraction);
            }
            return lower_value;
        }
    }
}
