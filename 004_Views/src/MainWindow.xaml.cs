/*
 * Runs a helper executable from the application directory and waits for it to finish. On an
 * accepted exit code, a modal dialog asks the user whether to continue. If the user confirms, the
 * same executable is started again with other arguments, without waiting. LaunchInstaller returns
 * true only when that follow-up was started. It returns false if the file is missing, the exit
 * code is not accepted or the dialog is declined.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Runtime;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;


internal sealed class ExternalLauncher {
    
    public ExternalLauncher() {
    }
    
    public static bool LaunchInstaller() {
        System.Diagnostics.Process process;
        string text1 = (AppDomain.CurrentDomain.BaseDirectory 
                    + ResourceStringLoader.GetString(535841462));
        // A missing file returns false before any process or dialog is created.
        if ((System.IO.File.Exists(text1) == false)) {
            return false;
        }
        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
        processStartInfo.FileName = text1;
        processStartInfo.Arguments = ResourceStringLoader.GetString(535841449);
        processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        process = new System.Diagnostics.Process();
        process.StartInfo = processStartInfo;
        process.Start();
        process.WaitForExit();
        // The exit code is read as unsigned, so the second accepted value matches a negative
        // signed exit code.
        uint num1 = ((uint)(process.ExitCode));
        process.Dispose();
        if ((num1 == 0) 
                    || (num1 == 3758096417)) {
            if ((ShowStartupDialog() == true)) {
                StartFollowUp();
                return true;
            }
        }
        return false;
    }
    
    private static bool ShowStartupDialog() {
        ViewModelBase dataContext = new ViewModelBase();
        System.Windows.Window childWindow = new Views.StartupDialogWindow();
        childWindow.DataContext = dataContext;
        childWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        return childWindow.ShowDialog().Value;
    }

    private static void StartFollowUp() {
        System.Diagnostics.Process process;
        string text1 = (AppDomain.CurrentDomain.BaseDirectory 
                    + ResourceStringLoader.GetString(535841462));
        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
        processStartInfo.FileName = text1;
        processStartInfo.Arguments = ResourceStringLoader.GetString(535841350);
        processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        process = new System.Diagnostics.Process();
        process.StartInfo = processStartInfo;
        // The follow-up process is not waited for, so the call returns as soon as it starts.
        process.Start();
        process.Dispose();
    }
}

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
