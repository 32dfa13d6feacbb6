namespace EnterpriseDT.Net.FtpServer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=|DataDirectory|\\cftp\\server\\src\\config\\config.sdf")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        public string configConnectionString1 {
            get {
                return ((string)(this["configConnectionString1"]));
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowConnectionMessages {
            get {
                return ((bool)(this["ShowConnectionMessages"]));
            }
            set {
                this["ShowConnectionMessages"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SaveAdminPassword {
            get {
                return ((bool)(this["SaveAdminPassword"]));
            }
            set {
                this["SaveAdminPassword"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState WindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NewUserShowCharacters {
            get {
                return ((bool)(this["NewUserShowCharacters"]));
            }
            set {
                this["NewUserShowCharacters"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("EnterpriseDT.Net.FtpServer.Manager.View.Configuration.SiteManView")]
        public string CurrentView {
            get {
                return ((string)(this["CurrentView"]));
            }
            set {
                this["CurrentView"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::EnterpriseDT.Net.Ftp.SecureFTPConnection ConnectionSettings {
            get {
                return ((global::EnterpriseDT.Net.Ftp.SecureFTPConnection)(this["ConnectionSettings"]));
            }
            set {
                this["ConnectionSettings"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("body {\r\n  margin:0px;\r\n}\r\ndiv {\r\n  font-family: sans-serif;\r\n  font-size: 11;\r\n}" +
            "\r\ndiv.heading {\r\n  background-color: #e0e0e0;\r\n  font-weight:bold;\r\n}\r\ndiv.description {\r" +
            "\n}\r\np {\r\n  margin: 3 0 3 0;\r\n}")]
        public string HelpTipStyle {
            get {
                return ((string)(this["HelpTipStyle"]));
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ShowAgainTags {
            get {
                return ((string)(this["ShowAgainTags"]));
            }
            set {
                this["ShowAgainTags"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DomainName {
            get {
                return ((string)(this["DomainName"]));
            }
            set {
                this["DomainName"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost,192.168.0.1,10.0.0.1,172.16.0.1,example.com")]
        public string TestIPFilter {
            get {
                return ((string)(this["TestIPFilter"]));
            }
            set {
                this["TestIPFilter"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SmtpPasswordShowChars {
            get {
                return ((bool)(this["SmtpPasswordShowChars"]));
            }
            set {
                this["SmtpPasswordShowChars"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ActivityViewAutoRefresh {
            get {
                return ((bool)(this["ActivityViewAutoRefresh"]));
            }
            set {
                this["ActivityViewAutoRefresh"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=|DataDirectory|\\cftp\\server\\src\\config\\config.sdf")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        public string configConnectionString {
            get {
                return ((string)(this["configConnectionString"]));
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public string DomainUserFilter {
            get {
                return ((string)(this["DomainUserFilter"]));
            }
            set {
                this["DomainUserFilter"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public decimal DomainUserMaxCount {
            get {
                return ((decimal)(this["DomainUserMaxCount"]));
            }
            set {
                this["DomainUserMaxCount"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ERROR")]
        public string ManagerLoggingLevel {
            get {
                return ((string)(this["ManagerLoggingLevel"]));
            }
            set {
                this["ManagerLoggingLevel"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoConnect {
            get {
                return ((bool)(this["AutoConnect"]));
            }
            set {
                this["AutoConnect"] = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoUpdateCheck {
            get {
                return ((bool)(this["AutoUpdateCheck"]));
            }
            set {
                this["AutoUpdateCheck"] = value;
            }
        }
    }
}
