/*
 * Holds one sonar channel's display settings as a serializable, cloneable object. The constructor
 * sets the defaults: contrast 1, brightness 0, one noise-reduction pass with reduction off, auto
 * gain 0.8, visible, and zoom 80. Clone builds a new instance from the properties it lists.
 */
using System;
using System.Xml.Serialization;
using LorroZo.Core;
using GalteZo.SonarViewer;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class SonarChannelSettings : ICloneable
    {
        /// <summary>
        /// Backing field for HorizontalZoom, starting at 80 so an instance has the default zoom
        /// even before the setter runs.
        /// </summary>
        private double _horizontal_zoom = 80.0;
        public SonarChannelSettings()
        {
            Contrast = 1;
            Brightness = 0;
            NoiseReductionPasses = eNoiseReduction.x1;
            NoiseReduction = false;
            AutoGain = 0.8f;
            Visible = true;
            HorizontalZoom = 80.0;
        }

        public eSonarChannel Channel { get; set; }
        public float Contrast { get; set; }
        public float Brightness { get; set; }
        public float AutoGain { get; set; }
        public bool NoiseReduction { get; set; }

        public string PaletteIdentifier { get; set; }
        public eNoiseReduction NoiseReductionPasses { get; set; }

        public double HorizontalZoom
        {
            get { return _horizontal_zoom; }
            set
            {
                // Zero counts as unset and maps back to 80, so a stored 0 reads as 80; any other
                // value, negative included, is kept as given.
                if (value == 0) _horizontal_zoom = 80.0;
                else _horizontal_zoom = value;
            }
        }

        public double Position { get; set; }
        public bool Visible { get; set; }

        public object Clone()
        {
            return new SonarChannelSettings
            {
                Channel = Channel,
                Contrast = Contrast,
                Brightness = Brightness,
                AutoGain = AutoGain,
                NoiseReduction = NoiseReduction,
                PaletteIdentifier = PaletteIdentifier,
                NoiseReductionPasses = NoiseReductionPasses,
                HorizontalZoom = HorizontalZoom,
                Position = Position,
                Visible = Visible
            };
        }
    }
}
