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
        string helperPath = (AppDomain.CurrentDomain.BaseDirectory 
                    + ResourceStringLoader.GetString(535841462));
        // A missing file returns false before any process or dialog is created.
        if ((System.IO.File.Exists(helperPath) == false)) {
            return false;
        }
        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
        processStartInfo.FileName = helperPath;
        processStartInfo.Arguments = ResourceStringLoader.GetString(535841449);
        processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        process = new System.Diagnostics.Process();
        process.StartInfo = processStartInfo;
        process.Start();
        process.WaitForExit();
        // The exit code is read as unsigned, so the second accepted value matches a negative
        // signed exit code.
        uint exitCode = ((uint)(process.ExitCode));
        process.Dispose();
        if ((exitCode == 0) 
                    || (exitCode == 3758096417)) {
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
        string helperPath = (AppDomain.CurrentDomain.BaseDirectory 
                    + ResourceStringLoader.GetString(535841462));
        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
        processStartInfo.FileName = helperPath;
        processStartInfo.Arguments = ResourceStringLoader.GetString(535841350);
        processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
        process = new System.Diagnostics.Process();
        process.StartInfo = processStartInfo;
        // The follow-up process is not waited for, so the call returns as soon as it starts.
        process.Start();
        process.Dispose();
    }
}
