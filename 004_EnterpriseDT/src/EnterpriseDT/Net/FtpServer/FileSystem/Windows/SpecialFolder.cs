/*
 * Resolves a small set of named user folders to disk paths. The first four enum members share
 * their values with Environment.SpecialFolder, so they are resolved by casting and calling
 * Environment.GetFolderPath. Home uses a value outside that enum and is read from the current
 * Windows identity's environment block, obtained through userenv.dll. Parse and ToString convert
 * between enum names and display names.
 */
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	public class SpecialFolder 
	{
		//----------------------------------------------------------------------
		public enum Type
		{
			Personal = System.Environment.SpecialFolder.Personal,
			DesktopDirectory = System.Environment.SpecialFolder.DesktopDirectory,
			MyPictures = System.Environment.SpecialFolder.MyPictures,
			MyMusic = System.Environment.SpecialFolder.MyMusic,
			/// <summary>
			/// Environment.SpecialFolder does not define this value, so the IsDefined check in
			/// GetFolderPath fails and Home falls through to the switch.
			/// </summary>
			Home = 10000
		}

		//----------------------------------------------------------------------
		[DllImport("userenv.dll", SetLastError=true)]
		static extern bool CreateEnvironmentBlock(ref IntPtr lpEnvironment, IntPtr  hToken, bool bConvert );

		//----------------------------------------------------------------------
		[DllImport("userenv.dll", SetLastError=true)]
		static extern bool DestroyEnvironmentBlock(ref IntPtr lpEnvironment);

		//----------------------------------------------------------------------
		public static string GetFolderPath(SpecialFolder.Type type)
		{
			// The cast is valid because the shared members have identical numeric values in both
			// enums.
			if (Enum.IsDefined(typeof(Environment.SpecialFolder), (int) type)) {
				return Environment.GetFolderPath((Environment.SpecialFolder) type);
			}
			switch (type) {
				case Type.Home: {
					Dictionary<string, string> envVars = GetEnvironmentVariables();
					// USERPROFILE is preferred; otherwise the drive and path are joined as is,
					// e.g. "C:" + "\Users\name" gives "C:\Users\name".
					if (envVars.ContainsKey("USERPROFILE")) {
						return (string) envVars["USERPROFILE"];
					} else if (envVars.ContainsKey("HOMEDRIVE") && envVars.ContainsKey("HOMEPATH")) {
						return (string) envVars["HOMEDRIVE"] + envVars["HOMEPATH"];
					} else {
						throw new EnterpriseDT.Net.FtpServer.Core.ServerErrorException(
							"Could not resolve environment variables for home folder");
					}
				}
			}
			// Reached for any numeric value that is neither a shared member nor Home.
			throw new ConfigException("No such special folder type {0}={1}", type.ToString(), (int) type);
		}
		//----------------------------------------------------------------------
		public static Type Parse(string s)
		{
			// Enum.Parse matches member names such as "MyMusic", not the display names from
			// ToString, so "My Music" does not parse back.
			return (Type) Enum.Parse(typeof(Type), s);
		}
		//----------------------------------------------------------------------
		public static string ToString(Type type)
		{
			switch (type) {
				case Type.Personal: return "My Documents";
				case Type.DesktopDirectory: return "Desktop";
				case Type.MyPictures: return "Pictures";
				case Type.MyMusic: return "My Music";
				case Type.Home: return "home";
			}
			throw new ConfigException("No such special folder type {0}={1}", type.ToString(), (int)type);
		}

		//----------------------------------------------------------------------
		private static Logger logger = Logger.GetLogger("SpecialFolder");

		//----------------------------------------------------------------------
		static Dictionary<string, string> GetEnvironmentVariables()
		{
			// Failures return this dictionary empty or partly filled instead of throwing; the Home
			// lookup then throws ServerErrorException if no usable keys exist.
			Dictionary<string, string> localenvvars = new Dictionary<string,string>();
			try {
				// create a block of Environment Variables
				IntPtr environmentVariableBlockPtr = IntPtr.Zero;
				// Passing false as the third argument builds the block from the token's user
				// profile without inheriting this process's environment.
				bool success = CreateEnvironmentBlock(ref environmentVariableBlockPtr, 
					WindowsIdentity.GetCurrent().Token, false );
				if (!success) {
					logger.Error("Could not create environment block: {0}", 
						null, Marshal.GetLastWin32Error());
					return localenvvars;
				}
				try {
					// Loop through block
					int bytesTotal = 0;
					while (true) {
						// get an environment variable from the block
						IntPtr currentVariable = (IntPtr) (environmentVariableBlockPtr.ToInt64() 
							+ (long) bytesTotal);
						// The block is a run of null-terminated UTF-16 strings ended by an empty
						// string.
						string environmentVariable = Marshal.PtrToStringUni(currentVariable);
						// point to next environment variable
						bytesTotal += Encoding.Unicode.GetByteCount(environmentVariable) + 2;
						// when we encounter "" that's the end of the environment block
						if (String.IsNullOrEmpty(environmentVariable)) {
							break;
						}
						// split the environment variable into name/value pair
						string name = environmentVariable.Substring( 0, environmentVariable.IndexOf("=") );
						string val = environmentVariable.Substring(
							environmentVariable.IndexOf("=") + 1,
							environmentVariable.Length - 1 - environmentVariable.IndexOf("="));
						// access environment variables as a dictionary
						logger.Debug("Adding environment variable {0}={1}", name, val);
						// Assigning through the indexer means that if a name occurs twice, the
						// later value wins instead of throwing.
						localenvvars[name] = val;
					}
					return localenvvars;
				} finally {
					// Sits in finally so the native block is released whether the loop returns or
					// throws.
					DestroyEnvironmentBlock(ref environmentVariableBlockPtr);
				}
			} catch(Exception e) {
				// Any exception, including one from a malformed entry, is only logged, and the
				// entries collected so far are returned.
				logger.Error("Error while reading environment variables", e);
			}
			return localenvvars;
		}
	}
}
