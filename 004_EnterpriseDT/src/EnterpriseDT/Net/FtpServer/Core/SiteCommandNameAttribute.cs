using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Core {
	/// <summary>
	/// Marks a method in a plugin as callable from an external application
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="CustomCommandNameAttribute"/> identifies a custom command link which can
	/// be remotely invoked using the plugin API.  In addition to annotating methods
	/// to be invoked remotely, a <see cref="CustomCommandHelpAttribute"/> can also be added to provide a short
	/// description of the method. 
	/// </para>
	/// 
	/// Example:<br/>
	/// In plugin:
	/// <code>
	/// [CustomCommandName("GetNumUsers")]
	/// [CustomCommandHelp("Returns the number of users which are connected to this server.")]
	/// public int GetNumUsers() {
	/// 	return GetProxy ((IFtpServerPlugIn)PlugInContext).GetUsers().Length;
	/// }
	/// </code>
	/// <para>
	/// Remote client:
	/// </para>
	/// jsonRpcRequest("GetNumUsers");<br/>
	/// "There are 13 users connected"
	/// 
	/// </remarks>
	[Obsolete("Use CustomCommandName")]
	public class SiteCommandNameAttribute : CustomCommandNameAttribute
	{
		/// <summary>
		/// Creates an instance of <see cref="SiteCommandNameAttribute"/> using names provided.
		/// </summary>
		/// <param name="names">The command names associated with the method. The first name in this array will be the
		/// canonical name for the command.</param>
		public SiteCommandNameAttribute(params string[] names)
			: base(names) {
		}
	}
}
