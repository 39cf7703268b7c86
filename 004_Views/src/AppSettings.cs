/*
 * Static front for the persisted user settings held by Settings.GetInstance(). Every setter writes
 * its value and saves at once, so each change is persisted on its own. The getters for recent
 * files, recent folders, per-file settings and import options never return null: a missing value
 * is created empty, stored and saved before it is returned. UpgradeIfRequired runs the settings
 * upgrade once and clears the flag so later starts skip it.
 */
using LorroZo.Core.Geo;
using LorroZo.Models.Sonar;
using GalteZo.Properties;
using GalteZo.UserSettings;
using Views;

internal sealed class AppSettings
{
  #region user input options


  /// <summary>
  /// Reads straight from the settings instance with no local copy, so a value set elsewhere is seen
  /// at once.
  /// </summary>
  public static Language GetLanguage()
  {
    return Settings.GetInstance().Language;
  }

  public static void SetLanguage(Language value)
  {
    Settings.GetInstance().Language = value;
    Settings.GetInstance().Save();
  }

  public static eTemperatureUnitsSetting GetTemperatureUnits()
  {
    return Settings.GetInstance().TemperatureUnitsSetting;
  }

  public static void SetTemperatureUnits(eTemperatureUnitsSetting value)
  {
    Settings.GetInstance().TemperatureUnitsSetting = value;
    Settings.GetInstance().Save();
  }

  public static ApplicationWindowState GetWindowState()
  {
    return Settings.GetInstance().WindowState;
  }

  public static void SetWindowState(ApplicationWindowState value)
  {
    Settings.GetInstance().WindowState = value;
    Settings.GetInstance().Save();
  }

  public static RecentFileList GetRecentSonarLogFiles()
  {
    RecentFileList returned = Settings.GetInstance().RecentSonarLogFiles;
    // The new list is the stored instance, so items a caller adds to it end up in the settings on
    // the next save.
    if (returned == null)
    {
      returned = new RecentFileList();
      Settings.GetInstance().RecentSonarLogFiles = returned;
      Settings.GetInstance().Save();
    }
    return returned;
  }

  public static void SetRecentSonarLogFiles(RecentFileList value)
  {
    Settings.GetInstance().RecentSonarLogFiles = value;
    Settings.GetInstance().Save();
  }

  public static RecentFileList GetRecentFolders()
  {
    RecentFileList returned = Settings.GetInstance().RecentFolders;
    if (returned == null)
    {
      returned = new RecentFileList();
      Settings.GetInstance().RecentFolders = returned;
      Settings.GetInstance().Save();
    }
    return returned;
  }

  public static void SetRecentFolders(RecentFileList value)
  {
    Settings.GetInstance().RecentFolders = value;
    Settings.GetInstance().Save();
  }

  public static PerFileSettingsCollection GetPerFileSettings()
  {
    PerFileSettingsCollection returned = Settings.GetInstance().PerFileSettings;
    if (returned == null)
    {
      returned = new PerFileSettingsCollection();
      Settings.GetInstance().PerFileSettings = returned;
      Settings.GetInstance().Save();
    }
    return returned;
  }

  public static void SetPerFileSettings(PerFileSettingsCollection value)
  {
    Settings.GetInstance().PerFileSettings = value;
    Settings.GetInstance().Save();
  }

  /// <summary>
  /// Same lazy creation as the list getters; the setter saves at once.
  /// </summary>
  public static sonar_log_import_options ImportOptions
  {
    get
    {
      sonar_log_import_options returned = Settings.GetInstance().ImportOptions;
      if (returned == null)
      {
        returned = new sonar_log_import_options();
        Settings.GetInstance().ImportOptions = returned;
        Settings.GetInstance().Save();
      }
      return returned;
    }

    set
    {
      Settings.GetInstance().ImportOptions = value;
      Settings.GetInstance().Save();
    }
  }

  /// <summary>
  /// Upgrade runs before the flag is cleared, and SetUpgradeRequired saves, so the cleared flag is
  /// persisted together with the upgraded values.
  /// </summary>
  public static void UpgradeIfRequired()
  {
    if (IsUpgradeRequired() == true)
    {
      Settings.GetInstance().Upgrade();
      SetUpgradeRequired(false);
    }
  }

  public static bool IsUpgradeRequired()
  {
    return Settings.GetInstance().UpgradeRequired;
  }

  public static void SetUpgradeRequired(bool value)
  {
    Settings.GetInstance().UpgradeRequired = value;
    Settings.GetInstance().Save();
  }

  public static eGPSDisplaySetting GPSDisplaySetting
  {
    get
    {
      return Settings.GetInstance().GPSDisplaySetting;
    }
    set
    {
      Settings.GetInstance().GPSDisplaySetting = value;
      Settings.GetInstance().Save();
    }
  }

  public static eDepthUnitsSetting DepthDisplaySetting
  {
    get
    {
      return Settings.GetInstance().DepthDisplaySetting;
    }
    set
    {
      Settings.GetInstance().DepthDisplaySetting = value;
      Settings.GetInstance().Save();
    }
  }

  public static eSpeedUnitsSetting SpeedDisplaySetting
  {
    get
    {
      return Settings.GetInstance().SpeedDisplaySetting;
    }
    set
    {
      Settings.GetInstance().SpeedDisplaySetting = value;
      Settings.GetInstance().Save();
    }
  }


  #endregion
}
