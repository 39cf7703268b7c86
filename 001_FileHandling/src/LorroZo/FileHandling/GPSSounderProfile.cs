/*
 * Holds one named set of sonar-import settings as plain fields behind get/set properties, so an
 * instance can be kept in GPSSounderProfileCollection and copied with Clone. It carries water
 * conditions, bottom hardness scaling, geometry offsets, trackpoint spacing and a few format
 * flags.
 */
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class GPSSounderProfile : ICloneable
    {
        private eGPSOriginType _manufacturer;
        private eWaterType _water_type;
        private double _water_temperature;
        private double _bottom_hardness_offset;
        private double _bottom_hardness_scale;
        private string _name;
        private bool _use_slg2txt_for_sl2_files;
        private bool _lowrance_elite_7_sl2;
        private bool _unicode_names_for_hb;
        private int _cone_angle;
        private int _keel_offset_cm;
        private int _trackpoint_time_spacing;
        private bool _regular_trackpoint_interval;
        private double _transducer_offset_forward_aft_cm;
        private double _transducer_offset_port_starboard_cm;

        public GPSSounderProfile()
        {
            // Defaults for a new profile. _manufacturer, _unicode_names_for_hb,
            // _regular_trackpoint_interval and both transducer offsets are not set here, so they
            // keep their zero values: enum value 0, false and 0.0.
            _name = "New Profile";
            _cone_angle = 20;
            _keel_offset_cm = 0;
            _trackpoint_time_spacing = 5;
            _use_slg2txt_for_sl2_files = false;
            _lowrance_elite_7_sl2 = false;

            _water_temperature = 15;
            _water_type = eWaterType.Fresh;
            _bottom_hardness_offset = 0;
            _bottom_hardness_scale = 1;
        }

        /// <summary>
        /// This list is static, so every profile shares it and it is not part of a serialized
        /// instance. Because it is a mutable List, any caller can change its contents.
        /// </summary>
        public static List<eGPSOriginType> SUPPORTED_MANUFACTURERS = new List<eGPSOriginType>() { eGPSOriginType.Humminbird,
        eGPSOriginType.Lowrance, eGPSOriginType.Garmin };

        public eGPSOriginType Manufacturer { get => _manufacturer; set => _manufacturer = value; }
        public eWaterType WaterType { get => _water_type; set => _water_type = value; }
        public double WaterTemperature { get => _water_temperature; set => _water_temperature = value; }
        public double BottomHardnessOffset { get => _bottom_hardness_offset; set => _bottom_hardness_offset = value; }
        public double BottomHardnessScale { get => _bottom_hardness_scale; set => _bottom_hardness_scale = value; }
        /// <summary>
        /// Returns Name, so a profile shows by its name wherever it is turned into text. A null
        /// Name gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public string Name { get => _name; set => _name = value; }
        public bool UseSLG2TXT { get => _use_slg2txt_for_sl2_files; set => _use_slg2txt_for_sl2_files = value; }
        public bool LowranceElite7 { get => _lowrance_elite_7_sl2; set => _lowrance_elite_7_sl2 = value; }
        public bool UnicodeNamesForHB { get => _unicode_names_for_hb; set => _unicode_names_for_hb = value; }
        public int ConeAngle { get => _cone_angle; set => _cone_angle = value; }
        public int KeelOffset { get => _keel_offset_cm; set => _keel_offset_cm = value; }
        public int TrackpointTimeSpacing { get => _trackpoint_time_spacing; set => _trackpoint_time_spacing = value; }
        public bool UseRegularTrackpointInterval { get => _regular_trackpoint_interval; set => _regular_trackpoint_interval = value; }
        public double TransducerForwardAftCM { get => _transducer_offset_forward_aft_cm; set => _transducer_offset_forward_aft_cm = value; }
        public double TransducerPortStarboardCM { get => _transducer_offset_port_starboard_cm; set => _transducer_offset_port_starboard_cm = value; }

        /// <summary>
        /// Copies each of the fifteen properties into a fresh instance. All of them are value types
        /// or strings, so the copy shares no mutable state. A property added to the class must also
        /// be added here, or clones fall back to the constructor default for it.
        /// </summary>
        public object Clone()
        {
            return new GPSSounderProfile()
            {
                Manufacturer = this.Manufacturer,
                WaterType = this.WaterType,
                WaterTemperature = this.WaterTemperature,
                BottomHardnessOffset = this.BottomHardnessOffset,
                BottomHardnessScale = this.BottomHardnessScale,
                Name = this.Name,
                ConeAngle = this.ConeAngle,
                KeelOffset = this.KeelOffset,
                TrackpointTimeSpacing = this.TrackpointTimeSpacing,
                UseRegularTrackpointInterval = this.UseRegularTrackpointInterval,
                LowranceElite7 = this.LowranceElite7,
                UseSLG2TXT = this.UseSLG2TXT,
                UnicodeNamesForHB = this.UnicodeNamesForHB,
                TransducerPortStarboardCM = this.TransducerPortStarboardCM,
                TransducerForwardAftCM = this.TransducerForwardAftCM
            };
        }
    }
}
