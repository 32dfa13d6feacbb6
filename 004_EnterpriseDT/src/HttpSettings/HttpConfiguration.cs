using System;
using System.Collections.Generic;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Config;
using System.IO;
using System.Net.Sockets;
using ServerCore;
using Users;

namespace HttpSettings
{
	/// <summary>
	/// HTTP and HTTPS settings for one site, read from the site's configuration row; most members
	/// read straight through to ServerSettings.
	/// </summary>
	class HttpConfiguration: FtpConfiguration.SiteConfigBase
	{
		Logger log;
		
		internal HttpConfiguration (ConfigDataSet.SiteRow siteRow): base(siteRow)
		{
			this.log = Logger.GetLogger("HTTPConfiguration");
		}

		/// <summary>
		/// Must implement this method to provide a value for the TimeoutLogin property.
		/// </summary>
		public override int TimeoutLogin
		{
			get
			{
				// A missing login timeout is reported as -1 rather than throwing.
				if (this.ServerSettings.IsTimeoutLoginNull())
					return -1;
				return this.ServerSettings.TimeoutLogin;
			}
		}

		/// <summary>
		/// Gets the HTTP timeout.
		/// </summary>
		public long TimeoutHTTP
		{
			get { return this.ServerSettings.TimeoutHTTP; }
		}

		/// <summary>
		/// True if HTTP is enabled.
		/// </summary>
		public bool HTTPEnabled
		{
			get { return this.ServerSettings.HTTPEnabled; }
		}

		/// <summary>
		/// True if HTTPS is enabled.
		/// </summary>
		public bool HTTPSEnabled
		{
			get { return this.ServerSettings.HTTPSEnabled; }
		}

		/// <summary>
		/// Gets the HTTP port.
		/// </summary>
		public int HttpPort()
		{
			return this.ServerSettings.PortHTTP;
		}

		/// <summary>
		/// Gets the HTTPS port.
		/// </summary>
		public int HttpsPort()
		{
			return this.ServerSettings.PortHTTPS;
		}

		/// <summary>
		/// True if anonymous HTTP is enabled and an anonymous user has been assigned.
		/// </summary>
		public bool IsAnonymousHttpEnabled()
		{
			// Both conditions are needed, because AnonymousUserId throws when no user is assigned
			// even if the flag is on.
			return (this.ServerSettings.AnonymousHTTPEnabled && !this.ServerSettings.IsAnonymousUserIDNull());
		}

		/// <summary>
		/// Gets the ID of the anonymous user.
		/// </summary>
		public Guid AnonymousUserId()
		{	
			// Callers should check IsAnonymousHttpEnabled first, since a missing user raises
			// ConfigException here.
			if (this.ServerSettings.IsAnonymousUserIDNull())
				throw new ConfigException("No user has been assigned as anonymous.");
			return this.ServerSettings.AnonymousUserID;
		}

		/// <summary>
		/// Gets the maximum number of anonymous connections.
		/// </summary>
		public int AnonymousMaxConnections()
		{
			// A missing value is returned as 0.
			if (this.ServerSettings.IsAnonymousMaxConnectionsNull())
				return 0;
			return this.ServerSettings.AnonymousMaxConnections;
		}

		/// <summary>
		/// True if the product's name and version are kept from clients.
		/// </summary>
		public bool HideProductVersion
		{
			get { return this.ServerSettings.HideProductVersion; }
		}

		/// <summary>
		/// Gets the value of the Server header.
		/// </summary>
		public string GetServerHeader()
		{
			// When the product version is hidden the header still goes out, but with a fixed value
			// instead of name and version.
			if (this.HideProductVersion) 
				return "Unknown";
			else 
				return string.Format("{0}/{1}", Server.ServerName, Server.ServerVersion);
		}

		/// <summary>
		/// Gets the HTML folder-listing template.
		/// </summary>
		public string GetHtmlListingTemplate()
		{
			// A configured template always wins; the built-in page below is used only when the
			// setting is null.
			if (!this.ServerSettings.IsHTMLListingTemplateNull())
				return this.ServerSettings.HTMLListingTemplate;
			// Return default:
			return @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 3.2 Final//EN"">
<html>
<head>
<title>
Index of %FolderPath%</title>
</head>
<body>
<h1>Index of %FolderPath%</h1>
<pre>
%Name,-Max(FileName)%    Last modified            Size      Description

<a href="".."">Parent Directory</a>
%EntryBegin%<a href=""%FileName%"">%FileName%</a>%,Pad(FileName)%    %FileModified,-25:yyyy-MM-dd hh:mm%%FileLength,-10%
%EntryEnd%</pre>

<address>In the %TimeZoneName% Zone (GMT %TimeZoneOffset:+#;-#;0%)</address><FORM METHOD=POST ENCTYPE=""multipart/form-data"" ACTION="".""><INPUT TYPE=FILE NAME=""upfile""><INPUT TYPE=SUBMIT VALUE=""Upload File""></FORM>
</body>
</html>";
		}

		/// <summary>
		/// Gets the HTML error template.
		/// </summary>
		public string GetHtmlErrorTemplate()
		{
			if (!this.ServerSettings.IsHTMLErrorTemplateNull())
				return this.ServerSettings.HTMLErrorTemplate;
			// Return default:
			return @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 3.2 Final//EN"">
<html>
<head>
  <title>%ErrorCode% %ErrorName%</title>
</head>
<body>
  <h1>%ErrorCode% %ErrorName%</h1>
  <p>Error while accessing URL: %ErrorMessage%</p>
  <script>
    if (%ErrorCode%==401 || %ErrorCode%==403)
	{
	  document.write(""<p>Redirecting to home-folder: <a href='%UserHomePath%'>%UserHomePath%</a></p>\n"");
	  setTimeout(""window.location='%UserHomePath%';"", 1000);
	}
  </script>
</body>
</html>
";
		}

		/// <summary>
		/// True if the file manager web-app is enabled for this site.
		/// </summary>
		public bool IsFileManagerEnabled()
		{
			ConfigDataSet.SiteWebAppRow webApp = this.ServerSettings.GetSiteWebAppRow (SystemGuids.FileManagerWebApp);
			// A file manager that is configured but disabled counts the same as one that is
			// absent.
			return (webApp != null && webApp.Enabled);
		}

		/// <summary>
		/// True if JSS is enabled.
		/// </summary>
		public bool IsJssEnabled()
		{
			return this.ServerSettings.JSSEnabled;
		}

		/// <summary>
		/// True if HTTP basic authentication is enabled.
		/// </summary>
		public bool IsHttpBasicAuthEnabled()
		{
			return this.ServerSettings.HTTPBasicAuth;
		}

		/// <summary>
		/// Implements SSLCipherSuites
		/// </summary>
		public SslAlgorithms SSLCipherSuites
		{
			get
			{
				// The stored value is cast straight to SslAlgorithms; with nothing stored,
				// SECURE_CIPHERS is used.
				if (!this.ServerSettings.IsSSLCipherSuitesNull())
					return (SslAlgorithms)this.ServerSettings.SSLCipherSuites;
				
				return SslAlgorithms.SECURE_CIPHERS;
			}
		}

		ConfigDataSet ConfigDataSet
		{
			get { return (ConfigDataSet)this.ServerSettings.Table.DataSet; }
		}

		/// <summary>
		/// Gets the path to the extension folder.
		/// </summary>
		public string ExtensionFolderPath
		{
			get 
			{
				ConfigDataSet.SiteWebAppRow webApp = this.ServerSettings.GetSiteWebAppRow (SystemGuids.FileManagerWebApp);
				// Returns null rather than throwing when the site has no file manager web-app.
				if (webApp == null)
					return null;
				return webApp.Path;
			}
		}

		/// <summary>
		/// Gets the path to the login extension folder.
		/// </summary>
		public string GetLoginPath()
		{ 
			ConfigDataSet.SiteWebAppRow webApp = this.ServerSettings.GetSiteWebAppRow (SystemGuids.LoginWebApp);
			// Returns null rather than throwing when the site has no login web-app.
			if (webApp == null)
				return null;
			return webApp.Path;
		}

		/// <summary>
		/// Gets the HTTP headers to send, including the Server header.
		/// </summary>
		public Dictionary<string,string> GetHttpHeaders()
		{
			Dictionary<string,string> result = new Dictionary<string,string>();
			// If two configured rows share a field name, the later row overwrites the earlier one.
			foreach (ConfigDataSet.HttpHeaderRow httpHeader in this.ServerSettings.GetHttpHeaderRows())
				result[httpHeader.FieldName] = httpHeader.FieldValue;
			// Set after the configured headers, so a configured Server header is always replaced
			// by GetServerHeader.
			result["Server"] = this.GetServerHeader();
			return result;
		}

		/// <summary>
		/// Checks whether a given user has permission to use the file manager.
		/// </summary>
		/// <param name="user">User.</param>
		/// <returns>True if the user has permission.</returns>
		public bool CanUserAccessFileManager (FtpUser user)
		{
			ConfigDataSet.WebAppRow fileManager = 
				this.ConfigDataSet.WebApp.FindByWebAppID(SystemGuids.FileManagerWebApp);
			// Permission comes from the web-app's plug-in row, not from whether the site has the
			// file manager enabled.
			return user != null && fileManager != null && fileManager.PlugInRow.UserHasPermission (user.UserID);
		}

		/// <summary>
		/// Gets the path to a given web-app.
		/// </summary>
		/// <param name="webAppId">Web-app ID.</param>
		/// <returns></returns>
		public string GetWebAppPath (Guid webAppId)
		{
			ConfigDataSet.SiteWebAppRow[] webApps = this.ServerSettings.GetSiteWebAppRows();
			foreach (ConfigDataSet.SiteWebAppRow webApp in webApps) 
			{
				if (webApp.WebAppID == webAppId)
					return webApp.Path;
			}
			// Unlike GetLoginPath, an unknown web-app ID throws instead of returning null.
			throw new ServerErrorException ("Unknown web-app: " + webAppId);
		}

		/// <summary>
		/// Gets the web-app extension that is appropriate for the request path in the given
		/// request. The request path is made of the location and the extension, e.g. '/files/data/query.adpf'
		/// is a request path with location of '/files/data/' and an extensionName of '/query.adpf'.
		/// </summary>
		/// <param name="transferContext"></param>
		/// <param name="requestPath"></param>
		/// <returns></returns>
		public WebAppExtension GetWebAppExtension (
			WebAppContext transferContext, string requestPath)
		{
			// Matching ignores case, because both the request path and each web-app path are
			// lowercased.
			requestPath = requestPath.ToLower();
			ConfigDataSet.SiteWebAppRow[] webApps = this.ServerSettings.GetSiteWebAppRows();
			// The first enabled row that matches wins, so rows are tried in ascending Precedence.
			SortByPrecedence (webApps);

			ConfigDataSet.SiteWebAppRow webAppRow = null;
			foreach (ConfigDataSet.SiteWebAppRow row in webApps) 
			{
				if (row.Enabled) {
					string path = PathUtil.EnsureTrailingSeparator (row.Path.ToLower());
					// Prefix match on a path with a trailing separator: with path "/files/", both
					// "/files" and "/files/data/query.adpf" match, but "/filesx" does not.
					bool match = (requestPath == path || PathUtil.EnsureTrailingSeparator (requestPath) == path || requestPath.StartsWith (path));
					if (match && row.Enabled) 
					{
						webAppRow = row;
						break;
					}
				}
			}
			if (webAppRow == null)
				throw new InternalServerException ("No web-apps are available to handle this request.");
			// Get the web-app for this site:
			ConfigDataSet.PlugInRow plugInRow = webAppRow.WebAppRow.PlugInRow;
			string extensionClassName = plugInRow.Name;
			// NOTE: make sure that no two threads are accessing the session's plug-ins at the same time:
			lock (transferContext.UserSession.GetPlugInLock())
			{
				// Extensions are cached per session by plug-in name, so a later request to the
				// same web-app reuses this instance.
				IPlugIn mappedExtension = transferContext.UserSession.GetPlugIn (extensionClassName);
				if (mappedExtension == null)
				{
					mappedExtension = transferContext.UserSession.Site.Server.PlugInManager.CreatePlugIn (transferContext, extensionClassName, false);
					// The plug-in is added to the session before the type check, so a wrong type
					// still stays cached; a later request then fails on the cast below.
					transferContext.UserSession.AddPlugIn (extensionClassName, mappedExtension);
					if (!(mappedExtension is WebAppExtension))
						throw new InvalidCastException ("Class defined for extension " + extensionClassName + 
							" does not extend " + typeof (WebAppExtension).Name);
					// Set site-extension:
					((WebAppExtension)mappedExtension).SetSiteWebAppRow (webAppRow);
				}
				return (WebAppExtension)mappedExtension;
			}
		}

		static void SortByPrecedence (ConfigDataSet.SiteWebAppRow[] array)
		{
			// Array.Sort is not stable, so rows with equal Precedence can come in any order.
			Array.Sort <ConfigDataSet.SiteWebAppRow>(
				array, 
				delegate (ConfigDataSet.SiteWebAppRow row1, ConfigDataSet.SiteWebAppRow row2)
				{
					if (row1.Precedence < row2.Precedence) return -1;
					return (row1.Precedence == row2.Precedence) ? 0 : 1;
				}
			);
		}

		/// <summary>
		/// Gets the mime-type corresponding to the specified 
		/// extension key (e.g. "html", "txt", "jpeg", etc.).
		/// </summary>
		/// <param name="extension">File extension.</param>
		/// <returns>The mime-type corresponding to the specified extension key.</returns>
		public string GetMimeType (string extension)
		{
			// Leading dots are stripped, so ".HTML" and "html" look up the same entry.
			extension = extension.TrimStart (new char[]{'.'}).ToLower();
			foreach (ConfigDataSet.MimeTypeRow row in this.ServerSettings.GetMimeTypeRows())
			{
				if (extension == row.Extension.ToLower())
					return row.MimeType;
			}
			// Not specified in config-file browser, default to known mime-types:
			if (Constants.MIME_TYPES.ContainsKey (extension))
				return Constants.MIME_TYPES[extension];
			// An unknown extension gives null, so callers must handle that.
			return null;
		}
	}
}
