using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
	public class SiteLogTag : EnterpriseDT.Util.Debug.LogTag
	{
		/// <summary>
		/// Must not be null, since every read of Name dereferences it.
		/// </summary>
		private Site site;
		internal SiteLogTag(Site site) : base("Site")
		{
			this.site = site;
		}
				
		/// <summary>
		/// Name is rebuilt from the site on every read, so a renamed site shows its new name in
		/// later entries; a site named "main" gives "Site:main", and a deleted one gives
		/// "Site:site?".
		/// </summary>
		public override String Name 
		{ 
			get 
			{
				// must return a different name every time, otherwise our memory tag mapping would become corrupt
				return base.Name+":"+(!site.IsDeleted?site.Name:"site?");
			}
		}
	}

	/// <summary>
	/// Identifies the command name a custom handler handles.
	/// 
	/// <para>
	/// E.g. class YourCustomHandler : VirtualFileSystemCommandHandler
	///      {
	///          [CustomCommandName("ADNX")]
	///          void HandleADNX(CommandParser cmd) {...}
	/// </para>
	/// 
	/// </summary>
	public class CustomCommandNameAttribute : Attribute
	{
		String[] names;

		/// <summary>
		/// A command can have more than one name so we have to make the parameter an array
		/// </summary>
		/// <param name="names">command names</param>
		public CustomCommandNameAttribute(params String[] names)
		{
			// The array is kept as passed, and Names returns that same array.
			this.names = names;
		}

		/// <summary>
		/// Get command names
		/// </summary>
		public String[] Names
		{
			get 
			{
				return names;
			}
		}
	}

	/// <summary>
	/// Text which appears in HELP &lt;commandname&gt;
	/// </summary>
	public class CustomCommandHelpAttribute : Attribute
	{
		String helptext;

		/// <summary>
		/// Constructs the help attribute
		/// </summary>
		/// <param name="helptext">help text to appear in HELP &lt;commandname&gt;</param>
		public CustomCommandHelpAttribute(String helptext)
		{
			this.helptext = helptext;
		}

		/// <summary>
		/// Get the help text
		/// </summary>
		public String HelpText
		{
			get
			{
				return helptext;
			}
		}
	}
}
