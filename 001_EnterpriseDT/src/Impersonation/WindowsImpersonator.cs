/*
 * Logs a Windows account on through advapi32, returns a WindowsIdentity for it, and turns Win32
 * error codes into system message text. GetWindowsIdentity first tries an interactive logon and
 * falls back to a network logon. It then duplicates the resulting token at impersonation level and
 * wraps the duplicate in a WindowsIdentity. GetErrorMessage supplies the text that
 * GetWindowsIdentity logs or throws on each failure. Both native token handles are closed in a
 * finally block whatever the outcome, and the logger is set once by the static constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Web;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;

namespace Impersonation;

/// <summary>
/// Provides functionality to temporarily switch to the security context of
/// another Windows user.
/// </summary>
internal class WindowsImpersonator
{
    /// <summary>
    /// Values run None 0, Batch 1, Interactive 2, Network 3, so Interactive and Network match the
    /// logon type literals passed to LogonUser below.
    /// </summary>
    public enum LogonKind
    {
        None,
        Batch,
        Interactive,
        /// <summary>
        /// Logon using LOGON32_LOGON_NETWORK type
        /// </summary>
        Network
    }

    /// <summary>
    /// Numbered from 0, so Default is 0, the provider value GetWindowsIdentity passes to LogonUser.
    /// </summary>
    private enum LogonProvider : uint
    {
        Default,
        WinNt35,
        WinNt40,
        WinNt50
    }

    /// <summary>
    /// Starts at 2 and each member counts up by one, so AccessDenied is 5 and InvalidData is 13,
    /// the same numbers Marshal.GetLastWin32Error reports for these Win32 errors.
    /// </summary>
    private enum WinError : uint
    {
        FileNotFound = 2u,
        PathNotFound,
        TooManyFiles,
        AccessDenied,
        InvalidHandle,
        ArenaTrashed,
        NotEnoughMemory,
        InvalidBlock,
        BadEnvironment,
        BadFormat,
        InvalidAccess,
        InvalidData
    }

    private static Logger log;

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a false return; on
    /// success token receives a handle that the caller must close.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
    private static extern bool LogonUser(string userName, string domainName, string password, int logonType, int logonProvider, ref IntPtr token);

    [DllImport("kernel32.dll", EntryPoint = "FormatMessage", CharSet = CharSet.Auto)]
    private static extern unsafe int FormatMessageText(int flags, ref IntPtr source, int messageId, int languageId, ref string buffer, int size, IntPtr* arguments);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
    private static extern bool CloseHandle(IntPtr handle);

    /// <summary>
    /// The duplicate is a new handle, separate from the source token, and must also be closed.
    /// </summary>
    [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool DuplicateToken(IntPtr token, int impersonationLevel, ref IntPtr duplicateToken);

    [DllImport("kernel32.dll", EntryPoint = "FormatMessage", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int FormatMessage(int flags, IntPtr source, int messageId, int languageId, StringBuilder buffer, int size, IntPtr arguments);

    static WindowsImpersonator()
    {
        log = Logger.GetLogger("WindowsImpersonation");
    }

    /// <summary>
    /// Performs a secure Windows log-in, acquire a user token, which can then 
    /// be used for impersonation.
    /// </summary>
    /// <param name="domainName">The user's domain name.</param>
    /// <param name="userName">The username to log on to.</param>
    /// <param name="password">The user's password.</param>
    /// <returns>The identity of the logged-on user.</returns>
    /// <exception cref="T:EnterpriseDT.Net.FtpServer.Utility.ImpersonationException">Thrown if the logon fails.</exception>
    public static WindowsIdentity GetWindowsIdentity(string domainName, string userName, string password)
    {
        nint logonToken = IntPtr.Zero;
        nint duplicateToken = IntPtr.Zero;
        try
        {
            logonToken = IntPtr.Zero;
            duplicateToken = IntPtr.Zero;
            // Logon type 2 is interactive and provider 0 is the default provider.
            if (LogonUser(userName, domainName, password, 2, 0, ref logonToken))
            {
                log.Info("Windows logon succeeded for {0}\\{1} - Interactive", domainName, userName);
            }
            else
            {
                // The last error is read while building the arguments, before the second LogonUser
                // call, so the code from the failed interactive attempt is logged; type 3 below is
                // a network logon reusing logonToken.
                log.Debug("Interactive Windows logon failed for user {0}\\{1} (LogonUser).  Trying Network logon.  Error was {2}",
                    domainName, userName, GetErrorMessage(Marshal.GetLastWin32Error()));
                if (LogonUser(userName, domainName, password, 3, 0, ref logonToken))
                {
                    log.Info("Windows logon succeeded for {0}\\{1} - Network", domainName, userName);
                }
                else
                {
                    // Both logon types failed; the catch below wraps this exception again.
                    throw new ImpersonationException("Could not log on user {0}\\{1} (LogonUser).  Error was {2}", domainName, userName, GetErrorMessage(Marshal.GetLastWin32Error()));
                }
            }

            // Level 2 is SecurityImpersonation, so the returned identity carries a token usable
            // for impersonation.
            if (!DuplicateToken(logonToken, 2, ref duplicateToken))
            {
                throw new ImpersonationException("Could not log on user {0}\\{1} (DuplicateToken).  Error was {2}", domainName, userName, GetErrorMessage(Marshal.GetLastWin32Error()));
            }

            // WindowsIdentity takes its own copy of the token handle, which lets the finally block
            // close duplicateToken afterwards.
            return new WindowsIdentity(duplicateToken);
        }
        catch (Exception ex)
        {
            // Any failure, including the exceptions thrown above and any exception from
            // GetErrorMessage, leaves as an ImpersonationException carrying the original.
            throw new ImpersonationException(ex, "Error while authenticating user {0}\\{1}", domainName, userName);
        }
        finally
        {
            // Runs on success and failure alike; the zero checks skip handles that were never
            // assigned.
            if (logonToken != IntPtr.Zero)
            {
                CloseHandle(logonToken);
            }

            if (duplicateToken != IntPtr.Zero)
            {
                CloseHandle(duplicateToken);
            }
        }
    }

    /// <summary>
    /// Formats a Windows error code as a message.
    /// </summary>
    /// <param name="errorCode">Error code</param>
    /// <returns>The error as a string</returns>
    public static unsafe string GetErrorMessage(int errorCode)
    {
        // These are FORMAT_MESSAGE_ALLOCATE_BUFFER (0x100), IGNORE_INSERTS (0x200) and FROM_SYSTEM
        // (0x1000); combined they give 0x1300.
        int allocateBuffer = 256;
        int ignoreInserts = 512;
        int fromSystem = 4096;
        // With the allocate-buffer flag, nSize is the minimum number of characters to allocate,
        // not a limit on the message.
        int nSize = 255;
        string message = "";
        int flags = allocateBuffer | fromSystem | ignoreInserts;
        IntPtr source = IntPtr.Zero;
        IntPtr arguments = IntPtr.Zero;
        // Language 0 lets the system choose the message language; the arguments pointer is not
        // read because inserts are ignored.
        int length = FormatMessageText(flags, ref source, errorCode, 0, ref message, nSize, &arguments);
        if (0 == length)
        {
            // A zero return means FormatMessage itself failed.
            throw new Exception("Failed to format message for error code " + errorCode + ". ");
        }
        // Only one trailing line feed is removed: a 12-character message ending in a line feed
        // comes back as its first 11 characters.
        if (message.EndsWith("\n"))
        {
            message = message.Substring(0, message.Length - 1);
        }
        return message;
    }
}
