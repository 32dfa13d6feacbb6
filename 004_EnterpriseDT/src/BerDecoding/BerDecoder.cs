/*
 * Reads a BER-encoded byte array front to back with a single cursor that every read advances.
 * Callers check tags with ExpectByte, then read a length-prefixed value with ReadOctetString, and
 * use HasMore to tell when the input is used up.
 */
using System;
using System.IO;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;


namespace BerDecoding
	{
	/// <summary>
	/// Decoder for BER-encoded data.
	/// </summary>
	internal class BerDecoder
		{
		private byte[] data;
		int position;

		public BerDecoder (byte[] jb)
			{
			this.data = jb;
			this.position = 0;
			}
		
		public void ExpectByte( int expectedByteValue )
			{
			// The byte is consumed even when it does not match.
			int actualByteValue = ReadByte();
			if( actualByteValue != expectedByteValue )
				{
				throw new IOException	(
												"Assertion failed, next byte value is " + Convert.ToString(actualByteValue, 16) +
												" instead of asserted " + Convert.ToString(expectedByteValue, 16)
											);
				}
			}
		
		public int ReadByte()
			{
			return data[position++]&0xFF;
			}
		
		public byte[] ReadOctetString()
			{
			int encodedLength = ReadLength();
			return ReadBytes(encodedLength);
			}
		
		public int ReadLength()
			{
			int b = data[position++]&0xFF;
			// A set high bit means long form: the low seven bits count the big-endian length bytes
			// that follow, so 0x82 0x01 0x2C gives two bytes, 0x012C = 300. Otherwise the byte
			// itself is the length, 0 to 127.
			if( ( b & 0x80 ) != 0 )
				{
				// remove the flag
				int value = 0;
				for( int octets = b & 0x7F; octets > 0; octets-- )
					{
					value <<= 8;
					value |= data[position++]&0xFF;
					}
				return value;
				}
			else
				{
				return b;
				}
			}
		
		private byte[] ReadBytes( int len )
			{
			if( len < 0 || len > data.Length - this.position )
				{
				throw new IOException	(
												"Encoded length " + len + " exceeds the " +
												( data.Length - this.position ) + " bytes remaining"
											);
				}
			byte[] bytes = new byte[len];
			Array.Copy( data, this.position, bytes, 0, len );
			this.position += len;
			return bytes;
			}

		public bool HasMore()
			{
			return this.position < data.Length;
			}
		}//End of class
	}//End of namespace
