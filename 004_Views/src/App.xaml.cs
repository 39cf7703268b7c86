/*
 * The program. At start it upgrades the stored settings, sets the interface language and checks the
 * licence: while the licence service says the program is not activated, the trial screen shows, and
 * the program goes on to the main window only when the user continues with trial days left or after
 * activating. Then the helper beside the program may start a follow-up, which ends this run. At exit
 * the loaded track's settings are kept.
 */
using System.Windows;
using Views;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        AppSettings.UpgradeIfRequired();
        StringResources.SetCulture(LanguageManager.ToCulture(LanguageManager.GetLanguage()));

        if (!LicenseService.Instance().IsActivated)
        {
            var trial = new TrialViewModel { DaysLeft = (int)LicenseService.DaysRemaining() };
            bool? continued = new DialogWindow { DataContext = trial }.ShowDialog();
            if (continued != true || (!LicenseService.Instance().IsActivated && trial.DaysLeft <= 0))
            {
                Shutdown();
                return;
            }
        }

        if (ExternalLauncher.LaunchInstaller())
        {
            Shutdown();
            return;
        }

        MainWindow = new MainWindow();
        MainWindow.Closed += (sender, args) => Shutdown();
        MainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        TrackWorkspace.Instance.CaptureTrackSettings();
        base.OnExit(e);
    }
}
