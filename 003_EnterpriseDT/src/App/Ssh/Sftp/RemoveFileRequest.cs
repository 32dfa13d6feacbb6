namespace App.Ssh.Sftp
{
	using System;
	using System.Text;
    using EnterpriseDT.Net.Ftp;
    using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

	/// <summary>
	/// Sftp request for removing a file.
	/// </summary>
    internal class RemoveFileRequest : SftpCore.SftpMessage
    {
        #region Private Instance Fields

        /// <summary>
        /// Name of the file that should be removed.
        /// </summary>
        private string filename;

        #endregion // Private Instance Fields

        #region Construction

        /// <summary>
        /// Creates a SSH_FXP_REMOVE request.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="filename">The file to remove.</param>
        public RemoveFileRequest(int requestId, String filename) : base(SSHConstants.SSH_FXP_REMOVE)
        {
            SetRequestId(requestId);
            this.filename = filename;
        }

        /// <summary>
        /// Reads the request id and then the filename bytes, decoded as UTF-8; length goes to the
        /// base class.
        /// </summary>
        internal RemoveFileRequest(SSHDataReader reader, int length) : base(SSHConstants.SSH_FXP_REMOVE, length)
        {
            SetRequestId(reader.ReadInt32());
            filename = UTF8Encoding.UTF8.GetString(reader.ReadString());
        }
        #endregion // Construction

        #region Overridden Instance Methods

        /// <summary>
        ///The binary data of the request, created for
        ///sending it to the SFTP host.
        /// </summary>
        internal override byte[] SerializeBody()
        {
			PacketWriter buff = new PacketWriter();
			
            // The length below counts encoded bytes, not characters, so a non-ASCII name adds more
            // than one per character.
            byte[] file = UTF8Encoding.UTF8.GetBytes(filename);
            
            // 1 type byte + 4 request id + 4 string length prefix + name bytes; for "a.txt" this
            // is 9 + 5 = 14.
            buff.Write_uint32(9 + file.Length);
            buff.Write_byte(Type);
            buff.Write_uint32(GetRequestId());
            buff.Write_string(file);
			
            // write into the outbuffer
			return buff.GetStorage();
        }

        /// <summary>
        /// The name of the request for Debugging purposes.
        /// </summary>
        internal override string Name
        {
            get
            {
                return "SSH_FXP_REMOVE";
            }
        }

        /// <summary>
        /// The string representation of this request.
        /// </summary>
		public override string ToString()
		{
			StringBuilder buff = new StringBuilder(base.ToString());
			buff.Append(Environment.NewLine);
            buff.Append("filename=").Append(filename);
			return buff.ToString();
		}
        #endregion // Overridden Instance Methods

        #region Internal Instance Properties

        /// <summary>
        /// The filename to delete.
        /// </summary>
        internal String Filename
        {
            get {return filename;}
        }

        #endregion // Internal Instance Properties

    }
}
