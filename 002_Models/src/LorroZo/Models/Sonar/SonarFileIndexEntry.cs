using System;
using System.Collections.Generic;
using LorroZo.Core;

namespace LorroZo.Models.Sonar
{
    public class SonarFileIndexEntry : ICloneable, IComparable
    {
        private eSonarType dj;

        private int dk;

        private int dl;

        private long dm;

        private int dn;

        private int dp;

        private double dq;

        private double dr;

        private long ds;

        private int dt;

        private List<Tuple<int, int>> du;

        private string dv;

        public SonarFileIndexEntry(string file_name, eSonarType channel, int time_offset_ms, int end_time, long file_index, int ping_length, int header_length, double upper_limit, double lower_limit, int num_pings = 1)
        {
            this.channel_(channel);
            this.time_offset_ms_(time_offset_ms);
            this.end_time = end_time;
            this.file_index_(file_index);
            this.ping_length = ping_length;
            this.header_length_(header_length);
            this.upper_limit = upper_limit;
            this.lower_limit = lower_limit;
            this.end_index = 0L;
            this.num_pings = num_pings;
            this.file_name_(file_name);
        }

        public SonarFileIndexEntry(int time_offset_ms)
        {
            this.time_offset_ms_(time_offset_ms);
        }

        public eSonarType channel
        {
            get
            {
                return this.dj;
            }
        }

        private void channel_(eSonarType value)
        {
            this.dj = value;
        }
    

        public int time_offset_ms
        {
            get
            {
                return this.dk;
            }
        }

        private void time_offset_ms_(int value)
        {
            this.dk = value;
        }

        public int end_time
        {
            get
            {
                return this.dl;
            }
            set {
                this.dl = value;
            }
        }

        public long file_index
        {
            get
            {
                return this.dm;
            }
        }

        private void file_index_(long value)
        {
            this.dm = value;
        }

        public int ping_length
        {
            get
            {
                return this.dn;
            }
            set {
                this.dn = value;
            }
        }

        public int header_length
        {
            get
            {
                return this.dp;
            }
        }

        private void header_length_(int value)
        {
            this.dp = value;
        }

        public double upper_limit
        {
            get
            {
                return this.dq;
            }
            set {
                this.dq = value;
            }
        }

        public double lower_limit
        {
            get
            {
                return this.dr;
            }
            set {
                this.dr = value;
            }
        }

        public long end_index
        {
            get
            {
                return this.ds;
            }
            set {
                this.ds = value;
            }
        }

        public int num_pings
        {
            get
            {
                return this.dt;
            }
            set {
                this.dt = value;
            }
        }

        public List<Tuple<int, int>> ping_times
        {
            get
            {
                return this.du;
            }
            set {
                this.du = value;
            }
        }

        public string file_name
        {
            get
            {
                return this.dv;
            }
        }

        private void file_name_(string value)
        {
            this.dv = value;
        }

        public int CompareTo(object obj)
        {
            return this.time_offset_ms.CompareTo((obj as SonarFileIndexEntry).time_offset_ms);
        }

        /// <summary>
        /// Whether both index the same pings of the same log.
        /// </summary>
        public bool is_equal(SonarFileIndexEntry other)
        {
            return other != null && file_name == other.file_name && channel == other.channel && time_offset_ms == other.time_offset_ms && file_index == other.file_index;
        }

        public override string ToString()
        {
            return string.Format(ResourceStringLoader.GetString(-2009751272), this.time_offset_ms, this.end_time, this.file_index, this.ping_length, this.header_length, this.upper_limit, this.lower_limit, this.end_index, this.num_pings, this.time_offset_ms, this.file_name, channel);
        }

        public SonarFileIndexEntry Clone()
        {
            return new SonarFileIndexEntry(this.file_name, this.channel, this.time_offset_ms, this.end_time, this.file_index, this.ping_length, this.header_length, this.upper_limit, this.lower_limit, this.num_pings)
            {
                ping_times = this.ping_times,
                end_index = this.end_index
            };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
