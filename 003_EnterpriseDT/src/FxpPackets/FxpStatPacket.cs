using System;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace FxpPackets
{
	internal class FxpStatPacket : SftpCore.SftpMessage
	{		
		/// <summary>
		/// SFTP message type 17, matching the SSH_FXP_STAT name below.
		/// </summary>
		private const byte SshFxpStat = 17 ;

		private string path;
		
		internal FxpStatPacket ( int requestId , string path ) : base ( SshFxpStat )
		{
			  SetRequestId ( requestId ) ;
			  this.path = path ;
		}
		internal FxpStatPacket ( SSHDataReader reader , int length ) : base ( SshFxpStat , length )
		{
			  SetRequestId ( reader.ReadInt32 ( ) ) ;
			  // The request id is read before the path, in the same order that ToByteArray writes
			  // them.
			  path = System.Text.Encoding.UTF8.GetString ( reader.ReadString ( ) ) ;
		}
		
		internal override string Name 
		{get{return "SSH_FXP_STAT";}}
		
		internal string GetPath ( ) 
		{return path;}
		
		internal override byte[] ToByteArray ( )
		{
			  PacketWriter writer = new PacketWriter ( ) ;
			  byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes ( path ) ;
			  // The length field counts 1 type byte, a 4-byte request id and a 4-byte string
			  // length prefix, plus the path bytes. For "abc" this gives 9 + 3 = 12.
			  writer.WriteInt32 ( 9 + dataBytes.Length ) ;
			  writer.WriteByte ( GetMessageType ( ) ) ;
			  writer.WriteInt32 ( GetRequestId ( ) ) ;
			  writer.WriteString ( dataBytes ) ;
			  return writer.ToArray ( ) ;
		}
		public override string ToString ( )
		{
			  System.Text.StringBuilder sb = new System.Text.StringBuilder ( base.ToString ( ) ) ;
			  sb.Append ( Environment.NewLine ).Append ( "path=" ).Append ( path ) ;
			  return sb.ToString ( ) ;
		}
	}
}
