/*
 * Holds the state behind the main window as one lazily created instance: the loaded track with its
 * map and sonar view models, the waypoint layer, recent-file menus, load progress and display
 * options. Files arrive through BrowseSonarFile or a recent-files menu and reach OpenFile, which
 * sends waypoint files to ImportWaypoints and sonar logs to LoadSonarFile. LoadSonarFile first
 * captures the current track's settings, then loads on a background task whose continuation runs
 * on the UI thread. Per-file display settings are cached and moved between the view models by the
 * capture and apply methods, and snapshots render the main window's snapshot view into a bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LorroZo.Core;
using LorroZo.Core.Geo;
using LorroZo.FileHandling.Utils;
using LorroZo.FileHandling.Waypoints;
using LorroZo.Models;
using LorroZo.Models.Waypoints;
using LorroZo.ViewModels;
using GalteZo.UserSettings;

namespace Views
{
    public sealed partial class TrackWorkspace : ObservableBase
    {
        private bool _trackHasPosition;
        private WaypointCollectionViewModel _waypointCollectionViewModel;
        private static TrackWorkspace _instance;
        private Track _track;
        private SidescanLayer _trackDisplay;
        private TrackViewModel _trackViewModel;
        private SonarViewModel _sonarViewerViewModel;
        private RecentFilesMenu _recentFolderList;
        private RecentFilesMenu _recentSonarLogList;
        private bool _trackLoaded;
        /// <summary>
        /// Built on first use by GetPerFileSettings and then reused.
        /// </summary>
        private PerFileSettings _perFileSettings;
        private string _fileLoadProgressTaskName;
        private int _fileLoadProgressTaskPercent;
        private SonarImportOptionsViewModel _importOptions;
        /// <summary>
        /// While true, the browse and load-window commands cannot execute.
        /// </summary>
        private bool _showProgress;
        private SettingChangedHandler _displaySettingsChanged;
        private bool _showMap = true;
        private bool _showSonar = true;
        /// <summary>
        /// Starts as a text from the string resources; LoadLastTrackFile reloads it only if it
        /// names an existing file.
        /// </summary>
        private string _trackName = ResourceStringLoader.GetString(535853859);
        private bool _showSettings = true;
        /// <summary>
        /// Path of the last waypoints file imported or saved; empty means none yet, which leaves
        /// the save dialog at its default folder and name.
        /// </summary>
        private string _waypointsFilePath = string.Empty;
        private string _applicationLog = string.Empty;
        private MapTool _visualPlotterMouseMode = MapTool.Move;
        /// <summary>
        /// Stays at 0,0 until SetMouseGpsCoordinate is first called.
        /// </summary>
        private GPSCoordinate _mouseCoordinate = new GPSCoordinate(0d, 0d);
        private bool _showSnapshotDataPanel = true;
        private bool _includeWaypoints = true;

        /// <summary>
        /// Private, so Instance is the only way to get a workspace. The import options get a back
        /// reference to it, and the waypoint layer starts with an empty collection.
        /// </summary>
        private TrackWorkspace()
        {
            ImportOptions = new SonarImportOptionsViewModel(this);
            WaypointCollectionViewModel = new WaypointCollectionViewModel(new WaypointCollection());
        }

        public bool TrackHasPosition
        {
            get { return _trackHasPosition; }
            set
            {
                _trackHasPosition = value;
                // Each setter of this kind raises a change notification whose name comes from the
                // string resources, so bindings on the view refresh.
                RaisePropertyChanged(ResourceStringLoader.GetString(535853253));
            }
        }

        public bool ShowMap
        {
            get { return _showMap; }
            set
            {
                _showMap = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853308));
            }
        }

        public bool ShowSonar
        {
            get { return _showSonar; }
            set
            {
                _showSonar = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853294));
            }
        }

        /// <summary>
        /// Raises no notification on set; in this class only the constructor assigns it, so
        /// bindings see one layer for the life of the workspace.
        /// </summary>
        public WaypointCollectionViewModel WaypointCollectionViewModel
        {
            get { return _waypointCollectionViewModel; }
            private set { _waypointCollectionViewModel = value; }
        }

        /// <summary>
        /// Creates the workspace on first access, and every later read returns the same object.
        /// Static helpers such as AppendApplicationLog therefore create it if needed.
        /// </summary>
        public static TrackWorkspace Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrackWorkspace();
                }
                return _instance;
            }
        }

        public SidescanLayer TrackDisplay
        {
            get { return _trackDisplay; }
            private set
            {
                _trackDisplay = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853214));
            }
        }

        public TrackViewModel TrackViewModel
        {
            get { return _trackViewModel; }
            private set { _trackViewModel = value; }
        }

        public SonarViewModel SonarViewerViewModel
        {
            get { return _sonarViewerViewModel; }
            private set
            {
                _sonarViewerViewModel = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853197));
            }
        }

        public string TrackName
        {
            get { return _trackName; }
            set
            {
                _trackName = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853216));
            }
        }

        public RelayCommand BrowseForSonarFile
        {
            // Each read builds a new RelayCommand; its can-execute check blocks browsing while a
            // load is in progress.
            get { return new RelayCommand(OnBrowseForSonarFile, CanBrowseForSonarFile); }
        }

        public bool ShowSettings
        {
            get { return _showSettings; }
            set
            {
                _showSettings = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853136));
            }
        }

        public static RelayCommand ResetCommand
        {
            // Routes to the shared CommandCache instance, so it needs no workspace.
            get { return new RelayCommand(CommandCache.Instance.Reset); }
        }

        public RelayCommand SaveWaypoints
        {
            get { return new RelayCommand(OnSaveWaypoints, CanSaveWaypoints); }
        }

        /// <summary>
        /// Asks for a target file, starting at the last waypoints path when there is one, and
        /// writes the layer's waypoints there. When the dialog is confirmed, the file has a
        /// waypoint extension and the write succeeds, it clears the layer's unsaved-changes flag,
        /// remembers the path and returns true. Cancelling, another extension or a failed write
        /// (whose message is shown) returns false and leaves both as they were.
        /// </summary>
        internal bool SaveWaypointsFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = ResourceStringLoader.GetString(535853135);
            dialog.Filter = ResourceStringLoader.GetString(535853077);
            dialog.FilterIndex = 1;
            if (_waypointsFilePath != string.Empty)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(_waypointsFilePath);
                dialog.FileName = Path.GetFileName(_waypointsFilePath);
            }
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    string extension = Path.GetExtension(dialog.FileName).ToLower();
                    // These are the same three extensions that OpenFile routes to ImportWaypoints,
                    // so a saved file can be opened again.
                    if (extension == ResourceStringLoader.GetString(535853529) || extension == ResourceStringLoader.GetString(535853516) || extension == ResourceStringLoader.GetString(535853555))
                    {
                        WaypointExporter.export_waypoints(WaypointCollectionViewModel.Model.Waypoints, dialog.FileName);
                        WaypointCollectionViewModel.WaypointsChangedSinceSave = false;
                        _waypointsFilePath = dialog.FileName;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    new ErrorMessageWindow
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow,
                        DataContext = ex.Message
                    }.ShowDialog();
                }
            }
            return false;
        }

        public RelayCommand BackFromLoadWindowCommand
        {
            get { return new RelayCommand(OnBackFromLoadWindow, CanGoBackFromLoadWindow); }
        }

        public RelayCommand ShowLoadWindow
        {
            get { return new RelayCommand(OnShowLoadWindow, CanShowLoadWindow); }
        }

        public RecentFilesMenu RecentFolderList
        {
            get
            {
                // Built on first read from the folders stored in app settings; picking an entry
                // reopens the file dialog in that folder.
                if (_recentFolderList == null)
                {
                    _recentFolderList = new RecentFilesMenu(StringResources.RecentFoldersHeader(), AppSettings.GetRecentFolders(), new Action<string>(BrowseSonarFile));
                }
                return _recentFolderList;
            }
        }

        public RecentFilesMenu RecentSonarLogList
        {
            get
            {
                // Built on first read from the stored sonar log list; picking an entry opens that
                // file directly through OpenFile, which also accepts waypoint files.
                if (_recentSonarLogList == null)
                {
                    _recentSonarLogList = new RecentFilesMenu(StringResources.RecentSonarLogsHeader(), AppSettings.GetRecentSonarLogFiles(), new Action<string>(OpenFile));
                }
                return _recentSonarLogList;
            }
        }

        /// <summary>
        /// Records the file and its folder, then writes both lists back to app settings.
        /// </summary>
        private void AddToRecentFiles(string filePath, eFileType fileType)
        {
            RecentSonarLogList.AddRecentFile(filePath, fileType);
            RecentFolderList.AddRecentFile(Path.GetDirectoryName(filePath), eFileType.Folder);
            AppSettings.SetRecentSonarLogFiles(RecentSonarLogList.FileList);
            AppSettings.SetRecentFolders(RecentFolderList.FileList);
        }

        public bool TrackLoaded
        {
            get { return _trackLoaded; }
            // Raises two notifications; CanGoBackFromLoadWindow also depends on this value.
            set
            {
                _trackLoaded = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535853542));
                RaisePropertyChanged(ResourceStringLoader.GetString(535853460));
            }
        }

        /// <summary>
        /// An empty initialDirectory keeps the dialog's own default folder. Only one file can be
        /// picked, and cancelling does nothing.
        /// </summary>
        internal void BrowseSonarFile(string initialDirectory)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (initialDirectory != string.Empty)
            {
                dialog.InitialDirectory = initialDirectory;
            }
            dialog.Filter = ResourceStringLoader.GetString(535853492);
            dialog.FilterIndex = 1;
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                OpenFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Chooses a loader by the lower-cased extension, so upper-case names still match. Three
        /// extensions mean waypoints and five mean a sonar log; any other file is ignored without a
        /// message.
        /// </summary>
        private void OpenFile(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLower();
            if (extension == ResourceStringLoader.GetString(535853529)
                || extension == ResourceStringLoader.GetString(535853516)
                || extension == ResourceStringLoader.GetString(535853555))
            {
                ImportWaypoints(filePath);
            }
            else if (extension == ResourceStringLoader.GetString(535853356)
                || extension == ResourceStringLoader.GetString(535854803)
                || extension == ResourceStringLoader.GetString(535854790)
                || extension == ResourceStringLoader.GetString(535854797)
                || extension == ResourceStringLoader.GetString(535854832))
            {
                LoadSonarFile(filePath);
            }
        }

        /// <summary>
        /// Appends the imported waypoints to the current layer rather than replacing them. A null
        /// result does nothing: no recent-file entry and no message. On success the file joins the
        /// recent lists and becomes the default for the next save, and a modal box reports the
        /// count, so 12 waypoints put 12 into the message. Any exception is shown as its message in
        /// a modal dialog.
        /// </summary>
        private void ImportWaypoints(string filePath)
        {
            try
            {
                List<Waypoint> waypoints = WaypointImporter.import_waypoints(filePath);
                if (waypoints != null)
                {
                    foreach (Waypoint waypoint in waypoints)
                    {
                        WaypointCollectionViewModel.AddWaypoint(waypoint, true);
                    }
                    AddToRecentFiles(filePath, eFileType.WaypointsFile);
                    _waypointsFilePath = filePath;
                    new InfoMessageWindow
                    {
                        DataContext = string.Format(ResourceStringLoader.GetString(535854823), waypoints.Count, StringResources.LocalizedText101()),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                new ErrorMessageWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow,
                    DataContext = ex.Message
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Must be called on the UI thread. LoadTrack runs on the thread pool, and the continuation
        /// is scheduled on the current synchronization context, so OnTrackLoaded runs back on that
        /// thread. The continuation has no conditions, so it runs whether LoadTrack completes or
        /// faults.
        /// </summary>
        private void LoadSonarFile(string filePath)
        {
            FileLoadContext context = new FileLoadContext();
            context.Owner = this;
            context.FilePath = filePath;
            // Saves the settings of the track being replaced before the new load starts.
            if (TrackLoaded)
            {
                CaptureTrackSettings();
            }
            // Disables the browse and load-window commands until the load finishes.
            ShowProgress = true;
            Task.Factory.StartNew(new Action(context.LoadTrack))
                .ContinueWith(new Action<Task>(context.OnTrackLoaded), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Creates the settings once and then always returns the cached object. The defaults hold
        /// each channel's settings as a new channel view has them. For a track with
        /// the last sonar extension listed in OpenFile that also has sidescan data, it starts both
        /// the map sonar brightness and the sidescan channel brightness at -0.5. It adds a sidescan
        /// channel entry when none exists.
        /// </summary>
        private PerFileSettings GetPerFileSettings()
        {
            if (_perFileSettings == null)
            {
                _perFileSettings = new PerFileSettings();
                foreach (SonarChannelViewModel channel in SonarViewerViewModel.SonarChannelViewModels)
                {
                    var defaults = new SonarChannelSettings { Channel = channel.Channel };
                    SonarChannelViewModel.Create(channel.Channel, channel.TrackChannel, SonarViewerViewModel).Update(defaults);
                    _perFileSettings.SonarChannelSettings.Add(defaults);
                }
                // The short-circuit && reads TrackViewModel only after the extension has matched.
                if (Path.GetExtension(TrackName).ToLower() == ResourceStringLoader.GetString(535854832) && TrackViewModel.SidescanMosaicViewModel.HasSidescan)
                {
                    _perFileSettings.MapDisplaySettings.SonarSettings.Brightness = -0.5f;
                    SonarChannelSettings channelSettings = _perFileSettings.SonarChannelSettings.FirstOrDefault(CommandCache.Instance.IsSidescanChannel);
                    if (channelSettings != null)
                    {
                        channelSettings.Brightness = -0.5f;
                    }
                    else
                    {
                        _perFileSettings.SonarChannelSettings.Add(new SonarChannelSettings
                        {
                            Channel = eSonarChannel.SportSidescan,
                            Brightness = -0.5f
                        });
                    }
                }
            }
            return _perFileSettings;
        }

        /// <summary>
        /// Pushes the cached map settings to the map layer and the channel settings to the sonar
        /// view. Any exception, such as from a view model not yet set, is swallowed; if the map
        /// step throws, the channel settings are not applied.
        /// </summary>
        private void ApplyPerFileSettings()
        {
            try
            {
                TrackDisplay.ApplyDisplaySettings(GetPerFileSettings().MapDisplaySettings);
                SonarViewerViewModel.ApplyChannelSettings(GetPerFileSettings().SonarChannelSettings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The reverse of ApplyPerFileSettings: it reads the current map and channel settings back
        /// into the stored per-file settings under the file name, and saves them. If reading the map
        /// settings throws, the channel settings are not captured either.
        /// </summary>
        internal void CaptureDisplaySettings(string fileName)
        {
            try
            {
                PerFileSettingsCollection stored = AppSettings.GetPerFileSettings();
                PerFileSettings settings = stored.GetFileSettings(fileName);
                settings.MapDisplaySettings = TrackDisplay.CaptureDisplaySettings();
                settings.SonarChannelSettings = SonarViewerViewModel.GetChannelSettings();
                AppSettings.SetPerFileSettings(stored);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing unless a track is loaded and named. It captures twice, once with a name
        /// from the string resources and once with the track name.
        /// </summary>
        internal void CaptureTrackSettings()
        {
            try
            {
                if (TrackLoaded && TrackName != null)
                {
                    CaptureDisplaySettings(ResourceStringLoader.GetString(535854825));
                    CaptureDisplaySettings(TrackName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies a progress report into the bound properties; the int cast drops any fraction, so
        /// 42.9 shows as 42.
        /// </summary>
        internal void UpdateFileLoadProgress(file_progress progress)
        {
            FileLoadProgressTaskName = progress.task_name;
            FileLoadProgressTaskPercent = (int)progress.task_percent;
        }

        public string FileLoadProgressTaskName
        {
            get { return _fileLoadProgressTaskName; }
            set
            {
                // Notifies only on an actual change, so repeated reports of the same task cause no
                // extra updates.
                if (_fileLoadProgressTaskName != value)
                {
                    _fileLoadProgressTaskName = value;
                    RaisePropertyChanged(ResourceStringLoader.GetString(535854728));
                }
            }
        }

        public string FileLoadProgressTaskPercentString
        {
            // Computed, with no field or setter of its own; it refreshes through the notifications
            // raised by FileLoadProgressTaskPercent.
            get { return string.Format(ResourceStringLoader.GetString(535854763), FileLoadProgressTaskPercent); }
        }

        public int FileLoadProgressTaskPercent
        {
            get { return _fileLoadProgressTaskPercent; }
            set
            {
                _fileLoadProgressTaskPercent = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535854686));
                RaisePropertyChanged(ResourceStringLoader.GetString(535854716));
            }
        }

        /// <summary>
        /// Reloads the current TrackName, and only when it names an existing file.
        /// </summary>
        internal void LoadLastTrackFile()
        {
            if (TrackName != null && File.Exists(TrackName))
            {
                LoadSonarFile(TrackName);
            }
        }

        public SonarImportOptionsViewModel ImportOptions
        {
            get { return _importOptions; }
            private set { _importOptions = value; }
        }

        public bool ShowProgress
        {
            get { return _showProgress; }
            set
            {
                _showProgress = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535854596));
            }
        }

        public string ApplicationLog
        {
            get { return _applicationLog; }
            set
            {
                _applicationLog = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535854643));
            }
        }

        public static void AppendApplicationLog(string message)
        {
            // Appends a separator from the string resources and the message to the whole log text,
            // replacing the string each time.
            Instance.ApplicationLog = Instance.ApplicationLog + ResourceStringLoader.GetString(535854636) + message;
        }

        public MapTool VisualPlotterMouseMode
        {
            get { return _visualPlotterMouseMode; }
            set
            {
                _visualPlotterMouseMode = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535855060));
            }
        }

        /// <summary>
        /// Stores the point and raises two notifications; the two derived strings below have no
        /// setters and read this field.
        /// </summary>
        public void SetMouseGpsCoordinate(GPSCoordinate coordinate)
        {
            _mouseCoordinate = coordinate;
            RaisePropertyChanged(ResourceStringLoader.GetString(535855049));
            RaisePropertyChanged(ResourceStringLoader.GetString(535855087));
        }

        public string MouseLatitudeString
        {
            // Reads the GPS display setting from app settings on each call, so a format change
            // shows at the next mouse update.
            get { return GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Latitude, _mouseCoordinate.Latitude, GPSDisplaySetting); }
        }

        public string MouseLongitudeString
        {
            get { return GPSCoordinateConverter.double_to_gps_string(GPSCoordinateConverter.eLatitudeLongitude.Longitude, _mouseCoordinate.Longitude, GPSDisplaySetting); }
        }

        public RelayCommand CopySnapshot
        {
            get { return new RelayCommand(OnCopySnapshot); }
        }

        public RelayCommand SaveSnapshot
        {
            get { return new RelayCommand(OnSaveSnapshot); }
        }

        public bool ShowSnapshotDataPanel
        {
            get { return _showSnapshotDataPanel; }
            set
            {
                _showSnapshotDataPanel = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535854978));
            }
        }

        public bool IncludeWaypoints
        {
            get { return _includeWaypoints; }
            set
            {
                _includeWaypoints = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535855014));
            }
        }

        private void CopySnapshotToClipboard()
        {
            // The clipboard receives the same bitmap that SaveSnapshotToFile writes.
            Clipboard.SetImage(RenderSnapshot());
        }

        /// <summary>
        /// Renders before the dialog opens, so the image reflects the view at the moment of the
        /// command. The default name is the track name without its extension. The chosen extension
        /// selects JPEG at quality 95 or PNG, and any other extension writes nothing.
        /// FileMode.Create overwrites an existing file, and a write error's message is shown.
        /// </summary>
        private void SaveSnapshotToFile()
        {
            BitmapSource snapshot = RenderSnapshot();
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = ResourceStringLoader.GetString(535854929);
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.FileName = Path.GetFileNameWithoutExtension(TrackName);
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    if (Path.GetExtension(dialog.FileName).ToLower() == ResourceStringLoader.GetString(535854951))
                    {
                        JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder { QualityLevel = 95 };
                        jpegEncoder.Frames.Add(BitmapFrame.Create(snapshot));
                        using (FileStream stream = new FileStream(dialog.FileName, FileMode.Create))
                        {
                            jpegEncoder.Save(stream);
                            stream.Flush();
                            stream.Close();
                        }
                    }
                    else if (Path.GetExtension(dialog.FileName).ToLower() == ResourceStringLoader.GetString(535854954))
                    {
                        PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                        pngEncoder.Frames.Add(BitmapFrame.Create(snapshot));
                        using (FileStream stream = new FileStream(dialog.FileName, FileMode.Create))
                        {
                            pngEncoder.Save(stream);
                            stream.Flush();
                            stream.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    new ErrorMessageWindow
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow,
                        DataContext = ex.Message
                    }.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Puts the snapshot view into snapshot mode and applies IncludeWaypoints, lays the view
        /// out at its current size and renders it. It then ends the snapshot and gives waypoints
        /// back the visibility they had. The main window must implement IMainWindow; otherwise the
        /// as cast yields null.
        /// </summary>
        private BitmapSource RenderSnapshot()
        {
            SnapshotView snapshotView = (Application.Current.MainWindow as IMainWindow).SnapshotView;
            snapshotView.PrepareSnapshot(ShowSnapshotDataPanel);
            bool showWaypoints = WaypointCollectionViewModel.ShowWaypoints;
            WaypointCollectionViewModel.ShowWaypoints = IncludeWaypoints;
            Size size = new Size(snapshotView.RenderSize.Width, snapshotView.RenderSize.Height);
            // At 96 DPI one pixel equals one device-independent unit. The bitmap is 40 units
            // shorter than the view, so a 1200 by 800 view gives a 1200 by 760 image without its
            // bottom 40 rows. The casts truncate fractional sizes.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)size.Width, (int)(size.Height - 40d), 96d, 96d, PixelFormats.Pbgra32);
            // Measure and Arrange run at full size before Render, so layout changes made by
            // PrepareSnapshot appear in the image.
            snapshotView.Measure(size);
            snapshotView.Arrange(new Rect(size));
            bitmap.Render(snapshotView);
            snapshotView.EndSnapshot();
            WaypointCollectionViewModel.ShowWaypoints = showWaypoints;
            return bitmap;
        }

        /// <summary>
        /// Passes straight through to app settings; each unit setter tells the display-settings
        /// listeners (plots and readouts) to redraw in the new units.
        /// </summary>
        public eGPSDisplaySetting GPSDisplaySetting
        {
            get { return AppSettings.GPSDisplaySetting; }
            set
            {
                AppSettings.GPSDisplaySetting = value;
                RaiseDisplaySettingsChanged();
            }
        }

        public eSpeedUnitsSetting SpeedDisplaySetting
        {
            get { return AppSettings.SpeedDisplaySetting; }
            set
            {
                AppSettings.SpeedDisplaySetting = value;
                RaiseDisplaySettingsChanged();
            }
        }

        public eDepthUnitsSetting DepthDisplaySetting
        {
            get { return AppSettings.DepthDisplaySetting; }
            set
            {
                // Raises the same notification that LanguageSetting raises.
                AppSettings.DepthDisplaySetting = value;
                RaisePropertyChanged(ResourceStringLoader.GetString(535854865));
                RaiseDisplaySettingsChanged();
            }
        }

        public Language LanguageSetting
        {
            get { return LanguageManager.GetLanguage(); }
            set
            {
                // Acts only on a real change, so setting the current language again does nothing.
                if (value != LanguageManager.GetLanguage())
                {
                    LanguageManager.SetLanguage(value);
                    RaisePropertyChanged(ResourceStringLoader.GetString(535854865));
                    StringResources.SetCulture(LanguageManager.ToCulture(value));
                    // Created after the culture switch, so the window is built under the new
                    // culture; it gets a bare ViewModelBase as its data context.
                    new LanguageNoticeWindow
                    {
                        DataContext = new ViewModelBase(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    }.ShowDialog();
                }
            }
        }

        private void RaiseDisplaySettingsChanged()
        {
            // Nothing happens when no handler is set; otherwise the handler is invoked with a null
            // sender and fresh SettingChangedEventArgs.
            if (DisplaySettingsChanged != null)
            {
                DisplaySettingsChanged.Invoke(null, new SettingChangedEventArgs());
            }
        }

        public eDistanceUnitsSetting DistanceDisplaySetting
        {
            get
            {
                // Follows the depth units: Feet gives Miles, and any other depth unit gives
                // Kilometres.
                if (DepthDisplaySetting == eDepthUnitsSetting.Feet)
                {
                    return eDistanceUnitsSetting.Miles;
                }
                return eDistanceUnitsSetting.Kilometres;
            }
        }

        /// <summary>
        /// A plain delegate property rather than an event, so assigning it replaces any handler
        /// already held.
        /// </summary>
        public SettingChangedHandler DisplaySettingsChanged
        {
            get { return _displaySettingsChanged; }
            set { _displaySettingsChanged = value; }
        }

        public RelayCommand ShowAbout
        {
            get { return new RelayCommand(CommandCache.Instance.ShowAbout); }
        }

        private void OnBrowseForSonarFile(object parameter)
        {
            BrowseSonarFile(string.Empty);
        }

        private bool CanBrowseForSonarFile(object parameter)
        {
            return !ShowProgress;
        }

        private void OnSaveWaypoints(object parameter)
        {
            SaveWaypointsFile();
        }

        private bool CanSaveWaypoints(object parameter)
        {
            // Saving is offered only when the layer holds at least one waypoint.
            return WaypointCollectionViewModel.Waypoints.Count > 0;
        }

        private void OnBackFromLoadWindow(object parameter)
        {
            ShowSettings = false;
        }

        private bool CanGoBackFromLoadWindow(object parameter)
        {
            // Going back from the load window requires a loaded track.
            return TrackLoaded;
        }

        private void OnShowLoadWindow(object parameter)
        {
            ShowSettings = true;
        }

        private bool CanShowLoadWindow(object parameter)
        {
            return !ShowProgress;
        }

        private void OnCopySnapshot(object parameter)
        {
            CopySnapshotToClipboard();
        }

        private void OnSaveSnapshot(object parameter)
        {
            SaveSnapshotToFile();
        }

        private sealed partial class CommandCache
        {
            /// <summary>
            /// Created once, when the class is first used, and shared by the Reset and ShowAbout
            /// commands.
            /// </summary>
            public static readonly CommandCache Instance = new CommandCache();
        }

        private sealed partial class FileLoadContext
        {
            /// <summary>
            /// Set by LoadSonarFile before the task starts; each load gets its own context, which
            /// carries the workspace and path to LoadTrack and OnTrackLoaded.
            /// </summary>
            public TrackWorkspace Owner;
            public string FilePath;
        }
    }
}
