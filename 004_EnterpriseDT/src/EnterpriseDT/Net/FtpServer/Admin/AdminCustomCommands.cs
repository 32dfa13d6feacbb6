using System;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using FtpServer.FolderAdmin;
using FtpUserAdmin;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// Implementation of customised remote commands for administrative
	/// actions.
	/// </summary>
	public class AdminCustomCommands : RemoteCommands
	{
		private Logger logme = Logger.GetLogger("AdminCustomCommands");
		
		[CustomCommandName(new string[] { "useradd" }), CustomCommandHelp("add a new non-Windows user")]
		public string AddUser(params string[] args)
		{
			// This must run before GetOpt is built, because it shortens args to drop the username.
			string username = GetUsernameArg(ref args);

			string comment = null;
			string fullName = null;
			string homeDir = null;
			string hashedPassword = null;
			string rawPassword = null;
			string publicKey = null;

			bool readOnly = false; 
			bool helpText = false;
			bool errorFound = false;

			// A letter followed by ':' takes a value. 'h' and 'i' are bare flags.
			GetOpt gopt = new GetOpt("useradd", args, 0,
				"c:n:d:k:p:r:hi");

			int opt;
			while( (opt = gopt.Getopt()) != -1 )
			{
				switch(opt)
				{
					case 'c' :    comment = gopt.OptArg; break;
					case 'n' :    fullName = gopt.OptArg; break;
					case 'k' :    publicKey = gopt.OptArg; break;
					case 'd' :    homeDir = gopt.OptArg; break;
					case 'p' :    hashedPassword = gopt.OptArg; break;
					case 'r' :    rawPassword = gopt.OptArg; break;
					case 'h' :    helpText = true; break;
					case 'i' :    readOnly = true; break;
					case '?' :    errorFound = true; break;
					default :     errorFound = true; break;
				}
			}
                
			// Help and parse errors are checked before the username, so "useradd -h" shows the
			// usage even without a name.
			if(helpText || errorFound)
			{
				return "useradd [-h] [-i] [-c comment] [-n fullname] [-d home_dir] " +
					"(-p hashedpassword|-r rawpassword) [-k publickeystring] username";
			}

			// Need a username to proceed
			if(username == null)
			{
				return "Failed to create new user: username not found";
			}

			// Check for getopt errors.
			if(gopt.ErrorMessages != null && gopt.ErrorMessages.Length > 0)
			{
				return "Failed to create new user " + username + ": invalid arguments";
			}

			// Hashed paswsord if supplied, otherwise raw.
			bool hashPassword = (hashedPassword != null);
			// When both -p and -r are given, the hashed password wins. When neither is given,
			// password is null and is passed on as null.
			string password = hashPassword ? hashedPassword : rawPassword;

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// The change, the rollback and the save all run inside one lock. Another command
				// that locks Server.Config therefore cannot slip its edits between this change and
				// its save.
				try
				{					
					// Attempt to add user
					UserAdministrator helper = new UserAdministrator(Server, Session);
					helper.AddUser(Server.Config, username, password, 
						hashPassword, homeDir, fullName, comment, publicKey, readOnly);
					
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to create user {0}: {1}", username, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						// Undoes the in-memory edits left by the failed call, so a later save does
						// not write them. If this throws, the failure is only logged and the
						// caller still gets the original error.
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback user changes: {0}",  ex.Message);
					}

					// The save step below is skipped, so nothing from a failed change is
					// persisted.
					return message;
				}
			
				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save new user " + username;
				}
			}
			
			return "New user " + username + " created successfully";			
		}		

		[CustomCommandName(new string[] { "usermod" }), CustomCommandHelp("modify a user's properties")]
		public string ModifyUser(params string[] args)
		{			
			string username = GetUsernameArg(ref args);

			string comment = null;
			string fullName = null;
			string homeDir = null;
			string hashedPassword = null;
			string rawPassword = null;
			string publicKey = null;
			string tcpipProtocols = null;

			bool helpText = false;
			bool errorFound = false;
                        
			// Unlike useradd, there is no -n or -i option here; -t sets the TCP/IP protocols.
			GetOpt gopt = new GetOpt("usermod", args, 0,
				"c:t:d:k:p:r:h");

			int opt;
			while( (opt = gopt.Getopt()) != -1 )
			{
				switch(opt)
				{
					case 'c' :        comment = gopt.OptArg; break;
					case 't' :        tcpipProtocols = gopt.OptArg; break;
					case 'd' :        homeDir = gopt.OptArg; break;                    
					case 'p' :        hashedPassword = gopt.OptArg; break;
					case 'r' :        rawPassword = gopt.OptArg; break;
					case 'k' :        publicKey = gopt.OptArg; break;
					case 'h' :        helpText = true; break;
					case '?' :        errorFound = true; break;
					default :         errorFound = true; break;
				}
			}

			if(helpText || errorFound)
			{
				return "usermod [-h] [-t tcpipprotocols] [-c comment] "+
					" [-d home_dir] [-p hashedpassword|-r rawpassword] "+
					"[-k publickeystring] username";
			}

			// Need a username to proceed
			if(username == null)
			{
				return "Failed to modify user: username not found";
			}

			// Check for getopt errors.
			if(gopt.ErrorMessages != null && gopt.ErrorMessages.Length > 0)
			{
				return "Failed to modify user " + username + ": invalid arguments";
			}
			
			// Hashed paswsord if supplied, otherwise raw.
			bool hashPassword = (hashedPassword != null);
			string password = hashPassword ? hashedPassword : rawPassword;

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				try
				{
					// Attempt to change user
					UserAdministrator helper = new UserAdministrator(Server, Session);
					// Null fields are passed through as they are.
					helper.UpdateUser(Server.Config, username, password, 
						hashPassword, homeDir, fullName, comment, publicKey, 
						tcpipProtocols);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to modify user {0}: {1}", username, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback user changes: {0}",  ex.Message);
					}

					return message;
				}
			
				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save changes to user " + username;
				}
			}
			
			return "User " + username + " modified successfully";			
		}

		[CustomCommandName(new string[] { "userdel" }), CustomCommandHelp("delete a user")]
		public string DeleteUser(string userName)
		{
			// Takes a single positional name and does not parse options. A null name returns the
			// usage text, which has no "successfully".
			if(userName == null)
			{
				return "userdel username";
			}
		
			UserAdministrator helper = new UserAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				try
				{
					// Attempt to delete user
					helper.DeleteUser(Server.Config, userName);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to delete user {0}: {1}", userName, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback user changes: {0}",  ex.Message);
					}

					return message;
				}
			
				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to delete user " + userName;
				}
			}
			
			return "User " + userName + " deleted successfully";
		}

		/// <summary>
		/// Takes the last argument as the username when it does not start with '-', and removes it
		/// so GetOpt never sees it. For example, {"-r", "pw", "bob"} gives "bob" and leaves {"-r",
		/// "pw"}. With no arguments, or a last argument such as "-i", it returns null and leaves
		/// args unchanged.
		/// </summary>
		private string GetUsernameArg(ref string[] args)
		{
			string username = null;

			// the username must be the last element of the array and not start with '-'
			if(args.Length > 0)
			{
				string lastArg = args[args.Length-1];

				if( !lastArg.StartsWith("-") )
				{
					username = lastArg;
				
					// remove the username from the arguments array 
					string[] temp = new String[args.Length-1];
					for(int i = 0; i < temp.Length; i++)
					{
						temp[i] = args[i];
					}
					args = temp;
				}
			}
			return username;
		}
        
		[CustomCommandName(new string[] { "folderadd" }), CustomCommandHelp("create a new folder in the virtual filesystem")]
		public string AddFolder(params string[] args)
		{           
			string type = null;
			string virtualPath = null;
			string pathParam = null;
			string owner = null;
			string group = null;

			bool isVirtual = true; 
			bool helpText = false;
			bool errorFound = false;
                        
			// 'c' has no ':' so it is a bare flag, while the other option letters take values.
			GetOpt gopt = new GetOpt("folderadd", args, 0, "ct:v:p:u:g:h");

			int opt;
			while( (opt = gopt.Getopt()) != -1 )
			{
				switch(opt)
				{
					case 't' : type = gopt.OptArg; break;
					case 'v' : virtualPath = gopt.OptArg; break;
					case 'p' : pathParam = gopt.OptArg; break;
					case 'u' : owner = gopt.OptArg; break;
					case 'g' : group = gopt.OptArg; break;
					// -c clears isVirtual, and AddFolder receives its negation. The check below
					// allows this only for Windows folders.
					case 'c' : isVirtual = false; break;
					case 'h' : helpText = true; break;
					case '?' : errorFound = true; break;
					default : errorFound = true; break;
				}
			}
                
			if(helpText || errorFound)
			{
				return "folderadd -t virtual|windows|networkmacro -v virtualpath " +
					"[-p path] [-u username] [-g groupname] [-c]";
			}
			
			// This is only a default; the type checks below always overwrite it or return.
			FolderType folderType = FolderType.VirtualFolder;
            
			// Indicate that no type is available
			if(type == null)
			{
				return "Failed to create new folder: type not found\r\n"+
					"folderadd -t virtual|windows|networkmacro -v virtualpath " +
					"[-p path] [-u username] [-g groupname] [-c]";
			}


			// Matches any case-insensitive prefix of a type name, so "v", "Win" and "net" are all
			// accepted. The three names start with different letters, so a non-empty prefix
			// matches at most one of them.
			if("virtual".StartsWith(type.ToLower()))
			{
				folderType = FolderType.VirtualFolder;
			}
			else if("windows".StartsWith(type.ToLower()))
			{
				folderType = FolderType.WindowsFolder;
			}
			else if("networkmacro".StartsWith(type.ToLower()))
			{
				folderType = FolderType.NetworkMacroFolder; 
			} 
			else
			{
				return "Unrecognized folder type '" + type + "'";
			}

			// Indicate that no path is available
			if(virtualPath == null)
			{
				return "Failed to create new folder: path not found\r\n"+
					"folderadd -t virtual|windows|networkmacro -v virtualpath " +
					"[-p path] [-u username] [-g groupname] [-c]";
			}
			
			// Check for getopt errors.
			if(gopt.ErrorMessages != null && gopt.ErrorMessages.Length > 0)
			{
				// The type and path are validated before parse errors, so a missing -t or -v is
				// reported first.
				return "Failed to create new folder " + virtualPath + ": invalid arguments\r\n"+
					"folderadd -t virtual|windows|networkmacro -v virtualpath " +
					"[-p path] [-u username] [-g groupname] [-c]";
			}

			// -c is rejected for virtual and network-macro folders.
			if(folderType != FolderType.WindowsFolder && isVirtual == false)
			{
				return "Only Windows folders can be created\r\n"+
					"folderadd -t virtual|windows|networkmacro -v virtualpath " +
					"[-p path] [-u username] [-g groupname] [-c]";
			}

			// Windows and network-macro folders need a -p path. Virtual folders may leave it null.
			if(folderType == FolderType.WindowsFolder || 
				folderType == FolderType.NetworkMacroFolder)
			{
				// Need a windows path to use
				if(pathParam == null)
				{
					return "A path must be supplied for the new folder\r\n"+
						"folderadd -t virtual|windows|networkmacro -v virtualpath " +
						"[-p path] [-u username] [-g groupname] [-c]";
				}
			}
			
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to add folder
				try
				{
					helper.AddFolder(folderType, virtualPath, pathParam,
						owner, group, !isVirtual);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to create folder {0}: {1}", virtualPath, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}
			
				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save new folder '" + virtualPath + "'";
				}
			}
			
			return "New folder '" + virtualPath + "' created successfully";			
		}

		[CustomCommandName(new string[] { "foldermod" }), CustomCommandHelp("modify an existing folder in the virtual filesystem")]
		public string ModifyFolder(params string[] args)
		{
			string virtualPath = null;
			string pathToChange = null;

			bool helpText = false;
			bool errorFound = false;
                        
			// Both -v and -p are required. There is no positional argument.
			GetOpt gopt = new GetOpt("foldermod", args, 0, "v:p:h");

			int opt;
			while( (opt = gopt.Getopt()) != -1 )
			{
				switch(opt)
				{
					case 'v' : virtualPath = gopt.OptArg; break;
					case 'p' : pathToChange = gopt.OptArg; break;
					case 'h' : helpText = true; break;
					case '?' : errorFound = true; break;
					default : errorFound = true; break;
				}
			}
                
			if(helpText || errorFound)
			{
				return "foldermod -v virtualpath -p pathtochange";
			}
			
			// Indicate that no virtual path is available
			if(virtualPath == null)
			{
				return "Failed to modify folder: virtual path of folder not found\r\n" +
					"foldermod -v virtualpath -p pathtochange";
			}

			// Indicate that no path to change is available
			if(pathToChange == null)
			{
				return "Failed to modify folder: path to change not found\r\n" +
					"foldermod -v virtualpath -p pathtochange";
			}

			FolderAdministrator helper = new FolderAdministrator(Server, Session);
			
			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to modify folder
				try
				{
					helper.SetFolderConfiguration(virtualPath, pathToChange);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to modify folder {0}: {1}", virtualPath, e.Message);

					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}

				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save folder changes '" + virtualPath + "'";
				}
			}
			
			return "Folder '" + virtualPath + "' modified successfully";			
		}
		
		[CustomCommandName(new string[] { "folderdel" }), CustomCommandHelp("delete an existing folder in the virtual filesystem")]
		public string DeleteFolder(params string[] args)
		{           
			string virtualPath = null;

			bool helpText = false;
			bool errorFound = false;
                        
			GetOpt gopt = new GetOpt("folderdel", args, 0, "v:h");

			int opt;
			while( (opt = gopt.Getopt()) != -1 )
			{
				switch(opt)
				{
					case 'v' : virtualPath = gopt.OptArg; break;
					case 'h' : helpText = true; break;
					case '?' : errorFound = true; break;
					default : errorFound = true; break;
				}
			}
                
			if(helpText || errorFound)
			{
				return "folderdel -v virtualpath";
			}
			
			// Indicate that no virtual path is available
			if(virtualPath == null)
			{
				return "Failed to delete folder: virtual path of folder not found\r\n" +
					"folderdel -v virtualpath";
			}
						
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to delete folder
				try
				{
					helper.DeleteFolder(virtualPath);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to delete folder {0}: {1}", virtualPath, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}
			
				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to delete folder '" + virtualPath + "'";
				}
			}
			
			return "Folder '" + virtualPath + "' deleted successfully";			
		}      

		[CustomCommandName(new string[] { "chown" }), CustomCommandHelp("change the owner of a folder in the virtual filesystem")]
		public string ChangeFolderOwner(params string[] args)
		{           
			// Needs exactly two positional arguments, owner first and path second. No options are
			// parsed, so "-h" would be taken as a username.
			if(args.Length != 2)
			{
				return "chown username virtualpath (e.g. chown myuser /test)";
			}

			string username = args[0];
			string virtualPath = args[1];
			
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to change owner
				try
				{
					helper.SetFolderOwner(virtualPath, username);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to change folder owner {0}: {1}", virtualPath, e.Message);

					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}

				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save change to folder '" + virtualPath + "'";
				}
			}
			
			return "Ownership changed successfully";
		}
		
		[CustomCommandName(new string[] { "chgrp" }), CustomCommandHelp("change the group of a folder in the virtual filesystem")]
		public string ChangeFolderGroup(params string[] args)
		{           
			// Needs exactly two positional arguments, group first and path second. No options are
			// parsed.
			if(args.Length != 2)
			{
				return "chgrp group virtualpath (e.g. chgrp mygroup /test)";
			}

			string groupname = args[0];
			string virtualPath = args[1];
			
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to change group
				try
				{
					helper.SetFolderGroup(virtualPath, groupname);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to change folder group {0}: {1}", virtualPath, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}

				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save change to folder '" + virtualPath + "'";
				}
			}
			
			return "Group changed successfully";
		}

		[CustomCommandName(new string[] { "chmod" }), CustomCommandHelp("change the permissions of a folder in the virtual filesystem")]
		public string ChangeFolderPermissions(params string[] args)
		{           
			// Needs exactly two positional arguments, the permission string first and the path
			// second. The string is passed through unparsed.
			if(args.Length != 2)
			{
				return "chmod [u|g|o][+|=|-]permissions[,] virtualpath "+
					"(permissions in Unix format, either octal or rwx, e.g. chmod u=rwx,g=rx,o=r /test)";
			}

			string permissions = args[0];
			string virtualPath = args[1];
			
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to change permissions
				try
				{
					helper.SetFolderPermissions(virtualPath, permissions);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to change folder permissions {0}: {1}", virtualPath, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}

				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save change to folder '" + virtualPath + "'";
				}
			}
			
			return "Permissions changed successfully";
		}

		[CustomCommandName(new string[] { "chmodx" }), CustomCommandHelp("change the extended permissions of a folder in the virtual filesystem")]
		public string ChangeFolderPermissionsExtended(params string[] args)
		{           
			// Needs exactly two positional arguments, the extended permission string first and the
			// path second.
			if(args.Length != 2)
			{
				return "chmodx [u|g|o][+|=|-]extendedpermission[,] virtualpath "+
					 " e.g. chmod u+FileRead /test)";
			}

			string permissions = args[0];
			string virtualPath = args[1];
			
			FolderAdministrator helper = new FolderAdministrator(Server, Session);

			// Ensure only one thread writes to the database at a time
			lock(Server.Config)
			{
				// Attempt to change permissions
				try
				{
					helper.ChangePermission(virtualPath, permissions);
				}
				catch(Exception e)
				{
					string message = String.Format
						("Failed to change folder permissions {0}: {1}", virtualPath, e.Message);
					
					logme.Error(message);

					// Attempt to rollback
					try
					{
						Server.Config.RejectChanges();
					}
					catch(Exception ex)
					{
						logme.Warn("Failed to rollback folder changes: {0}",  ex.Message);
					}

					return message;
				}

				// Persist configuration
				try
				{
					Server.ConfigStore.Save(true);
				}
				catch(Exception e)
				{
					// When an exception occurs, the config will be in an unknown
					// inconsistent state, which is cleared from memory when the FTP
					// service is restarted.
					logme.Error("Failed to save configuration: {0} ({1})", e, Server.Config.GetErrors());
				
					return "Failed to save change to folder '" + virtualPath + "'";
				}
			}
			
			return "Permissions changed successfully";
		}

		/// <summary>
		/// These overloads share the script name "userAdd" and differ only in argument count. Each
		/// one puts the username last because GetUsernameArg reads it from there.
		/// </summary>
		[JavascriptInvokable("userAdd")]
		public void AddUserJS(string userName, string password)
		{
			// This always sends the password as raw (-r).
			AssertSuccess(AddUser(new string[] { "-r", password, userName}));
		}

		[JavascriptInvokable("userAdd")]
		public void AddUserJS(string userName, string password, bool passwordHashed)
		{
			// passwordHashed selects -p, which AddUser treats as an already-hashed password.
			AssertSuccess(AddUser(new string[] { 
				passwordHashed ? "-p" : "-r", password, userName}));
		}

		[JavascriptInvokable("userAdd")]
		public void AddUserJS(string userName, string password, 
			bool passwordHashed, string homeFolder)
		{
			AssertSuccess(AddUser(new string[] { 
				passwordHashed ? "-p" : "-r", password, "-d", homeFolder, userName}));
		}
		
		[JavascriptInvokable("userAdd")]
		public void AddUserJS(string userName, string password, bool passwordHashed, 
			string homeFolder, string fullName)
		{
			AssertSuccess(AddUser(new string[] { 
				passwordHashed ? "-p" : "-r", password, "-d", homeFolder, "-n", 
				fullName, userName}));
		}
		
		[JavascriptInvokable("userAdd")]
		public void AddUserJS(string userName, string password, bool passwordHashed,
			string homeFolder, string fullName, string description)
		{
			AssertSuccess(AddUser(new string[] { 
				passwordHashed ? "-p" : "-r", password, "-d", homeFolder, "-n", 
				fullName, "-c", description, userName}));
		}

		[JavascriptInvokable("userDel")]
		public void UserDelJS(string userName)
		{
			// A null name makes DeleteUser return its usage text, which AssertSuccess turns into
			// an exception.
			AssertSuccess(DeleteUser(userName));
		}
		
		[JavascriptInvokable("folderAdd")]
		public void AddFolderJS(string virtualPath)
		{
			// Virtual folders need no -p path, so none is passed.
			AssertSuccess(AddFolder(new string[] { 
				"-t", "virtual", "-v", virtualPath}));
		}
		
		[JavascriptInvokable("folderAdd")]
		public void AddFolderJS(string virtualPath, string windowsPath)
		{
			// This overload always creates a Windows folder.
			AssertSuccess(AddFolder(new string[] { 
				"-t", "windows", "-v", virtualPath, "-p", windowsPath}));
		}

		[JavascriptInvokable("folderAdd")]
		public void AddFolderJS(string virtualPath, string folderType, string windowsPath)
		{
			// folderType is passed through unchanged, so prefix matching and the path requirement
			// of AddFolder both apply.
			AssertSuccess(AddFolder(new string[] { 
				"-t", folderType, "-v", virtualPath, "-p", windowsPath}));
		}
		
		[JavascriptInvokable("folderAdd")]
		public void AddFolderJS(string virtualPath, string folderType, string windowsPath, 
			string owner, string group)
		{
			AssertSuccess(AddFolder(new string[] { 
				"-t", folderType, "-v", virtualPath, "-p", windowsPath, "-u", owner, "-g", group}));
		}
		
		[JavascriptInvokable("folderMod")]
		public void ModifyFolderJS(string virtualPath, string pathToChange)
		{
			// Both values are required by ModifyFolder, so a null in either makes the call throw
			// through AssertSuccess.
			AssertSuccess(ModifyFolder(new string[] {
				"-v", virtualPath, "-p", pathToChange}));
		}

		[JavascriptInvokable("folderDel")]
		public void DeleteFolderJS(string virtualPath)
		{
			AssertSuccess(DeleteFolder(new string[] { 
				"-v", virtualPath}));
		}  

		/// <summary>
		/// Asserts that the given execution string indicates success.
		/// </summary>
		private void AssertSuccess(string result)
		{
			// Success is detected only by the word "successfully" in the returned text, so every
			// success message in this class must contain it and no failure message may. Failure
			// messages also embed user names, paths and exception text, so the word can reach them
			// that way too. A null result counts as success.
			if(result != null && !result.Contains("successfully"))
			{
				throw new EnterpriseDT.Net.FtpServer.Http.Javascript.JavascriptException(result);
			}
		}
	}
}
