/*
 * Describes one sonar channel's place in the layout: whether it is visible and its Index; Clone
 * copies all three values into a new instance.
 */
using System;
using LorroZo.Core;

namespace GalteZo.UserSettings
{
    [Serializable]
    public class SonarChannelLayoutSettings: ICloneable
    {
        public SonarChannelLayoutSettings()
        {
        }
        
        public eSonarChannel Channel { get; set; }
        public bool Visibile { get; set; }
        public int Index{ get; set; }


        public Object Clone()
        {
            return new SonarChannelLayoutSettings()
                       {
                           Channel = Channel, 
                           Visibile = Visibile,
                           Index = Index
                       };
        }
    }
}
