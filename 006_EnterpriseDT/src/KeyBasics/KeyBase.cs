/*
 * Holds an RSA modulus and exponent that subclasses fill in their constructors.
 */
namespace KeyBasics
{
	internal class KeyBase
	{
		protected EnterpriseDT.Util.BigInteger modulus;

		protected EnterpriseDT.Util.BigInteger exponent;

		public EnterpriseDT.Util.BigInteger Exponent()
		{
			return this.exponent;
		}

		public EnterpriseDT.Util.BigInteger Modulus()
		{
			return this.modulus;
		}
	}
}
