using System;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// When a request for a prompted response from the user is made,
	/// if it is from SFTP then the specified SSH force this method to be
	/// called to gather responses for the server prompts.
	/// 
	/// The prompt class allows you to track the prompt and the response.
	/// </summary>
	public class SSHAuthPrompt
	{
		/// <summary>
		/// These start empty rather than null, but the setters and the two-argument constructor can
		/// still store null.
		/// </summary>
		private string prompt = "";
		private string response = "";

		public SSHAuthPrompt()
		{
		}

		public SSHAuthPrompt(string prompt, string response) 
		{
			this.prompt = prompt;
			this.response = response;
		}

		/// <summary>
		/// The prompt sent by the server
		/// </summary>
		public string Prompt
		{
			get { return prompt; }
			set { prompt = value; }
		}

		/// <summary>
		/// The response the user provided back to the server
		/// </summary>
		public string Response
		{
			get { return response; }
			set { response = value; }
		}

		/// <summary>
		/// Convert the SSH Authentication Prompt to a user friendly string
		/// </summary>
		/// <returns>string</returns>
		public override String ToString()
		{
			// For example, prompt "Password:" with response "abc" gives: Prompt="Password:",
			// Response="abc".
			return String.Format(@"Prompt=""{0}"", Response=""{1}""", Prompt, Response);
		}

		/// <summary>
		/// The SSHAuthPromptimplementation of the Equals method
		/// </summary>
		/// <param name="obj">The object to compare with.</param>
		/// <returns>bool</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// The exact runtime type must match, so a derived instance never equals a base
			// instance.
			if (this.GetType() != obj.GetType())
				return false;
			SSHAuthPrompt other = (SSHAuthPrompt)obj;
			if (!object.Equals(this.Prompt, other.Prompt))
				return false;
			if (!object.Equals(this.Response, other.Response))
				return false;
			return true;
		}

		/// <summary>
		/// The SSHAuthPrompt implementation of the GetHashCode method
		/// </summary>
		/// <returns>int</returns>
		public override int GetHashCode()
		{
			// Built from the same two fields Equals compares, so equal prompts hash alike. Null
			// and empty values format the same and share a hash.
			return this.ToString().GetHashCode();
		}
	}
}
