/*
 * Groups a named recording's per-channel data, one TrackChannel per sonar channel. One channel is
 * chosen as primary, and PrimaryTrack resolves it to its TrackChannel. DebugDump summarises each
 * channel's counts of track points, file index entries and headings as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LorroZo.Core;

namespace LorroZo.Models
{
    public class Track
    {
        private string name;

        private eWaterType waterType;

        private float waterTemperature;

        private TimeZoneInfo timeZone;

        private Dictionary<eSonarChannel, TrackChannel> trackChannels;

        private eSonarChannel primaryChannel;

        /// <summary>
        /// The caller's dictionary object itself is stored, so later changes to it show through
        /// TrackChannels. A null dictionary throws in the foreach.
        /// </summary>
        public Track(string name, DateTimeOffset start_time, TimeZoneInfo time_zone, Dictionary<eSonarChannel, TrackChannel> track_channels)
        {
            Name = name;
            TimeZone_(time_zone);
            TrackChannels_(track_channels);
            // Picks whichever key the dictionary enumerates first as primary. With an empty
            // dictionary, PrimaryChannel keeps the enum's default value.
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
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        public eWaterType WaterType
        {
            get
            {
                return this.waterType;
            }
        }

        private void WaterType_(eWaterType value)
        {
            this.waterType = value;
        }

        public float WaterTemperature
        {
            get
            {
                return this.waterTemperature;
            }
        }

        private void WaterTemperature_(float value)
        {
            this.waterTemperature = value;
        }

        public TimeZoneInfo TimeZone
        {
            get
            {
                return this.timeZone;
            }
        }

        private void TimeZone_(TimeZoneInfo value)
        {
            this.timeZone = value;
        }

        public Dictionary<eSonarChannel, TrackChannel> TrackChannels
        {
            get
            {
                return this.trackChannels;
            }
        }

        private void TrackChannels_(Dictionary<eSonarChannel, TrackChannel> value)
        {
            this.trackChannels = value;
        }

        public eSonarChannel PrimaryChannel
        {
            get
            {
                return this.primaryChannel;
            }
            set {
                this.primaryChannel = value;
            }
        }

        /// <summary>
        /// Returns null when there are no channels or the primary channel has no entry, for example
        /// after PrimaryChannel is set to a channel that is absent.
        /// </summary>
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

        /// <summary>
        /// Writes one line with the name, then one line per channel with its point, index-entry and
        /// heading counts, using format strings from resources. Unlike PrimaryTrack, it does not
        /// check TrackChannels for null, and a channel whose lists are null throws.
        /// </summary>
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
