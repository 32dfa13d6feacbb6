/*
 * Turns server events into named values for scripts and message templates; derived classes react
 * to events by overriding OnTriggerEvent, which does nothing here, as do Initialize and Dispose.
 * PopulateEventRecord stores the values as properties of a global script object named "event",
 * with each key derived from its %Name% token by cleanEventName. ExpandTemplate replaces the same
 * %Name% tokens as text inside a template string. Both methods look up the target file's owner
 * through the session, then the logged-in user, then the site, server and client address. A
 * failure within the file group or the user group writes "???" for that group and logs the
 * exception message at debug level.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Trigger 
{
	/// <summary>
	/// Base plugin for triggering actions on server events
	/// </summary>
	public class Trigger : EnterpriseDT.Net.FtpServer.Core.PlugIn, PluginContracts.IPluginHandler, EnterpriseDT.Net.FtpServer.Core.IPlugIn, System.IDisposable
	{
		/// <summary>
		/// Logger
		/// </summary>
		private EnterpriseDT.Util.Debug.Logger log;
		
		/// <summary>
		/// Creates the trigger and its logger
		/// </summary>
		public Trigger(){
			log = EnterpriseDT.Util.Debug.Logger.GetLogger("Triggger");
		}
		
		/// <summary>
		/// The tag of the log lines the trigger writes from its own threads
		/// </summary>
		protected EnterpriseDT.Util.Debug.ILogTag GetLogTag(){
			// Created on the first call and then reused; GetType().Name is the runtime type, so a
			// derived trigger tags its lines with its own class name.
			return logTag ?? (logTag = new EnterpriseDT.Util.Debug.LogTag(GetType().Name));
		}

		/// <summary>
		/// Stays null until GetLogTag first runs.
		/// </summary>
		private EnterpriseDT.Util.Debug.LogTag logTag;

		/// <summary>
		/// Initialize plugin
		/// </summary>
		/// <param name="info">Plugin Context</param>
		public override void Initialize(EnterpriseDT.Net.FtpServer.Core.IPlugInInfo info){
		
		}
		
		/// <summary>
		/// Releases the plugin
		/// </summary>
		public override void Dispose(){
			
		}
		
		
		/// <summary>
		/// Triggers an event. Derived classes override this
		/// </summary>
		/// <param name="eventInfo">The event info to be passed as arguments to the trigger</param>
		public virtual void OnTriggerEvent(TriggerEvent eventInfo){
			
		}
		
		/// <summary>
		/// populates the script object "event" for a given event
		/// </summary>
		/// <param name="targetVirtualPath">What the virtual path is</param>
		/// <param name="eventName">The event type</param>
		/// <param name="eventStatus">Whether the transfer succeeded</param>
		/// <param name="remoteAddr">IP address</param>
		internal void PopulateEventRecord(string targetVirtualPath, string eventName, SessionContracts.ISessionContext session, string serverName,string siteName, bool   eventStatus,System.Net.IPAddress remoteAddr,string remoteHost,string remotePort, App.Converters.ScriptEngineHost replacements){
		
		// Every key below passes through cleanEventName, so the "%OwnerEmail%" token becomes the
		// property "ownerEmail" on the "event" object.
		App.ScriptBinding.ScriptObjectBuilder scriptableReplacements = 
			replacements.DefineGlobalObject("event");
		
		scriptableReplacements.AddValue(cleanEventName("%Type%"), replacements.ToJsValue(eventName));
		scriptableReplacements.AddValue
		  (cleanEventName("%Time%"), replacements.ToJsValue(DateTime.Now));
		// The key is remoteHost itself and the value is remotePort; because cleanEventName reads
		// the first character, a null or empty remoteHost makes this call throw.
		scriptableReplacements.AddValue(cleanEventName(remoteHost), 
		  replacements.ToJsValue(remotePort));
						
						
		// With a session, the file keys are added only for a non-blank path; a blank or null path
		// leaves them off the object entirely.
		if (session != null) {
			if(targetVirtualPath!=null && targetVirtualPath.Trim()!=""){
				try{
					VirtualFiles.VirtualFile elementInfo= 
					  session.Site.Server.GetVirtualFileSystem().GetFile(session, targetVirtualPath);
					  
					// The owner is the user whose ID is the OwnerID of the permissions applied to
					// the node for this session; a null user here would throw on the next
					// statement and end up in the catch below.
					Users.FtpUser ownerUser= 
						session.Site.Server.UserManager.GetUserByID(elementInfo.Node.GetAppliedPermissions(session).OwnerID); 
					
					// A null email or full name is stored as an empty string, while the user name
					// is passed through unchanged.
					scriptableReplacements.AddValue
          		      (cleanEventName("%OwnerEmail%"), 
          		       replacements.ToJsValue( 
            		     (ownerUser.Email!=null?ownerUser.Email:"")
            		   ));
					scriptableReplacements.AddValue
          		      (cleanEventName("%OwnerFullName%"), 
          		       replacements.ToJsValue( 
            		    ( (ownerUser.FullName!=null?ownerUser.FullName:""))
            		  ));
					scriptableReplacements.AddValue
          		      (cleanEventName("%OwnerUserName%"), 
          		       replacements.ToJsValue( 
            		     (ownerUser.UserName)
            		  ));  
            		   
					// GetFolderPath and GetWindowsFilePath catch their own exceptions and return
					// "", so a failed adapter lookup never reaches the catch below.
					scriptableReplacements.AddValue(cleanEventName("%WindowsFolder%"), 
					  replacements.ToJsValue
					  (  GetFolderPath(targetVirtualPath,session) ));
					scriptableReplacements.AddValue(cleanEventName("%WindowsPath%"), 
					  replacements.ToJsValue
					  (  GetWindowsFilePath(targetVirtualPath,session)  ));
					scriptableReplacements.AddValue(cleanEventName("%FileName%"), 
					  replacements.ToJsValue
					  (  VirtualFiles.VirtualFile.GetFileName(targetVirtualPath) ));
					scriptableReplacements.AddValue(cleanEventName("%FilePath%"), 
					  replacements.ToJsValue(targetVirtualPath));
					// FolderPath and VirtualFolder carry the same value.
					scriptableReplacements.AddValue(cleanEventName("%FolderPath%"), 
					  replacements.ToJsValue
					  (  VirtualFiles.VirtualFile.GetFolderPath(targetVirtualPath) ));					
					scriptableReplacements.AddValue(cleanEventName("%VirtualFolder%"), 
					replacements.ToJsValue
					  (  VirtualFiles.VirtualFile.GetFolderPath(targetVirtualPath) ));
					scriptableReplacements.AddValue(cleanEventName("%VirtualPath%"), 
					  replacements.ToJsValue(targetVirtualPath));
					// In this method transferStatus is only set when there is a session and a
					// path; ExpandTemplate replaces the matching token in every case.
					scriptableReplacements.AddValue(cleanEventName("%TransferStatus%"), 
					  replacements.ToJsValue(
					   (eventStatus?"success":"failure")) );
					 
					
				}catch(Exception e){
					// The catch writes "???" for every key in the file group, transferStatus
					// included, even though its value depends only on eventStatus.
					log.Debug(e.Message);
					scriptableReplacements.AddValue(cleanEventName("%OwnerEmail%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%OwnerFullName%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%OwnerUserName%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%WindowsFolder%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%WindowsPath%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%FileName%"), 
					  replacements.ToJsValue("???"));
					scriptableReplacements.AddValue(cleanEventName("%FilePath%"), 
					  replacements.ToJsValue("???"));
					scriptableReplacements.AddValue(cleanEventName("%FolderPath%"), 
					  replacements.ToJsValue("???"));					
					scriptableReplacements.AddValue(cleanEventName("%VirtualFolder%"), 
					  replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%VirtualPath%"), 
					replacements.ToJsValue("???") );
					scriptableReplacements.AddValue(cleanEventName("%TransferStatus%"), 
					replacements.ToJsValue("???") );
				}
			
			}
			
			
			// Without a logged-in user, the login keys are not added at all.
			if(session.User!=null){
				try{
					
					//The user's email
					scriptableReplacements.AddValue(cleanEventName("%LoginEmail%"), 
					  replacements.ToJsValue( 
					   ( (session.User.Email!=null?session.User.Email:""))
					   ) 
					  );
					//The user's full name
					scriptableReplacements.AddValue(cleanEventName("%LoginFullName%"), 
					  replacements.ToJsValue( 
					     ( (session.User.FullName!=null?session.User.FullName:""))
					  ));					
					scriptableReplacements.AddValue(cleanEventName("%LoginUserName%"), 
					  replacements.ToJsValue( 
					      (session.User.UserName)
					  ));	
				}catch(Exception e){
					log.Debug(e.Message);
					scriptableReplacements.AddValue(cleanEventName("%LoginEmail%"), 
					  replacements.ToJsValue("???")
					  );
					//The user's full name
					scriptableReplacements.AddValue(cleanEventName("%LoginFullName%"), 
					  replacements.ToJsValue("???")
					  );					
					scriptableReplacements.AddValue(cleanEventName("%LoginUserName%"), 
					  replacements.ToJsValue("???")
					  );	
				}					
			}
			
			//IPv4 or IPv6 address
			scriptableReplacements.AddValue(cleanEventName("%ClientIP%"), 
			  replacements.ToJsValue(
			    (remoteAddr!=null?remoteAddr:session.RemoteEndPoint.Address).ToString()
			    )
			  );
			
			// Explicit siteName and serverName arguments take precedence over the session's
			// values, just as remoteAddr takes precedence over the session endpoint for clientIP
			// above.
			scriptableReplacements.AddValue(cleanEventName("%SiteName%"), 
			  replacements.ToJsValue( (siteName!=null?siteName:session.Site.Name) ) );
			scriptableReplacements.AddValue(cleanEventName("%ServerName%"), 
			  replacements.ToJsValue( (serverName!=null?serverName:session.Site.Server.Name) ) );
		} else {
			// Without a session, only the site, server and client IP keys can be set, and each one
			// only when its argument is non-null.
			if ( siteName != null) {
			scriptableReplacements.AddValue(cleanEventName("%SiteName%"),
			  replacements.ToJsValue( siteName));
				
			}
			if ( serverName != null){
				scriptableReplacements.AddValue(cleanEventName("%ServerName%"),
				  replacements.ToJsValue( serverName ));
			}
			
			if ( remoteAddr != null) {
				scriptableReplacements.AddValue(cleanEventName("%ClientIP%"),
				  replacements.ToJsValue((remoteAddr ).ToString()) );
			}
			
			
		}
		
	}
		
	/// <summary>
	/// Strips the % symbols from a variable name and lowercases its first character
	/// </summary>
	private string cleanEventName(string cleanIt){
			// All % signs are removed, not only the outer ones; for example "%OwnerEmail%" becomes
			// "OwnerEmail" and then "ownerEmail". An input of only % signs leaves an empty string
			// and indexing it throws.
			cleanIt=cleanIt.Replace("%","");
			cleanIt=Char.ToLower(cleanIt[0])+cleanIt.Substring(1);
			return cleanIt;
	}
		
		/// <summary>
		/// Expands the replacement variables in a template
		/// </summary>
		/// <param name="eventStatus">Whether the transfer succeeded</param>
		/// <returns>The expanded template</returns>
		internal string ExpandTemplate(string replacementString, string targetVirtualPath, string eventName, string pathFilter, SessionContracts.ISessionContext session, string serverName,string siteName, bool eventStatus,string customServerTimestampCode,string customReplacementOutput) {
		// After the replacement below, the pattern reads %Timestamp\:(?<format>[^%]+)%, so a token
		// such as %Timestamp:yyyy-MM-dd% becomes the current time in that format. An invalid
		// format makes DateTime.ToString throw, and nothing here catches it.
		const string timestampPattern = "%Timestamp:format%"; 
		          
		        // Replace string with timestamp as per formatting 
		        replacementString = System.Text.RegularExpressions.Regex.Replace(replacementString, 
		          timestampPattern.Replace(":format", "\\:(?<format>[^%]+)"),
													new System.Text.RegularExpressions.MatchEvaluator(FormatTimestamp));
				
				
				// StringBuilder.Replace changes every occurrence and is case-sensitive.
				System.Text.StringBuilder result=new System.Text.StringBuilder(replacementString);
				
				 
			       
			       // Each token reads DateTime.Now separately, so %Date%, %DateAndTime% and %Time%
			       // can differ slightly around a second or midnight boundary.
			       result.Replace("%Date%", DateTime.Now.ToLongDateString());
													
			       result.Replace("%DateAndTime%", DateTime.Now.ToString());
			       
			       // %Event% and %Type% both expand to eventName.
			       result.Replace("%Event%", eventName);
			       result.Replace("%Type%", eventName);
			        
			       // A null replacement value removes the token, so a null pathFilter erases
			       // %PathFilter%.
			       result.Replace("%PathFilter%", pathFilter);
			       result.Replace("%Time%", DateTime.Now.ToLongTimeString());
			        
			       result.Replace("%TransferStatus%", 
			          (eventStatus?"success":"failure" ) 
			       );
					// customServerTimestampCode is the text to search for; StringBuilder.Replace
					// throws when it is null or empty.
					result.Replace(customServerTimestampCode,
					            customReplacementOutput); 
															
															
					// With a session, the file and user groups follow the same rules as
					// PopulateEventRecord, but they act on the text.
					if (session != null) {
						if(targetVirtualPath!=null && targetVirtualPath.Trim()!=""){
							try{
								VirtualFiles.VirtualFile elementInfo= 
								  session.Site.Server.GetVirtualFileSystem().GetFile(session, targetVirtualPath);
								  
								Users.FtpUser ownerUser= 
									session.Site.Server.UserManager.GetUserByID(elementInfo.Node.GetAppliedPermissions(session).OwnerID); 
								  
								result.Replace("%OwnerEmail%", 
								  (ownerUser.Email!=null?ownerUser.Email:"") );
								result.Replace("%OwnerFullName%", 
								  (ownerUser.FullName!=null?ownerUser.FullName:"") );
								result.Replace("%OwnerUserName%", 
								  (ownerUser.UserName) );
								  
								result.Replace("%WindowsFolder%", GetFolderPath(targetVirtualPath,session) );
								result.Replace("%WindowsPath%", GetWindowsFilePath(targetVirtualPath,session) );
								result.Replace("%FileName%", VirtualFiles.VirtualFile.GetFileName(targetVirtualPath));
								result.Replace("%FilePath%", targetVirtualPath);
								result.Replace("%FolderPath%", 
								  VirtualFiles.VirtualFile.GetFolderPath(targetVirtualPath));
								result.Replace("%VirtualFolder%", 
								  VirtualFiles.VirtualFile.GetFolderPath(targetVirtualPath));
								result.Replace("%VirtualPath%", targetVirtualPath);
								
								
							}catch(Exception e){
								// Tokens already replaced before the failure are no longer in the
								// text, so only the tokens still present become "???".
								log.Debug(e.Message);
								result.Replace("%OwnerEmail%", "???" );
								result.Replace("%OwnerFullName%", "???" );
								result.Replace("%OwnerUserName%", "???" );
								result.Replace("%WindowsFolder%", "???"  );
								result.Replace("%WindowsPath%", "???"  );
								result.Replace("%FileName%", "???"  );
								result.Replace("%FilePath%", "???"  );
								result.Replace("%FolderPath%", "???"  );
								result.Replace("%VirtualFolder%", "???"  );
								result.Replace("%VirtualPath%", "???"  );
							}
						
						}
						
						
						if(session.User!=null){
							try{
								
								//The user's email
								result.Replace("%LoginEmail%", 
								    (session.User.Email!=null?session.User.Email:"")
								  );
								//The user's full name
								result.Replace("%LoginFullName%", 
								    (session.User.FullName!=null?session.User.FullName:"")
								  );					
								result.Replace("%LoginUserName%", 
								  (session.User.UserName)
								  );	
							}catch(Exception e){
								// As with the file group, only the login tokens not yet replaced
								// become "???".
								log.Debug(e.Message);
								result.Replace("%LoginEmail%", "???" );
								//The user's full name
								result.Replace("%LoginFullName%", "???" );					
								result.Replace("%LoginUserName%", "???"  );	
							}					
						}
						
						//IPv4 or IPv6 address
						result.Replace("%ClientIP%", session.RemoteEndPoint.Address.ToString());
						
						// With a session, the site, server and client IP always come from the
						// session, and the siteName and serverName arguments are ignored.
						result.Replace("%SiteName%", session.Site.Name);
						result.Replace("%ServerName%", session.Site.Server.Name);
					} else {
						// Without a session, a null siteName or serverName removes its token,
						// while the client IP, user and file tokens stay in the output unexpanded.
						result.Replace("%SiteName%", siteName );
						result.Replace("%ServerName%", serverName );
						
					}
														
														
														                              
		     // Return result       
		     return result.ToString();
		}
		
		/// <summary>
		/// Maps the virtual path to the adapter's file path and returns "" if that call throws.
		/// </summary>
		private static string GetWindowsFilePath(string virtualPath,SessionContracts.ISessionContext session)
		{
			try{
				return session.GetAdapterFilePath(virtualPath);
			}catch{
				return "";
			}
		}
		
		private static string GetFolderPath(string virtualPath,SessionContracts.ISessionContext session)
		{
			try
			{
				// Returns the directory part of the adapter path; for example "C:\ftp\a\b.txt"
				// gives "C:\ftp\a".
				return System.IO.Path.GetDirectoryName(session.GetAdapterFilePath(virtualPath));
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
        /// A static method to handle the match evaluation of timestamps
        /// </summary> 
        private static string FormatTimestamp(System.Text.RegularExpressions.Match match) { 
            // Called once per regex match, so each %Timestamp:...% token is formatted from its own
            // DateTime.Now, using the text captured in the "format" group.
            DateTime now = DateTime.Now; 
            return now.ToString(match.Groups["format"].Value); 
        }
	}

}
