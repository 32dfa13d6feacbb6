/*
 * Authenticates FTP users against a users table reached over OLE DB, and lets them replace their
 * password. LoadUserInfo looks up the supplied name, marks it valid or not, and returns the stored
 * hash, home folder and must-change flag. SetPassword writes a new MD5 hash and clears that flag,
 * so a forced change is asked for only until one succeeds. Each call opens and disposes its own
 * connection.
 */
namespace EnterpriseDT.Net.FtpServer.Extensions.Test {
	using System;
	using EnterpriseDT.Net.FtpServer.Core;
	using System.Data;
	using EnterpriseDT.Util.Debug;
	using System.Data.OleDb;
	using System.Security.Cryptography;
	using System.Web.Security;

	public class ChangePasswordAuth : Authenticator {
		string connectionString;

		private static Logger log;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override LoadedUserInfo LoadUserInfo(IUserInfo suppliedUserInfo) {
			using (OleDbConnection cnn = new OleDbConnection(connectionString)) {
				cnn.Open();
				string sql = "SELECT PasswordHash, HomeFolder, MustChangePassword FROM Users WHERE UserName=?";
				OleDbCommand cmd = new OleDbCommand(sql, cnn);
				cmd.CommandText = sql;
				// OLE DB binds each ? by position, so the parameter name is only a label. A null
				// name is sent as an empty string, which matches no row unless a user has an empty
				// name.
				cmd.Parameters.AddWithValue("@UserName", (object) suppliedUserInfo.UserName ?? string.Empty);
				IDataReader reader = cmd.ExecuteReader();
				if (reader.Read()) {
					log.Debug("Found user " + suppliedUserInfo.UserName);
					suppliedUserInfo.IsValidUserName = true;
					LoadedUserInfo info = new LoadedUserInfo();
					String passwordHash = (string) reader[0];
					info.PasswordHash = passwordHash;
					info.HomeDirectory = reader[1].ToString();
					// Only text equal to "1" sets the flag: a stored 1 gives true, and 0 gives
					// false.
					info.MustChangePassword = reader[2].ToString().ToUpper() == "1";
					return info;
				} else {
					log.Debug("Failed to find user " + suppliedUserInfo.UserName);
					suppliedUserInfo.IsValidUserName = false;
					return null;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void SetPassword(IUserInfo suppliedUserInfo, string oldPassword, string newPassword) {
			using (OleDbConnection cnn = new OleDbConnection(connectionString)) {
				cnn.Open();
				string passwordHash = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword, "MD5");
				string sql = "UPDATE Users SET PasswordHash=?,MustChangePassword=0 WHERE UserName=?";
				OleDbCommand cmd = new OleDbCommand(sql, cnn);
				cmd.Parameters.AddWithValue("@PasswordHash", (object) passwordHash ?? string.Empty);
				cmd.Parameters.AddWithValue("@UserName", (object) suppliedUserInfo.UserName ?? string.Empty);
				int r = cmd.ExecuteNonQuery();
				// Zero rows updated means no user had that name, so the change is reported as
				// failed instead of passing silently.
				if (r == 0) {
					log.Error("Failed to update password for user " + suppliedUserInfo.UserName);
					throw new InvalidPasswordException("Failed to update password for user " + suppliedUserInfo.UserName);
				}
				log.Debug("Updated password for user " + suppliedUserInfo.UserName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ChangePasswordAuth() {
			connectionString = @"Provider=Microsoft.SQLSERVER.CE.OLEDB.3.5;Data Source=C:\ProgramData\Contoso Software\Complete FTP\users.sdf;";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ChangePasswordAuth() {
			log = Logger.GetLogger("ChangePasswordAuth");
		}
	}
}
