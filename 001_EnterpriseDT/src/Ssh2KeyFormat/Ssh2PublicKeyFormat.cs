/*
 * Recognises and reads the text form of an SSH2 public key bounded by BEGIN and END SSH2 PUBLIC
 * KEY lines. IsSsh2PublicKey only checks that both markers occur somewhere in the ASCII text.
 * ConvertFormatToPublicKeyBlob reads line by line: it skips to the begin marker, skips header
 * lines and their backslash continuations, joins the body lines up to the end marker, and passes
 * the joined text to Base64Codec.RsBq2paY7.
 */
using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;

namespace Ssh2KeyFormat
{
    internal class Ssh2PublicKeyFormat : aj.F7572BdePICxCW1vBdS
    {
        private const string BeginMarker = "---- BEGIN SSH2 PUBLIC KEY ----";
        private const string EndMarker = "---- END SSH2 PUBLIC KEY ----";
        static EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("SECSHPublicKeyFormat");

        public bool IsSsh2PublicKey(byte[] a)
        {
            string text = Encoding.ASCII.GetString(a);
            if (text.IndexOf(Ssh2PublicKeyFormat.BeginMarker) >= 0 && text.IndexOf(Ssh2PublicKeyFormat.EndMarker) >= 0)
            {
                return true;
            }
            return false;
        }

        public byte[] ConvertFormatToPublicKeyBlob(byte[] a)
        {
            System.IO.StreamReader streamReader = new System.IO.StreamReader(new System.IO.MemoryStream(a));
            try
            {
                for (; ; )
                {
                    string text = streamReader.ReadLine();
                    if (text == null)
                    {
                        string text2 = "Incorrect file format - should start with '---- BEGIN SSH2 PUBLIC KEY ----'";
                        Ssh2PublicKeyFormat.log.Error(text2);
                        throw new EnterpriseDT.Net.Ftp.Ssh.SFTPException(text2);
                    }
                    // EndsWith lets other text precede the marker on the same line.
                    if (text.EndsWith(Ssh2PublicKeyFormat.BeginMarker))
                    {
                        break;
                    }
                }
                string text3;
                for (; ; )
                {
                    text3 = streamReader.ReadLine();
                    if (text3 == null)
                    {
                        string text4 = "Incorrect file format - data missing";
                        Ssh2PublicKeyFormat.log.Error(text4);
                        throw new EnterpriseDT.Net.Ftp.Ssh.SFTPException(text4);
                    }
                    // A line counts as a header only if ': ' appears after its first character,
                    // e.g. 'Comment: x' (index 7); the first line without it stays in text3 as the
                    // start of the body.
                    if (text3.IndexOf(": ") <= 0)
                    {
                        break;
                    }
                    // A header ending in a backslash continues on the next line; lines are read
                    // until one no longer ends in a backslash, and that line is dropped along with
                    // the header.
                    while (text3.EndsWith("\\"))
                    {
                        text3 = streamReader.ReadLine();
                    }
                }
                string text5 = "";
                for (; ; )
                {
                    // ReadLine strips line breaks, so body lines are joined with no separator; the
                    // end-marker line itself is never added.
                    text5 += text3;
                    text3 = streamReader.ReadLine();
                    if (text3 == null)
                    {
                        string text6 = "Incorrect file format - data missing";
                        Ssh2PublicKeyFormat.log.Error(text6);
                        throw new EnterpriseDT.Net.Ftp.Ssh.SFTPException(text6);
                    }
                    if (text3.EndsWith(Ssh2PublicKeyFormat.EndMarker))
                    {
                        break;
                    }
                }
                return FbxVMJsOerBpxcfdfeO.Base64Codec.RsBq2paY7(Encoding.ASCII.GetBytes(text5));
            }
            finally
            {
                streamReader.Close();
            }
        }
    }
}
