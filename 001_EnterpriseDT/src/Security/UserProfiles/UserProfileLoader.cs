/*
 * Loads and unloads a Windows user profile through the userenv API, using the token of a
 * WindowsIdentity. LoadProfile keeps the profile handle the system returns, and UnloadProfile
 * hands it back, so a load must come first. A failure in either call becomes a
 * ServerErrorException carrying the Win32 message text and the numeric code.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
namespace Security.UserProfiles {
    /// <summary>
    /// Loads and unloads the profile of a Windows user.
    /// http://support.microsoft.com/kb/555828
    /// </summary>
    internal class UserProfileLoader {
        /// <summary>
        /// SetLastError keeps the Win32 error code, so GetLastWin32Error can read it right after a
        /// failed call.
        /// </summary>
        [DllImport("userenv.dll", EntryPoint = "LoadUserProfile", SetLastError = true, CharSet = CharSet.
            Auto)]
        private static extern bool LoadUserProfile (IntPtr hToken,
            ref ProfileInfo lpUserProfile);
        [DllImport("userenv.dll", EntryPoint = "UnloadUserProfile", SetLastError = true, CharSet = CharSet.
            Auto)]
        private static extern bool UnloadUserProfile (IntPtr hToken,
            IntPtr hProfile);
        [DllImport("kernel32.dll", EntryPoint = "FormatMessage", CharSet = CharSet.Auto)]
        private static extern unsafe int FormatMessage (int dwFlags,
            ref IntPtr lpSource,
            int dwMessageId, int dwLanguageId, ref String lpBuffer,
            int nSize, IntPtr* Arguments);
        /// <summary>
        /// Sequential layout mirroring the native PROFILEINFO; structSize must hold the marshaled
        /// size before the struct goes to LoadUserProfile.
        /// </summary>
        private struct ProfileInfo {
            public int structSize;
            public int flags;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String userName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String profilePath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String defaultPath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String serverName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String policyPath;
            /// <summary>
            /// Filled in by LoadUserProfile with the handle later given to UnloadUserProfile.
            /// </summary>
            public IntPtr profile;
            public ProfileInfo (string userName) {
                structSize = 0;
                flags = 0;
                this.userName = userName;
                profilePath = null;
                defaultPath = null;
                serverName = null;
                policyPath = null;
                profile = IntPtr.Zero;
                // A struct constructor must assign every field before it can use this, which is
                // why structSize is first set to 0 and computed last.
                structSize = System.Runtime.InteropServices.Marshal.
                    SizeOf (this);
            }
        }
        private WindowsIdentity identity;
        private IntPtr profileHandle;
        private Logger log = Logger.GetLogger ("UserProfile");
        internal UserProfileLoader (WindowsIdentity userIdentity) {
            identity = userIdentity;
        }
        internal void LoadProfile () {
            // Built with the default constructor, so flags is 0 and every path stays null; only
            // the user name and size are set.
            ProfileInfo a = new ProfileInfo ();
            a.userName = identity.Name;
            a.structSize = System.Runtime.InteropServices.Marshal.SizeOf (a);
            log.Debug ("Loading user-profile for {0}", identity.Name);
            if ( ! LoadUserProfile (identity.Token, ref a)) {
                int i = System.Runtime.InteropServices.Marshal.
                    GetLastWin32Error ();
                throw new ServerErrorException
                    ("Could not load user-profile for {0}: {1} ({2})",
                    identity.Name, FormatErrorMessage (i), i);
            }
            // Until a load succeeds, profileHandle is zero, and that zero is what UnloadProfile
            // would pass.
            profileHandle = a.profile;
        }
        internal void UnloadProfile () {
            log.Debug ("Unloading user-profile for {0}", identity.
                Name);
            if ( ! UnloadUserProfile (identity.Token, profileHandle)) {
                int i = System.Runtime.InteropServices.Marshal.
                    GetLastWin32Error ();
                throw new ServerErrorException
                    ("Could not unload user-profile for {0}: {1} ({2})",
                    identity.Name, FormatErrorMessage (i), i);
            }
        }
        public static unsafe string FormatErrorMessage (int errorCode) {
            const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            const int MESSAGE_BUFFER_SIZE = 255;
            String s = "";
            // ALLOCATE_BUFFER lets the system allocate the text buffer, FROM_SYSTEM looks the code
            // up in the system message table, and IGNORE_INSERTS leaves placeholders unexpanded.
            // Language 0 lets the system choose.
            int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER |
                FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;
            IntPtr ptrlpSource = new IntPtr ();
            IntPtr ptrArguments = new IntPtr ();
            int retVal = FormatMessage
                (dwFlags, ref ptrlpSource, errorCode, 0, ref s,
                MESSAGE_BUFFER_SIZE, &ptrArguments);
            // A return of 0 means no text was produced and raises a plain Exception, which
            // replaces the ServerErrorException that LoadProfile or UnloadProfile was building.
            if (retVal == 0) {
                throw new Exception ("Failed to format message for " +
                    "error code " + errorCode + ". ");
            }
            return s;
        }
    }
}
