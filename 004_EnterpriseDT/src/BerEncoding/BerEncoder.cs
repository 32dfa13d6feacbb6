/*
 * Builds BER output in memory: callers write tag bytes with WriteByte and length-prefixed values
 * with WriteOctetString, then take the bytes with ToArray. The length encoding is the same one
 * BerDecoder.ReadLength reads.
 */
using System.IO;


namespace BerEncoding
	{
	/// <summary>
	/// Encoder for BER-encoded data.
	/// </summary>
	internal class BerEncoder
		{
		readonly MemoryStream stream;
		public BerEncoder()
			{
			this.stream = new MemoryStream();
			}
		
		public void WriteByte( int i )
			{
			// Only the low eight bits of the int are written.
			this.stream.WriteByte( (byte)i );
			}
		
		public void WriteOctetString( byte[] bytes )
			{
			this.WriteLength( bytes.Length );
			this.stream.Write( bytes, 0, bytes.Length );
			}
		
		public void WriteLength( int length )
			{
			// Uses the shortest form: one byte under 128, else 0x80 plus the count of length
			// bytes, then those bytes big-endian, so 300 writes 0x82 0x01 0x2C.
			if( length < 128 )
				this.stream.WriteByte( (byte)length );
			else if( length < 256 )
				{
				this.stream.WriteByte( (byte)(128 + 1) );
				this.stream.WriteByte( (byte)length );
				}
			else if( length < 65536 )
				{
				this.stream.WriteByte( (byte)(128 + 2) );
				this.stream.WriteByte( (byte)(length >> 8) );
				this.stream.WriteByte( (byte)length );
				}
			else if( length < 16777216 )
				{
				this.stream.WriteByte( (byte)(128 + 3) );
				this.stream.WriteByte( (byte)(length >> 16) );
				this.stream.WriteByte( (byte)(length >> 8) );
				this.stream.WriteByte( (byte)length );
				}
			else
				{
				this.stream.WriteByte( (byte)(128 + 4) );
				this.stream.WriteByte( (byte)(length >> 24) );
				this.stream.WriteByte( (byte)(length >> 16) );
				this.stream.WriteByte( (byte)(length >> 8) );
				this.stream.WriteByte( (byte)length );
				}
			}
		
		public byte[] ToArray()
			{
			return this.stream.ToArray();
			}
		}//End of class
	}//End of namespace
