/*
 * Records a window's position, size and WindowState as plain properties so a user setting can
 * store and restore them; a new instance is all zero and Normal.
 */
using System;
using System.Windows;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class ApplicationWindowState
    {
        /// <summary>
        /// Default constructor required for serialisation & deserialisation
        /// </summary>
        public ApplicationWindowState()
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public WindowState WindowState { get; set; }
    }

}
