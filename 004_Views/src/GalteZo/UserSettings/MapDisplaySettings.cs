/*
 * Holds how the map draws sidescan data: slant-range correction, swath limiting, display mode and
 * one sonar channel's settings, with defaults set at construction and a copy made by Clone.
 */
using System;
using LorroZo.Core;
using LorroZo.ViewModels;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class MapDisplaySettings : ICloneable
    {
        public MapDisplaySettings()
        {
            SlantRangeCorrect = true;
            SidescanDisplayMode = eSidescanDisplayMode.Closest;
            LimitSwath = false;

            // Defaults to channel B with the palette server's default sidescan palette, so
            // building an instance reads PaletteServer.Instance.
            SonarSettings = new SonarChannelSettings()
            {
                Channel = eSonarChannel.SportSidescan,
                PaletteIdentifier = PaletteServer.Instance.DefaultSSSonarPalette.Identifier
            };
        }

        public SonarChannelSettings SonarSettings { get; set; }
        public bool SlantRangeCorrect { get; set; }
        public bool LimitSwath { get; set; }
        public eSidescanDisplayMode SidescanDisplayMode { get; set; }



        public Object Clone()
        {
            // Copies each property by assignment; SonarSettings is assigned as it is, not cloned.
            return new MapDisplaySettings()
            {
                SonarSettings = SonarSettings,
                SlantRangeCorrect = SlantRangeCorrect,
                LimitSwath = LimitSwath,
                SidescanDisplayMode = SidescanDisplayMode
            };
        }
    }
}
