/*
 * Converts between a flag-style SSHPublicKeyAlgorithm value and an array of Tallelio
 * PublicKeyAlgorithm entries. Only DSA and RSA are mapped, and any other value is dropped in both
 * directions.
 */
using System;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util.Debug;
using System.Net.Sockets;
namespace SshKeyMapping
{
    internal class HostKeyAlgorithmConverter
    {
        internal static EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm ToSshAlgorithms(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm[] algorithms)
        {
            // Starting at 0 means an empty input array yields a value with no flags set; repeated
            // entries just set the same flag again.
            EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm result = 0;
            for (int z = 0; z < algorithms.Length; z++)
            {
                // An element equal to 0 sets the DSA flag.
                if (algorithms[z] == 0)
                {
                    result |= EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm.DSA;
                }
                if (algorithms[z] == EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA)
                {
                    result |= EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm.RSA;
                }
            }
            return result;
        }

        // Convert an SSHPublicKeyAlgorithm to a list of PublicKeyAlgorithms
        internal static EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm[] ToTallelioAlgorithms(EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm algorithm)
        {
            // Entries are added DSA first, then RSA, so both flags set gives [DSA, RSA], and no
            // flags gives an empty array.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if ((algorithm & EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm.DSA) != 0)
            {
                list.Add(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA);
            }
            if ((algorithm & EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm.RSA) != 0)
            {
                list.Add(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA);
            }
            return (EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm[])list.ToArray(typeof(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm));
        }
    }
}
