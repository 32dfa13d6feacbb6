using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
  /// <summary>
  /// Handles SITE commands in the server.
  /// </summary>
  [Obsolete("Use CustomCommands")]
  public class SiteCommands : CustomCommands
  {
    /// <summary>
    /// Creates a new instance of SiteCommands.
    /// </summary>
    public SiteCommands()
    { }
  }
}
