/*
 * Lowrance sonar ping that maps byte indexes to depths linearly between upper_limit and
 * lower_limit. The steerable channel gets an extra index offset.
 */
using LorroZo.Core;
using LorroZo.Core.Utils;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Class holding metadata and a data buffer for a single trip log ping
    /// </summary>
    public class lowrance_ping_data : ping_data
    {
        private double _scale_bytes_per_meter;

        private double _correction;
        private double _upper_limit;
        private double _lower_limit;
        private readonly double _bytes_scale_factor = 1;

        public lowrance_ping_data(eSonarType channel_) : base()
        {
            channel = channel_;

            // For the steerable channel, index_for_depth_m adds 0.6 before truncating, so 10.5
            // becomes index 11 instead of 10. depth_m_for_index does not subtract this offset.
            if (channel == eSonarType.LowranceSteerable)
                _correction = 0.6;
        }

        public override int index_for_depth_m(double depth)
        {
            return (int)(depth / _scale_bytes_per_meter + _correction);
        }

        public override double depth_m_for_index(int index)
        {
            return index * _scale_bytes_per_meter;
        }

        public bool is_initialized
        {
            set
            {
                if (ping_length == 0)
                {
                    _scale_bytes_per_meter = 1;
                    return;
                }
                // This divides by ping_bytes.Length, not ping_length, so ping_bytes must be set
                // first. For example, limits 0 and 20 m over 1000 bytes give 0.02 m per byte.
                _scale_bytes_per_meter = (lower_limit - upper_limit) / (ping_bytes.Length * _bytes_scale_factor);
            }
        }

        public override double upper_limit
        {
            get { return _upper_limit; }
            set { _upper_limit = value; }
        }

        public override double lower_limit
        {
            get { return _lower_limit; }
            set { _lower_limit = value; }
        }
    }
}
