/*
 * Describes where one run of sonar pings sits in a log file: its channel, time offset, file
 * position, ping and header lengths, range limits and ping count. The channel, time offset, file
 * index, header length and file name are set only through private setters called from the
 * constructors, so they are fixed after construction. Other fields stay writable. Entries order by
 * time offset through CompareTo. They compare as the same pings through is_equal, and Clone copies
 * an entry.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;

namespace LorroZo.Models.Sonar
{
    public class SonarFileIndexEntry : ICloneable, IComparable
    {
        private eSonarType m_channel;

        private int m_time_offset_ms;

        private int m_end_time;

        private long m_file_index;

        private int m_ping_length;

        private int m_header_length;

        private double m_upper_limit;

        private double m_lower_limit;

        private long m_end_index;

        private int m_num_pings;

        private List<Tuple<int, int>> m_ping_times;

        private string m_file_name;

        /// <summary>
        /// end_index always starts at 0 here, and ping_times stays null until it is assigned.
        /// </summary>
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

        /// <summary>
        /// Sets only the time offset, which is the one field CompareTo reads, so this object can be
        /// ordered against full entries. All other fields keep their default values: null, zero, or
        /// the first enum value.
        /// </summary>
        public SonarFileIndexEntry(int time_offset_ms)
        {
            this.time_offset_ms_(time_offset_ms);
        }

        public eSonarType channel
        {
            get
            {
                return this.m_channel;
            }
        }

        private void channel_(eSonarType value)
        {
            this.m_channel = value;
        }
    

        public int time_offset_ms
        {
            get
            {
                return this.m_time_offset_ms;
            }
        }

        private void time_offset_ms_(int value)
        {
            this.m_time_offset_ms = value;
        }

        public int end_time
        {
            get
            {
                return this.m_end_time;
            }
            set {
                this.m_end_time = value;
            }
        }

        public long file_index
        {
            get
            {
                return this.m_file_index;
            }
        }

        private void file_index_(long value)
        {
            this.m_file_index = value;
        }

        public int ping_length
        {
            get
            {
                return this.m_ping_length;
            }
            set {
                this.m_ping_length = value;
            }
        }

        public int header_length
        {
            get
            {
                return this.m_header_length;
            }
        }

        private void header_length_(int value)
        {
            this.m_header_length = value;
        }

        public double upper_limit
        {
            get
            {
                return this.m_upper_limit;
            }
            set {
                this.m_upper_limit = value;
            }
        }

        public double lower_limit
        {
            get
            {
                return this.m_lower_limit;
            }
            set {
                this.m_lower_limit = value;
            }
        }

        public long end_index
        {
            get
            {
                return this.m_end_index;
            }
            set {
                this.m_end_index = value;
            }
        }

        public int num_pings
        {
            get
            {
                return this.m_num_pings;
            }
            set {
                this.m_num_pings = value;
            }
        }

        public List<Tuple<int, int>> ping_times
        {
            get
            {
                return this.m_ping_times;
            }
            set {
                this.m_ping_times = value;
            }
        }

        public string file_name
        {
            get
            {
                return this.m_file_name;
            }
        }

        private void file_name_(string value)
        {
            this.m_file_name = value;
        }

        /// <summary>
        /// Ordering uses time_offset_ms alone, so two entries from different files or channels with
        /// equal offsets compare as 0. A null argument, or one that is not a SonarFileIndexEntry,
        /// makes the `as` cast yield null, and reading time_offset_ms then throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.time_offset_ms.CompareTo((obj as SonarFileIndexEntry).time_offset_ms);
        }

        /// <summary>
        /// Whether both index the same pings of the same log.
        /// </summary>
        public bool is_equal(SonarFileIndexEntry other)
        {
            // Checks file name, channel, time offset and file index, and ignores end time,
            // lengths, limits, end_index, ping count and ping_times. So entries that differ only
            // in those fields still count as equal.
            return other != null && file_name == other.file_name && channel == other.channel && time_offset_ms == other.time_offset_ms && file_index == other.file_index;
        }

        public override string ToString()
        {
            // Passes twelve arguments to a format string loaded from resources, with
            // time_offset_ms appearing twice. That string decides which of them are shown.
            return string.Format(ResourceStringLoader.GetString(-2009751272), this.time_offset_ms, this.end_time, this.file_index, this.ping_length, this.header_length, this.upper_limit, this.lower_limit, this.end_index, this.num_pings, this.time_offset_ms, this.file_name, channel);
        }

        public SonarFileIndexEntry Clone()
        {
            // The constructor resets end_index to 0, so it is copied back explicitly. ping_times
            // is assigned by reference, so the clone and the original share one list, and changes
            // made through either are seen by both.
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
