/*
 * Holds the four DSA public parameters and compares and hashes keys by them. It writes the
 * parameters out as the key body in p, q, g, y order. Verify checks a signature against a hash,
 * throwing VerifyException on failure and returning normally on success.
 */
using System;
using EnterpriseDT.Util;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;

namespace PublicKeys
{
	/// <summary>
	/// DSA PublicKey
	/// </summary>
	internal class DsaKey: EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey
	{
		internal BigInteger	Prime;
		internal BigInteger Generator, SubPrime, PublicValue;
		//p, g, q, y

		internal DsaKey(BigInteger p, BigInteger g, BigInteger q, BigInteger y){
			Prime = p;
			Generator = g;
			SubPrime = q;
			PublicValue = y;
		}
		public override bool Equals(object obj){
			if(!(obj is DsaKey)) return false;
			DsaKey dss = (DsaKey)obj;
			if(dss.GetPrime().Equals((object)Prime) && dss.GetGenerator().Equals((object)Generator) && dss.GetSubPrime().Equals((object)SubPrime) && dss.GetPublicValue().Equals((object)PublicValue))
				return true;
			else
				return false;
		}
		public override string ToString(){
			return Prime.ToString()+Generator.ToString()+SubPrime.ToString()+PublicValue.ToString();
		}
		/// <summary>
		/// Each component's IntValue is XORed together, so keys that Equals reports equal also
		/// share a hash code.
		/// </summary>
		public override int GetHashCode(){
			int a = Prime.IntValue();
			int b = Generator.IntValue();
			int c = SubPrime.IntValue();
			int d = PublicValue.IntValue();
			return a^b^c^d;
		}

		internal override PublicKeyAlgorithm Algorithm{get{return PublicKeyAlgorithm.DSA;}}
		internal BigInteger GetPrime(){return Prime;}
		internal BigInteger GetSubPrime(){return SubPrime;}
		internal BigInteger GetGenerator(){return Generator;}
		internal BigInteger GetPublicValue(){return PublicValue;}

		/// <summary>
		/// Written in p, q, g, y order, unlike the constructor's p, g, q, y parameter order, so
		/// code reading this body must expect q second.
		/// </summary>
		internal override void WriteKeyBody(SshDataWriter dos) {
			dos.Write(Prime);
			dos.Write(SubPrime);
			dos.Write(Generator);
			dos.Write(PublicValue);
		}

		public void Verify(byte[] _signature, byte[] _hash) {
			// The signature is split into two equal halves, r then s; a 40-byte signature gives r
			// from bytes 0–19 and s from bytes 20–39.
			byte[] r = new byte[_signature.Length/2];
			byte[] s = new byte[_signature.Length/2];
			Array.Copy(_signature, 0, r, 0, r.Length);
			Array.Copy(_signature, r.Length, s, 0, s.Length);
			BigInteger R = new BigInteger(r);
			BigInteger S = new BigInteger(s);
			BigInteger Zero = new BigInteger(new byte[1]);
			// Both values must lie strictly between zero and q before the modular inverse is
			// taken.
			if(R <= Zero || R >= SubPrime || S <= Zero || S >= SubPrime) throw new VerifyException("DSA: failed to verify");

			BigInteger W = S.modInverse(SubPrime);
			BigInteger U1 = new BigInteger(_hash) * W % SubPrime;
			BigInteger U2 = R * W % SubPrime;
			// Standard DSA check: the signature passes only when this value, reduced mod p and
			// then mod q, equals r.
			BigInteger V = Generator.modPow(U1, Prime) * PublicValue.modPow(U2, Prime) % Prime % SubPrime;
			if(V!=R) throw new VerifyException("DSA: failed to verify");
		}
	}
}
