/*
 * Represents a status message that is either built for sending from a request id, code and
 * message, or parsed from an SSHDataReader, and turned back into bytes by ToByteArray. The reading
 * constructor copes with shorter packets by stopping once fewer than four bytes remain, so the
 * message, language and any extra strings are all optional. ToByteArray likewise writes the
 * message and language only when the given version is 3 or higher. Accessors expose the code,
 * message, language and the trailing strings gathered into additionalStrings.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using EnterpriseDT.Util;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.Util;
namespace SftpPackets
{
	internal class SftpStatusPacket:SftpCore.SftpMessage
	{
		/// <summary>
		/// Returns the live collection rather than a copy, so callers that add to it change this
		/// packet; it is empty unless the reading constructor found strings after the language
		/// field.
		/// </summary>
		internal System.Collections.Specialized.StringCollection GetAdditionalStrings()
		{
			return additionalStrings;
		}

        // Error code constants
        public const int StatusCode0 = 0;
        public const int StatusCode1 = 1;
        public const int StatusCode2 = 2;
        public const int StatusCode3 = 3;
        public const int StatusCode4 = 4;
        public const int StatusCode5 = 5;
        public const int StatusCode6 = 6;
        public const int StatusCode7 = 7;
        public const int StatusCode8 = 8;
        public const int StatusCode9 = 9;
        public const int StatusCode10 = 10;
        public const int StatusCode11 = 11;
        public const int StatusCode12 = 12;
        public const int StatusCode13 = 13;
        public const int StatusCode14 = 14;
        public const int StatusCode15 = 15;
        public const int StatusCode16 = 16;
        public const int StatusCode17 = 17;
        public const int StatusCode18 = 18;
        public const int StatusCode19 = 19;
        public const int StatusCode20 = 20;
        public const int StatusCode21 = 21;
        public const int StatusCode22 = 22;
        public const int StatusCode23 = 23;
        public const int StatusCode24 = 24;
        public const int StatusCode25 = 25;
        public const int StatusCode26 = 26;
        public const int StatusCode27 = 27;
        public const int StatusCode28 = 28;
        public const int StatusCode29 = 29;
        public const int StatusCode30 = 30;
		
		internal override string Name
		{
			get
			{
				return "SSH_FXP_STATUS";
			}
			
		}

        // *******************************************************************
        [System.Runtime.CompilerServices.SpecialName]
        internal bool IsSuccess()
		{
			// Only code 0 counts as success; every other value, including one outside the declared
			// constants, reads as failure.
			return errorCode == StatusCode0;
		}
		
		// *******************************************************************
		/// <summary> Gets SFTP error code
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
        internal int GetErrorCode()
		{
			return errorCode;
		}
		
		// *******************************************************************
		/// <summary> Gets error message</summary>
		[System.Runtime.CompilerServices.SpecialName]
        internal string GetErrorMessage()
		{
			return errorMessage;
		}
		
		// *******************************************************************
		/// <summary> Gets language code</summary>
		[System.Runtime.CompilerServices.SpecialName]
        internal string GetLanguage()
		{
			return language;
		}
		
		// SFTP version 3 constants
		private const int MessageFieldsVersion = 3;
		private int errorCode;
		private string errorMessage;
		private string language;
		/// <summary>
		/// Created at construction so GetAdditionalStrings never returns null, even for packets
		/// built by the sending constructor.
		/// </summary>
		private StringCollection additionalStrings = new StringCollection();
		// *******************************************************************
		/// <summary> Constructor</summary>
		/// <param name="requestId">Unique request id
		/// </param>
		public SftpStatusPacket(int requestId, int errorCode, System.String msg):base(101)
		{
			// The requestId is handed to azv, just as the reading constructor does with the first
			// integer it reads.
			azv(requestId);
			this.errorCode = errorCode;
			errorMessage = msg;
			// Set to an empty string so ToByteArray has a value to encode for packets built here.
			language = "";
		}
		
		// *******************************************************************
		/// <summary> Constructor</summary>
		/// <param name="reader">Data source
		/// </param>
		/// <param name="length">Payload length
		/// </param>
		internal SftpStatusPacket(SSHDataReader reader, int length):base(101, length)
		{
			azv(reader.ReadInt32());
			errorCode = reader.ReadInt32();
			y1tQW9sLG.Debug("ErrorCode|Status=" + errorCode);
			
			// only read if there are further bytes in the packet, as
			// this packet has changed with protocol version 3
			if (reader.Available < 4)
			{
				// If the packet ends here, errorMessage and language keep their default of null,
				// unlike the sending constructor, which sets language to an empty string.
				return ;
			}

            byte[] bytes = reader.ReadString();
            errorMessage = System.Text.Encoding.UTF8.GetString(bytes);

			if (reader.Available < 4)
			{
				return ;
			}
            byte[] bytes1 = reader.ReadString();
            language = System.Text.Encoding.ASCII.GetString(bytes1);
			
			// Each further string is decoded as ASCII until fewer than four bytes remain.
			while (reader.Available >= 4)
			{
				System.String msg = new System.Text.ASCIIEncoding().GetString(reader.ReadString());
				if (msg != null)
				{
					additionalStrings.Add(msg);
				}
			}
		}

        // *******************************************************************
        internal byte[] ToByteArray(int version)
        {
            PacketWriter writer = new PacketWriter();
            byte[] byteMsg = System.Text.Encoding.UTF8.GetBytes(errorMessage);
            byte[] byteLang = System.Text.Encoding.UTF8.GetBytes(language);

            // For protocol version 3, we send a bunch of stuff
            if (version >= MessageFieldsVersion)
            {
                // For version 3 or higher the first value is the fixed sizes plus both encoded
                // lengths; for example, message "ok" and an empty language give 1+4+4+4+2+4+0 =
                // 19.
                writer.BQ3D8HIrQ(1 + 4 + 4 + 4 + byteMsg.Length + 4 + byteLang.Length);
            }
            else
            {
                // Below version 3 only the fixed part is counted, giving 9, and message and
                // language are left out further down.
                writer.BQ3D8HIrQ(1 + 4 + 4);
            }

            writer.awf(101);
            writer.BQ3D8HIrQ(base.OvAM8AQkP());
            // errorCode, then message, then language follow the same order the reading constructor
            // consumes them in, so a change on one side needs the same change on the other.
            writer.BQ3D8HIrQ(errorCode);

            if (version >= MessageFieldsVersion)
            {
                writer.oHbwYxttm(byteMsg);
                writer.oHbwYxttm(byteLang);
            }

            return writer.Girb4ux0x();
        }


        // *******************************************************************
        /// <summary> Converts content to string</summary>
        public override System.String ToString()
		{
			// Starts from the base class text; a null message or language shows as nothing after
			// its '='.
			System.Text.StringBuilder buf = new System.Text.StringBuilder(base.ToString());
			buf.Append(System.Environment.NewLine + "errorCode=" + errorCode);
			buf.Append(System.Environment.NewLine + "errorMessage=" + errorMessage);
			buf.Append(System.Environment.NewLine + "language=" + language);
			return buf.ToString();
		}
	}
}
