/*
 * Holds the order and visibility of the sonar channels as a list of per-channel layout entries
 * that can be serialized to XML and cloned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LorroZo.Core;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class SonarLayoutSettings : ICloneable
    {
        private List<SonarChannelLayoutSettings> _sonar_channel_layout_settings;

        /// <summary>
        /// A new instance starts with four visible channels indexed 0 to 3: Port, DownScan,
        /// Starboard and Bathymetry.
        /// </summary>
        public SonarLayoutSettings()
        {
            this.SonarChannelLayoutSettings.Add(new SonarChannelLayoutSettings { Channel = eSonarChannel.Port, Index = 0, Visibile = true });
            this.SonarChannelLayoutSettings.Add(new SonarChannelLayoutSettings { Channel = eSonarChannel.Downscan, Index = 1, Visibile = true });
            this.SonarChannelLayoutSettings.Add(new SonarChannelLayoutSettings { Channel = eSonarChannel.Starboard, Index = 2, Visibile = true });
            this.SonarChannelLayoutSettings.Add(new SonarChannelLayoutSettings { Channel = eSonarChannel.Bathymetry, Index = 3, Visibile = true });
        }

        /// <summary>
        /// The getter creates an empty list on first access, so it never returns null, even after
        /// the setter has been given null.
        /// </summary>
        [XmlIgnore]
        public List<SonarChannelLayoutSettings> SonarChannelLayoutSettings { get { if (_sonar_channel_layout_settings == null) _sonar_channel_layout_settings = new List<SonarChannelLayoutSettings>(); return _sonar_channel_layout_settings; } set { _sonar_channel_layout_settings = value; } }

        /// <summary>
        /// The list as XML reads and writes it, under the list's name: an array is set whole, so the
        /// saved entries replace the four defaults instead of following them.
        /// </summary>
        [XmlArray("SonarChannelLayoutSettings"), XmlArrayItem(typeof(SonarChannelLayoutSettings))]
        public SonarChannelLayoutSettings[] SavedChannelLayoutSettings { get { return SonarChannelLayoutSettings.ToArray(); } set { SonarChannelLayoutSettings = new List<SonarChannelLayoutSettings>(value); } }

        /// <summary>
        /// The clone gets its own List filled from this one, so adding or removing entries on
        /// either side doesn't change the other.
        /// </summary>
        public object Clone()
        {
            return new SonarLayoutSettings { SonarChannelLayoutSettings = new List<SonarChannelLayoutSettings>(this.SonarChannelLayoutSettings) };
        }
    }
}
