using System.Windows;
using System.Windows.Threading;

/// <summary>
/// The main window, on the workspace: the map and the sonar channels side by side (inside the snapshot
/// view), the load panel over them, the tools above and the status below. The workspace announces its
/// changes under names the bindings cannot follow, so any change refreshes the parts that show its
/// state. The window's place and size are kept between runs.
/// </summary>
public sealed partial class MainWindow : Window, IMainWindow
{
    private bool _refreshQueued;
    private bool _licenceChanged;

    public MainWindow()
    {
        InitializeComponent();
        DataContext = Views.TrackWorkspace.Instance;
        LicenseViewModel licence = new LicenseViewModel();
        LicencePanel.DataContext = licence;
        Views.TrackWorkspace.Instance.PropertyChanged += (sender, e) => QueueRefresh();
        licence.PropertyChanged += (sender, e) =>
        {
            _licenceChanged = true;
            QueueRefresh();
        };
        GalteZo.UserSettings.ApplicationWindowState state = AppSettings.GetWindowState();
        if (state != null)
        {
            Left = state.X;
            Top = state.Y;
            Width = state.Width;
            Height = state.Height;
            WindowState = state.WindowState;
        }
        Closing += (sender, e) => AppSettings.SetWindowState(new GalteZo.UserSettings.ApplicationWindowState
        {
            X = RestoreBounds.Left,
            Y = RestoreBounds.Top,
            Width = RestoreBounds.Width,
            Height = RestoreBounds.Height,
            WindowState = WindowState
        });
        Refresh();
    }

    public SnapshotView SnapshotView => Snapshot;

    private void QueueRefresh()
    {
        if (_refreshQueued)
            return;
        _refreshQueued = true;
        Dispatcher.BeginInvoke(new System.Action(Refresh), DispatcherPriority.Background);
    }

    private void Refresh()
    {
        _refreshQueued = false;
        Views.TrackWorkspace workspace = Views.TrackWorkspace.Instance;
        MapHost.Content = workspace.TrackDisplay?.VisualProvider;
        MapHost.Visibility = workspace.ShowMap ? Visibility.Visible : Visibility.Collapsed;
        SonarHost.Visibility = workspace.ShowSonar ? Visibility.Visible : Visibility.Collapsed;
        object channels = workspace.SonarViewerViewModel?.SonarChannelList;
        if (Channels.DataContext != channels)
        {
            Channels.DataContext = channels;
            ChannelList.DataContext = channels;
            Playback.DataContext = workspace.SonarViewerViewModel;
        }
        LoadPanel.Visibility = workspace.ShowSettings ? Visibility.Visible : Visibility.Collapsed;
        Progress.Visibility = workspace.ShowProgress ? Visibility.Visible : Visibility.Collapsed;
        ProgressTask.Text = workspace.FileLoadProgressTaskName;
        ProgressBar.Value = workspace.FileLoadProgressTaskPercent;
        MouseLatitude.Text = workspace.MouseLatitudeString;
        MouseLongitude.Text = workspace.MouseLongitudeString;
        TrackNameText.Text = workspace.TrackName;
        ApplicationLog.Text = workspace.ApplicationLog;
        if (_licenceChanged)
        {
            // The licence panel's bindings read the licence state again.
            _licenceChanged = false;
            object licence = LicencePanel.DataContext;
            LicencePanel.DataContext = null;
            LicencePanel.DataContext = licence;
        }
    }
}
