using System;
using System.Collections.Generic;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;

using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.License;
using EnterpriseDT.Util.Debug;

using System.Security.Cryptography;


namespace EnterpriseDT.Net.FtpServer.Core
{
	/// <summary>
	/// Summary description for Authenticator.
	/// </summary>
	public class Authenticator : Extension, IAuthenticatorPlugIn
	{
        static Logger m_logger = Logger.GetLogger("Authenticator");

        /// <summary>
        /// Used for an obsoleted property.
        /// </summary>
        [Obsolete("Use LogInAsUserName")]
        public virtual string TemplateUserName { get { return null; } }

        /// <summary>
        /// The information used to initialize this authenticator. 
        /// </summary>
        protected IAuthInitInfo authenticatorInfo;

        /// <summary>
        /// The site id to which this authenticator is installed.
        /// </summary>
        public Guid SiteID { get { return authenticatorInfo.SiteID; } }


        /// <summary>
        /// The name of the site to which this authenticator is installed.
        /// </summary>
        public string SiteName { get { return authenticatorInfo.SiteName; } }

        /// <summary>
        /// The id of the username to log in as.
        /// </summary>
        public Guid LogInAsUserID { get { return authenticatorInfo.LogInAsUserID; } }

        /// <summary>
        /// The username to log in as.
        /// </summary>
        public string LogInAsUserName { get { return authenticatorInfo.LogInAsUserName; } }

        /// <summary>
        /// The information about the authenticator.
        /// </summary>
        public string HelpText { get { return "@" + GetType().FullName; } }

        /// <summary>
        /// User information, including password hash.
        /// </summary>
        protected LoadedUserInfo loadedUserInfo;

        /// <summary>
        /// LoadedUserInfo
        /// </summary>
        public LoadedUserInfo LoadedUserInfo
        {
            get { return loadedUserInfo; }
            set { loadedUserInfo = value; }
        }

        /// <summary>
        /// Initializes the authenticator with the information required to instantiate
        /// the class.
        /// </summary>
        /// <param name="info"></param>
        public virtual void Initialize(IAuthInitInfo info)
        {
            // SiteID, SiteName, LogInAsUserID, LogInAsUserName and AuthenticatorConfiguration all
            // read from this object, so it must be set before any of them are used.
            this.authenticatorInfo = info;
        }

        /// <summary>
        /// LoadedUserInformation
        /// </summary>
        public LoadedUserInfo LoadedUserInformation
        {
            // This reads and writes the same field as LoadedUserInfo.
            get
            {
                return loadedUserInfo;
            }

            set
            {
                loadedUserInfo = value;
            }
        }

        /// <summary>
        /// CheckUserName
        /// </summary>
        /// <param name="suppliedUserInfo"></param>
        public virtual void CheckUserName(IUserInfo suppliedUserInfo)
        {
            // The result is kept on this instance for the later Authenticate call, so the same
            // instance must see both calls in that order.
            loadedUserInfo = LoadUserInfo(suppliedUserInfo);
            // IsValidUserName is only ever set to true here; a missing user leaves it as it was.
            if (loadedUserInfo != null)
                suppliedUserInfo.IsValidUserName = true;
        }

        /// <summary>
        /// LoadUserInfo
        /// </summary>
        /// <param name="suppliedUserInfo"></param>
        /// <returns></returns>
        public virtual LoadedUserInfo LoadUserInfo(IUserInfo suppliedUserInfo)
        {
            // The base class finds no users, so an unchanged subclass accepts nobody.
            return null;
        }

        /// <summary>
        /// SetPassword
        /// </summary>
        /// <param name="suppliedUserInfo"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        public virtual void SetPassword(IUserInfo suppliedUserInfo, string oldPassword, string newPassword)
        {
            // do nothing.
        }

        /// <summary>
        /// Authenticate
        /// </summary>
        /// <param name="authInfo"></param>
        public virtual void Authenticate(IAuthenticationInfo authInfo)
        {
            // Without a record from CheckUserName, authInfo is left untouched, so password and key
            // flags keep whatever values they already hold.
            if (loadedUserInfo == null)
                return;

            // Any method other than Password is handled as public-key sign-in.
            if (authInfo.AuthenticationMethod == AuthenticationMethod.Password)
            {
                authInfo.IsCorrectPassword = loadedUserInfo.Password != null ? loadedUserInfo.Password == authInfo.Password
                    : Sha256Utils.IsCorrectPassword(loadedUserInfo.PasswordHash, loadedUserInfo.PasswordSalt, authInfo.Password);
                foreach (KeyValuePair<string, object> tag in loadedUserInfo.Tags)
                    authInfo.Tags[tag.Key] = tag.Value;
                // This flag is only ever raised here and never cleared, and it is set whether or
                // not the password matched.
                if (loadedUserInfo.MustChangePassword)
                {
                    authInfo.MustChangePassword = true;
                }
  
            }
            else
            {
                // IsValidKey is set only when VerifyPublicKey returns without throwing; a failed
                // signature check leaves it unset and passes the exception on to the caller.
                VerifyPublicKey(authInfo);
                authInfo.IsValidKey = true;
            }
        }

        /// <summary>
        /// VerifyPublicKey
        /// </summary>
        /// <param name="authInfo"></param>
        protected void VerifyPublicKey(IAuthenticationInfo authInfo)
        {

            // Every algorithm other than DSA takes the RSA branch, so stored RSA keys are used for
            // any non-DSA request.
            if (authInfo.KeyAlgorithm == EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA)
            {
                List<PublicKeys.DsaKey> keys = new List<PublicKeys.DsaKey>();
                foreach (byte[] buffer in loadedUserInfo.DSAPublicKeys)
                {
                    // A stored key that cannot be parsed is logged and skipped, so one damaged
                    // entry does not block the user's other keys.
                    try
                    {
                        PublicKeys.DsaKey key = (PublicKeys.DsaKey)keyFactory.GeneratePublicKey(buffer);
                        keys.Add(key);
                    }
                    catch (Exception ex)
                    {
                        m_logger.Debug(ex.Message);
                    }
                }

                KeyVerification.KeyVerifier.VerifyDsaKeys(keys.ToArray(), authInfo.KeyCheckData, authInfo.SignatureBlob);
            }
            else
            {
                List<RsaKeys.RsaKey> keys = new List<RsaKeys.RsaKey>();
                foreach (byte[] buffer in loadedUserInfo.RSAPublicKeys)
                {
                    try
                    {
                        RsaKeys.RsaKey key = (RsaKeys.RsaKey)keyFactory.GeneratePublicKey(buffer);
                        keys.Add(key);
                    }
                    catch (Exception ex)
                    {
                        m_logger.Debug(ex.Message);
                    }

                }

                // An exception results if it fails to authenticate
                KeyVerification.KeyVerifier.VerifyRsaKeys(keys.ToArray(), authInfo.KeyCheckData, authInfo.SignatureBlob);
            }
        }

        /// <summary>
        /// Determines if the supplied OpenSSH RSA Key is correct.
        /// </summary>
        /// <param name="rsaKeyBlob"></param>
        /// <param name="authInfo"></param>
        /// <returns></returns>
        public bool IsValidRSAKey(byte[] rsaKeyBlob, IAuthenticationInfo authInfo)
        {
            // Parse and signature failures both come back as false, and the reason is only logged.
            try
            {
                RsaKeys.RsaKey rsaKey = (RsaKeys.RsaKey)keyFactory.GeneratePublicKey(rsaKeyBlob);
                KeyVerification.KeyVerifier.VerifyRsaKey(rsaKey, authInfo.KeyCheckData, authInfo.SignatureBlob);
                return true;
            }
            catch (Exception ex)
            {
                m_logger.Debug("IsValidKey: {0}", ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Determines if the supplied formatted RSA Key is correct.
        /// </summary>
        /// <param name="formattedDSAKey"></param>
        /// <param name="authInfo"></param>
        /// <returns></returns>
        public bool IsValidRSAKey(string formattedDSAKey, IAuthenticationInfo authInfo)
        {
            // Encoding.ASCII turns any non-ASCII character into '?', so the key text must be plain
            // ASCII.
            return IsValidRSAKey(Encoding.ASCII.GetBytes(formattedDSAKey), authInfo);
        }

        /// <summary>
        /// Determines if the supplied OpenSSH DSA Key is correct.
        /// </summary>
        /// <param name="dsaKeyBlob"></param>
        /// <param name="authInfo"></param>
        /// <returns></returns>
        public bool IsValidDSAKey(byte[] dsaKeyBlob, IAuthenticationInfo authInfo)
        {
            try
            {
                PublicKeys.DsaKey dsaKey = (PublicKeys.DsaKey)keyFactory.GeneratePublicKey(dsaKeyBlob);
                KeyVerification.KeyVerifier.VerifyDsaKey(dsaKey, authInfo.KeyCheckData, authInfo.SignatureBlob);
                return true;
            }
            catch (Exception ex)
            {
                m_logger.Debug("IsValidKey: {0}", ex.Message);
                return false;
            }

        }


        /// <summary>
        /// Determines if the supplied formatted DSA Key is correct.
        /// </summary>
        /// <param name="formattedDSAKey"></param>
        /// <param name="authInfo"></param>
        /// <returns></returns>
        public bool IsValidDSAKey(string formattedDSAKey, IAuthenticationInfo authInfo)
        {
            // Encoding.ASCII turns any non-ASCII character into '?', so the key text must be plain
            // ASCII.
            return IsValidDSAKey(Encoding.ASCII.GetBytes(formattedDSAKey), authInfo);
        }

        /// <summary>
        /// Override this method to specify when resources should be allocated.
        /// For example, open a database connection based on information in the arguments.
        /// </summary>
        public virtual IDisposable Activate()
        {
            // The base class needs no resources and returns null, so callers must allow for a null
            // result.
            return null;
        }
        /// <summary>
        /// The configuration supplied for this authenticator.
        /// </summary>
        public string AuthenticatorConfiguration
        {
            get { return authenticatorInfo.Configuration; }
        }



        internal PublicKeyFactory keyFactory;

        /// <summary>
        /// Initializes an instance of the Authenticator class.
        /// </summary>
        public Authenticator()
        {
            // Created here so that the verification methods can use it even before Initialize has
            // run.
            keyFactory = new PublicKeyFactory(); 
        }
	}
}
