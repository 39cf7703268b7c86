using GalteZo.UserSettings;

namespace GalteZo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings GetInstance() {
            return defaultInstance;
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public RecentFileList RecentSonarLogFiles {
            get {
                return ((RecentFileList)(this["RecentSonarLogFiles"]));
            }
            set {
                this["RecentSonarLogFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public RecentFileList RecentFolders {
            get {
                return ((RecentFileList)(this["RecentFolders"]));
            }
            set {
                this["RecentFolders"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public LorroZo.Models.Sonar.sonar_log_import_options ImportOptions {
            get {
                return ((LorroZo.Models.Sonar.sonar_log_import_options)(this["ImportOptions"]));
            }
            set {
                this["ImportOptions"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public PerFileSettingsCollection PerFileSettings
        {
            get
            {
                return ((PerFileSettingsCollection)(this["PerFileSettings"]));
            }
            set
            {
                this["PerFileSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DegreesMinutesDecimal")]
        public LorroZo.Core.Geo.eGPSDisplaySetting GPSDisplaySetting
        {
            get
            {
                return ((LorroZo.Core.Geo.eGPSDisplaySetting)(this["GPSDisplaySetting"]));
            }
            set
            {
                this["GPSDisplaySetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        public LorroZo.Core.Geo.eDepthUnitsSetting DepthDisplaySetting {
            get {
                return ((LorroZo.Core.Geo.eDepthUnitsSetting)(this["DepthDisplaySetting"]));
            }
            set {
                this["DepthDisplaySetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Knots")]
        public LorroZo.Core.Geo.eSpeedUnitsSetting SpeedDisplaySetting {
            get {
                return ((LorroZo.Core.Geo.eSpeedUnitsSetting)(this["SpeedDisplaySetting"]));
            }
            set {
                this["SpeedDisplaySetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ApplicationWindowState WindowState {
            get {
                return ((ApplicationWindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Centigrade")]
        public LorroZo.Core.Geo.eTemperatureUnitsSetting TemperatureUnitsSetting {
            get {
                return ((LorroZo.Core.Geo.eTemperatureUnitsSetting)(this["TemperatureUnitsSetting"]));
            }
            set {
                this["TemperatureUnitsSetting"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public global::Views.Language Language {
            get {
                return ((global::Views.Language)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }
    }
}
