#region Using directives

using System;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

using Socket=System.Net.Sockets.Socket;
using IPHostEntry=System.Net.IPHostEntry;
using IPAddress=System.Net.IPAddress;

#endregion

namespace EnterpriseDT.Net.Proxy
{
	/// <summary>
	/// Encapsulates the settings used to connect to the Internet through a
	/// proxy. 
	/// <para>
	/// Note that when used with a NTLMHTTP or HTTP proxy in a non-nested 
	/// situation, you must typically provide a UserName and 
	/// Password to be used to connect to the proxy. When used as part
	/// of EnterpriseDT.Net.Ftp.SecureBlackbox.SecureFtpClient or a similar client
	/// class, the UserName will be the user's FTP username and
	/// Password will be the user's FTP password unless different 
	/// values are provided.
	/// </para>
	/// </summary>
	[Serializable()]
	public class ProxySettings
	{
		#region Property Delegates

    /// <summary>
    /// Address that the proxy server presents to the 'outside' network.
    /// </summary>
    [
    Description("Address that the proxy server presents to the 'outside' network."),
    RefreshProperties(RefreshProperties.All),
    DefaultValue(null)
    ]
    public string PublicProxyAddress
    {
      // RefreshProperties.All makes a property grid re-read every property after any of these is
      // edited.
      get { return publicProxyAddress; }
      set { 
        // The old value is read before the field is written, and the event is raised after, so
        // handlers see the new value. Setting an equal value raises nothing. Strings compare by
        // value, case-sensitively.
        bool isChanged = PublicProxyAddress != value; 
        publicProxyAddress = value;
        if (isChanged)
          OnPropertyChanged("PublicProxyAddress"); 
      }
    }

		/// <summary>
		/// Address to be used to connect to the proxy.
		/// </summary>
		[
		Description("Address to be used to connect to the proxy."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(null)
		]
		public string ProxyAddress
		{
			get { return proxyAddress; }
			set { 
				bool isChanged = ProxyAddress != value; 
				proxyAddress = value;
				if (isChanged)
					OnPropertyChanged("ProxyAddress"); 
			}
		}

		/// <summary>
		/// Port to be used to connect to the proxy.
		/// </summary>
		[
		Description("Port to be used to connect to the proxy."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(-1)
		]
		public int ProxyPort
		{
			get { return proxyPort; }
			set { 
				bool isChanged = ProxyPort != value; 
				proxyPort = value;
				if (isChanged)
					OnPropertyChanged("ProxyPort"); 
			}
		}

		/// <summary>
		/// User name used to authenticate to the proxy.
		/// </summary>
		[
		Description("User name used to authenticate to the proxy."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(null)
		]
		public string UserName
		{
			get { return userName; }
			set { 
				bool isChanged = UserName != value; 
				userName = value;
				if (isChanged)
					OnPropertyChanged("UserName");
			}
		}

		/// <summary>
		/// Password used to authenticate to the proxy.
		/// </summary>
		[
		Description("Password used to authenticate to the proxy."),
		RefreshProperties(RefreshProperties.All),
		PasswordPropertyText(true),
		DefaultValue(null)
		]
		public string Password
		{
			get { return password; }
			set { 
				bool isChanged = Password != value; 
				password = value;
				if (isChanged)
					OnPropertyChanged("Password");
			}
		}

		/// <summary>
		/// Type of proxy being used.
		/// </summary>
		[
		Description("Type of proxy being used.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(ProxyType.NoProxy)]
		public ProxyType ProxyType
		{
			get { return proxyType; }
			set { 
				bool isChanged = this.ProxyType != value; 
				proxyType = value;
				if (isChanged)
					OnPropertyChanged("ProxyType");
			}
		}

		/// <summary>
		/// True if null authentication enabled for SOCKS5.
		/// </summary>
		[
		Description("True if null authentication enabled for SOCKS5."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(false)
		]
		public bool NullAuthenticationEnabled
		{
			get { return enableNullAuthentication; }
			set { 
				bool isChanged = NullAuthenticationEnabled != value; 
				enableNullAuthentication = value;
				if (isChanged)
					OnPropertyChanged("NullAuthenticationEnabled");
			}
		}

		/// <summary>
		/// True if password authentication enabled for SOCKS5.
		/// </summary>
		[
		Description("True if password authentication enabled for SOCKS5."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(false)
		]
		public bool PasswordAuthenticationEnabled
		{
			get { return enablePasswordAuthentication; }
			set { 
				bool isChanged = PasswordAuthenticationEnabled != value; 
				enablePasswordAuthentication = value;
				if (isChanged)
					OnPropertyChanged("PasswordAuthenticationEnabled");
			}
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Construct a new proxy settings with defaults
		/// </summary>
		public ProxySettings()
		{
		}

		/// <summary>
		/// Construct a new proxy settings for NoProxy proxy type
		/// </summary>
		public ProxySettings(string proxyAddress, int proxyPort)
		{
			// Fields are set directly, so no PropertyChanged is raised and ProxyType stays
			// NoProxy. Until ProxyType is changed, ToString returns only "NoProxy".
			this.proxyAddress = proxyAddress;
			this.proxyPort = proxyPort;
		}

		/// <summary>
		/// Construct a new proxy settings
		/// </summary>
		public ProxySettings(string proxyAddress, int proxyPort, string userName, string password)
		{
			this.proxyAddress = proxyAddress;
			this.proxyPort = proxyPort;
			this.userName = userName;
			this.password = password;
		}

		#endregion

		/// <summary>
		/// Return the hash code, which is derivded from the string representation
		/// </summary>
		/// <returns>The hash code</returns>
		public override int GetHashCode()
		{
			// The hash comes from ToString, so every NoProxy instance gets the same hash whatever
			// its address or port.
			return this.ToString().GetHashCode();
		}

		/// <summary>
		/// Returns equals if the objects settings are all the same
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>True if the objects have identical settings</returns>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			// An exact runtime type match is required, so a derived instance never equals a base
			// one.
			if (this.GetType() != obj.GetType()) return false;
 
			ProxySettings ps = (ProxySettings)obj;

			// All fields must be the same
			if (this.ProxyType != ps.ProxyType) return false;
			// Addresses compare ordinally and case-sensitively. UserName and Password are not
			// compared.
			if (this.ProxyAddress != ps.ProxyAddress) return false;
      if (this.PublicProxyAddress != ps.PublicProxyAddress) return false;
			if (this.ProxyPort != ps.ProxyPort) return false;
			if (this.NullAuthenticationEnabled != ps.NullAuthenticationEnabled) return false;
			if (this.PasswordAuthenticationEnabled != ps.PasswordAuthenticationEnabled) return false;

			return true;
		}

		/// <summary>
		/// Returns the proxy settings as a string
		/// </summary>
		/// <returns>A string representation of the object</returns>
		public override string ToString()
		{
			StringBuilder str = new StringBuilder();

			if (proxyType == ProxyType.NoProxy)
			{
				return ProxyType.NoProxy.ToString();
			}
			else
			{
				// The output is the enum member name, then address and port, e.g. "<type>
				// host:8080". The default port prints as "-1".
				str.Append(proxyType);
				str.Append(" ");
				str.Append(proxyAddress);
				str.Append(":");
				str.Append(proxyPort);
			
				// Credentials are added only when UserName is non-empty, so a password without a
				// user name is left out. With user "u" and password "p" the result ends " (u,p)";
				// with no password it ends " (u)". The password is written in clear text.
				if (userName != null && userName.Length > 0)
				{
					str.Append(" (");
					str.Append(userName);
			
					if (password != null && password.Length > 0)
					{
						str.Append(",");
						str.Append(password);
					}
					str.Append(")");
				}
			} 

			return str.ToString();
		}

		#region Internal Properties

		/// <summary>
		/// The property change event handler
		/// </summary>
		internal System.ComponentModel.PropertyChangedEventHandler PropertyChangedHandler
		{
			// Setting replaces every attached handler, and null removes them all. The backing
			// field is NonSerialized, so a deserialized copy starts with no handlers.
			get { return PropertyChanged; }
			set { PropertyChanged = value; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// On property changed event handler
		/// </summary>
		/// <param name="propertyName"></param>
		private void OnPropertyChanged(string propertyName)		
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region Private Members

		// Fields

		private string proxyAddress;
    private string publicProxyAddress;

		/// <summary>
		/// These initializers match the DefaultValue attributes (null, -1, NoProxy, false). A
		/// designer or property grid treats a value equal to its DefaultValue as unchanged, so the
		/// two must be kept in step.
		/// </summary>
		private int proxyPort = -1;

		private string userName;
		private string password;

		private ProxyType proxyType = ProxyType.NoProxy;

		private bool enableNullAuthentication = false;
		private bool enablePasswordAuthentication = false;

		// Event Handlers

		[NonSerialized]
		private System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
