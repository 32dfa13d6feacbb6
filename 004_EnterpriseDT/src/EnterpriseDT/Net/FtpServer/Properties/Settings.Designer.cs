namespace EnterpriseDT.Net.FtpServer.Properties
{
	/// <summary>
	/// A strongly typed settings handling class.
	/// </summary>
	[global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		/// <summary>
		/// Default instance handle.
		/// </summary>
		public static Settings Default
		{
			[global::System.Diagnostics.DebuggerNonUserCode, global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return defaultInstance; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowConnectionMessages
		{
			get { return ((bool)(this["ShowConnectionMessages"])); }
			set { this["ShowConnectionMessages"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool SaveAdminPassword
		{
			get { return ((bool)(this["SaveAdminPassword"])); }
			set { this["SaveAdminPassword"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("Normal"), global::System.Configuration.UserScopedSetting]
		public global::System.Windows.Forms.FormWindowState WindowState
		{
			get { return ((global::System.Windows.Forms.FormWindowState)(this["WindowState"])); }
			set { this["WindowState"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowPasswordCharacters
		{
			get { return ((bool)(this["ShowPasswordCharacters"])); }
			set { this["ShowPasswordCharacters"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.UserScopedSetting]
		public global::EnterpriseDT.Net.Ftp.SecureFTPConnection ConnectionSettings
		{
			get { return ((global::EnterpriseDT.Net.Ftp.SecureFTPConnection)(this["ConnectionSettings"])); }
			set { this["ConnectionSettings"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string ShowAgainTags
		{
			get { return ((string)(this["ShowAgainTags"])); }
			set { this["ShowAgainTags"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string DomainName
		{
			get { return ((string)(this["DomainName"])); }
			set { this["DomainName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("localhost,192.168.0.1,10.0.0.1,172.16.0.1,example.com"), global::System.Configuration.UserScopedSetting]
		public string TestIPFilter
		{
			get { return ((string)(this["TestIPFilter"])); }
			set { this["TestIPFilter"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("True"), global::System.Configuration.UserScopedSetting]
		public bool ActivityViewAutoRefresh
		{
			get { return ((bool)(this["ActivityViewAutoRefresh"])); }
			set { this["ActivityViewAutoRefresh"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string DomainUserFilter
		{
			get { return ((string)(this["DomainUserFilter"])); }
			set { this["DomainUserFilter"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("10000"), global::System.Configuration.UserScopedSetting]
		public decimal DomainUserMaxCount
		{
			get { return ((decimal)(this["DomainUserMaxCount"])); }
			set { this["DomainUserMaxCount"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("ERROR"), global::System.Configuration.UserScopedSetting]
		public string ManagerLoggingLevel
		{
			get { return ((string)(this["ManagerLoggingLevel"])); }
			set { this["ManagerLoggingLevel"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("True"), global::System.Configuration.UserScopedSetting]
		public bool AutoConnect
		{
			get { return ((bool)(this["AutoConnect"])); }
			set { this["AutoConnect"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string RealTimeChartSeries
		{
			get { return ((string)(this["RealTimeChartSeries"])); }
			set { this["RealTimeChartSeries"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("True"), global::System.Configuration.UserScopedSetting]
		public bool AutoUpdateCheck
		{
			get { return ((bool)(this["AutoUpdateCheck"])); }
			set { this["AutoUpdateCheck"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("EnterpriseDT.Net.FtpServer.Manager.View.Overview.OverviewView"), global::System.Configuration.UserScopedSetting]
		public string CurrentView
		{
			get { return ((string)(this["CurrentView"])); }
			set { this["CurrentView"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string RealTimeChartSite
		{
			get { return ((string)(this["RealTimeChartSite"])); }
			set { this["RealTimeChartSite"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("True"), global::System.Configuration.UserScopedSetting]
		public bool SameHomeForAllSites
		{
			get { return ((bool)(this["SameHomeForAllSites"])); }
			set { this["SameHomeForAllSites"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string AddMultiUserSites
		{
			get { return ((string)(this["AddMultiUserSites"])); }
			set { this["AddMultiUserSites"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("True"), global::System.Configuration.UserScopedSetting]
		public bool ShowHelpBrowser
		{
			get { return ((bool)(this["ShowHelpBrowser"])); }
			set { this["ShowHelpBrowser"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowSystemSiteCmdPerms
		{
			get { return ((bool)(this["ShowSystemSiteCmdPerms"])); }
			set { this["ShowSystemSiteCmdPerms"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string OverviewLayout
		{
			get { return ((string)(this["OverviewLayout"])); }
			set { this["OverviewLayout"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Size WindowSize
		{
			get { return ((global::System.Drawing.Size)(this["WindowSize"])); }
			set { this["WindowSize"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Point WindowLocation
		{
			get { return ((global::System.Drawing.Point)(this["WindowLocation"])); }
			set { this["WindowLocation"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowSystemUsers
		{
			get { return ((bool)(this["ShowSystemUsers"])); }
			set { this["ShowSystemUsers"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowSystemFolders
		{
			get { return ((bool)(this["ShowSystemFolders"])); }
			set { this["ShowSystemFolders"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool NotifiedServerReady
		{
			get { return ((bool)(this["NotifiedServerReady"])); }
			set { this["NotifiedServerReady"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool ShowTabHeader
		{
			get { return ((bool)(this["ShowTabHeader"])); }
			set { this["ShowTabHeader"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.UserScopedSetting]
		public global::System.Collections.Specialized.StringCollection PastServerAddresses
		{
			get { return ((global::System.Collections.Specialized.StringCollection)(this["PastServerAddresses"])); }
			set { this["PastServerAddresses"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string RegisterServerName
		{
			get { return ((string)(this["RegisterServerName"])); }
			set { this["RegisterServerName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("1"), global::System.Configuration.UserScopedSetting]
		public decimal RegisterServerPort
		{
			get { return ((decimal)(this["RegisterServerPort"])); }
			set { this["RegisterServerPort"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string RegisterServerUserName
		{
			get { return ((string)(this["RegisterServerUserName"])); }
			set { this["RegisterServerUserName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string RegisterServerProtocol
		{
			get { return ((string)(this["RegisterServerProtocol"])); }
			set { this["RegisterServerProtocol"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string LogFiles
		{
			get { return ((string)(this["LogFiles"])); }
			set { this["LogFiles"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("*"), global::System.Configuration.UserScopedSetting]
		public string UserSelectFilter
		{
			get { return ((string)(this["UserSelectFilter"])); }
			set { this["UserSelectFilter"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string TestDataFile
		{
			get { return ((string)(this["TestDataFile"])); }
			set { this["TestDataFile"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("%HomeBaseFolder%\\%UserName%"), global::System.Configuration.UserScopedSetting]
		public string WinUserHomeTemplate
		{
			get { return ((string)(this["WinUserHomeTemplate"])); }
			set { this["WinUserHomeTemplate"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool DomainAuth
		{
			get { return ((bool)(this["DomainAuth"])); }
			set { this["DomainAuth"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string DomainUserName
		{
			get { return ((string)(this["DomainUserName"])); }
			set { this["DomainUserName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("False"), global::System.Configuration.UserScopedSetting]
		public bool OverviewCustomized
		{
			get { return ((bool)(this["OverviewCustomized"])); }
			set { this["OverviewCustomized"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("Information"), global::System.Configuration.UserScopedSetting]
		public string MessageViewLogLevel
		{
			get { return ((string)(this["MessageViewLogLevel"])); }
			set { this["MessageViewLogLevel"] = value; }
		}

		[global::System.Configuration.ApplicationScopedSettingAttribute(), global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString), global::System.Configuration.DefaultSettingValue("Data Source=|DataDirectory|\\cftp\\server\\src\\Config\\config.sqlite")]
		public string configConnectionStringSqlite
		{
			get { return ((string)(this["configConnectionStringSqlite"])); }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("CFTPSkin"), global::System.Configuration.UserScopedSetting]
		public string SkinName
		{
			get { return ((string)(this["SkinName"])); }
			set { this["SkinName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string NORREMEXConnectUserName
		{
			get { return ((string)(this["NORREMEXConnectUserName"])); }
			set { this["NORREMEXConnectUserName"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue(""), global::System.Configuration.UserScopedSetting]
		public string NORREMEXConnectPassword
		{
			get { return ((string)(this["NORREMEXConnectPassword"])); }
			set { this["NORREMEXConnectPassword"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("connect.vendor.example"), global::System.Configuration.UserScopedSetting]
		public string ActivationHost
		{
			get { return ((string)(this["ActivationHost"])); }
			set { this["ActivationHost"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Point LogWindowLocation
		{
			get { return ((global::System.Drawing.Point)(this["LogWindowLocation"])); }
			set { this["LogWindowLocation"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Size LogWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["LogWindowSize"])); }
			set { this["LogWindowSize"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("Normal"), global::System.Configuration.UserScopedSetting]
		public global::System.Windows.Forms.FormWindowState LogWindowState
		{
			get { return ((global::System.Windows.Forms.FormWindowState)(this["LogWindowState"])); }
			set { this["LogWindowState"] = value; }
		}

		[global::System.Configuration.ApplicationScopedSettingAttribute(), global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString), global::System.Configuration.DefaultSettingValue("Data Source=|DataDirectory|\\cftp\\server\\src\\Config\\config.sd")]
		public string configConnectionString
		{
			get { return ((string)(this["configConnectionString"])); }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Point GuideWindowLocation
		{
			get { return ((global::System.Drawing.Point)(this["GuideWindowLocation"])); }
			set { this["GuideWindowLocation"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("0, 0"), global::System.Configuration.UserScopedSetting]
		public global::System.Drawing.Size GuideWindowSize
		{
			get { return ((global::System.Drawing.Size)(this["GuideWindowSize"])); }
			set { this["GuideWindowSize"] = value; }
		}

		[global::System.Diagnostics.DebuggerNonUserCode, global::System.Configuration.DefaultSettingValue("Normal"), global::System.Configuration.UserScopedSetting]
		public global::System.Windows.Forms.FormWindowState GuideWindowState
		{
			get { return ((global::System.Windows.Forms.FormWindowState)(this["GuideWindowState"])); }
			set { this["GuideWindowState"] = value; }
		}
	}
}
