namespace Compression.Methods {
	/// <summary>
	/// Represents a compression method.
	/// </summary>
	internal abstract class CompressionMethodBase {
		
		public CompressionMethodBase(){}

		/// <summary>
		/// Compresses data.
		/// </summary>
		/// <param name="data">The data to compress.</param>
		/// <returns>The compressed data.</returns>
		public byte[] Compress(byte[] data) {
			// Returns the same array instance, not a copy, so changes to the result also change
			// the input.
			return data;
		}

		/// <summary>
		/// Decompresses data.
		/// </summary>
		/// <param name="data">The data to decompress.</param>
		/// <returns>The decompressed data.</returns>
		public byte[] Decompress(byte[] data) {
			return data;
		}

		/// <summary>
		/// Negotiates the compression method to be used during this session.
		/// </summary>
		/// <param name="methods">The methods offered by the peer.</param>
		/// <param name="current">The method currently in use.</param>
		/// <returns>The compression method that should be used during this session.</returns>
		public static KPeOLfT8V588OB7ck7R.PolicyFlags Negotiate(byte[] methods, KPeOLfT8V588OB7ck7R.PolicyFlags current) {
			
			// Only code 0 is accepted, and it wins wherever it appears in the offered list.
			for(int i = 0; i < methods.Length; i++)
			{
				if(methods[i] == 0) return KPeOLfT8V588OB7ck7R.PolicyFlags.bFZcv3rdL;
			}
			// Reached when methods is empty or offers no 0 byte; this is reported to the peer as a
			// handshake failure.
			throw new EnterpriseDT.Mentalis.Security.Ssl.Shared.SslException(HyNZaXquc8pVynGtCfE.luBH4DqjEK373fEsdb4.HandshakeFailure, "No compression method matches the available compression methods.");
		}

		/// <summary>
		/// Returns the code of a compression method.
		/// </summary>
		/// <param name="method">The compression method.</param>
		/// <returns>The method's code.</returns>
		public static byte GetCode(KPeOLfT8V588OB7ck7R.PolicyFlags method) {
			// Every path yields code 0, the only code Negotiate accepts.
			KPeOLfT8V588OB7ck7R.PolicyFlags selected = method;
			if(selected == KPeOLfT8V588OB7ck7R.PolicyFlags.bFZcv3rdL) {
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Reads a compression method from a buffer.
		/// </summary>
		/// <param name="data">The buffer.</param>
		/// <param name="offset">The position of the method's code.</param>
		/// <returns>The compression method.</returns>
		public static KPeOLfT8V588OB7ck7R.PolicyFlags ReadMethodAt(byte[] data, int offset) {
			// Throws IndexOutOfRangeException when offset lies outside data.
			byte code = data[offset];
			return KPeOLfT8V588OB7ck7R.PolicyFlags.bFZcv3rdL;
		}

		/// <summary>
		/// Creates the header for a compression method.
		/// </summary>
		public static byte[] CreateHeader(KPeOLfT8V588OB7ck7R.PolicyFlags method) {
			// A new byte array is zero-filled, so the header is the single byte 0.
			byte[] header = new byte[1];
			return header;
		}
	}
}
