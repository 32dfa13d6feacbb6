/*
 * Translates between an array of KeyExchangeMethod values and a bitwise SSHKeyExchangeMethod flag
 * set, in both directions. Only the three Diffie-Hellman SHA-1 methods are mapped, and any other
 * value is dropped.
 */
using System;
using System.Collections;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
namespace Ssh.KeyExchange {
    /// <summary>
    /// Convert SSHKeyExchangeMethod to KeyExchangeMethod and back
    /// </summary>
    internal class KeyExchangeMapper {
        /// <summary>
        /// Convert KeyExchangeMethod to SSHKeyExchangeMethod
        /// </summary>
        internal static SSHKeyExchangeMethod ToFlags(KeyExchangeMethod[] v) {
            // Starting from no bits, each recognized entry ORs in its flag, so duplicates collapse
            // and an empty array yields 0.
            SSHKeyExchangeMethod acceptKex = (SSHKeyExchangeMethod) 0;
            for (int i = 0; i < v.Length; i++) {
                if (v[i] == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1) {
                    acceptKex |= SSHKeyExchangeMethod.DiffieHellmanGroupExchangeSha1;
                }
                if (v[i] == KeyExchangeMethod.DiffieHellmanGroup1Sha1) {
                    acceptKex |= SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1;
                }
                if (v[i] == KeyExchangeMethod.DiffieHellmanGroup14Sha1) {
                    acceptKex |= SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1;
                }
            }
            return acceptKex;
        }
        /// <summary>
        /// Convert SSHKeyExchangeMethod to KeyExchangeMethod
        /// </summary>
        internal static KeyExchangeMethod[] ToMethodArray(SSHKeyExchangeMethod v) {
            // Output order is fixed as Group1, Group14, then GroupExchange, whatever order ToFlags
            // received. For example, [GroupExchangeSha1, Group1Sha1] round-trips to [Group1Sha1,
            // GroupExchangeSha1], and a value of 0 gives an empty array.
            ArrayList arrayList = new ArrayList();
            if (((SSHKeyExchangeMethod) v & SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1) != 0) {
                arrayList.Add(KeyExchangeMethod.DiffieHellmanGroup1Sha1);
            }
            if (((SSHKeyExchangeMethod) v & SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1) != 0) {
                arrayList.Add(KeyExchangeMethod.DiffieHellmanGroup14Sha1);
            }
            if (((SSHKeyExchangeMethod) v & SSHKeyExchangeMethod.DiffieHellmanGroupExchangeSha1) != 0) {
                arrayList.Add(KeyExchangeMethod.DiffieHellmanGroupExchangeSha1);
            }
            return (KeyExchangeMethod[]) arrayList.ToArray(typeof(KeyExchangeMethod));
        }
    }
}
