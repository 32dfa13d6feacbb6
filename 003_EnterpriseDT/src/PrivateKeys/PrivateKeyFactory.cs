/*
 * Loads a private key pair from raw bytes or from a file. The bytes are checked against the
 * OpenSSH, SSH.com and PuTTY formats in turn, and the first match parses them with the passphrase.
 * If no format matches, the failure is logged and an SFTPException is thrown.
 */
namespace PrivateKeys {
    internal class PrivateKeyFactory {
        private static EnterpriseDT.Util.Debug.Logger log;
        public PrivateKeyFactory() {
        }
        static PrivateKeyFactory() {
            log = EnterpriseDT.Util.Debug.Logger.GetLogger("PrivateKeyFactory");
        }
        internal EnterpriseDT.Net.Ssh.Tallelio.PKI.KeyPair ReadKey(byte[] keyData, string passphrase) {
            Lookups.ILookupService format = FindKeyFormat(keyData);
            return format.ParseKey(keyData, passphrase);
        }
        internal EnterpriseDT.Net.Ssh.Tallelio.PKI.KeyPair ReadKeyFile(string path, string passphrase) {
            System.IO.FileStream file = null;
            try {
                // The file is read in 1024-byte chunks until Read returns 0, so files of any
                // length are collected whole into the MemoryStream.
                byte[] chunk = new byte[1024];
                System.IO.MemoryStream data = new System.IO.MemoryStream();
                file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                int count = 0;
                while ((count = file.Read(chunk, 0, chunk.Length)) != 0) {
                    data.Write(chunk, 0, count);
                }
                byte[] keyData = new byte[data.Length];
                // GetBuffer can be longer than the data written, so exactly data.Length bytes are
                // copied.
                System.Array.Copy(data.GetBuffer(), 0L, keyData, 0L, data.Length);
                return ReadKey(keyData, passphrase);
            } finally {
                if (file != null) {
                    file.Close();
                }
            }
        }
        private Lookups.ILookupService FindKeyFormat(byte[] keyData) {
            // The checks run in a fixed order and the first format that accepts the bytes wins, so
            // a key matching several checks is parsed as the earliest one.
            if (Ssh.KeyFormats.OpenSshPrivateKeyFormat.IsOpenSshKey(keyData)) {
                return new Ssh.KeyFormats.OpenSshPrivateKeyFormat();
            }
            if (Ssh.KeyFormats.SshComPrivateKeyFormat.IsSshComKey(keyData)) {
                return new Ssh.KeyFormats.SshComPrivateKeyFormat();
            }
            if (PuttyKeys.PuttyPrivateKeyReader.IsPuttyKey(keyData)) {
                return new PuttyKeys.PuttyPrivateKeyReader();
            }
            string message = "Failed to recognize key format.  Supported formats are OpenSSH, SSH.com and PuTTY.";
            log.Error(message);
            throw new EnterpriseDT.Net.Ftp.Ssh.SFTPException(message);
        }
    }
}
