/*
 * Turns a 256-value intensity histogram into per-band average intensities and maps each raw byte
 * to a fractional band position. It then scales band averages against reference averages, so a raw
 * byte can be converted to an interpolated gain factor. create_normalized_bands must run before
 * get_normalized_value, which returns 1 until then, and also when the histogram was empty.
 */
using System;

namespace LorroZo.Models.Sonar
{
    public class sample_bin
    {
        private float[] lookup_;

        private readonly int num_bands_;

        private float[] normalized_values_;

        private float[] average_values_;

        internal sample_bin(int num_bands, float[] average_values)
        {
            num_bands_ = num_bands;
            band_average_values_(average_values);
            init_bin_lookup();
        }

        /// <summary>
        /// samples must have at least 256 entries, and this constructor consumes counts from the
        /// caller's array. When the total is 0, averages and lookup stay null.
        /// </summary>
        public sample_bin(int num_bands, int[] samples)
        {
            num_bands_ = num_bands;
            int total = 0;
            for (var j = 0; j < samples.Length; j++)
            {
                total += samples[j];
            }
            if (total > 0)
            {
                // Adding 1 makes the bands' combined capacity exceed the total, so the last band
                // may be only partly filled.
                int per_band = 1 + total / num_bands;
                band_average_values_(new float[num_bands]);
                for (var k = 0; k < num_bands; k++)
                {
                    var weighted_sum = 0;
                    var count = 0;
                    int value;
                    // Each band rescans from 0, but earlier bands have already subtracted what
                    // they took. Example: total 10, two bands, so per_band is 6, with 4 samples at
                    // value 10 and 6 at value 20. Band 0 takes 4 and then 2, giving an average of
                    // 80/6 ≈ 13.33. Band 1 takes the remaining 4 at value 20, giving an average of
                    // 20.
                    for (value = 0; value < 256; value++)
                    {
                        var take = Math.Min(samples[value], per_band - count);
                        count += take;
                        weighted_sum += value * take;
                        samples[value] -= take;
                        if (count >= per_band)
                        {
                            break;
                        }
                    }
                    if (count > 0)
                    {
                        // The average is floored at 0.1, and a band that got no samples keeps 0.
                        band_average_values[k] = Math.Max(0.1f, (float)weighted_sum / count);
                    }
                }
                init_bin_lookup();
            }
        }

        public float[] band_normalized_values
        {
            get
            {
                return normalized_values_;
            }
        }

        private void band_normalized_values_(float[] value)
        {
            normalized_values_ = value;
        }

        public float[] band_average_values
        {
            get
            {
                return average_values_;
            }
        }

        private void band_average_values_(float[] value)
        {
            average_values_ = value;
        }

        /// <summary>
        /// For each raw value j, finds the first band whose average exceeds j and places j linearly
        /// between that band and the one before it. Example: with averages [13.33, 20] and j = 15,
        /// the position is (15 − 13.33)/6.67 ≈ 0.25. Values below the first average stay at 0, and
        /// values at or above the last average map to num_bands − 1.
        /// </summary>
        private void init_bin_lookup()
        {
            lookup_ = new float[256];
            for (var j = 0; j < 256; j++)
            {
                var i = 0;
                for (; i < num_bands_; i++)
                {
                    if (j < band_average_values[i])
                    {
                        break;
                    }
                }
                if (i >= num_bands_)
                {
                    lookup_[j] = num_bands_ - 1;
                    continue;
                }
                if (i == 0)
                {
                    continue;
                }
                var fraction = (j - band_average_values[i - 1]) / (band_average_values[i] - band_average_values[i - 1]);
                lookup_[j] = Math.Max(0.0f, Math.Min((float)(num_bands_ - 1), (i - 1) + fraction));
            }
        }

        /// <summary>
        /// reference_values needs at least num_bands entries. A zero reference gives float infinity
        /// or NaN rather than throwing.
        /// </summary>
        public void create_normalized_bands(float[] reference_values)
        {
            if (reference_values != null && band_average_values != null)
            {
                band_normalized_values_(new float[num_bands_]);
                for (var i = 0; i < num_bands_; i++)
                {
                    band_normalized_values[i] = band_average_values[i] / reference_values[i];
                }
            }
        }

        public float get_normalized_value(byte raw_value)
        {
            if (band_normalized_values == null)
            {
                return 1f;
            }
            // Interpolates between adjacent bands. Example: a position of 0.25 with normalized
            // values [2, 4] returns 2 × 0.75 + 4 × 0.25 = 2.5.
            var position = lookup_[raw_value];
            var fraction = position - (int)position;
            var lower_band = (int)position;
            var upper_band = Math.Min(num_bands_ - 1, lower_band + 1);
            var lower_value = band_normalized_values[lower_band];
            var upper_value = band_normalized_values[upper_band];
            return (lower_value * (1f - fraction)) + (upper_value * fraction);
        }
    }
}
