using System;
using System.Text;
using EnterpriseDT.Net.FtpServer.Core;
using System.DirectoryServices;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Web.Security;
using Logger = EnterpriseDT.Util.Debug.Logger;

namespace Ftp.Users {
	/// <summary>
	/// Abstract base class for user implementations.
	/// </summary>
	internal abstract class FtpUserBase {

		/// <summary>
		/// Used as the domain when UserName has no backslash; Windows reads "." as the local
		/// account database.
		/// </summary>
		private const string CONTAINER_COMPUTER = ".";
		
		// Fields
		protected ConEwRJUcUyRC4357cu.SecurityPolicy UserManager;
		protected L9CSKXJbHJqLndFq9tG.ServerConfig config;
		/// <summary>
		/// The only per-user value not read from config; it stays null until SetHomeFolder is
		/// called.
		/// </summary>
		private string homeFolder;
		/// <summary>
		/// Stays null if the profile constructor throws, so a later LoadProfile tries again.
		/// </summary>
		private vcx1AJJkcwUu5pyh686.UnA84vJn4AYiWeuKnEu userProfile;

		public abstract string UserID {
			get;
		}

		public abstract string UserName {
			get;
		}

		private Logger log = Logger.GetLogger("User");

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected FtpUserBase(ConEwRJUcUyRC4357cu.SecurityPolicy userManager, L9CSKXJbHJqLndFq9tG.ServerConfig config) {
			UserManager = userManager;
			this.config = config;
		}
		
		/// <summary>
		/// Gets user id -- must be unique.
		/// </summary>
		public Guid UniqueId() {
			return config.B2eLEcVU6();
		}
		
		/// <summary>
		/// Gets the user name.
		/// </summary>
		public string FullName() {
			return config.GK3DAh523();
		}

		public string Domain() {
			return config.up7Y7wcQT();
		}

		public bool IsAdministrator() {
			return config.kt7gXV1Nk();
		}

		public bool IsReadOnly() {
			return config.i2DH2LMWi();
		}

		public bool IsEnabled() {
			return config.qyZuM07KB();
		}
		
		public bool CanLogin() {
			return config.bWTOGDlvj();
		}
		
		public bool IsHidden() {
			return config.VpoMVRgYa();
		}

		public string Comment() {
			return config.LYBFoMiCD();
		}
		
		public ZEtghOLbIqaV1ixBaIV.DataSetBinder Permissions() {
			return config.jrbVJVG8J();
		}
		
		public bool IsWindowsAccount() {
			return config.lqQ0ms8ve();
		}
		
		public ay.DataSetInitializer Limits() {
			return config.fTblGCxod();
		}
		
		public string PasswordHash() {
			return config.M5gyf7ZVS();
		}
		
		public bool IsLocked() {
			return config.aak();
		}

		public bool IsAnonymous() {
			return config.qin3VaekI();
		}

		public bool MustChangePassword() {
			return config.CLHffjNsB();
		}
		
		public fCWqN3arAVAE9OFD9iQ.ZbdRpZaCfmZGdjFcU33 DsaPublicKey() {
			return config.frqvHL0v0();
		}

		public R7J078xssC44aUdhFeT.dy RsaPublicKey() {
			return config.xPvIbD53F();
		}
		
		public string HomeFolder() {
			return this.homeFolder;
		}
		
		public void SetHomeFolder(string folder) {
			this.homeFolder = folder;
		}
		
		internal virtual void OnLoaded() {
		}

		public bool CheckAccess(Sites.SiteRunner site) {
			return config.aam(site);
		}

		public Guid GetAccessId(Sites.SiteRunner site) {
			return config.aal(site);
		}
		
		public string ResolvePath(string path) {
			return config.wDPqfPSMa(path);
		}
		
		public void EnsureDirectory(string path) {
			config.Zq67ePtH4(path);
		}
		
		public bool AcceptVisitor(Y2BK29Lrni83WAhac36.SmZfxtLCoXbd2uo8I5l visitor) {			
			return visitor.oZa7JrsA8(this);
		}
		
		/// <summary>
		/// Handles PKI authentication
		/// </summary>
		/// <returns>
		/// AuthenticationResult
		/// </returns>
		public KPbTmZJ3l540Ks5Re4E.UserCredential VerifyPublicKey(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm algorithm, byte[] data, byte[] signature) {
			
			// Any algorithm other than DSA is checked as RSA.
			if(algorithm == EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA) {
				VerifyDsaSignature(this.DsaPublicKey(), data, signature);
			}
			else {
				VerifyRsaSignature(this.RsaPublicKey(), data, signature);					
			}
		
			// Windows accounts get null instead of a credential, but only after the signature
			// checks above have run.
			if(IsWindowsAccount())
				return null;
			else
				return new KPbTmZJ3l540Ks5Re4E.UserCredential(this);
		}
		
		/// <summary>
		/// Verifies a DSA signature 
		/// </summary>
		private void VerifyDsaSignature(fCWqN3arAVAE9OFD9iQ.ZbdRpZaCfmZGdjFcU33 key, byte[] data, byte[] signature) {
			
			// Not caught in VerifyPublicKey, so it reaches the caller unchanged.
			if(key == null)
				throw new System.ArgumentException("DSA public key not set for user");
		
			// the PK library doesn't check the incomming signature type against the
			// signature type of the cert. We do this check here.

			if(signature.Length != 40) { // fixed ssh dsa signature length
				
				// Data is not fixed length. According to the ssh2 spec
				// Data is encoded as: 
				// dss : string "ssh-dss", uint32 s (s always 40), data[s]
				EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader reader = new EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader(signature);
				// A length other than 40 means the signature is wrapped in an SSH blob. The
				// algorithm name comes first and must match the key's algorithm before the inner
				// bytes are used.
				string format = Encoding.ASCII.GetString(reader.ReadString());
				if(am.oL0snyx6dik3a9b63Ex.EWBXp5RRH(format) != key.Algorithm) {
					log.Error("Algorithm mismatch (expected " + key.Algorithm + ")");
					throw new EnterpriseDT.Net.FtpServer.Core.AuthenticationException("Signature algorithm mismatch");
				}
				// Replaces the blob with its inner signature bytes, which the key check below
				// expects.
				signature = reader.ReadString();
			}

			// The signature is checked against the SHA-1 digest of data, not against data itself.
			key.__n3b0cc2e2095da0c7bcebee7e(signature, new SHA1CryptoServiceProvider().ComputeHash(data));
		}
	 			
		/// <summary>
		/// Verifies a RSA signature 
		/// </summary>
		private void VerifyRsaSignature(R7J078xssC44aUdhFeT.dy key, byte[] data, byte[] signature) {

			if(key == null)
				throw new System.ArgumentException("RSA public key not set for user");
			
			// the PK library doesn't check the incomming signature type against
			// the type of the cert. We do this check here
			
			if(signature.Length != 128) { // not fixed ssh rsa signature length
				
				// the data is not fixed length...
				// According to the ssh2 spec the RSA data is encoded in this way:
				// rsa : string "ssh-rsa", mpint s,  s = encrypt(private_key,H(M)),  
				//   where H(M) is encoded according to PKCS1 and encrypt performs
				//   a raw private key operation on that encoded data.
				// Mentalis RSA expects a fixed length of 128 bytes which is normally the case
				// But this is not guaranteed of course...
				EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader reader = new EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader(signature);
				// 128 bytes is taken as a bare signature; any other length is unwrapped the same
				// way as DSA.
				string format = Encoding.ASCII.GetString(reader.ReadString());
				if(am.oL0snyx6dik3a9b63Ex.EWBXp5RRH(format) != key.Algorithm) {
					log.Error("Algorithm mismatch (expected " + key.Algorithm + ")");
					throw new EnterpriseDT.Net.FtpServer.Core.AuthenticationException("Signature algorithm mismatch");
				}
				signature = reader.ReadString();
			}
			
			// As with DSA, the check runs against the SHA-1 digest of data.
			key.F30qeNZmP(signature, new SHA1CryptoServiceProvider().ComputeHash(data));
		}
		
		/// <summary>
		/// Handles username + password authentication.  Default implementation compares
		/// the supplied password against the stored password.  Subclasses may override this
		/// to provide alternative login methods (e.g NT domain authentication).
		/// </summary>
		/// <param name="password">Password sent by client.</param>
		/// <returns>
		/// AuthenticationResult - if the user is authenticated succesfully, then returns null.  If
		/// authentication failed, then return an instance of AuthenticationResult that specifies the
		/// reasone for failure.
		/// </returns>
		public virtual KPbTmZJ3l540Ks5Re4E.UserCredential Authenticate(string password) {
			try {
				if(IsWindowsAccount()) { // System provider authentication
					
					// Lets check to see if the user specified a domain...
					int i = this.UserName.IndexOf('\\');
					string domain;					
					string user;

					if(i >= 0) {
						domain = this.UserName.Substring(0, i);
						user = this.UserName.Substring(i + 1);					
						
						// Substring never returns null, so only an empty or blank prefix takes
						// this branch.
						if(domain == null || domain.Trim() == "") {
							domain = Environment.UserDomainName;
						}
					}
					else {
						domain = CONTAINER_COMPUTER;
						user = this.UserName;
					}					
					
					log.Debug("Searching domain {0} for user {1}", domain, user);
					
					// A failed Windows logon surfaces as an exception and is wrapped by the catch
					// below.
					WindowsIdentity ident = Impersonation.WindowsImpersonator.GetWindowsIdentity(domain, user, password);
					
					return new Impersonation.ImpersonatedUser(this, ident); 
				}
				
				// just do a straight comparison on the hashed passwords...
				string hashedPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");

				if(hashedPassword == PasswordHash())
					return new KPbTmZJ3l540Ks5Re4E.UserCredential(this);
				else 
					throw new EnterpriseDT.Net.FtpServer.Core.AuthenticationException("Incorrect password");
			}
			catch(Exception e) {				
				// Every failure, including a wrong password, leaves here as ServerException, so
				// callers never see AuthenticationException directly.
				log.Error(e.Message, e);
				throw new EnterpriseDT.Net.FtpServer.Core.ServerException(e, e.Message);
			}
		}

		/// <summary>
		/// Loads the user-profile
		/// </summary>
		public void LoadProfile() {

			// Loads the profile for the current thread's identity, and only once it has been
			// loaded successfully.
			if(userProfile == null)
				LoadUserProfile(WindowsIdentity.GetCurrent());
		}
		
		/// <summary>
		/// Loads the user-profile
		/// </summary>
		private void LoadUserProfile(WindowsIdentity identity) {
						
			// Needs WindowsProcessUser.EnsureInstance to have run first, because GetInstance
			// returns null before that.
			using(Windows.Identity.WindowsProcessUser.GetInstance().Impersonate()) {
				try {
					userProfile = new vcx1AJJkcwUu5pyh686.UnA84vJn4AYiWeuKnEu(identity);
					userProfile.Zq67ePtH4();
				}
				catch(Exception e) {
					// Errors are logged, not thrown, so callers must cope with a profile that was
					// not loaded.
					log.Error("Could not load user-profile for {0} - Make sure the Windows user {0} has logged in on this machine at least once.", e, this.UserName);
				}
			}
		}
	}
}
