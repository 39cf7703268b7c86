using System.Collections.Generic;
using LorroZo.FileHandling.Utils;
using LorroZo.Models;

namespace LorroZo.ViewModels {
    /// <summary>
    /// TrackViewModel exposes a track's points, extent and sidescan mosaic, along with view flags for the track display.
    /// </summary>
    public class TrackViewModel {

        /// <summary>
        /// Model implements logic to find track points associated with a track. Includes track information, associated file paths,
        /// primary track..
        /// </summary>
        private Track track;
        private bool show_sidescan;
        private bool show_track_points;
        private SidescanMosaicViewModel sidescan_mosaic_view_model;

        public TrackViewModel(Track track, file_progress_callback callback) {
            this.Track = track;
            sidescan_mosaic_view_model = new SidescanMosaicViewModel(track, callback);
        }

        /// <summary>
        /// Track points of the primary track.
        /// </summary>
        public List<TrackPoint> TrackPoints {
            get => Track.PrimaryTrack?.Track_points;
        }


        //Bounds
        public GeographicExtent Extent {
            get => Track.PrimaryTrack?.Extent;
        }


        public Track Track {
            get => track;
            set {
                track = value;
            }
        }

        /// <summary>
        /// View flag for show sidescan pings.
        /// </summary>
        public bool ShowSidescan {
            get => show_sidescan;
            set {
                show_sidescan = value;
                show_track_points = !value;
            }
        }

        public bool ShowTrackPoints {
            get => show_track_points;
            set {
                show_track_points = value;
                show_sidescan = !value;
            }
        }

        public SidescanMosaicViewModel SidescanMosaicViewModel {
            get => sidescan_mosaic_view_model;
        }
    }
}
