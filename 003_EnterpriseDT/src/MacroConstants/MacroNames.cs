/*
 * Holds shared settings: a version constant, UTF-8 text encoding, wildcard characters, a regex
 * prefix, placeholder tokens written as %Name%, and two labels. Apart from the const, these are
 * static fields that are not readonly, so any code can reassign them.
 */
using System.Text;

namespace MacroConstants {
internal class MacroNames {
    /// <summary>
    /// As a const, this value is copied into calling code when that code is compiled.
    /// </summary>
    internal const int VersionNumber = 0x2;
    internal static System.Text.Encoding TextEncoding = System.Text.Encoding.UTF8;

    internal static string AnsiEncodingName = "Windows-1252";
    internal static string MultiCharWildcard = "*";
    internal static string SingleCharWildcard = "?";
    internal static string RegexPrefix = "regex:";

    internal static string FilePathToken = "%FilePath%";
    internal static string FileNameToken = "%FileName%";
    internal static string FolderPathToken = "%FolderPath%";
    internal static string OwnerEmailToken = "%OwnerEmail%";
    internal static string OwnerUserNameToken = "%OwnerUserName%";
    internal static string OwnerFullNameToken = "%OwnerFullName%";
    internal static string LoginEmailToken = "%LoginEmail%";
    internal static string LoginUserNameToken = "%LoginUserName%";
    internal static string LoginFullNameToken = "%LoginFullName%";
    internal static string EventToken = "%Event%";
    internal static string NotificationToken = "%Notification%";
    internal static string PathFilterToken = "%PathFilter%";
    internal static string SiteNameToken = "%SiteName%";
    internal static string TimeToken = "%Time%";
    internal static string DateToken = "%Date%";
    internal static string DateAndTimeToken = "%DateAndTime%";
    internal static string ClientIpToken = "%ClientIP%";
    internal static string UserNameToken = "%UserName%";
    internal static string DomainNameToken = "%DomainName%";

    /// <summary>
    /// Static initializers run in textual order, so this array needs the two token fields above to
    /// be declared first; if it were moved above them, it would hold nulls.
    /// </summary>
    internal static string[]
    UserIdentityTokens = new string[] {
        UserNameToken, DomainNameToken
    };

    internal static string AllowAllLabel = "Allow all";
    internal static string CustomLabel = "Custom";
}
}
