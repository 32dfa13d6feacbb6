using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
  /// <summary>
  /// Help information attribute for a SITE command.
  /// </summary>
  [Obsolete("Use CustomCommandHelp")]
  public class SiteCommandHelpAttribute : CustomCommandHelpAttribute
  {
    /// <summary>
    /// Creates a new instance of SiteCommandHelpAttribute.
    /// </summary>
    /// <param name="helptext">The help text to display on HELP SITE</param>
    public SiteCommandHelpAttribute(string helptext)
      : base(helptext)
    { }
  }
}
