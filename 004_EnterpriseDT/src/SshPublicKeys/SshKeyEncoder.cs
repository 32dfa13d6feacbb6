/*
 * Converts an ASCII public key line such as "ssh-rsa <encoded key>" into bytes. Validate accepts
 * only the ssh-dss or ssh-rsa prefixes, and Transform decodes the bytes as text and hands them to
 * DecodeKeyText.
 */
using System;
using System.Text;

using Cryptography2;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace SshPublicKeys {
    internal class SshKeyEncoder : ICipher {

        public bool Validate(byte[] data) {

            string text = Encoding.ASCII.GetString(data);
            if (text.StartsWith("ssh-dss") || text.StartsWith("ssh-rsa")) {
                return true;
            }

            return false;
        }

        public byte[] Transform(byte[] data) {

            string text = Encoding.ASCII.GetString(data);

            return DecodeKeyText(text);
        }

        public byte[] DecodeKeyText(string keyText) {

            // Only the first two space-separated parts are used. Any further parts are ignored,
            // and fewer than two is a format error.
            string[] parts = keyText.Split(new char[] { ' ' });
            if (parts.Length < 2) {
                throw new SFTPException("Data format error");
            }

            string algorithmName = parts[0];
            string encodedKey = parts[1];

            try {

                AlgorithmValidator.N651ptNvbpU(algorithmName);

                return KeyBlobDecoder.LEZ1DZY6c6A(Encoding.ASCII.GetBytes(encodedKey));

            } catch (SSHException) {

                throw new SFTPException("Did not recognize algorithm '" + algorithmName + "'");
            }
        }
    }
}
