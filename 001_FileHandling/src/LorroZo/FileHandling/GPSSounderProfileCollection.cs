/*
 * Wraps the list of sounder profiles for XML serialization. The getter creates an empty list on
 * first access, so callers never get null, even after the setter has been given null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class GPSSounderProfileCollection
    {
        List<GPSSounderProfile> _sounder_profiles;
        [XmlArrayItem(typeof(GPSSounderProfile))]
        public List<GPSSounderProfile> GPSSounderProfiles { 
            get
            {
                if (_sounder_profiles == null)
                    _sounder_profiles = new List<GPSSounderProfile>();
                return _sounder_profiles;
            }
            set => _sounder_profiles = value; 
        }
    }
}
