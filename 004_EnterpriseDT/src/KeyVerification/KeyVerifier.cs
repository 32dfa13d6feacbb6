/*
 * Checks DSA and RSA verification data against the SHA-1 hash of a service name, for one key or a
 * set of keys. Each entry point first runs the data through ReduceBytes, which keeps raw data of
 * the expected size and otherwise unwraps it from an algorithm-tagged SSH2 encoding. Success means
 * returning normally, and every failure surfaces as an exception.
 */
using EnterpriseDT.Util.Debug;
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using PublicKeys;
using RsaKeys;

namespace KeyVerification
{
	internal class KeyVerifier
	{	
		private static Logger log = Logger.GetLogger("KeyVerifier");

		/// <summary>
		/// Succeeds if any key verifies. Each key's Verify is tried in turn, a throw is logged and
		/// moves on to the next key, and the first success breaks out of the loop, so later keys
		/// are never tried.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void VerifyDsaKeys(DsaKey[] PK, byte[] serviceName, byte[] pubkeydata)
		{
			if(PK == null || PK.Length == 0) throw new  ArgumentException("DSA public key not set for user");
			// 40 is the raw DSA size; data of any other length is unwrapped first.
			pubkeydata = ReduceBytes(pubkeydata, PublicKeyAlgorithm.DSA, 40);
			bool ok = false;
			// checking against all keys starts here
			foreach(DsaKey key in PK){
				try{
					key.Verify(pubkeydata, (new SHA1CryptoServiceProvider()).ComputeHash(serviceName));
					ok = true;
				}
				catch(Exception e){
					log.Debug("Did not verify key: {0}", e.Message);
					continue;
				}
				break;
			}
			//checking against all keys ends here
			if(!ok) throw new  VerifyException("failed to verify DSA (multi)");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void VerifyDsaKey(DsaKey PK, byte[] serviceName, byte[] pubkeydata)
		{
			pubkeydata = KeyVerifier.ReduceBytes(pubkeydata, PublicKeyAlgorithm.DSA, 40);
			PK.Verify(pubkeydata, new SHA1CryptoServiceProvider().ComputeHash(serviceName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void VerifyRsaKeys(RsaKey[] PK, byte[] serviceName, byte[] pubkeydata)
		{
			if(PK == null || PK.Length == 0) throw new  ArgumentException("RSA public key not set for user");
			pubkeydata = ReduceBytes(pubkeydata, PublicKeyAlgorithm.RSA, 128);
		    bool ok = false;
			// checking against all keys starts here
			foreach(RsaKey key in PK){
				try{
					key.Verify(pubkeydata, (new SHA1CryptoServiceProvider()).ComputeHash(serviceName));
					ok = true;
				}
				catch(Exception e){
					log.Debug("Did not verify key: {0}", e.Message);
					continue;
				}
				break;
			}
			//checking against all keys ends here
			if(!ok) throw new  VerifyException("failed to verify RSA (multi)");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void VerifyRsaKey(RsaKey PK, byte[] serviceName, byte[] pubkeydata)
		{
			pubkeydata = KeyVerifier.ReduceBytes(pubkeydata, PublicKeyAlgorithm.RSA, 128);
			PK.Verify(pubkeydata, new SHA1CryptoServiceProvider().ComputeHash(serviceName));
		}

		/// <summary>
		/// Example: a 128-byte RSA buffer is returned unchanged, while a longer one is read as an
		/// algorithm name followed by a payload, and only the payload is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ReduceBytes(byte[] pubkeydata, PublicKeyAlgorithm alg, int expectsize)
		{
			if(pubkeydata.Length != expectsize){
				SSH2DataReader reader = new SSH2DataReader(pubkeydata);
				string s = System.Text.Encoding.ASCII.GetString(reader.ReadString());
                // Rejects wrapped data tagged for the other algorithm, so an RSA blob is never
                // handed to a DSA key.
                if (AlgorithmValidator.ParsePublicKeyAlgorithm(s) != alg) throw new VerifyException("Algorithm mismatch (expected " + alg + ")");
				return reader.ReadString();
			}
			return pubkeydata;
		}
	}
}
