/*
 * Backs the trial screen: it picks the continue-button caption from the remaining trial days,
 * exposes a buy command, and launches a licence activation program stored beside the running
 * executable. Activation keeps the view model and the started process together in a small context
 * object. That object's handler is attached to the process's Exited event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Views;

internal sealed partial class TrialViewModel : ViewModelBase
{
    private int daysLeft;

    public TrialViewModel()
    {
    }

    public ICommand BuyLorroZoCommand
    {
        get
        {
            // The Action is created once and cached in a static field shared by every instance;
            // only the RelayCommand wrapper is new on each read.
            return new RelayCommand(TrialViewModel.CommandCache.BuyCommandAction ?? (TrialViewModel.CommandCache.BuyCommandAction = new Action<object>(TrialViewModel.CommandCache.Instance.ExecuteBuy)));
        }
    }

    public ICommand ActivateLicenseCommand
    {
        get
        {
            return new RelayCommand(new Action<object>(this.ActivateLicense));
        }
    }

    public int DaysLeft
    {
        get
        {
            return this.daysLeft;
        }
        set
        {
            this.daysLeft = value;
        }
    }

    public string ContinueButtonText
    {
        get
        {
            // Zero or negative days select the second text. For example, DaysLeft 3 gives
            // LocalizedText80 and DaysLeft 0 gives LocalizedText81.
            if (this.DaysLeft > 0)
            {
                return StringResources.LocalizedText80();
            }
            return StringResources.LocalizedText81();
        }
    }

    private void ActivateLicense()
    {
        TrialViewModel.LicenseActivationContext context = new TrialViewModel.LicenseActivationContext();
        context.Owner = this;
        // The file name is resolved against the entry assembly's folder, not the working
        // directory. EnableRaisingEvents must be true or Exited is never raised.
        context.ActivationProcess = new Process
        {
            StartInfo = 
            {
                FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ResourceStringLoader.GetString(535841630))
            },
            EnableRaisingEvents = true
        };
        context.ActivationProcess.Exited += context.OnActivationProcessExited;
        // If the program cannot be started, Start throws and nothing here catches the exception.
        context.ActivationProcess.Start();
    }

    /// <summary>
    /// This overload matches Action&lt;object&gt; so RelayCommand can call it; the command
    /// parameter is ignored.
    /// </summary>
    private void ActivateLicense(object _)
    {
        this.ActivateLicense();
    }

    [DebuggerHidden]
    private void RaisePropertiesChanged()
    {
        base.NotifyPropertyChanged();
    }

    [Serializable]
    private sealed partial class CommandCache
    {
        public CommandCache()
        {
        }

        public static readonly TrialViewModel.CommandCache Instance = new TrialViewModel.CommandCache();

        public static Action<object> BuyCommandAction;

        public void ExecuteBuy(object parameter)
        {
            ProcessEx.OpenUrl(LorroZo.Resources.STR_UpgradeURL);
        }
    }

    private sealed partial class LicenseActivationContext
    {
        public LicenseActivationContext()
        {
        }

        public TrialViewModel Owner;

        public Process ActivationProcess;

        /// <summary>
        /// Runs on a pool thread when the activation program ends: asks the licence service to activate,
        /// then refreshes the trial screen's bindings.
        /// </summary>
        public void OnActivationProcessExited(object sender, EventArgs e)
        {
            LicenseService.Instance().Activate();
            Owner.DaysLeft = (int)LicenseService.DaysRemaining();
            Owner.RaisePropertiesChanged();
        }
    }
}
