namespace EnterpriseDT.Net.FtpServer.Config
{
	using System;
	using System.Data;

	/// <summary>
	/// Delegate for a configuration update.
	/// </summary>
	public delegate void ConfigUpdater(IDbConnection connection);
}
