/*
 * Holds the credentials from one login attempt, either a password or a public key with its check
 * data and signature, on top of the per-session user data in BaseUserInfo. The constructor that
 * runs fixes AuthenticationMethod, and the fields for the other method keep their defaults. The
 * outcome flags IsCorrectPassword, MustChangePassword and IsValidKey start false and change only
 * through their setters. Tags gives each attempt its own dictionary for extra values.
 */
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using System.Collections.Generic;

namespace Authentication
{
    internal class AuthenticatedUserInfo : Users.BaseUserInfo, IAuthenticationInfo, IUserInfo
    {
        private string password;
        private bool isCorrectPassword;
        private bool mustChangePassword;
        private bool isValidKey;
        private AuthenticationMethod authenticationMethod;
        private PublicKeyAlgorithm keyAlgorithm;
        private byte[] keyCheckData;
        private byte[] signatureBlob;
        private Dictionary<string, object> tags;
        /// <summary>
        /// Password login: keyAlgorithm keeps its default value, the key and signature arrays stay
        /// null, and isValidKey stays false.
        /// </summary>
        public AuthenticatedUserInfo(ISession session, string userName, string password, string defaultDomain) : base(session, userName, defaultDomain)
        {
            tags = new Dictionary<string, object>();
            this.password = password;
            // Marks the user name valid right away, where BaseUserInfo would leave it false.
            IsValidUserName = true;
            isCorrectPassword = false;
            mustChangePassword = false;
            authenticationMethod = AuthenticationMethod.Password;
        }

        /// <summary>
        /// Public-key login: password stays null, and isCorrectPassword and mustChangePassword stay
        /// false.
        /// </summary>
        public AuthenticatedUserInfo(ISession session, string userName, PublicKeyAlgorithm keyAlgorithm, byte[] keyCheckData, byte[] signatureBlob, string defaultDomain) : base(session, userName, defaultDomain)
        {
            tags = new Dictionary<string, object>();
            this.keyAlgorithm = keyAlgorithm;
            this.keyCheckData = keyCheckData;
            this.signatureBlob = signatureBlob;
            IsValidUserName = true;
            isValidKey = false;
            authenticationMethod = AuthenticationMethod.PublicKey;
        }

        public PublicKeyAlgorithm KeyAlgorithm
        {
            get
            {
                return keyAlgorithm;
            }
        }

        /// <summary>
        /// Returns the same array the constructor stored, not a copy, so a caller's changes are
        /// seen by every later reader; KeySignatureBlob behaves the same way.
        /// </summary>
        public byte[] KeyCheckData
        {
            get
            {
                return keyCheckData;
            }
        }

        public byte[] SignatureBlob
        {
            get
            {
                return signatureBlob;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public bool IsCorrectPassword
        {
            get
            {
                return isCorrectPassword;
            }
            set
            {
                isCorrectPassword = value;
            }
        }

        public bool MustChangePassword
        {
            get
            {
                return mustChangePassword;
            }
            set
            {
                mustChangePassword = value;
            }
        }

        public bool IsValidKey
        {
            get
            {
                return isValidKey;
            }
            set
            {
                isValidKey = value;
            }
        }

        /// <summary>
        /// Has no setter, so the method chosen by the constructor holds for the life of the object.
        /// </summary>
        public AuthenticationMethod AuthenticationMethod
        {
            get
            {
                return authenticationMethod;
            }
        }

        /// <summary>
        /// Both constructors create this dictionary, so it is never null, and callers add to this
        /// shared instance directly.
        /// </summary>
        public Dictionary<string, object> Tags
        {
            get
            {
                return tags;
            }
        }
    }

}
