namespace GarvoNia.Common.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("840001")]
        public string NVBASESerial {
            get {
                return ((string)(this["NVBASESerial"]));
            }
            set {
                this["NVBASESerial"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("850001")]
        public string RTD100Serial {
            get {
                return ((string)(this["RTD100Serial"]));
            }
            set {
                this["RTD100Serial"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("860001")]
        public string _10KPSISerial {
            get {
                return ((string)(this["_10KPSISerial"]));
            }
            set {
                this["_10KPSISerial"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("R06001.00")]
        public string NVBASEFirmwareVersion {
            get {
                return ((string)(this["NVBASEFirmwareVersion"]));
            }
            set {
                this["NVBASEFirmwareVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("R07001.00")]
        public string _10KPSIFirmwareVersion {
            get {
                return ((string)(this["_10KPSIFirmwareVersion"]));
            }
            set {
                this["_10KPSIFirmwareVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("R08001.00")]
        public string RTDFirmwareVersion {
            get {
                return ((string)(this["RTDFirmwareVersion"]));
            }
            set {
                this["RTDFirmwareVersion"] = value;
            }
        }
    }
}
