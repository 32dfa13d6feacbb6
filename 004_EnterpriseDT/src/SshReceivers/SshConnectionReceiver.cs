using System;
using System.Text;
using System.Collections;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.Debug;
using Transport.Channels;
using Transport.Events;
namespace SshReceivers
{
	/*===========================================================================
	|   Class
	+==========================================================================*/
	/// <summary>
	/// Receives events from an SSH connection.
	/// </summary>
	internal class SshConnectionReceiver : IChannelEvents
	{
		/// <summary>
		/// Debug logger
		/// </summary>
		private static Logger log = Logger.GetLogger ("SSHConnectionReceiver");

		/// <summary>
		/// indicates whether connection has closed
		/// </summary>
		private bool eof = false;

		/// <summary>
		/// server-side prompts for responding to with text to send
		/// </summary>
		private SSHAuthPrompt[] prompts = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal SshConnectionReceiver() : base()
		{
		}

		/// <summary>
		/// Indicates whether the connection has closed
		/// </summary>
		internal bool IsConnectionClosed()
		{
			return eof;
		}

		/// <summary>
		/// Gets the prompts and their responses
		/// </summary>
		internal SSHAuthPrompt[] GetAuthPrompts()
		{
			return prompts;
		}

		/// <summary>
		/// Sets the prompts and their responses
		/// </summary>
		internal void SetAuthPrompts(SSHAuthPrompt[] value)
		{
			prompts = value;
		}
		
		/// <summary>
		/// Message sent by the SSH peer. 
		/// </summary>
		/// <param name="display">false if the peer wants to send a message which should not be displayed without explicit requirement of the user</param>
		/// <param name="message">text encoded in ISO-10646 UTF-8</param>
		public void OnReceive(bool display, byte[] message)
		{
			// The message is decoded as ASCII although the peer sends UTF-8, so any non-ASCII
			// characters appear in the log as '?'.
			log.Debug("SSH_MSG_DEBUG message received ["
				+ Encoding.ASCII.GetString(message)+"]");
		}
		
		/// <summary>
		/// Message is thrown away by the SSH implementation. 
		/// </summary>
		/// <param name="message">sent by the peer</param>
		public void OnSend(byte[] message)
		{ 
			log.Debug("SSH_MSG_IGNORE message received");
		}
		
		/// <summary>
		/// Returns the configured responses for the prompts sent by the peer.
		/// </summary>
		///	<param name="prompt">sent by the peer, explains what type of text is required</param>
		public string[] TransformNames(String[] prompt)
		{
			// normally set, but could be Anonymous login
			if (prompts == null)
			{
				// With no prompts set, an empty array is returned, so no replies are sent for any
				// prompt the peer asks.
				return new String[0];				
			}
			            
			// we have some prompts
			ArrayList authprompt = new ArrayList();
            
			// This code reads all the required prompts
			for (int i = 0 ;  i < prompt.Length ; i++)
			{
				// The first configured prompt whose text is found in the peer's prompt wins, so a
				// short prompt listed early can shadow a longer, more specific one listed later.
				for (int j = 0 ;  j < prompts.Length ; j++)
				{
					// Check if this is a known prompt (if not, add nothing and it will be asked again)
					if(prompt[i].ToUpper().IndexOf(prompts[j].Prompt.ToUpper()) >= 0)
					{
						// A peer prompt that matches nothing adds no entry, so the returned array
						// can be shorter than the prompt array and later responses shift up to
						// earlier positions.
						authprompt.Add(prompts[j].Response);
						break;
					}
				}
			}
           
			// An empty result is returned when no peer prompt matches, and also when the peer
			// sends zero prompts.
			return (string[])authprompt.ToArray(typeof(string));          
		}

	    /// <summary>
	    /// Logs an error encountered on the connection.
	    /// </summary>
		public virtual void OnError(Exception reason, String message)
		{
			log.Error (message, reason);
		}
		
		/// <summary>
		/// Socket has closed. 
		/// </summary>
		/// <param name="exitCode">
		/// Exit code sent from the remote peer.
		/// </param>
		/// <param name="exitAction">
		/// Exit action of a program that the remote peer executed.
		/// </param>
		public virtual void OnStatus(int exitCode, String exitAction)
		{			
			// Set before logging so IsConnectionClosed reports true as soon as the peer's exit
			// status arrives.
			eof = true;
			log.Debug("Connection closed: " + exitAction + " (code=" + exitCode + ")");
		}
		
		/// <summary>
		/// Unknown message sent by the SSH peer. 
		/// </summary>
		public void OnFrame(byte type, byte[] message)
		{
			log.Debug("Unknown Message " + type);
		}

		/// <summary>
		/// Returns a session that is not accepted.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <param name="user"></param>
		/// <param name="localuser"></param>
		/// <returns></returns>
		public SessionInfo Negotiate(string host, int port, string user, int localuser)
		{
			// Accept is false and the directory and groups are null, so every session negotiated
			// here is refused.
			SessionInfo ar = new SessionInfo ();
			ar.Accept = false;
			ar.Directory = null;
			ar.Uid = 0;
			ar.Groups = null;

			return ar;
		}

		public void AttachChannel (IDataChannel channel, AuthenticationEventArgs args)
		{
		}
	}
}
