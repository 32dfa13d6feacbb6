using System;
using System.Collections;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace PuttyKeys
{

	/// <summary>
	/// Reads private keys in the PuTTY format.
	/// </summary>
	internal class PuttyPrivateKeyReader : KeyFormatBase
	{
		public const string ProductName = "PuTTY";

		private static Logger log = Logger.GetLogger("PuTTYPrivateKeyFormat");

		private static string FILE_HEADER = "PuTTY-User-Key-File-2";
		private static string KEY_TYPE = "Encryption";
		private static string KEY_MAC = "Private-MAC";
		private static string KEY_COMMENT = "Comment";
		private static string MAC_NAME = "Private-MAC";

		private byte[] publicBlob;
		private byte[] cryptedBlob;
		private bool encrypted;

		private Hashtable ht = new Hashtable();

		public PuttyPrivateKeyReader(){}

		/// <summary>
		/// Check for a PuTTY private key
		/// </summary>
		/// <param name="data">array of bytes to check</param>
		/// <returns>true if the bytes match the PuTTY format</returns>
		public static bool IsPuttyKey(byte[] data) 
		{	
			// The whole buffer is decoded as ASCII, so the header and MAC tag may appear anywhere;
			// both must be present for a match.
			string s=ASCIIEncoding.ASCII.GetString(data);
			return s.IndexOf(FILE_HEADER)>=0 && s.IndexOf(MAC_NAME)>=0;
		}

		/// <summary>
		/// Parse the PuTTY private key data and decrypts it with the supplied passphrase
		/// </summary>
		/// <param name="data"></param>
		/// <param name="passphrase"></param>
		/// <exception cref="SFTPException" />       
		public override KeyPair ReadPrivateKey(byte[] data,string passphrase)
		{
			log.Info("Unpacking puTTY formatted private key");

			//parse the key blobs, the encryption type, the MAC etc
			FileParse(data);

			//check the passphrase
			if(encrypted) 
			{				
				// Only encrypted keys need a passphrase; an empty one is rejected here rather than
				// failing later as a MAC mismatch.
				if(passphrase==null || passphrase.Length==0) 
				{
					string msg="A passphrase must be supplied";
					log.Error(msg);
					throw new SFTPException(msg);
				}
			}

			byte[] finalCryptedBlob=null;
			SHA1CryptoServiceProvider sha1=null;
			CryptoStream cs=null;
			if(encrypted) 
			{
				sha1=new SHA1CryptoServiceProvider();
				cs=new CryptoStream(Stream.Null,sha1,System.Security.Cryptography.CryptoStreamMode.Write);
				// The key is SHA-1 over a 4-byte big-endian counter followed by the passphrase,
				// with counter 0 here and 1 below.
				byte[] sn=new byte[4];
				for(int i=0;i<4;i++) sn[i]=0;
				// Keeps a zeroed copy so the second hash can start from the same counter bytes
				// with only the last byte changed.
				byte[] sn0=new byte[4];
				Array.Copy(sn,sn0,sn.Length);
				cs.Write(sn,0,sn.Length);
				sn=Encoding.ASCII.GetBytes(passphrase);
				cs.Write(sn,0,sn.Length);
				cs.FlushFinalBlock();
				cs.Close();			
				byte[] h1=sha1.Hash;
				
				// Re-initialises the same SHA-1 object so the second digest does not carry state
				// from the first.
				sha1.Initialize();			
				cs=new CryptoStream(Stream.Null,sha1,System.Security.Cryptography.CryptoStreamMode.Write);
				sn=sn0;
				sn[sn.Length-1]=1;
				cs.Write(sn,0,sn.Length);
				sn=Encoding.ASCII.GetBytes(passphrase);
				cs.Write(sn,0,sn.Length);
				cs.FlushFinalBlock();
				cs.Close();
				byte[] h2=sha1.Hash;

				//concatinate
				MemoryStream m=new MemoryStream();
				m.Write(h1,0,h1.Length);
				m.Write(h2,0,h2.Length);
				// Two 20-byte digests give 40 bytes; the first 32 form the 256-bit cipher key, and
				// the last 8 are dropped.
				byte[] m2=new byte[32];
				Array.Copy(m.ToArray(),0,m2,0,32);

				//decrypt cryptedblob
				byte[] ivec=new byte[16];
				// The IV is all zeros, so the cipher is chosen only by the Encryption header and
				// the derived key.
				for(int ii=0;ii<ivec.Length;ii++) ivec[ii]=0;
				string type=(string)ht[KEY_TYPE];
				CipherAlgorithm algo=AlgorithmNames.ParseCipher(type);
				SymmetricCiphers.SymmetricCipher ic=new SymmetricCiphers.SymmetricCipher(m2,ivec);
				finalCryptedBlob=new byte[this.cryptedBlob.Length];
				ic.DecryptBlock(this.cryptedBlob,0,this.cryptedBlob.Length,finalCryptedBlob,0);
			} 
			else 
			{
				// An unencrypted key uses the private blob exactly as decoded from the file.
				finalCryptedBlob=this.cryptedBlob;
			}

			//check MAC
			string t=(string)ht[FILE_HEADER];
			string t1=(string)ht[KEY_TYPE];
			string t2=(string)ht[KEY_COMMENT];
			Ssh.Packets.SshPacketBuilder cb=new Ssh.Packets.SshPacketBuilder();
			cb.WriteString(t);
			cb.WriteString(t1);
			cb.WriteString(t2);
			cb.WriteBytes(publicBlob);
			cb.WriteBytes(finalCryptedBlob);
			byte[] macdata=cb.ToByteArray();

			sha1=new SHA1CryptoServiceProvider();
			cs=new CryptoStream(Stream.Null,sha1,System.Security.Cryptography.CryptoStreamMode.Write);

			// The MAC key is SHA-1 of this fixed label, followed by the passphrase only when the
			// key is encrypted.
			byte[] s1=Encoding.ASCII.GetBytes("putty-private-key-file-mac-key");
			cs.Write(s1,0,s1.Length);
			if(encrypted) 
			{
				s1=Encoding.ASCII.GetBytes(passphrase);
				cs.Write(s1,0,s1.Length);
			}
			cs.FlushFinalBlock();
			cs.Close();			
			byte[] hh1=sha1.Hash;

			SHA1CryptoServiceProvider sha2=new SHA1CryptoServiceProvider();
			CryptoStream cs2=new CryptoStream(Stream.Null,sha2,System.Security.Cryptography.CryptoStreamMode.Write);
			SHA1CryptoServiceProvider sha3=new SHA1CryptoServiceProvider();
			CryptoStream cs3=new CryptoStream(Stream.Null,sha3,System.Security.Cryptography.CryptoStreamMode.Write);
			// Pads the 20-byte MAC key into the inner and outer 64-byte blocks, giving HMAC-SHA1
			// as inner = SHA1(ikey||data) and result = SHA1(okey||inner).
			hmac_mdfive(cs2,cs3,hh1);
			cs2.Write(macdata,0,macdata.Length);
			cs2.FlushFinalBlock();
			cs2.Close();
			byte[] h21=sha2.Hash;
			cs3.Write(h21,0,h21.Length);
			cs3.FlushFinalBlock();
			cs3.Close();
			byte[] h31=sha3.Hash;
			string macStr=BitConverter.ToString(h31).Replace("-","");
			string HMAC=(string)ht[MAC_NAME];
			// The comparison ignores case, so upper- and lower-case hex in the file both match.
			if(HMAC.ToUpper()!=macStr.ToUpper()) 
			{
				// For an encrypted key, a wrong passphrase gives a bad decryption and so a MAC
				// mismatch; the error message reports it that way.
				string msg=encrypted ? "Wrong passphrase" : "MAC failed";
				log.Error("MAC mismatch: "+msg);
				throw new SFTPException(msg);
			}
			
			//read the keydata
			SSH2DataReader reader=new SSH2DataReader(publicBlob);
			SSH2DataReader br=new SSH2DataReader(finalCryptedBlob);
			// The key type is the value stored under the header key itself, because the header
			// line is "PuTTY-User-Key-File-2: <type>".
			if("ssh-dss"==t) 
			{
				// Consumes the type string at the start of the public blob so the integers that
				// follow line up.
				string skt=Encoding.ASCII.GetString(reader.ReadString());
				BigInteger p=reader.ReadMPInt();
				BigInteger q=reader.ReadMPInt();
				BigInteger g=reader.ReadMPInt();
				BigInteger y=reader.ReadMPInt();
				BigInteger x=br.ReadMPInt();
				return new DsaKeyGenerator(p,g,q,y,x);
			} 
			else if("ssh-rsa"==t)
			{
				string skt=Encoding.ASCII.GetString(reader.ReadString());
				BigInteger e=reader.ReadMPInt();
				BigInteger n=reader.ReadMPInt();

				// The private blob holds d, p, q and iqmp in that order, after e and n from the
				// public blob.
				BigInteger d=br.ReadMPInt();
				BigInteger pp=br.ReadMPInt();
				BigInteger q=br.ReadMPInt();
				BigInteger iqmp=br.ReadMPInt();
				return new RsaKeyGenerator(n,d,e,iqmp,q,pp);
			}	
			else
				throw new SFTPException("Unknown algorithm: "+t);
		}

		
		/// <summary>
		/// Writes the inner and outer HMAC padded keys to the given streams
		/// </summary>
		/// <param name="cs_okey">stream that receives the inner padded key</param>
		/// <param name="cs_hashkey">stream that receives the outer padded key</param>
		/// <param name="okey">the MAC key</param>
		private void hmac_mdfive(CryptoStream cs_okey,CryptoStream cs_hashkey,byte[] okey) 
		{
			// The 64-byte block is the SHA-1 block size; the MAC key must not be longer or the
			// index goes past the end.
			byte[]ikey=new byte[64];
			for(int i=0;i<ikey.Length;i++) 
			{
				ikey[i]=0x36;
			}		

			// Only the first okey.Length bytes are XORed; the rest keep the plain pad value, which
			// is the same as zero-padding the key.
			for(int i=0;i<okey.Length;i++) 
			{
				ikey[i]=(byte)(ikey[i]^okey[i]);
			}

			cs_okey.Write(ikey,0,ikey.Length);
			for(int i=0;i<ikey.Length;i++) 
			{
				ikey[i]=0x5c;
			}
			for(int i=0;i<okey.Length;i++) 
			{
				ikey[i]=(byte)(ikey[i]^okey[i]);
			}	
			cs_hashkey.Write(ikey,0,ikey.Length);
		}
	
		/// Parse the whole file. Assumes the whole file is in the buffer passed. Gets the public key, the private key,
		/// MAC, file header, etc.
		private void FileParse(byte[] sbuf)
		{		
			// Lines before the header are skipped, and a missing header or an early end of file
			// throws.
			StreamReader sr=new StreamReader(new MemoryStream(sbuf),System.Text.Encoding.ASCII);
			string line,k,v;
			StringBuilder buf=new StringBuilder();
			try 
			{
				//skip to the file header
				while(true)
				{					
					line=sr.ReadLine();
					if(line==null) 
						throw new SFTPException("Incorrect file format!");
					if(line.StartsWith(FILE_HEADER))break;
				}

				//parse headers
				while(true)
				{
					// Header lines are "Key: Value", and parsing stops at the first line without
					// ": " past position zero, such as the base64 body.
					int pos=line.IndexOf(": ");
					if(pos>0) 
					{
						// A trailing backslash joins the next line onto this one before the split.
						while(line.EndsWith("\\")) 
						{
							line=line.Substring(0,line.Length-1);
							string n=sr.ReadLine();
							if(n==null) 
								throw new SFTPException("Incorrect file format!");
							line+=n;
						}
						k=line.Substring(0,pos);
						v=line.Substring(pos+2);
						ht[k]=v;
						line=sr.ReadLine();
						if(line==null) 
							throw new SFTPException("Incorrect file format!");
					}
					else break;
				}

				//public key lines
				while(true)
				{
					// The first non-header line already begins the public base64, so it is
					// appended before the next read.
					buf.Append(line);
					line=sr.ReadLine();
					if(line==null) 
						throw new SFTPException("Invalid file format!");
					if(line.StartsWith("Private-Lines"))break;
				}

				//private lines
				int pos2=line.IndexOf(": ");
				k=line.Substring(0,pos2);
				v=line.Substring(pos2+2);
				ht[k]=v;
				
				this.publicBlob=Base64Codec.Decode(Encoding.ASCII.GetBytes(buf.ToString()));
				buf.Length=0;

				while(true)
				{
					line=sr.ReadLine();
					if(line==null) 
						throw new SFTPException("Invalid file format!");
					// Private base64 lines run until the Private-MAC line, which ends the parse.
					if(line.StartsWith(KEY_MAC))
					{
						//parse the last line "Private-MAC: xx"
						int pos=line.IndexOf(": ");
						k=line.Substring(0,pos);
						v=line.Substring(pos+2);
						ht[k]=v;
						break;
					}

					buf.Append(line);
				}
				this.cryptedBlob=Base64Codec.Decode(Encoding.ASCII.GetBytes(buf.ToString()));				
				string keyenc=(string)ht[KEY_TYPE];
				// Only aes256-cbc counts as encrypted; any other value leaves the blob treated as
				// plain.
				if("aes256-cbc"==keyenc)this.encrypted=true;
			}
			catch(IOException e)
			{
				throw new SFTPException(e.Message);
			}
		}
	}
}
