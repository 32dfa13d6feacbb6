/*
 * Holds one group built by the catalog: its size key, generator and prime modulus, set only in the
 * constructor and read-only afterwards.
 */
using EnterpriseDT.Util;

namespace ModulusGroups {
    internal class ModulusEntry {

        private int size;
        private int generator;
        private BigInteger modulus;

        internal ModulusEntry(int groupSize, int groupGenerator, BigInteger prime) {
            size = groupSize;
            generator = groupGenerator;
            modulus = prime;
        }

        internal int Size {
            get { return size; }
        }

        internal int Generator() {
            return generator;
        }

        internal BigInteger Modulus() => modulus;
    }
}
