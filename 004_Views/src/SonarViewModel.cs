/*
 * Builds the sonar channel view models of one track, fusing a ChirpScan and ChirpDownward pair
 * into a single SocketChirp channel, and keeps the subset that is shown in sync with the channel
 * list's Visible flags. The shown channels set the visible width, and that width bounds the
 * timeline position between MinTimePosition and MaxTimePosition. Playback and smooth scrolling run
 * as WPF animations on the Position property of the first channel visual found, and pausing copies
 * the animated value back into Position. Each position change clamps the value, notifies the
 * sidescan layer and, after a move of more than a second, refreshes the position, depth, speed,
 * heading and course readouts.
 */
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.Models.Sonar;
using GalteZo.UserSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Views;

public sealed class SonarViewModel : ObservableBase
{
    /// <summary>
    /// Track whose channels are built in the constructor and whose primary track metrics feed the
    /// readouts.
    /// </summary>
    private Track m_Track;
    private readonly WeakEventForwarder<PropertyChangedEventArgs> m_channelListener;
    private readonly WeakEventForwarder<EventArgs> m_displaySettingsListener;
    private SonarChannelViewModel m_FirstVisibleChannel;
    private SidescanLayer m_sidescanLayer;
    private SonarChannelDropTarget m_SonarChannelList;
    private List<SonarChannelViewModel> m_SonarChannelViewModels;
    private ObservableCollection<SonarChannelViewModel> m_DisplayedChannelViewModels;

    private double m_HorizontalScale;
    private bool m_LockHorizontalZoom = true;
    private int m_MaxTime;
    private int m_MinTime;
    private double m_Position;
    /// <summary>
    /// Rounded time of the last readout refresh, in ms; starting at int.MinValue makes the first
    /// refresh always run, since any real position is more than 1000 away.
    /// </summary>
    private int m_PreviousPositionRounded = int.MinValue;
    private double m_PlaybackSpeed = 1.0;
    /// <summary>
    /// Playback animation; PausePlayback unhooks its Completed handler, so it must have been
    /// created by StartPlayback first.
    /// </summary>
    private DoubleAnimation m_PlaybackAnimation;
    private SonarPlotBase m_VisualRoot;
    /// <summary>
    /// Pending smooth-scroll animation, or null when no scroll is running; ClearScrollAnimation
    /// uses null as its "nothing to do" test.
    /// </summary>
    private DoubleAnimation m_ScrollAnimation;
    private bool m_PlaybackInProgress;
    /// <summary>
    /// Set when a scrollbar drag paused playback, so that ResumePlaybackAfterScroll restarts it
    /// only in that case.
    /// </summary>
    private bool m_PlaybackInterruptedByScroll;
    private string m_LatitudeString;
    private string m_LongitudeString;
    private string m_DepthString;
    private string m_SpeedString;
    private string m_HeadingString;
    private string m_CourseString;

    public SonarViewModel(Track track, SidescanLayer sidescanLayer)
    {
        Track = track;
        m_sidescanLayer = sidescanLayer;
        m_channelListener = new WeakEventForwarder<PropertyChangedEventArgs>(OnChannelPropertyChanged);
        SonarChannelViewModel channelViewModel;
        bool hasScan = false;
        bool hasChirp = false;

        List<SonarChannelViewModel> listedChannels = new List<SonarChannelViewModel>();
        // ChirpDownward and ChirpScan are never added on their own; each only sets a flag, and the
        // fused channel is built once both have been seen, in either order.
        foreach (KeyValuePair<eSonarChannel, TrackChannel> pair in Track.TrackChannels)
        {
            try
            {
                switch (pair.Key)
                {
                    case eSonarChannel.ChirpDownward:
                        hasChirp = true;
                        break;
                    case eSonarChannel.ChirpScan:
                        hasScan = true;
                        break;
                    default:
                        channelViewModel = SonarChannelViewModel.Create(pair.Key, pair.Value, this);
                        if (channelViewModel != null)
                        {
                            SonarChannelViewModels.Add(channelViewModel);
                            listedChannels.Add(channelViewModel);
                        }
                        break;
                }

                // The pair is fused at most once per scan/chirp pair because both flags are
                // cleared afterwards.
                if (hasScan && hasChirp)
                {
                    var downward = Track.TrackChannels[eSonarChannel.ChirpDownward];
                    var fusedEntries = new List<SonarFileIndexEntry>();
                    fusedEntries.AddRange(Track.TrackChannels[eSonarChannel.ChirpScan].SonarFileIndexEntries);
                    // Downward entries are cloned and moved to a negative range; e.g. lower_limit
                    // 30 becomes upper_limit -30 with lower_limit 0, so they sit beside the scan
                    // entries once the list is sorted.
                    foreach (SonarFileIndexEntry entry in Track.TrackChannels[eSonarChannel.ChirpDownward].SonarFileIndexEntries)
                    {
                        SonarFileIndexEntry shifted = entry.Clone();
                        shifted.upper_limit = shifted.lower_limit * -1;
                        shifted.lower_limit = 0;
                        fusedEntries.Add(shifted);
                    }
                    fusedEntries.Sort();
                    // The fused channel borrows track points, headings, gain and import options
                    // from the downward channel; only the index entries are merged.
                    var fusedChannel = new TrackChannel(downward.Track_points, fusedEntries, downward.Headings, null, downward.auto_gain, downward.import_options);
                    channelViewModel = SonarChannelViewModel.Create(eSonarChannel.SocketChirp, fusedChannel, this);
                    SonarChannelViewModels.Add(channelViewModel);
                    listedChannels.Add(channelViewModel);
                    hasScan = false;
                    hasChirp = false;
                }
            }
            catch (Exception)
            {
            }
        }
        // The first visible channel at construction, or null when none is visible.
        m_FirstVisibleChannel = SonarChannelViewModels.FirstOrDefault(m => m.Visible);
        if (SonarChannelViewModels.Count > 0)
        {
            var ordered = SonarChannelViewModels.OrderBy(m => m.Channel).ToList();
            // Sentinel start values so the first channel sets both bounds; with no channels at all
            // both stay 0.
            MinTime = int.MaxValue;
            MaxTime = int.MinValue;
            foreach (var v in ordered)
            {
                MaxTime = Math.Max(MaxTime, v.MaxTimeMS);
                MinTime = Math.Min(MinTime, v.MinTimeMS);
            }
        }
        SonarChannelList = new SonarChannelDropTarget(listedChannels);
        foreach (ChannelVisibility slot in SonarChannelList.Channels)
        {
            // Seeds the displayed collection from each channel's stored visibility, which also
            // subscribes to Width_ms changes for the visible ones.
            SetChannelDisplayed(slot.Channel, slot.Visible);
        }
        SonarChannelList.Channels.ItemChanged += new ItemEventHandler(OnChannelListItemChanged);
        // Refreshes the readouts at the current position; the 1000 ms test passes on this
        // first call because of the int.MinValue start.
        UpdateReadouts(false);
        m_displaySettingsListener = new WeakEventForwarder<EventArgs>(DisplaySettings_Changed);
        DisplaySettingsChangedManager.AddListener(m_displaySettingsListener);
    }

    public Track Track
    {
        get { return m_Track; }
        private set { m_Track = value; }
    }
    public SonarChannelDropTarget SonarChannelList
    {
        get { return m_SonarChannelList; }
        private set { m_SonarChannelList = value; }
    }

    public bool HasMoreThanOneChannel
    {
        get { return (SonarChannelViewModels != null && SonarChannelViewModels.Count > 1); }
    }

    /// <summary>
    /// Settings whose channel has no view model here are skipped; several entries for the same
    /// channel are merged in list order.
    /// </summary>
    public void ApplyChannelSettings(List<SonarChannelSettings> merge)
    {
        foreach (SonarChannelSettings settings in merge)
        {
            SonarChannelViewModel model = SonarChannelViewModels.FirstOrDefault(m => m.Channel == settings.Channel);
            if (model != null)
            {
                model.Merge(settings);
            }
        }
    }

    /// <summary>
    /// Returns one settings object per channel, in SonarChannelViewModels order, filled by each
    /// model's Update.
    /// </summary>
    public List<SonarChannelSettings> GetChannelSettings()
    {
        List<SonarChannelSettings> ret = new List<SonarChannelSettings>();
        foreach (SonarChannelViewModel model in SonarChannelViewModels)
        {
            var settings = new SonarChannelSettings() {Channel = model.Channel};
            model.Update(settings);
            ret.Add(settings);
        }
        return ret;
    }

    /// <summary>
    /// Lazily created list of every built channel, shown or not; the constructor fills it through
    /// this getter.
    /// </summary>
    public List<SonarChannelViewModel> SonarChannelViewModels
    {
        get
        {
            if (m_SonarChannelViewModels == null)
                m_SonarChannelViewModels = new List<SonarChannelViewModel>();
            return m_SonarChannelViewModels;
        }
    }

    /// <summary>
    /// Lazily created subset of SonarChannelViewModels that is currently shown; Width_ms and
    /// HorizontalScale look only at these.
    /// </summary>
    public ObservableCollection<SonarChannelViewModel> DisplayedChannelViewModels
    {
        get
        {
            if (m_DisplayedChannelViewModels == null)
                m_DisplayedChannelViewModels = new ObservableCollection<SonarChannelViewModel>();
            return m_DisplayedChannelViewModels;
        }
    }

    /// <summary>
    /// Reacts only to Visible changes of ChannelVisibility items; other property changes are
    /// ignored.
    /// </summary>
    private void OnChannelListItemChanged(object sender, ValueChangedEventArgs e)
    {
        var item = e.GetValue() as ChannelVisibility;
        if (item != null && e.PropertyName == "Visible")
        {
            SetChannelDisplayed(item.Channel, item.Visible);
        }
    }

    /// <summary>
    /// Adding looks the channel up in the full list and subscribes to its property changes;
    /// removing unsubscribes. The first lookup in the displayed list keeps a channel from being
    /// added twice or removed when it is absent.
    /// </summary>
    public void SetChannelDisplayed(eSonarChannel channel, bool displayed)
    {
        SonarChannelViewModel model = DisplayedChannelViewModels.FirstOrDefault(m => m.Channel == channel);
        if (displayed && model == null)
        {
            model = SonarChannelViewModels.FirstOrDefault(m => m.Channel == channel);
            if (model != null)
            {
                DisplayedChannelViewModels.Add(model);
                PropertyChangedEventManager.AddListener(model, m_channelListener, string.Empty);
                return;
            }
        }
        else if (!displayed && model != null)
        {
            DisplayedChannelViewModels.Remove(model);
            PropertyChangedEventManager.RemoveListener(model, m_channelListener, string.Empty);
        }
    }

    /// <summary>
    /// A shown channel's Width_ms change moves MinTimePosition, so dependents are notified and
    /// Position is pushed up to the new lower bound if needed.
    /// </summary>
    private void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName != "Width_ms") return;
        RaisePropertyChanged("Width_ms");
        RaisePropertyChanged("MinTimePosition");
        RaisePropertyChanged("MaxTimePosition");
        Position = Math.Max(MinTimePosition, Position);
    }

    /// <summary>
    /// Narrowest shown channel width; e.g. shown widths 5000 and 8000 give 5000, and no shown
    /// channel gives 0 instead of double.MaxValue.
    /// </summary>
    public double Width_ms
    {
        get
        {
            double ret = double.MaxValue;
            foreach (SonarChannelViewModel vm in DisplayedChannelViewModels)
            {
                ret = Math.Min(ret, vm.Width_ms);
            }
            return ret != double.MaxValue ? ret : 0;
        }
    }

    public bool LockHorizontalZoom
    {
        get { return m_LockHorizontalZoom; }
        set
        {
            m_LockHorizontalZoom = value;
            RaisePropertyChanged("LockHorizontalZoom");
        }
    }

    /// <summary>
    /// With the lock on, the scale is pushed to every shown channel; hidden channels keep their own
    /// scale.
    /// </summary>
    public double HorizontalScale
    {
        get { return m_HorizontalScale; }
        set
        {
            m_HorizontalScale = value;

            if (LockHorizontalZoom)
            {
                foreach (SonarChannelViewModel vm in DisplayedChannelViewModels)
                {
                    vm.HorizontalScale = value;
                }
            }
            UpdateReadouts(false);
        }
    }

    public int MaxTime
    {
        get { return m_MaxTime; }
        private set { m_MaxTime = value; }
    }

    public int MaxTimePosition
    {
        get { return MaxTime; }
    }

    /// <summary>
    /// Earliest allowed position, so that a full window fits before it; e.g. MinTime 1000 and
    /// Width_ms 5000 give 6000.
    /// </summary>
    public int MinTimePosition
    {
        get { return (MinTime + (int) Width_ms); }
    }

    public int MinTime
    {
        get { return m_MinTime; }
        private set { m_MinTime = value; }
    }

    public bool ShowBoatPosition
    {
        get { return m_sidescanLayer.ShowBoatPosition; }
        set
        {
            m_sidescanLayer.ShowBoatPosition = value;
            RaisePropertyChanged("ShowBoatPosition");
        }
    }


    public string TimeString
    {
        // Formats the position as a time of day; e.g. 3723004 ms gives 01:02:03:004.
        get { return String.Format("{0}", TimeSpan.FromMilliseconds(Position).ToString(@"hh\:mm\:ss\:fff")); }
    }

    public double Position
    {
        // A stored value of 0 counts as unset and is replaced by MinTimePosition, truncated to
        // whole ms.
        get
        {
            if (m_Position == 0)
                m_Position = MinTimePosition;
            return m_Position;
        }
        set
        {
            if (value == m_Position) return;
            // Clamps to [MinTimePosition, MaxTimePosition]; e.g. 3000 with bounds 6000 and 66000
            // is stored as 6000.
            m_Position = Math.Max(Math.Min((double) MaxTimePosition, value), (double) MinTimePosition);
            UpdateReadouts(false);
            // Tell the GUI that all properties are changed                
            RaisePropertyChanged("Position");
            RaisePropertyChanged("TimeString");
            RaisePropertyChanged("ScrollbarPosition");
            if (m_sidescanLayer != null)
            {
                // The sidescan layer receives the clamped value that is stored.
                m_sidescanLayer.SetSonarTime(m_Position);
            }
        }
    }


    public double ScrollbarPosition
    {
        get { return Position; }
        // A user scroll pauses running playback, moves, then resumes from the new position; with
        // no playback running both calls do nothing.
        set
        {
            PausePlaybackForScroll();
            Position = value;
            ResumePlaybackAfterScroll();
        }
    }

    public string PlaybackSpeedString
    {
        // The speed is truncated for display, so 2.5 shows as 1:2.
        get { return String.Format("1:{0}", (int) PlaybackSpeed); }
    }

    public double PlaybackSpeed
    {
        get { return m_PlaybackSpeed; }
        set
        {
            m_PlaybackSpeed = value;
            // Changing the speed restarts playback from the current position at the new rate, even
            // when it was stopped.
            PausePlayback();
            StartPlayback();
            RaisePropertyChanged("PlaybackSpeed");
            RaisePropertyChanged("PlaybackSpeedString");
        }
    }

    public ICommand Play
    {
        // A new command object is built on each read.
        get { return new RelayCommand(new Action<object>(OnPlay)); }
    }

    public ICommand Stop
    {
        get { return new RelayCommand(new Action<object>(OnStop)); }
    }

    /// <summary>
    /// Caches the last channel that has a visual; once found, it is kept and the channels are not
    /// searched again. Returns null while no channel has a visual.
    /// </summary>
    private SonarPlotBase GetVisualRoot()
    {
        if (m_VisualRoot == null && m_SonarChannelViewModels != null)
        {
            foreach (SonarChannelViewModel vm in m_SonarChannelViewModels)
            {
                if (vm.Visual != null)
                    m_VisualRoot = vm.Visual;
            }
        }
        return m_VisualRoot;
    }

    private void OnPlaybackAnimationCompleted(object sender, EventArgs e)
    {
        m_PlaybackInProgress = false;
        // FillBehavior.Stop returns the animated property to its base value at the end, so the end
        // position is written explicitly here.
        Position = MaxTimePosition;
    }

    private void StartPlayback()
    {
        PausePlayback();
        m_PlaybackAnimation = new DoubleAnimation();
        m_PlaybackAnimation.From = Position;
        m_PlaybackAnimation.To = MaxTimePosition;
        // Duration is the remaining span divided by the speed; e.g. Position 6000, MaxTimePosition
        // 66000 and speed 2 give 30000 ms.
        double remaining = (int) (MaxTimePosition - Position);
        m_PlaybackAnimation.Duration = TimeSpan.FromMilliseconds(remaining/PlaybackSpeed);
        m_PlaybackAnimation.FillBehavior = FillBehavior.Stop;
        SonarPlotBase visualRoot = GetVisualRoot();
        if (visualRoot != null)
        {
            // Removes any current animation on Position before the new one starts.
            visualRoot.BeginAnimation(SonarPlotBase.PositionProperty, null);
            m_PlaybackAnimation.Completed += OnPlaybackAnimationCompleted;
            visualRoot.BeginAnimation(SonarPlotBase.PositionProperty, m_PlaybackAnimation, HandoffBehavior.SnapshotAndReplace);
            // Playback counts as running only when a visual was found; without one nothing is
            // animated.
            m_PlaybackInProgress = true;
        }
    }

    public void ClearScrollAnimation()
    {
        if (m_ScrollAnimation == null) return;
        GetVisualRoot().BeginAnimation(SonarPlotBase.PositionProperty, null);
        m_ScrollAnimation = null;
    }

    /// <summary>
    /// Ignored while playback runs; a scroll still in progress is cancelled and replaced. The
    /// target is clamped between Width_ms and MaxTimePosition, e.g. Position 10000, offset -8000
    /// and Width_ms 5000 give 5000.
    /// </summary>
    public void ScrollBy(double offset)
    {
        if (m_PlaybackInProgress)
            return;
        if (m_ScrollAnimation != null)
        {
            GetVisualRoot().BeginAnimation(SonarPlotBase.PositionProperty, null);
            m_ScrollAnimation = null;
        }
        m_ScrollAnimation = new DoubleAnimation();
        m_ScrollAnimation.From = Position;
        m_ScrollAnimation.To = Math.Min(MaxTimePosition, Math.Max(Width_ms, Position + offset));
        m_ScrollAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(750));
        m_ScrollAnimation.EasingFunction = new CubicEase();
        m_ScrollAnimation.Completed += OnScrollAnimationCompleted;
        // Compose hands off from the current animated value, so repeated scrolls continue
        // smoothly; the 750 ms cubic ease sets the feel.
        GetVisualRoot().BeginAnimation(SonarPlotBase.PositionProperty, m_ScrollAnimation, HandoffBehavior.Compose);
    }

    private void OnScrollAnimationCompleted(object sender, EventArgs e)
    {
        ClearScrollAnimation();
    }

    public void PausePlayback()
    {
        // Does nothing unless playback runs and a visual exists.
        if (m_PlaybackInProgress && GetVisualRoot() != null)
        {
            m_PlaybackInProgress = false;
            // Unhooked first so the stopped animation cannot later snap Position to the end.
            m_PlaybackAnimation.Completed -= OnPlaybackAnimationCompleted;
            // Reads the current Position before the animation is removed, then writes it back so
            // playback halts where it was rather than at the pre-animation value.
            double position = Position;
            GetVisualRoot().BeginAnimation(SonarPlotBase.PositionProperty, null);
            Position = position;
        }
    }

    public void PausePlaybackForScroll()
    {
        if (!m_PlaybackInProgress) return;
        PausePlayback();
        m_PlaybackInterruptedByScroll = true;
    }

    public void ResumePlaybackAfterScroll()
    {
        if (!m_PlaybackInterruptedByScroll) return;
        StartPlayback();
        m_PlaybackInterruptedByScroll = false;
    }

    public string LatitudeString
    {
        get { return m_LatitudeString; }
        set { m_LatitudeString = value; }
    }

    public string LongitudeString
    {
        get { return m_LongitudeString; }
        set { m_LongitudeString = value; }
    }

    public string DepthString
    {
        get { return m_DepthString; }
        set { m_DepthString = value; }
    }

    public string SpeedString
    {
        get { return m_SpeedString; }
        set { m_SpeedString = value; }
    }

    public string HeadingString
    {
        get { return m_HeadingString; }
        set { m_HeadingString = value; }
    }

    public string CourseString
    {
        get { return m_CourseString; }
        set { m_CourseString = value; }
    }

    private void UpdateReadouts(bool force)
    {
        // Refreshes only when forced or when the position has moved more than 1000 ms since the
        // last refresh; e.g. from 10000, a move to 10800 is skipped and a move to 11200 refreshes.
        if (force || Math.Abs(Position - m_PreviousPositionRounded) > 1000)
        {
            m_PreviousPositionRounded = (int)Math.Round(Position);
            var pos = Track.PrimaryTrack.track_metrics.position_at_time(m_PreviousPositionRounded, true);
            var heading = Track.PrimaryTrack.track_metrics.heading_at_time(m_PreviousPositionRounded);
            var course = Track.PrimaryTrack.track_metrics.course_over_ground_at_time(m_PreviousPositionRounded);
            var speed = Track.PrimaryTrack.track_metrics.speed_mps_at_time(m_PreviousPositionRounded);
            var depth = Track.PrimaryTrack.track_metrics.depth_at_time(m_PreviousPositionRounded);
            LatitudeString = GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Latitude, pos.Latitude, TrackWorkspace.Instance.GPSDisplaySetting);
            LongitudeString = GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Longitude, pos.Longitude, TrackWorkspace.Instance.GPSDisplaySetting);
            DepthString = UnitsFormatter.FormatDepth(depth, true, TrackWorkspace.Instance.DepthDisplaySetting);
            SpeedString = String.Format("{0:F1} {1}", UnitsFormatter.speed_metres_per_second_to_speed_in_units(speed, TrackWorkspace.Instance.SpeedDisplaySetting), UnitsFormatter.speed_units_string(TrackWorkspace.Instance.SpeedDisplaySetting));
            // A NaN heading shows as "--"; course is always formatted.
            HeadingString = double.IsNaN(heading) ? "--" : String.Format(@"{0:F1}°", heading);
            CourseString = String.Format(@"{0:F1}°", course);
            RaisePropertyChanged("LatitudeString");
            RaisePropertyChanged("LongitudeString");
            RaisePropertyChanged("SpeedString");
            RaisePropertyChanged("DepthString");
            RaisePropertyChanged("HeadingString");
            RaisePropertyChanged("CourseString");
        }
    }

    private void DisplaySettings_Changed(object sender, EventArgs e)
    {
        // Forces a refresh so the readouts use the new GPS, depth and speed unit settings without
        // waiting for the position to move.
        UpdateReadouts(true);
    }

    private void OnPlay(object parameter)
    {
        StartPlayback();
    }

    private void OnStop(object parameter)
    {
        PausePlayback();
    }
}
