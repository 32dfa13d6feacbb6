using System;

namespace EnterpriseDT.Net.Ftp.Ssh
{
    /// <summary>
    /// Represents a keyboard-interactive authentication prompt. 
    /// </summary>
    public class SSHAuthPrompt
    {
        /// <summary>
        /// Construct a new SSHAuthPrompt
        /// </summary>
        public SSHAuthPrompt()
        {
            // Both fields start as empty strings rather than null.
            this.prompt = "";
            this.response = "";
        }

        /// <summary>
        /// Construct a new SSHAuthPrompt
        /// </summary>
        /// <param name="prompt">Prompt presented by server</param>
        /// <param name="response">Response to the prompt</param>
        public SSHAuthPrompt(string prompt, string response)
        {
            this.prompt = "";
            this.response = "";
            // Arguments are stored as given, so a null prompt or response stays null.
            this.prompt = prompt;
            this.response = response;
        }

        /// <summary>
        /// Prompt from server
        /// </summary>
        public string Prompt
        {
            get { return prompt; }
            set { prompt = value; }
        }

        /// <summary>
        /// Response to prompt
        /// </summary>
        public string Response
        {
            get { return response; }
            set { response = value; }
        }

        /// <summary>
        /// Debugging string
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            return string.Format("Prompt=\"{0}\", Response=\"{1}\"", prompt, response);
        }
        /// <summary>
        /// Equals test
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>If the same</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Exact type match, so an SSHPasswordPrompt never equals a plain SSHAuthPrompt with
            // the same text.
            if (this.GetType() != obj.GetType())
                return false;
            SSHAuthPrompt c = (SSHAuthPrompt)obj;
            // object.Equals treats two nulls as equal and null versus non-null as different.
            if (!object.Equals(this.Prompt, c.Prompt))
                return false;
            if (!object.Equals(this.Response, c.Response))
                return false;
            return true;
        }
        /// <summary>
        /// Get hash code for collections
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Built from the same two fields Equals compares, so equal prompts get equal hashes. A
            // null response and "" both format as "", so they share a hash while being unequal.
            return ToString().GetHashCode();
        }
        private string prompt;
        private string response;
    }
}
