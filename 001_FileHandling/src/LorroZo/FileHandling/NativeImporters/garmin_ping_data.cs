/*
 * Garmin sonar ping whose depth range is spread evenly over its bytes, from upper_limit, which is
 * fixed at 0, down to lower_limit.
 */
using LorroZo.Core.Utils;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Class holding metadata and a data buffer for a single trip log ping
    /// </summary>
    public class garmin_ping_data : ping_data
    {
        private double _scale_bytes_per_meter;
        private double _speed_of_sound;
        private double _lower_limit;
        private readonly double _bytes_scale_factor = 1;

        public garmin_ping_data() : base() { }

        public override int index_for_depth_m(double depth)
        {
            return (int)(depth / _scale_bytes_per_meter);
        }

        public override double depth_m_for_index(int index)
        {
            return index * _scale_bytes_per_meter;
        }

        public bool is_initialized
        {
            // Setting any value recomputes the metres-per-byte scale, so in an object initializer
            // this must come after lower_limit and ping_length. For example, lower_limit 30 m over
            // 3000 bytes gives 0.01 m per byte, and index_for_depth_m(5) then returns 500. A zero
            // ping_length falls back to 1 m per byte.
            set
            {
                if (ping_length == 0)
                {
                    _scale_bytes_per_meter = 1;
                    return;
                }
                _scale_bytes_per_meter = (lower_limit - upper_limit) / (ping_length * _bytes_scale_factor);
            }
        }

        public double speed_of_sound { get => _speed_of_sound; set => _speed_of_sound = value; }
        public override double upper_limit
        {
            get { return 0; }
            set { }
        }

        public override double lower_limit
        {
            get { return _lower_limit; }
            set { _lower_limit = value; }
        }
    }
}
