/*
 * Holds one sonar ping as read from a log: position, heading, depth and time, the raw sample bytes
 * with where they sat in the file, and flags for whether sonar and position are valid. Subclasses
 * supply the conversion between sample index and depth, which the auto-gain importer uses to place
 * samples by distance.
 */
using LorroZo.Core;
using LorroZo.Core.Utils;
using LorroZo.FileHandling.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;

namespace LorroZo.FileHandling.NativeImporters
{
    public abstract class ping_data
    {
        public abstract int index_for_depth_m(double depth);
        public abstract double depth_m_for_index(int index);
        public int time_ms { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double heading { get; set; }
        public double depth_m { get; set; }
        public double temperature { get; set; }
        public byte[] ping_bytes { get; set; }
        public long file_index { get; set; }
        public int ping_length { get; set; }
        public int header_length { get; set; }
        public abstract double upper_limit { get; set; }
        public abstract double lower_limit { get; set; }
        public eSonarType channel { get; set; }
        public bool has_valid_sonar { get; set; }
        public bool has_valid_position { get; set; }
        public double speed_knots { get; set; }
    }
}
