using System;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Permissions;
using log4net;
namespace Security.FileAccess {
    /// <summary>
    /// Utility for managing file and directory permissions.
    /// </summary>
    internal class FileAccessHelper {
        /// <summary>
        /// Log the access rules of a directory.
        /// </summary>
        public static void LogAccessRules (
        string path, ILog logger) {
        // Any failure, including a missing directory, is logged as an error instead of thrown.
        try {
            var acl = Directory.GetAccessControl (path);
            // Includes both explicit and inherited rules, with identities translated to account
            // names.
            var rules = acl.GetAccessRules(true, true,
                typeof(NTAccount));
            foreach (FileSystemAccessRule rule in rules) {
                logger.Debug ("  " +
                    rule.IdentityReference + " " +
                    rule.InheritanceFlags + " " +
                    rule.AccessControlType + " " +
                    rule.FileSystemRights + " " +
                    rule.IsInherited + " " +
                    rule.PropagationFlags);
            }
        } catch (Exception e) {
            logger.Error (e);
        }
    }
        /// <summary>
        /// Protect a directory from inheritance, optionally keeping
        /// the inherited rules as explicit ones.
        /// </summary>
public static void SetInheritanceProtection (
string path, bool inheritEnabled) {
DirectorySecurity dirSecurity = Directory.GetAccessControl (path);
// The first argument always blocks inheritance. inheritEnabled decides whether the currently
// inherited rules are copied as explicit rules (true) or removed (false).
dirSecurity.SetAccessRuleProtection(true, inheritEnabled);
Directory.SetAccessControl (path, dirSecurity);
}
        /// <summary>
        /// Grant permissions on a file or directory.
        /// </summary>
        public static void GrantAccessForAccount (string path, string identity,
            FileSystemRights rights, AccessControlType accessType,
            bool inheritChildren) {
            // An account name that cannot be mapped to a SID throws when the rule is added.
            GrantAccess (path,
                new NTAccount (identity),
                rights,
                accessType,
                inheritChildren);
        }
        /// <summary>
        /// Grant permissions on a file or directory for a specific
        /// well-known SID identity type.
        /// </summary>
        public static void GrantAccessForSid (string path, WellKnownSidType wellKnownSidType,
            FileSystemRights rights, AccessControlType accessType,
            bool inheritChildren) {
            // A null domain works only for SID types that need no domain. Domain-relative types
            // throw.
            GrantAccess (path,
                new SecurityIdentifier (wellKnownSidType, null),
                rights,
                accessType,
                inheritChildren);
        }
        /// <summary>
        /// Grant permissions on a file or directory for a specific
        /// IdentityReference.
        /// </summary>
        public static void GrantAccess (string path, IdentityReference identity,
            FileSystemRights rights, AccessControlType accessType,
            bool inheritChildren) {
            // Directories are checked first. A path that is neither a directory nor a file throws
            // FileNotFoundException.
            if (Directory.Exists(path)) {
                //Get a DirectorySecurity object that represents
                //the current security settings.
                var dirSecurity = Directory.GetAccessControl(path);
                // AddAccessRule merges with an existing rule of the same identity and type rather
                // than replacing it. PropagationFlags.None applies the rule to the directory
                // itself as well as to the children selected by the inheritance flags.
                dirSecurity.AddAccessRule (
                    new FileSystemAccessRule (
                    //The IdentityReference -
                    //which may not be sub-classed
                    identity,
                    //User's rights
                    rights,
                    //Inheritance settings
                        inheritChildren
                            ? InheritanceFlags.ContainerInherit |
                        InheritanceFlags.ObjectInherit
                            : InheritanceFlags.None,
                    PropagationFlags.None,
                    //Allow or deny?
                    accessType));
                //This is how we set apply the changes to the directory.
                Directory.SetAccessControl(path, dirSecurity);
            } else if (File.Exists(path)) {
                //Get a FileSecurity object that represents
                //the current security settings.
                var fileSecurity = File.GetAccessControl(path);
                // Files take no inheritance flags, so inheritChildren has no effect here.
                fileSecurity.AddAccessRule (
                //Add the FileSystemAccessRule to the security settings.
                    new FileSystemAccessRule(
                    //The IdentityReference - which may not be sub-classed
                        identity,
                    //User's rights
                        rights,
                    //Allow or deny?
                        accessType));
                //This is how we set apply the changes to the file.
                File.SetAccessControl(path, fileSecurity);
            } else {
                throw new FileNotFoundException (path);
            }
        }

        
        /// <summary>
        /// Removes all an identities rules on the security descriptor.
        /// Useful if taking ownership recursively.
        /// </summary>
        public static void PurgeAccessRules (string path, IdentityReference identity) {
            if (Directory.Exists(path)) {
                DirectorySecurity dirSecurity = Directory.GetAccessControl(path);
                // Removes the identity's explicit allow and deny rules. Rules inherited from a
                // parent are unaffected.
                dirSecurity.PurgeAccessRules(identity);
                Directory.SetAccessControl(path, dirSecurity);
            } else if (File.Exists(path)) {
                FileSecurity fileSecurity = File.GetAccessControl(path);
                fileSecurity.PurgeAccessRules(identity);
                File.SetAccessControl(path, fileSecurity);
            } else {
                throw new FileNotFoundException(path);
            }
        }
    }
}
