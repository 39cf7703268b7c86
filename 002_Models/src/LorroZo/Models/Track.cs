using System;
using System.Collections.Generic;
using System.Text;
using LorroZo.Core;

namespace LorroZo.Models
{
    public class Track
    {
        private string dy;

        private eWaterType dz;

        private float ea;

        private TimeZoneInfo eb;

        private Dictionary<eSonarChannel, TrackChannel> ec;

        private eSonarChannel ed;

        public Track(string name, DateTimeOffset start_time, TimeZoneInfo time_zone, Dictionary<eSonarChannel, TrackChannel> track_channels)
        {
            Name = name;
            TimeZone_(time_zone);
            TrackChannels_(track_channels);
            foreach (eSonarChannel key in track_channels.Keys)
            {
                PrimaryChannel = key;
                break;
            }
        }

        public string Name
        {
            get
            {
                return this.dy;
            }
            set {
                this.dy = value;
            }
        }

        public eWaterType WaterType
        {
            get
            {
                return this.dz;
            }
        }

        private void WaterType_(eWaterType value)
        {
            this.dz = value;
        }

        public float WaterTemperature
        {
            get
            {
                return this.ea;
            }
        }

        private void WaterTemperature_(float value)
        {
            this.ea = value;
        }

        public TimeZoneInfo TimeZone
        {
            get
            {
                return this.eb;
            }
        }

        private void TimeZone_(TimeZoneInfo value)
        {
            this.eb = value;
        }

        public Dictionary<eSonarChannel, TrackChannel> TrackChannels
        {
            get
            {
                return this.ec;
            }
        }

        private void TrackChannels_(Dictionary<eSonarChannel, TrackChannel> value)
        {
            this.ec = value;
        }

        public eSonarChannel PrimaryChannel
        {
            get
            {
                return this.ed;
            }
            set {
                this.ed = value;
            }
        }

        public TrackChannel PrimaryTrack
        {
            get
            {
                if (this.TrackChannels != null && this.TrackChannels.ContainsKey(this.PrimaryChannel))
                {
                    return this.TrackChannels[this.PrimaryChannel];
                }
                return null;
            }
        }

        public string DebugDump
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(string.Format(ResourceStringLoader.GetString(-2009751137), Name));
                foreach (KeyValuePair<eSonarChannel, TrackChannel> trackChannel in TrackChannels)
                {
                    stringBuilder.AppendLine(string.Format(ResourceStringLoader.GetString(-2009751163), trackChannel.Key, trackChannel.Value.Track_points.Count, trackChannel.Value.SonarFileIndexEntries.Count, trackChannel.Value.Headings.Count));
                }
                return stringBuilder.ToString();
            }
        }
    }
}
