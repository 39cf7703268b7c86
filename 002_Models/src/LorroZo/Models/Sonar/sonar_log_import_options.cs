/*
 * Holds settings for importing a sonar log: heading source and file, water type and temperature,
 * and transducer offsets in centimetres. The constructor defaults to no heading source, fresh
 * water, 20 °C and zero offsets.
 */
using System;

namespace LorroZo.Models.Sonar
{
    [Serializable]
    public class sonar_log_import_options
    {
        public sonar_log_import_options()
        {
            HeadingSource = eHeadingsSource.None;
            WaterType = eWaterType.Fresh;
            WaterTempC = 20f;
            TransducerForeAftCM = 0.0f;
            TransducerPortStarboardCM = 0.0f;
        }

        public eHeadingsSource HeadingSource {get;set;}

        /// <summary>
        /// The constructor does not set this, so it starts as null.
        /// </summary>
        public string HeadingLogFileName {get;set;}

        public eWaterType WaterType {get;set;}

        public float WaterTempC {get;set;}

        public float TransducerForeAftCM {get;set;}

        public float TransducerPortStarboardCM {get;set;}
    }
}
