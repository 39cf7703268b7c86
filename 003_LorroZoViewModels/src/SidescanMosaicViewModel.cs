using System.Collections.Generic;
using System.Linq;
using LorroZo.FileHandling;
using LorroZo.Core;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using LorroZo.ViewModels.Sonar;
using LorroZo.FileHandling.Utils;

namespace LorroZo.ViewModels
{
    public class SidescanMosaicViewModel
    {
        //####################################################################################################################
        #region Member Variables and Constructor

        //the texture manager object
        private sidescan_texture_manager _texture_manager;

        //the pixel width and height of patches in the mosaic
        public int PATCH_HEIGHT = 512;
        public int PATCH_WIDTH = 1024;

        //selected palette & param values
        private Palette _selected_pal = PaletteServer.Instance.DefaultSSSonarPalette;
        private float _contrast;
        private float _brightness;
        private float _ag_influence;
        private float _opacity;
        private float _gamma;
        private eSidescanDisplayMode _sidescan_display_mode;

        //the list of sonar channels for this mosaic
        private List<eSonarChannel> _sonar_channels;

        //segment data
        private sidescan_segment_manager _segment_manager;
        private GeographicExtent _extent;
        private List<SonarFileIndexEntry> _sonar_file_index_entries;
        private int _latency_ms;

        //minor switches
        private bool _slant_range_correct = true;

        //Create a new mosaic from a track. The 'track' object holds the track metrics, as well as the the list of channels to be included
        //in the SS mosaic
        public SidescanMosaicViewModel(Track track, file_progress_callback progress)
        {
            //assign track
            Track = track;

            //figure out which of the track's channels map to actual ss channels
            setup_channels();

            _slant_range_correct = true; 
            

            if (_sonar_channels != null && _sonar_channels.Count > 0)
            {
                update_segments();

                //create the texture manager and suck in the required sonar data.
                texture_manager = create_sidescan_texture_manager(progress);
            }

            //set deafult params
            Brightness = 0;
            Contrast = 0.9f;
            Opacity = 1;
            AGInfluence = 0.85f;
            Gamma = 1;
            SidescanDisplayMode = eSidescanDisplayMode.Closest;
        }

        public sidescan_texture_manager texture_manager
        {
            get { return _texture_manager; }
            private set { _texture_manager = value; }
        }

        public sidescan_texture_manager create_sidescan_texture_manager(file_progress_callback progress)
        {
            return new sidescan_texture_manager(PATCH_WIDTH, PATCH_HEIGHT, 3, SonarFileIndexEntries, progress);
        }


        private void setup_channels()
        {
            _sonar_channels = new List<eSonarChannel>();

            foreach (var channel_type in Track.TrackChannels.Keys)
            {
                switch (channel_type)
                {
                    case eSonarChannel.DportSidescan:
                    case eSonarChannel.DstbdSidescan:
                    case eSonarChannel.SportSidescan:
                        _sonar_channels.Add(channel_type);
                        break;
                }
            }
        }

        //Is there sidescan in the mosaic?
        public bool HasSidescan
        {
            get { return _sonar_channels != null && _sonar_channels.Count > 0; }
        }

        public Track Track { get; private set; }

        #endregion

        #region Sidescan segments

        public List<sidescan_segment> SidescanSegments
        {
            get
            {
                return _segment_manager.sidescan_segments;
            }
        }

        public sidescan_segment_manager SegmentManager
        {
            get { return _segment_manager; }
        }

        #endregion

        //####################################################################################################################
        #region Metadata properties
        public GeographicExtent Extent { get { return _extent; } }

        /// <summary>
        /// This property provides a list of sonar file index segments, which are required by the sidescan texture manager.
        /// Basically, the texture manager takes a list of segments, and interpolates times and positions over the set of
        /// segments, allowing lookup of the correct segment to draw a patch when it's loading new or disposing of old
        /// patches.
        /// </summary>
        public List<SonarFileIndexEntry> SonarFileIndexEntries
        {
            get
            {
                if (_sonar_file_index_entries == null)
                {
                    _sonar_file_index_entries = new List<SonarFileIndexEntry>();

                    foreach (var channel in _sonar_channels)
                    {
                        this._sonar_file_index_entries.AddRange(Track.TrackChannels[channel].SonarFileIndexEntries);
                    }
                }

                return _sonar_file_index_entries;
            }
        }

        public TrackChannel SidescanTrack { get { return Track.TrackChannels[_sonar_channels[0]]; } }

        public int LatencyMS
        {
            get { return _latency_ms; }
            set
            {
                if (value != _latency_ms)
                {
                    _latency_ms = value;
                    update_segments();
                }
            }
        }

        private void update_segments()
        {
            if (_segment_manager == null)
            {
                _segment_manager = new sidescan_segment_manager();
            }
            else
            {
                _segment_manager.clear_sidescan_segments();
            }

            foreach (var channel in _sonar_channels)
            {
                _segment_manager.add_sidescan_segments(Track.TrackChannels[channel].SonarFileIndexEntries, this.SidescanTrack.track_metrics, SlantRangeCorrect, LatencyMS);
            }

            update_extent(_segment_manager.sidescan_segments);
        }

        private void update_extent(List<sidescan_segment> segments)
        {
            _extent = null;
            foreach(var segment in segments)
            {
                if(_extent == null)
                {
                    _extent = segment.extent;
                }
                else
                {
                    this._extent = _extent.Union(segment.extent);
                }
            }
        }
        #endregion


        //####################################################################################################################
        #region Drawing parameters

        //Selected palette
        public Palette SelectedPalette
        {
            get { return _selected_pal; }
            set { _selected_pal = value; }
        }

        //Various SS drawing parameters
        public float Contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }

        public float Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        public float AGInfluence
        {
            get { return _ag_influence; }
            set { _ag_influence = value; }
        }

        public float Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        public float Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }


        public eSidescanDisplayMode SidescanDisplayMode
        {
            get { return _sidescan_display_mode; }
            set { _sidescan_display_mode = value; }
        }

        //Whether to do slant-range correction
        public bool SlantRangeCorrect
        {
            get { return _slant_range_correct; }
            set
            {
                if (value != _slant_range_correct)
                {
                    _slant_range_correct = value;
                    update_segments();
                }
            }
        }

        #endregion
    }
}
