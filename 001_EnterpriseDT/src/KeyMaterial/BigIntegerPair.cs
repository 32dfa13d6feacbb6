/*
 * Holds a prime and a generator as big integers, read-only to callers and assigned through the
 * protected fields.
 */
using EnterpriseDT.Util;


namespace KeyMaterial {
	internal class BigIntegerPair {
		public EnterpriseDT.Util.BigInteger Generator {
			get { return GeneratorValue; }
		}

		public EnterpriseDT.Util.BigInteger Prime {
			get { return PrimeValue; }
		}

		protected EnterpriseDT.Util.BigInteger PrimeValue, GeneratorValue;
	}
}
