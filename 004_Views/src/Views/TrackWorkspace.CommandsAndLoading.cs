/*
 * The rest of the workspace: loading a sonar log on a background task and building its view models
 * back on the UI thread, and the commands that need no workspace of their own.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using LorroZo.Core;
using LorroZo.FileHandling.NativeImporters;
using LorroZo.Models;
using LorroZo.ViewModels;
using GalteZo.UserSettings;

namespace Views
{
    public sealed partial class TrackWorkspace
    {
        private sealed partial class CommandCache
        {
            /// <summary>
            /// Puts the loaded track's display back to its default settings.
            /// </summary>
            public void Reset(object parameter)
            {
                TrackWorkspace workspace = TrackWorkspace.Instance;
                if (!workspace.TrackLoaded)
                    return;
                workspace._perFileSettings = null;
                workspace.ApplyPerFileSettings();
            }

            public void ShowAbout(object parameter)
            {
                AssemblyName name = Assembly.GetEntryAssembly().GetName();
                new InfoMessageWindow
                {
                    DataContext = name.Name + " " + name.Version,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            }

            public bool IsSidescanChannel(SonarChannelSettings settings)
            {
                return settings.Channel == eSonarChannel.DportSidescan || settings.Channel == eSonarChannel.DstbdSidescan
                       || settings.Channel == eSonarChannel.SportSidescan;
            }
        }

        private sealed partial class FileLoadContext
        {
            private Track _track;
            private TrackViewModel _trackViewModel;

            /// <summary>
            /// Runs on the thread pool: imports the log with the stored import options and builds the
            /// track's view model (which reads the side-scan rows), reporting progress to the workspace.
            /// </summary>
            public void LoadTrack()
            {
                Application application = Application.Current;
                void report(LorroZo.FileHandling.Utils.file_progress progress)
                {
                    var copy = new LorroZo.FileHandling.Utils.file_progress { task_name = progress.task_name, task_percent = progress.task_percent };
                    if (application != null)
                        application.Dispatcher.BeginInvoke(new Action(() => Owner.UpdateFileLoadProgress(copy)));
                    else
                        Owner.UpdateFileLoadProgress(copy);
                }
                _track = native_sonar_log_importer.import_sonar_log_file(FilePath, AppSettings.ImportOptions, report);
                _trackViewModel = new TrackViewModel(_track, report);
            }

            /// <summary>
            /// Runs on the UI thread when the load has ended: shows the loaded track, or reports why it
            /// failed in the application log.
            /// </summary>
            public void OnTrackLoaded(Task task)
            {
                Owner.ShowProgress = false;
                if (task.IsFaulted)
                {
                    Exception error = task.Exception.GetBaseException();
                    TrackWorkspace.AppendApplicationLog(FilePath + ": " + error.Message);
                    return;
                }
                Owner._track = _track;
                // A log seen before gets the display kept for it; another starts from the defaults.
                Owner._perFileSettings = AppSettings.GetPerFileSettings().FileSettings.FirstOrDefault(s => s.FileName == FilePath.ToLower());
                Owner.TrackViewModel = _trackViewModel;
                Owner.TrackDisplay = new SidescanLayer(_trackViewModel);
                Owner.SonarViewerViewModel = new SonarViewModel(_track, Owner.TrackDisplay);
                Owner.TrackName = FilePath;
                Owner.TrackHasPosition = _track.PrimaryTrack != null && _track.PrimaryTrack.Track_points.Count > 0;
                Owner.TrackLoaded = true;
                Owner.ApplyPerFileSettings();
                Owner.AddToRecentFiles(FilePath, eFileType.SonarLog);
                Owner.ShowSettings = false;
            }
        }
    }
}
