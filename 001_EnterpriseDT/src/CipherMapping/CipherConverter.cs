/*
 * Converts between a flags value of SSH cipher algorithms and an array of single cipher algorithm
 * values, in both directions, for the five ciphers listed.
 */
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace CipherMapping {
	internal class CipherConverter {
		/// <summary>
		/// Tests the flags in a fixed order (TripleDES, AES128, AES192, AES256, Blowfish), so the
		/// array follows that order whatever the bit values are; a zero input yields an empty
		/// array.
		/// </summary>
		internal static CipherAlgorithm[] ToTallelioCiphers(SSHCipherAlgorithm ciphers) {
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			if ((ciphers & SSHCipherAlgorithm.TripleDES) != 0)
				result.Add(CipherAlgorithm.TripleDES);
			if ((ciphers & SSHCipherAlgorithm.AES128) != 0)
				result.Add(CipherAlgorithm.AES128);
			if ((ciphers & SSHCipherAlgorithm.AES192) != 0)
				result.Add(CipherAlgorithm.AES192);
			if ((ciphers & SSHCipherAlgorithm.AES256) != 0)
				result.Add(CipherAlgorithm.AES256);
			if ((ciphers & SSHCipherAlgorithm.Blowfish) != 0)
				result.Add(CipherAlgorithm.Blowfish);
			return (CipherAlgorithm[])result.ToArray(typeof(CipherAlgorithm));
		}

		internal static SSHCipherAlgorithm ToSshCiphers(CipherAlgorithm[] ciphers) {
			// Starts from no flags and ORs in one flag per matching element; duplicate elements
			// set the same bit once, other values are dropped, and an empty array returns zero.
			SSHCipherAlgorithm result = (SSHCipherAlgorithm)0;
			for (int i = 0; i < ciphers.Length; i++) {
				if (ciphers[i] == CipherAlgorithm.TripleDES)
					result |= SSHCipherAlgorithm.TripleDES;
				if (ciphers[i] == CipherAlgorithm.Blowfish)
					result |= SSHCipherAlgorithm.Blowfish;
				if (ciphers[i] == CipherAlgorithm.AES128)
					result |= SSHCipherAlgorithm.AES128;
				if (ciphers[i] == CipherAlgorithm.AES192)
					result |= SSHCipherAlgorithm.AES192;
				if (ciphers[i] == CipherAlgorithm.AES256)
					result |= SSHCipherAlgorithm.AES256;
			}
			return result;
		}
	}
}
