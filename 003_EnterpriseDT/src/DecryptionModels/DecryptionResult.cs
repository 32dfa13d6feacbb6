/*
 * Groups a Direction status with two byte arrays, a buffer and the decrypted bytes, so they can be
 * returned together as one mutable value.
 */
using System;
using Directions;

namespace DecryptionModels
{
	internal struct DecryptionResult
	{
		public DecryptionResult(Direction status, byte[] buffer, byte[] decrypted)
		{
			this.Status = status;
			this.Buffer = buffer;
			this.Decrypted = decrypted;
		}

		static DecryptionResult()
		{
		}

		public Direction Status;

		public byte[] Buffer;

		public byte[] Decrypted;
	}
}
