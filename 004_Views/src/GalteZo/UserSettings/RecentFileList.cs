/*
 * Keeps recently opened paths as entries pairing a file name with an eFileType; both recent-file
 * user settings use this type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;


namespace GalteZo.UserSettings
{
    [Serializable]
    public class RecentFileDetails{

        public RecentFileDetails(){}

        public eFileType FileType { get; set; }

        public string FileName { get; set; }

    }

    [Serializable]
    public class RecentFileList : ICloneable
    {
        List<RecentFileDetails> _recent_files;

        public RecentFileList(){}

        [XmlArrayItem(typeof(RecentFileDetails))]
        public List<RecentFileDetails> RecentFiles
        {
            // Built on first read, so the getter never yields null.
            get
            {
                if (_recent_files == null)
                {
                    _recent_files = new List<RecentFileDetails>();
                }
                return _recent_files;
            }
            set { _recent_files = value; }
        }


        public Object Clone()
        {
            // The new list holds the same RecentFileDetails objects, so editing an entry shows in
            // both lists, while adding or removing entries does not.
            return new RecentFileList()
                       {
                           RecentFiles = new List<RecentFileDetails>(RecentFiles)
                       };
        }
    }
}
