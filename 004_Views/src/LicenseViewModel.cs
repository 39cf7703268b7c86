/*
 * Exposes licence state and licence commands to the view. Each property reads LicenseService when
 * asked, and each command getter builds a new RelayCommand. The parameterless ActivateLicense
 * raises change notices so that bindings read the state again. The activate command starts an
 * executable next to the application and activates when that process exits. The deactivate command
 * calls LicenseService.Deactivate over five passes, then refreshes the bindings.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

internal sealed class LicenseViewModel : ViewModelBase
{
	public bool IsLicensed
	{
		get
		{
			return LicenseService.Instance().IsActivated;
		}
	}

	public bool IsTrial
	{
		get { return !IsLicensed; }
	}

	/// <summary>
	/// Current assembly version.
	/// </summary>
	public string VersionString
	{
		get
		{
			return
				string.Format(ResourceStringLoader.GetString(535841332),
					Assembly.GetEntryAssembly().GetName().Version);
		}
	}

	public string LicenseString
	{
		get
		{
			// Without activation, a fixed resource string is shown instead of the key.
			if (!LicenseService.Instance().IsActivated) return ResourceStringLoader.GetString(535841686);
			return LicenseService.Instance().License;
		}
	}

	/// <summary>
	/// Copy license content to clipboard
	/// </summary>
	public ICommand CopyLicenseKey
	{
		get
		{
			// Enabled only while activated; the parameter is ignored.
			return new RelayCommand(CopyLicense,
				times => LicenseService.Instance().IsActivated);
		}
	}

	private void CopyLicense()
	{
		if (LicenseService.Instance().IsActivated)
		{
			// Clipboard.SetText can throw when another process holds the clipboard, and any such
			// failure is dropped without effect.
			try
			{
				Clipboard.SetText(LicenseString);
			}
			catch (Exception)
			{
			}
		}
	}

	public ICommand BuyLorroZoCommand
	{
		get { return new RelayCommand(_ => ProcessEx.OpenUrl(LorroZo.Resources.STR_UpgradeURL)); }
	}

	public ICommand ActivateLicenseCommand
	{
		get { return new RelayCommand(ActivateLicense); }
	}

	public ICommand DeactivateLicenseCommand
	{
		get { return new RelayCommand(Deactivate, b => LicenseService.Instance().IsActivated); }
	}

	private void ActivateLicense()
	{
		// Raises four property names from resources so that the bound licence properties are read
		// again.
		RaisePropertyChanged(ResourceStringLoader.GetString(535841666));
		RaisePropertyChanged(ResourceStringLoader.GetString(535841412));
		RaisePropertyChanged(ResourceStringLoader.GetString(535841715));
		RaisePropertyChanged(ResourceStringLoader.GetString(535841711));
	}

	public int DaysLeft
	{
		// The cast drops any fraction, so 2.9 days would show as 2.
		get { return (int)LicenseService.DaysRemaining(); }
	}

	private void Deactivate()
	{
		// The file sits in the entry assembly's folder. EnableRaisingEvents is needed for Exited
		// to fire.
		var proc = new System.Diagnostics.Process
		{
			StartInfo =
			{
				FileName = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
					ResourceStringLoader.GetString(535841630))
			},
			EnableRaisingEvents = true
		};
		proc.Exited += ProcessExited;
		proc.Start();
	}

	private void CopyLicense(object sender)
	{
		CopyLicense();
	}

	private void ActivateLicense(object obj)
	{
		Deactivate();
	}

	private void Deactivate(object obj)
	{
		// All five passes run whether or not a call succeeds, with a 150 ms pause after each call
		// that throws.
		for (var i = 0; i < 5; i++)
		{
			try
			{
				LicenseService.Instance().Deactivate();
			}
			catch (Exception)
			{
				System.Threading.Thread.Sleep(150);
			}
		}
		ActivateLicense();
	}

	private void ProcessExited(object sender, EventArgs e)
	{
		// Runs when the started process ends, then refreshes the licence bindings.
		LicenseService.Instance().Activate();
		ActivateLicense();
	}
}
