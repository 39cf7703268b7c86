/*
 * Exposes the sonar log import options held in AppSettings for editing, converting between stored
 * values and display units. Most setters write into the shared options object and then hand it
 * back to AppSettings through SaveOptions. Transducer offsets are stored as signed centimetres
 * whose sign carries fore/aft and port/starboard, while the view edits the magnitude in depth
 * display units and the direction as a separate enum. A change to the workspace's ImportOptions
 * re-raises the unit-dependent properties.
 */
using LorroZo.FileHandling;

public sealed class SonarImportOptionsViewModel : ObservableBase
{
	private readonly LorroZo.Models.Sonar.sonar_log_import_options importOptions;

	private readonly Views.TrackWorkspace workspace;

	public LorroZo.Models.Sonar.sonar_log_import_options Model => importOptions;

	public SonarImportOptionsViewModel(Views.TrackWorkspace workspace)
	{
		importOptions = AppSettings.ImportOptions;
		this.workspace = workspace;
		// Directions follow the sign of the stored offsets, with zero counting as Fore and
		// Starboard. Because these assignments go through the setters, the offsets are rewritten
		// unchanged and the options are saved.
		TransducerForwardAft = ((importOptions.TransducerForeAftCM < 0f) ? LorroZo.Models.eForwardAft.Aft : LorroZo.Models.eForwardAft.Forward);
		TransducerPortStarboard = ((importOptions.TransducerPortStarboardCM < 0f) ? LorroZo.Models.ePortStarboard.Port : LorroZo.Models.ePortStarboard.Starboard);
		workspace.PropertyChanged += OnWorkspacePropertyChanged;
	}

	private void OnWorkspacePropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		// When the workspace's import options change, the offsets and the unit suffix are
		// announced again so that bindings re-read them.
		if (e.PropertyName == "ImportOptions")
		{
			RaisePropertyChanged("TransducerForeAftUnits");
			RaisePropertyChanged("TransducerPortStarboardUnits");
			RaisePropertyChanged("UnitsString");
		}
	}

	private void SaveOptions()
	{
		// Assigns the edited options object back to AppSettings.ImportOptions.
		AppSettings.ImportOptions = Model;
	}

	/// <summary>
	/// True only when headings come from the heading log file. Setting false selects
	/// Heading, and any other source also reads as false.
	/// </summary>
	public bool UseHeadings
	{
		get
		{
			return importOptions.HeadingSource == LorroZo.Models.eHeadingsSource.LogFile;
		}
		set
		{
			if (value)
			{
				importOptions.HeadingSource = LorroZo.Models.eHeadingsSource.LogFile;
			}
			else
			{
				importOptions.HeadingSource = LorroZo.Models.eHeadingsSource.Heading;
			}
			SaveOptions();
		}
	}

	public LorroZo.Models.eHeadingsSource HeadingSource
	{
		get
		{
			return importOptions.HeadingSource;
		}
		set
		{
			importOptions.HeadingSource = value;
			SaveOptions();
		}
	}

	public string HeadingLogFileName
	{
		get
		{
			return importOptions.HeadingLogFileName;
		}
		set
		{
			importOptions.HeadingLogFileName = value;
			SaveOptions();
			RaisePropertyChanged("HeadingLogFileName");
		}
	}

	public LorroZo.Models.eWaterType WaterType
	{
		get
		{
			return importOptions.WaterType;
		}
		set
		{
			importOptions.WaterType = value;
			SaveOptions();
		}
	}

	/// <summary>
	/// Temperature units live in AppSettings rather than in the import options. Changing them
	/// re-raises WaterTemperature so the stored Celsius value is shown converted again.
	/// </summary>
	public LorroZo.Core.Geo.eTemperatureUnitsSetting TemperatureUnits
	{
		get
		{
			return AppSettings.GetTemperatureUnits();
		}
		set
		{
			AppSettings.SetTemperatureUnits(value);
			RaisePropertyChanged("WaterTemperature");
			RaisePropertyChanged("UnitsString");
		}
	}

	/// <summary>
	/// The value is stored as Celsius in a float. The getter converts it to the current units, and
	/// the setter converts back before saving.
	/// </summary>
	public double WaterTemperature
	{
		get
		{
			return LorroZo.Core.Utils.UnitsFormatter.temperature_c_to_temperature_in_units((double)importOptions.WaterTempC, TemperatureUnits);
		}
		set
		{
			importOptions.WaterTempC = (float)LorroZo.Core.Utils.UnitsFormatter.temperature_in_units_to_temperature_c(value, TemperatureUnits);
			SaveOptions();
		}
	}

	public string UnitsString => LorroZo.Core.Utils.UnitsFormatter.short_depth_suffix(Views.TrackWorkspace.Instance.DepthDisplaySetting);

	/// <summary>
	/// Shown as a positive distance in depth display units. The setter drops any typed sign and
	/// reapplies the current direction: with Aft selected and metres shown, an entry of 1.5 or -1.5
	/// is stored as -150 cm.
	/// </summary>
	public double TransducerForeAftUnits
	{
		get
		{
			return global::System.Math.Abs(LorroZo.Core.Utils.UnitsFormatter.depth_in_unit((double)importOptions.TransducerForeAftCM, Views.TrackWorkspace.Instance.DepthDisplaySetting));
		}
		set
		{
			double depthCm = global::System.Math.Abs(LorroZo.Core.Utils.UnitsFormatter.depth_in_units_to_depth_cm(value, Views.TrackWorkspace.Instance.DepthDisplaySetting));
			if (TransducerForwardAft == LorroZo.Models.eForwardAft.Aft)
			{
				depthCm *= -1.0;
			}
			importOptions.TransducerForeAftCM = (float)depthCm;
			SaveOptions();
		}
	}

	public double TransducerPortStarboardUnits
	{
		get
		{
			return global::System.Math.Abs(LorroZo.Core.Utils.UnitsFormatter.depth_in_unit((double)importOptions.TransducerPortStarboardCM, Views.TrackWorkspace.Instance.DepthDisplaySetting));
		}
		set
		{
			double depthCm = global::System.Math.Abs(LorroZo.Core.Utils.UnitsFormatter.depth_in_units_to_depth_cm(value, Views.TrackWorkspace.Instance.DepthDisplaySetting));
			if (TransducerPortStarboard == LorroZo.Models.ePortStarboard.Port)
			{
				depthCm *= -1.0;
			}
			importOptions.TransducerPortStarboardCM = (float)depthCm;
			SaveOptions();
		}
	}

	public LorroZo.Models.eForwardAft TransducerForwardAft
	{
		get
		{
			if (!(importOptions.TransducerForeAftCM < 0f))
			{
				return LorroZo.Models.eForwardAft.Forward;
			}
			return LorroZo.Models.eForwardAft.Aft;
		}
		// Keeps the magnitude and only flips the sign, so a zero offset stays zero whichever
		// direction is chosen and still reads back as Fore.
		set
		{
			float magnitude = global::System.Math.Abs(importOptions.TransducerForeAftCM);
			if (value == LorroZo.Models.eForwardAft.Aft)
			{
				importOptions.TransducerForeAftCM = magnitude * -1f;
				SaveOptions();
			}
			else
			{
				importOptions.TransducerForeAftCM = magnitude;
				SaveOptions();
			}
		}
	}

	public LorroZo.Models.ePortStarboard TransducerPortStarboard
	{
		get
		{
			if (!(importOptions.TransducerPortStarboardCM < 0f))
			{
				return LorroZo.Models.ePortStarboard.Starboard;
			}
			return LorroZo.Models.ePortStarboard.Port;
		}
		set
		{
			float magnitude = global::System.Math.Abs(importOptions.TransducerPortStarboardCM);
			if (value == LorroZo.Models.ePortStarboard.Port)
			{
				importOptions.TransducerPortStarboardCM = magnitude * -1f;
				SaveOptions();
			}
			else
			{
				importOptions.TransducerPortStarboardCM = magnitude;
				SaveOptions();
			}
		}
	}

	public RelayCommand ReimportCurrentFile
	{
		get
		{
			return new RelayCommand(Reimport);
		}
	}

	public RelayCommand BrowseForHeadingsFile
	{
		get
		{
			return new RelayCommand(BrowseForHeadings);
		}
	}

	/// <summary>
	/// Allows a single .log file to be selected. Cancelling changes nothing, and a chosen file is
	/// set through HeadingLogFileName, which saves and notifies.
	/// </summary>
	private void BrowseHeadingsFile()
	{
		global::Microsoft.Win32.OpenFileDialog dialog = new global::Microsoft.Win32.OpenFileDialog
		{
			Filter = "Heading Log files (*.log)|*.log",
			Multiselect = false
		};
		if (dialog.ShowDialog() == true)
		{
			HeadingLogFileName = dialog.FileName;
		}
	}

	/// <summary>
	/// Reloads the workspace's last track file; the command parameter is not used.
	/// </summary>
	private void Reimport(object parameter)
	{
		workspace.LoadLastTrackFile();
	}

	private void BrowseForHeadings(object parameter)
	{
		BrowseHeadingsFile();
	}
}
