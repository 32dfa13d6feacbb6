/*
 * Holds an SFTP packet of a type that isn't recognised, keeping its raw type byte and its request
 * id so both can be read back and printed.
 */
namespace SftpPackets {
	using System;
	using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
	internal class UnknownSftpPacket : SftpCore.SftpMessage {		
		private byte packetType;
		/// <summary>
		/// Reads the request id as the first Int32 of the body. The base type is 255 in every case,
		/// and the received type is kept separately.
		/// </summary>
		public UnknownSftpPacket(byte type, SSHDataReader reader, int length) : base(255, length) {
			packetType = type;
			SetRequestId(reader.ReadInt32());
		}
		public UnknownSftpPacket(byte type, int requestId, int length) : base(255, length) {
			packetType = type;
			SetRequestId(requestId);
		}
		internal override string Name {
			get {
				return "SSH_FXP_UNKNOWN";
			}
		}
		internal byte GetPacketType(){
			return packetType;
		}
		/// <summary>
		/// Produces, for example, "Name=SSH_FXP_UNKNOWN,Type=200,RequestID=7".
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder("Name=");
			sb.Append(Name).Append(",")
				.Append("Type=").Append(packetType).Append(",")
				.Append("RequestID=").Append(GetRequestId());
			return sb.ToString();
		}
	}
}
