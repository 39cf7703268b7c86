/*
 * Holds the transducer's forward/aft and port/starboard offsets as public float properties that
 * serialise by name; a new instance starts both at zero.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace GalteZo.UserSettings
{
    [Serializable()]
    public class ApplicationSettings
    {
        /// <summary>
        /// Default constructor required for XML serialisation
        /// </summary>
        public ApplicationSettings()
        {
            
        }

        public float TransducerOffsetForwardAft { get; set; }
        public float TransducerOffsetPortStarboard { get; set; }
    }
}
