/*
 * Humminbird sonar ping whose metres-per-byte scale comes from the speed of sound. Its lower_limit
 * is derived from that scale rather than assigned.
 */
using LorroZo.Core.Utils;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    /// <summary>
    /// Class holding metadata and a data buffer for a single trip log ping
    /// </summary>
    public class hb_ping_data : ping_data
    {
        private double _scale_bytes_per_meter;
        private double _lower_limit;
        private double _speed_of_sound;

        public hb_ping_data() : base() { }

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
            // This must follow speed_of_sound and ping_length in an initializer. For example,
            // 1465.19 m/s gives about 0.019 m per byte, so 2000 bytes give a lower_limit of about
            // 38.1 m.
            set
            {
                _scale_bytes_per_meter = speed_of_sound / 76923.0;
                _lower_limit = ping_length * _scale_bytes_per_meter;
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
            // Assigned values are ignored; lower_limit changes only through is_initialized.
            set { }
        }
    }
}
