/*
 * Holds a DSA public key as four big integers and uses them three ways: equality and hashing over
 * all four, writing them out through a big-integer writer, and checking a signature in Encode.
 */
using System;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSH;
using EnterpriseDT.Util;
using BigIntegerWriting;
using Codecs;

namespace DsaKeys {
	/// <summary>
	/// dss key representation 
	/// </summary>
	internal class DsaPublicKey : PublicKey, ICodec {
		internal BigInteger Prime, Generator, SubPrime, PublicValue;

		internal DsaPublicKey(BigInteger p, BigInteger g, BigInteger q, BigInteger y) {
			this.Prime = p;
			this.Generator = g;
			this.SubPrime = q;
			this.PublicValue = y;
		}

		public override bool Equals(object a) {
			if(!(a is DsaPublicKey))
				return false;
			DsaPublicKey dss = (DsaPublicKey) a;
			// Keys are equal only when all four components match; any other type, including null,
			// gives false.
			if(dss.GetPrime().Equals(Prime) && dss.GetGenerator().Equals(Generator) && dss.GetSubPrime().Equals(SubPrime) && dss.GetPublicValue().Equals(PublicValue))
				return true;
			return false;
		}
		public override string ToString() {
			return Prime.ToString() + Generator + SubPrime + PublicValue;
		}
		/// <summary>
		/// Each component's IntValue is XORed, so keys that are equal under Equals get the same
		/// hash.
		/// </summary>
		public override int GetHashCode() {
			int hash_p = Prime.IntValue();
			int hash_g = Generator.IntValue();
			int hash_q = SubPrime.IntValue();
			int hash_y = PublicValue.IntValue();
			return (hash_p ^ hash_q ^ hash_g ^ hash_y);
		}

		internal override PublicKeyAlgorithm Algorithm {
			get { return PublicKeyAlgorithm.DSA; }
		}
		internal BigInteger GetPrime() {
			return Prime;
		}
		internal BigInteger GetSubPrime() {
			return SubPrime;
		}
		internal BigInteger GetGenerator() {
			return Generator;
		}
		internal BigInteger GetPublicValue() {
			return PublicValue;
		}
		/// <summary>
		/// The written order is p, q, g, y, which differs from the constructor's p, g, q, y order.
		/// </summary>
		internal override void WriteKey(IBigIntegerWriter wr) {
			wr.Write(Prime);
			wr.Write(SubPrime);
			wr.Write(Generator);
			wr.Write(PublicValue);
		}
		/// <summary>
		/// Treats signed as r followed by s, each half the array (an odd trailing byte is dropped),
		/// and oriData as the message value; it returns normally when the check holds and throws
		/// SSHException otherwise.
		/// </summary>
		public void Encode(byte[] signed, byte[] oriData) {
			byte[] b1 = new byte[signed.Length / 2];
			byte[] b2 = new byte[signed.Length / 2];
			Array.Copy(signed, 0, b1, 0, b1.Length);
			Array.Copy(signed, b1.Length, b2, 0, b2.Length);
			BigInteger r = new BigInteger(b1);
			BigInteger s = new BigInteger(b2);
			// r and s must each lie strictly between 0 and q before any modular work.
			if(r <= 0 || r >= SubPrime || s <= 0 || s >= SubPrime)
				throw new SSHException("DSA: failed to verify");
			BigInteger w = s.modInverse(SubPrime);
			BigInteger u1 = new BigInteger(oriData) * w % SubPrime;
			BigInteger u2 = r * w % SubPrime;
			// With w = s^-1 mod q, u1 = H*w mod q and u2 = r*w mod q, v = (g^u1 * y^u2 mod p) mod
			// q, and the signature holds only if v equals r.
			BigInteger v = Generator.modPow(u1, Prime) * PublicValue.modPow(u2, Prime) % Prime % SubPrime;
			if(v != r)
				throw new SSHException("DSA: failed to verify");
		}
	}
}
