// Version 3.3.0.0
namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	using System;
	using System.IO;
	using System.Text ; 
	using System.Security.Cryptography;
	using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

	/// <summary>
	/// A public key usable for SSH authentication.
	/// </summary>
	public abstract class PublicKey
	{
		/// <summary>
		/// Set once by GetFingerprint and never cleared, so the key body must not change after the
		/// first call.
		/// </summary>
		private string m_cachedFingerprint = null ;

		internal abstract void WriteKeyBody(SshDataWriter writer) ;
		internal abstract PublicKeyAlgorithm Algorithm { get ; }

		/// <summary>
		/// Calculate the public key fingerprint (see RFC 4716).
		/// 
		/// The fingerprint need not be cryptographically secure. It is
		/// intended to be used in identity checking, when there is no other
		/// way to determine the server's identity. Server messages f the
		/// form "Are you sure that &lt;fingerprint&gt; is the correct fingerprint" will
		/// be more trusted if it arrives via a secure channel (such as directly
		/// from the server's administrator via smart cards). 
		/// </summary>
		/// <returns>the fingerprint as a string</returns>
		public string GetFingerprint()
		{
			// Is not cryptographically safe to cache the fingerprint - we do it
			// here in the very limited context of one connection negotiation.
			if(m_cachedFingerprint != null)
				return m_cachedFingerprint ;

			// Any algorithm other than DSA gets the "ssh-rsa " prefix.
			StringBuilder result = new StringBuilder() ;

			// The algorith, eg "ssh-rsa".
			if(Algorithm.Equals(PublicKeyAlgorithm.DSA))
				result.Append("ssh-dss ") ;
			else
				result.Append("ssh-rsa ") ;

			// Get key bytes
			SshDataWriter keyWriter = new SshDataWriter() ;
			// The whole key blob is hashed, starting with the algorithm name as
			// FormatBase64EncodedPublicKeyBody writes it.
			keyWriter.WriteString(AlgorithmNames.GetName(Algorithm)) ;
			WriteKeyBody(keyWriter) ;
			byte[] bytes = keyWriter.ToByteArray();																	

			// MD5 the key bytes
			MD5 md5 = new MD5CryptoServiceProvider() ;
			// MD5 yields 16 bytes, giving 16 uppercase hex pairs and 15 colons, e.g. "ssh-rsa
			// 0A:1B:...:FF".
			byte[] hash = md5.ComputeHash(bytes) ;

			// Build final fingerprint string
			for(int i=0; i<hash.Length; i++)
			{
				result.Append(hash[i].ToString("X2")) ;
				// A colon goes only between pairs, never after the last one.
				if(i+1 < hash.Length)
				{
					// Separate with colons.
					result.Append(":") ;
				}
			}

			// Store for reuse
			m_cachedFingerprint = result.ToString() ;

			return m_cachedFingerprint ;
		}

		/// <summary>
		/// Write the public key to the specified stream using SECSH format.
		/// </summary>
		/// <param name="dest">the stream to write to.</param>
		/// <param name="comment">the (optional) name of the object containing 
		/// the key (can be null).</param>
		public void WriteSECSH(Stream dest, string comment)
		{
			// Characters outside ASCII, such as in the comment, are written as '?'.
			StreamWriter writer = new StreamWriter(dest, Encoding.ASCII); // SECSH keys are ASCII encoded.
			writer.WriteLine("---- BEGIN SSH2 PUBLIC KEY ----");

			// A null comment drops the Comment header line entirely rather than writing an empty
			// one.
			if(comment != null)
			{
				// Make sure that we always sent out ASCII encoded data.
				KeyTextHelper.WriteWrappedLine(writer, "Comment: " + comment, true) ; // SECSH keys always ASCII
			}

			// Make sure that we always sent out ASCII encoded data.
			KeyTextHelper.WriteWrappedLine(writer, this.FormatBase64EncodedPublicKeyBody(), false) ; // SECSH keys are always ASCII

			writer.WriteLine("---- END SSH2 PUBLIC KEY ----");
			// Closing the writer also closes the caller's stream.
			writer.Close();
		}

		/// <summary>
		/// Get the public key in SSH2 ASCII format (SECSH).
		/// </summary>
		/// <param name="comment">the (optional) name of the object containing 
		/// the key (can be null).</param>
		/// <returns>the ASCII formatted key in an array of bytes</returns>
		public byte[] ToByteArraySECSH(string comment)
		{																
			using(MemoryStream dest = new MemoryStream())
			{
				WriteSECSH(dest, comment) ;
				// MemoryStream.ToArray still works after WriteSECSH has closed the stream.
				return dest.ToArray() ;
			}
		}

		public string ToStringSECSH(string comment)
		{
			// The bytes are pure ASCII, so decoding them as UTF-8 gives the same text.
			return Encoding.UTF8.GetString(ToByteArraySECSH(comment)) ;
		}

		/// <summary>
		/// Write the public key to the specified stream using OpenSSH ASCII format.
		/// </summary>
		/// <param name="dest">the stream to write to.</param>
		/// <param name="comment">the (optional) name of the object containing 
		/// the key (can be null).</param>
		public void WriteOpenSSH(Stream dest, string comment)
		{
			StreamWriter writer = new StreamWriter(dest, Encoding.ASCII) ; // OpenSSH keys are ASCII
			writer.Write(AlgorithmNames.GetName(Algorithm)) ;
			writer.Write(' ');
			writer.Write(FormatBase64EncodedPublicKeyBody());
			writer.Write(' ');
			// A null comment writes only the line break, leaving a trailing space after the Base64
			// text.
			writer.WriteLine(comment);
			writer.Close();
		}

		public string ToStringOpenSSH(string comment)
		{
			return Encoding.UTF8.GetString(ToByteArrayOpenSSH(comment)) ;
		}

		/// <summary>
		/// Get the public key in OpenSSH stadnard ASCII format (this is the 
		/// common SSH Java format).
		/// </summary>
		/// <param name="comment">the (optional) name of the object containing 
		/// the key (can be null).</param>
		/// <returns>the key	</returns>
		public byte[] ToByteArrayOpenSSH(string comment)
		{																
			using(MemoryStream dest = new MemoryStream())
			{
				WriteOpenSSH(dest, comment) ;
				return dest.ToArray() ;
			}
		}

		/// <summary>
		/// Formats the shared body of data common to both the OpenSSH and SECSH key formats.
		/// </summary>
		/// <returns>the most significant part of the key data as a string</returns>
		public string FormatBase64EncodedPublicKeyBody()
		{
			// Format the key then Base64 encode.
			SshDataWriter writer = new SshDataWriter() ;
			// The blob starts with the algorithm name as an SSH string, followed by the
			// algorithm-specific key fields.
			writer.WriteString(AlgorithmNames.GetName(Algorithm)) ;
			this.WriteKeyBody(writer);
			return Encoding.ASCII.GetString(Base64Codec.Encode(writer.ToByteArray())) ;
		}
	}
}
