/*
 * Keeps one log file's display choices, which views show, map settings, sonar layout and
 * per-channel sonar settings, tagged with its file name for the per-file user setting.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LorroZo.Core;
using LorroZo.ViewModels;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class PerFileSettings : ICloneable
    {
        List<SonarChannelSettings> _sonar_channel_settings;

        public PerFileSettings()
        {
            MapDisplaySettings = new MapDisplaySettings();
            SonarLayoutSettings = new SonarLayoutSettings();
            ShowMapView = true;
            ShowSonarView = true;
        }

        public string FileName { get; set; }

        public bool ShowMapView { get; set; }

        public bool ShowSonarView { get; set; }

        public MapDisplaySettings MapDisplaySettings { get; set; }

        public SonarLayoutSettings SonarLayoutSettings { get; set; }

        [XmlArrayItem(typeof(SonarChannelSettings))]
        public List<SonarChannelSettings> SonarChannelSettings
        {
            // Created on first read, so callers and XmlSerializer always get a list, even after
            // the setter was given null.
            get
            {
                if (_sonar_channel_settings == null)
                {
                    _sonar_channel_settings = new List<SonarChannelSettings>();
                }
                return _sonar_channel_settings;
            }
            set { _sonar_channel_settings = value; }
        }


        public Object Clone()
        {
            // Copies FileName, a new list holding the same channel entries and a cloned
            // MapDisplaySettings; ShowMapView, ShowSonarView and SonarLayoutSettings are not
            // copied, so the clone keeps constructor defaults: both views shown and a new
            // SonarLayoutSettings.
            return new PerFileSettings()
                       {
                           FileName = FileName,
                           SonarChannelSettings = new List<SonarChannelSettings>(SonarChannelSettings),
                           MapDisplaySettings = MapDisplaySettings.Clone() as MapDisplaySettings
                       };
        }
    }
}
