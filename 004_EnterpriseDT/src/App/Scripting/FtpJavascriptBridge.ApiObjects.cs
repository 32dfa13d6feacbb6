using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Jint;
using Jint.Native;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using App.Converters;
using SiteCommandProcessing;
using Transactions.Callbacks;
using ClientSessions;
using DatabaseAccess;
using DatabaseConnections;
using DatabaseTransactions;
using VirtualFiles;
using FtpSessions;
using PlugInHosts;

namespace App.Scripting
{
	internal partial class FtpJavascriptBridge
	{
		private partial class SmtpMailer
		{
			/// <summary>
			/// 	Sends the given mail using the configured SMTP server.
			/// </summary>
			/// <param name="from"></param>
			/// <param name="to"></param>
			/// <param name="subject"></param>
			/// <param name="body">
			/// 	If its a string, it'll just be assigned as the body.  
			/// 	Otherwise it's a js object with a property for each 
			/// 	mime-type written in camel case, e.g. textPlain, textHtml.
			/// </param>
			/// <param name="attachments">
			/// 	An array of file paths, relative to the current virtual directory
			/// 	or absolute in virtual format.
			/// </param>
			/// <param name="headers">
			/// 	Custom headers as an object in the form {name: value, ...}
			/// </param>
			public void SendMail (
					string from, 
					string to,
					string subject,
					JsObject body, 
					JsArray attachments,
					JsObject headers)
			{
				try
				{
					if (string.IsNullOrEmpty(smtpHost))
					{
						throw new JsException(engine3.ToJsValue<string>("mail.smtp.server not set"));
					}
					if (string.IsNullOrEmpty(from))
					{
						throw new JsException (engine3.ToJsValue<string>("from not set"));
					}
					if (string.IsNullOrEmpty(to))
					{
						throw new JsException (engine3.ToJsValue<string>("to not set"));
					}

					// smtpClient is shared, and Host, Port, Credentials and EnableSsl are set on
					// every call just before Send. Holding the lock across the whole sequence
					// stops concurrent sends from mixing each other's settings.
					lock (smtpClient)
					{
						log.Debug("Sending mail from {0} to {1} using SMTP server {2}:{3} - {4}", 
							from, to, smtpHost, smtpPort, subject);

						smtpClient.Host = smtpHost;
						smtpClient.Port = smtpPort;

						// Credentials are assigned only when both the user name and the password
						// are non-empty. Otherwise the Credentials property is left as it was.
						if (!string.IsNullOrEmpty(smtpUserName) && !string.IsNullOrEmpty(smtpPassword))
						{
							smtpClient.Credentials = new System.Net.NetworkCredential(smtpUserName, smtpPassword);
						}
						else
						{
							log.Debug("No SMTP credentials set");
						}

						smtpClient.EnableSsl = enableSsl;

						using (MailMessage msg = new MailMessage ())
						{

						msg.From = new MailAddress (from);
						msg.To.Add (to);

						if (subject != null)
						{
							msg.Subject = subject;
						}

						// create the body...
						if (body != null)
						{
							// A string body becomes the plain message body. Any other object is
							// treated as a map from camel-case MIME names to contents, and each
							// entry becomes an alternate view.
							if (body is JsString)
							{
								// plain text message...
								msg.Body = ((JsInstance)body).Value.ToString();
							}
							else if (body != null)
							{
								// must be an object with an entry for each mime type...
								foreach (string key in body.GetKeys())
								{
									var contentType = body[key] as JsObject;
									// Values that aren't JS objects are skipped, so they add no
									// view.
									if (contentType != null)
									{
										// value is contents to be put in an email
										var contentStr = contentType.Value.ToString();
										var mimeType = new StringBuilder();

										// transform fooBar into foo/bar
										var prev = '\x0';
										foreach (var c in key)
										{
											if (char.IsLetter(c))
											{
												// Converts a camel-case key into a MIME type. A
												// slash goes in wherever an upper-case letter
												// follows a character that isn't upper case, and
												// every letter is lower-cased. For example,
												// "textPlain" becomes "text/plain" and "textXHTML"
												// becomes "text/xhtml". Non-letters are dropped, so
												// "textHtml5" becomes "text/html".
												if (!char.IsUpper(prev) && char.IsUpper(c))
												{
													mimeType.Append('/');
												}

												mimeType.Append(char.ToLower(c));
												// prev only tracks letters, so a skipped digit or
												// symbol never breaks up a run of capitals.
												prev = c;
											}
										}

										msg.AlternateViews.Add(
											new AlternateView(
												new MemoryStream(System.Text.Encoding.UTF8.GetBytes (contentStr)), 
												mimeType.ToString()));
									}
								}
							}
						}

						// create attachments...
						if (attachments != null)
						{
							foreach (JsInstance attVal in attachments.GetValues())
							{
								// convert virtual path to real path...
								if (attVal is JsString)
								{
									string attPath = attVal.Value.ToString();
									// Relative paths are resolved against the current working
									// directory. Absolute virtual paths are used as given.
									if (PathUtil.IsRelative(attPath))
									{
										attPath = PathUtil.Combine(getWorkDir2(), attPath);
									}
									VirtualFile attFile = fileStore.GetFile(session2, attPath);
									msg.Attachments.Add (
											new Attachment (
													attFile.GetReadStream(session2),
													attFile.Name));
								}
							}
						}

						// add custom headers...
						if (headers != null)
						{
							foreach (string headerName in headers.GetKeys())
							{
								JsInstance headerEntry = headers[headerName];
								// Header values are cast to JsObject, and entries with a null
								// value are left out.
								if (headerEntry != null && ((JsObject)headerEntry).Value != null)
								{
									msg.Headers.Add(headerName, ((JsObject)headerEntry).Value.ToString());
								}
							}
						}

						smtpClient.Send (msg);
						log.Debug("Sent mail from {0} to {1} using SMTP server {2}:{3} - {4}", 
							from, to, smtpHost, smtpPort, subject);
						}
					}
				}
				catch (Exception e)
				{
					// Every failure in this method is rethrown with the "Error while sending
					// e-mail: " prefix, including the validation errors thrown above.
					throw new JsException (engine3.ToJsValue<string>("Error while sending e-mail: " + e.Message));
				}
			}

			/// <summary>
			/// Accepts SMTP certificates that validated without errors.
			/// </summary>
			private static bool AcceptAnyCertificate(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyError)
			{
				return sslPolicyError == SslPolicyErrors.None;
			}
		}

		private sealed class InvocationState
		{
			public FtpJavascriptBridge owner;
			public ScriptEngineHost engine;
			public EnterpriseDT.Net.FtpServer.Http.WebAppRequest req;
			public VirtualFile scriptPath;

			/// <summary>
			/// Invokes a script function via JSON-RPC.
			/// </summary>
			/// <param name="method">The method to invoke</param>
			/// <param name="parameters">The method parameters</param>
			/// <returns>The return value</returns>
			public object InvokeRemote(string method, object[] parameters)
			{
				try
				{
					// The throttle key is the request path joined to the method name. A request
					// path of "/api/x.js" with method "foo" gives "/api/x.js.foo".
					owner.host.UserSession.Site.ThrottleAPICall(req.Uri.AbsolutePath + "." + method, owner.GetIndexOf(method));

					log.Debug("Calling {0}.{1} via JSON-RPC", scriptPath.Name, method);

					engine.ConvertArguments(parameters);
					return engine.CallFunction(method, parameters);
				}
				catch (JintRuntimeException e)
				{
					log.Error(e.ToString(), e);

					if (engine.CurrentSourceCode != null)
					{
						log.Error(engine.CurrentSourceCode.ToString ());
					}

					// rethrow with additional info
					int lineNo = owner.GetErrorCode(e);
					JsInstance errorObj = owner.GetErrorData(e);
					throw new JintException (
							e.ToString(), lineNo, errorObj, 
							engine.CurrentSourceCode, 
							e.JintStackTrace, e);
				}
			}
		}

		private sealed class WorkDirContext
		{
			public string workDir;

			public string GetWorkDir()
			{
				return workDir;
			}
		}

		private sealed class SiteAdminApi
		{
			public Site site;
			public Server server;
			public ScriptEngineHost engine;
			public DatabaseConnectionManager databases;
			public IClientSession context;
			public GetWorkDirDelegate getWorkDir;
			private static Predicate<Site> siteFilter;

			/// <summary>
			/// Login the user on the current session.
			/// </summary>
			/// <param name="userName">The login name for the user</param>
			/// <param name="password">The user's plaintext password</param>
			/// <param name="usePublicFolderAsRoot">
			/// 	Whether or not to use the public folder as the root folder
			///		for the user
			/// </param>
			/// <param name="isPersistent">Whether the login is persistent</param>
			public void Login (JsString userName, JsString password, JsBoolean usePublicFolderAsRoot, JsBoolean isPersistent)
			{
				// A missing usePublicFolderAsRoot or isPersistent argument counts as true.
				context.Login(userName.ToString(), password.ToString(), (usePublicFolderAsRoot == null || usePublicFolderAsRoot.ToBoolean()), getWorkDir(), isPersistent == null || isPersistent.ToBoolean());
			}

			/// <summary>
			/// Logout the currently logged in user
			/// </summary>
			public void Logout ()
			{
				context.Disconnect ();
			}

			public JsObject OpenFileSystem (string path)
			{
				return CreateFileObjectFromPath(path, context, engine, getWorkDir());
			}

			public string GetSessionId ()
			{
				return context.UserSession.GetWorkingDirectory ();
			}

			public void SetWorkingDirectory (string path)
			{
				context.UserSession.ChangeWorkingDirectory(path);
			}

			public JsObject ExecuteCommand (string command, JsArray arguments)
			{
				try
				{
					log.Debug("Executing command {0}", command);
					IUserSession userSession = context.UserSession;
					SiteCommandProcessor processor = new SiteCommandProcessor(userSession.Site.Server.PlugInManager);
					// A null arguments array is treated as zero arguments.
					object[] args = new object[arguments != null ? arguments.Length : 0];
					for (int i = 0; i < args.Length; i++)
					{
						args[i] = arguments.get(i).ToObject();
					}
					object result = processor.InvokeWithProtocol(userSession, RPCProtocol.JsonRpc, command, args);
					// The processor reports a failure by returning an Exception rather than
					// throwing one.
					if (result is Exception)
					{
						Exception ex = (Exception)result;
						log.Error("SiteCommandProcess.Execute returned exception", ex);
						throw new JsException(engine.ToJsValue<string>("Error executing command: " + ex.Message));
					}
					return engine.ToJsValue<string>(result != null ? result.ToString() : null);
				}
				catch (JintException)
				{
					throw;
				}
				catch (Exception e)
				{
					log.Error("Exception thrown while executing command", e);
					throw new JsException(engine.ToJsValue<string>("Error executing command: " + e.Message));
				}
			}

			/// <summary>
			/// Calls the given function with an administrator session and
			/// restores the user's session afterwards.
			/// </summary>
			public void RunAsAdmin (JsFunction function)
			{
				EnsureAdmin(engine, context);
				List<Site> sites = server.GetSites();
				// The predicate is created once and cached in a static field that all instances
				// share.
				if (siteFilter == null)
				{
					siteFilter = new Predicate<Site>(IsNotSystemSite);
				}
				// Find returns the first site that isn't a system site, or null if every site is a
				// system site.
				Site adminSite = sites.Find(siteFilter);
				IUserSession userSession = context.UserSession;
				// The admin session keeps the user's endpoints and log tag, so log output still
				// ties back to this connection.
				IUserSession adminSession = new ServerSession(adminSite, userSession.LocalEndPoint, userSession.RemoteEndPoint, userSession.LogTag);
				try
				{
					log.Debug("Entering admin context");
					context.UserSession = adminSession;
					using (ContextScopeFactory.GetInstance().CreateScope())
					{
						engine.CallFunction(function, new object[0]);
					}
				}
				finally
				{
					log.Debug("Exiting admin context");
					context.UserSession = userSession;
				}
			}

			/// <summary>
			/// Returns the user name of the current user session.
			/// </summary>
			public String GetUserName ()
			{
				return context.UserSession.UserName;
			}

			/// <summary>
			/// Returns <code>true</code> if the user session is an
			/// anonymous session, <code>false</code> otherwise
			/// </summary>
			public bool IsAnonymous ()
			{
				return context.UserSession.IsAnonymous;
			}

			public String GetSessionToken () 
			{
				return context.UserSession.FullHomePath;
			}

			/// <summary>
			///	Changes the user's account password.
			/// </summary>
			public void ChangePassword (JsString newPassword)
			{
				// The anonymous check comes first, so the later checks only run for a logged-in
				// session with a User.
				if (context.UserSession.IsAnonymous)
				{
					throw new JsException (engine.ToJsValue<string>("Not logged in"));
				}

				// Password changes are refused when they are disabled server-wide, and also for
				// Windows (NT) users.
				if (!server.Config.AllowChangePassword)
				{
					log.Warn ("Attempt to change password disallowed because password changes are disabled.");
					throw new JsException (engine.ToJsValue<string>("Password changes not permitted"));
				}

				if (context.UserSession.User.IsWindowsUser())
				{
					log.Warn ("Windows users can't change password.");
					throw new JsException (engine.ToJsValue<string>("Password changes not permitted"));
				}

				context.UserSession.Password = newPassword.ToString();
				log.Info ("Password changed");
			}

			/// <summary>
			///	Sets some data to be associated with the current session.
			/// </summary>
			public void SetTag (JsString name, JsInstance value)
			{
				context.UserSession.Tags[name.ToString()] = value;
			}

			/// <summary>
			///	Returns the data associated with the current session under
			///	<code>name</code>, or <code>null</code> if there is none.
			/// </summary>
			public JsInstance GetTag (JsString name)
			{
				object value;
				if (!context.UserSession.Tags.TryGetValue(name.ToString(), out value))
				{
					return null;
				}

				// The cast assumes the tag was stored as a JsInstance, which is what SetTag
				// stores. Any other stored object makes the cast throw.
				return (JsInstance)value;
			}

			/// <summary>
			///	Removes a value associated with the current session.
			///	Throws if <code>name</code> doesn't exist.
			/// </summary>
			public void RemoveTag (JsString name) 
			{
				// Remove returns false for an unknown name, so removing a missing tag is an error
				// rather than a no-op.
				if (!context.UserSession.Tags.Remove(name.ToString()))
				{
					throw new JintException("No such tag: " + name);
				}
			}

			/// <summary>
			/// Clears all the tags of the current session.
			/// </summary>
			public void ClearTags () 
			{
				context.UserSession.Tags.Clear();
			}

			/// <summary>
			/// Returns the name of the server.
			/// </summary>
			public String GetServerName () 
			{
				return server.Config.MachineServerRow.Name;
			}

			/// <summary>
			/// Returns the name of the site.
			/// </summary>
			public String GetSiteName () 
			{
				return site.Name;
			}

			/// <summary>
			/// Returns the welcome message of the site.
			/// </summary>
			public String GetWelcomeMessage () 
			{
				return site.FTPConfiguration.WelcomeMessage;
			}

			/// <summary>
			/// Returns the database object initialized with the given connection string.
			/// </summary>
			public JsObject OpenDatabase (JsString connStr, JsString version)
			{
				// A null, empty or whitespace-only connection string is rejected before any
				// database object is created.
				if (connStr == null || connStr.ToString().Trim () == "") 
				{
					throw new ArgumentNullException ("connectionString");
				}
				
				return CreateDatabaseObject(engine, databases, connStr, version);
			}
			
			/// <summary>
			/// Logs into the local server admin API.
			/// </summary>
			public JsObject OpenRemoteAdmin () 
			{
				// The user must have permission on the Admin API plug-in before the login is
				// attempted.
				if (!server.PlugInManager.GetPlugIn(SystemGuids.AdminAPI).UserHasPermission(context.UserSession.User.UserID))
				{
					throw new PlugInPermissionException(
							"User {0} does not have permission for Admin API plug-in", 
							context.UserSession.UserName);
				}
				
				// Login to API
				var remoteAccess = (RemoteAccess)server.PlugInManager.CreatePlugInInstance(
					context.UserSession, 
					SystemGuids.AdminAPI, 
					false);
				
				// create the object...
				var configObj = CreateAdminApi (engine, server, remoteAccess);

				// warn that changes are only saved explicitly...
				engine.Run("console.log('IMPORTANT!  Changes to the config will not be saved until applyChanges() is called.')");

				return configObj;
			}

			public bool IsDebugging ()
			{
				return engine.IsClrAccessAllowed();
			}

			public void SetDebugging (bool isEnabled)
			{
				// This toggles whether scripts running in this engine can access CLR types.
				engine.SetClrAccessAllowed(isEnabled);
			}

			private static bool IsNotSystemSite (Site s)
			{
				return !s.IsSystemSite;
			}
		}

		private sealed class DatabaseApi
		{
			public DatabaseConnection database;
			public ScriptEngineHost engine;

			public JsString GetDatabaseName ()
			{
				return (JsString)engine.ToJsValue<string>(database.GetLastRowIdQuery());
			}

			public void BeginTransaction (JsFunction callback)
			{
				TransactionCallbackState state = new TransactionCallbackState();
				state.owner = this;
				state.callback = callback;
				// The callback runs inside the transaction, and the transaction object is its only
				// argument.
				database.ExecuteInTransaction(new Invoke2(state.OnTransactionStarted));
			}

			public void BeginTransactionAsync (JsFunction callback)
			{
				AsyncTransactionCallbackState state = new AsyncTransactionCallbackState();
				state.owner = this;
				state.callback = callback;
				// Same as BeginTransaction, but the transaction is started through
				// QueryInTransaction instead.
				database.QueryInTransaction(new Invoke2(state.OnTransactionStartedAsync));
			}

			private sealed class TransactionCallbackState
			{
				public DatabaseApi owner;
				public JsFunction callback;

				public void OnTransactionStarted (TransactionExecutor transaction)
				{
					owner.engine.CallFunction(callback, new object[] { CreateTransactionObject(owner.engine, transaction) });
				}
			}

			private sealed class AsyncTransactionCallbackState
			{
				public DatabaseApi owner;
				public JsFunction callback;

				public void OnTransactionStartedAsync (TransactionExecutor transaction)
				{
					owner.engine.CallFunction(callback, new object[] { CreateTransactionObject(owner.engine, transaction) });
				}
			}
		}

		private sealed class TransactionApi
		{
			public ScriptEngineHost engine;
			public TransactionExecutor transaction;

			public JsObject ExecuteQuery (JsString sql)
			{
				return CreateSqlResult(engine, transaction.Execute(sql.ToString()));
			}

			public JsObject ExecuteQueryWithParameters (JsString sql, JsObject argument)
			{
				return CreateSqlResult(engine, transaction.ExecuteWithParameter(sql.ToString(), argument));
			}

			public JsObject ExecuteQueryWithArguments (JsString sql, JsArray arguments)
			{
				return CreateSqlResult(engine, transaction.ExecuteWithArguments(sql.ToString(), arguments));
			}
		}

		private sealed class AdminContext
		{
			public ConfigDataSet config;
			public ScriptEngineHost engine;
			public Server server;
			public RemoteAccess remoteAccess;

			public JsArray GetSites() 
			{
				JsArray array = engine.CreateJsArray (); 			
				
				// User sites
				foreach (ConfigDataSet.SiteRow row in config.Site)
				{
					if (!row.System) {
						array.put (array.Length, CreateSiteObject(engine, row, server));	
					}
				}
				
				// System sites
				foreach (ConfigDataSet.SiteRow row in config.Site)
				{
					if (row.System) {
						array.put (array.Length, CreateSiteObject(engine, row, server));
					}
				}
				
				return array;
			}
			
			public void SaveChanges() 
			{
				ConfigDataSet changes = 
					(ConfigDataSet) config.GetChanges();

				// GetChanges returns null when nothing is pending, so there is nothing to send.
				if (changes == null) 
				{
					engine.Run("console.log('No changes.')");
					return;
				} 
				
				remoteAccess.SaveConfigDataSet(changes);
				// AcceptChanges runs only after the save succeeds, so the next save sends only
				// later edits. If SaveConfigChanges throws, the edits stay pending.
				config.AcceptChanges();

				engine.Run("console.log('Changes saved')");
			}
		}

		private sealed class NodeApi
		{
			public ScriptEngineHost engine;
			public ConfigDataSet config;

			/// <summary>
			/// Returns the root nodes in the config.
			/// </summary>
			public JsArray GetRootNodes () 
			{
				JsArray array = engine.CreateJsArray (); 
				ConfigDataSet.NodeRow root;
				
				// Do top level nodes
				foreach (System.Data.DataRow n in config.Node.Select("ParentNodeID IS NULL"))
				{
					root = (ConfigDataSet.NodeRow) n;
					array.put (array.Length, (JsInstance)CreateNodeObject(engine, root, config));
				}

				return array;
			}
			
			/// <summary>
			/// Adds the specified node type to the config.
			/// </summary>
			public JsObject AddNode(JsString type)
			{
				ConfigDataSet.NodeRow row = config.Node.NewNodeRow();
				// Each new node gets a fresh Guid as its key.
				row.NodeID = Guid.NewGuid();
				// Single quotes are doubled for the DataTable filter expression, so a type
				// "O'Brien" becomes Name='O''Brien'.
				System.Data.DataRow[] rows = config.NodeType.Select("Name='" + type.ToString().Replace("'", "''") + "'");
				if (rows.Length == 0) 
				{
					throw new JintException("No such folder-type: " + type.ToString());
				}
				// If several node types share the name, the first match is used.
				row.NodeTypeRow = (ConfigDataSet.NodeTypeRow) rows[0];
				
				// The row is only added to the in-memory config; it is persisted when SaveChanges
				// is called on the admin object.
				config.Node.AddNodeRow(row);
				
				return CreateNodeObject(engine, row, config);
			}

			public JsArray GetUsers () 
			{
				JsArray array = engine.CreateJsArray (); 			
				foreach (ConfigDataSet.UserRow row in config.User) 
				{
					array.put (array.Length, (JsInstance)CreateUserObject(engine, row));
				}
				return array;
			}
		}
	}
}
