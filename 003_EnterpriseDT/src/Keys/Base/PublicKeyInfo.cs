/*
 * Abstract base that exposes a key's public part and its public-key algorithm, each supplied by a
 * subclass override.
 */
namespace Keys.Base {
    internal abstract class PublicKeyInfo {
        internal abstract EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey PublicKey {
            get;
        }
        internal abstract EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm Algorithm {
            get;
        }

        protected PublicKeyInfo() {
        }
        static PublicKeyInfo() {
        }
    }
}
