/*
 * Parses the SSH2 public key file layout: a begin marker, optional "Name: value" header lines,
 * Base64 body lines and an end marker, yielding the decoded key bytes. Validate only checks that
 * both markers appear somewhere; Transform walks the lines in order and throws SFTPException when
 * a part is missing.
 */
using System;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.Debug;
using Transforms;

namespace SshKeyFormats
{
	internal class X509KeyFormat : IDataTransform
	{
		public X509KeyFormat()
		{
		}

		static X509KeyFormat()
		{
			X509KeyFormat.log = Logger.GetLogger("SECSHPublicKeyFormat");
		}

		public bool Validate(byte[] a)
		{
			return Encoding.ASCII.GetString(a).IndexOf("---- BEGIN SSH2 PUBLIC KEY ----") >= 0 && Encoding.ASCII.GetString(a).IndexOf("---- END SSH2 PUBLIC KEY ----") >= 0;
		}

		public byte[] Transform(byte[] a)
		{
			StreamReader streamReader = new StreamReader(new MemoryStream(a));
			byte[] result;
			try
			{
				string text;
				// Skips every line before the begin marker; reaching the end of input first means
				// the marker is absent.
				do
				{
					text = streamReader.ReadLine();
					if (text == null)
					{
						string text2 = "Incorrect file format - should start with '---- BEGIN SSH2 PUBLIC KEY ----'";
						X509KeyFormat.log.Error(text2);
						throw new SFTPException(text2);
					}
				}
				while (!text.EndsWith("---- BEGIN SSH2 PUBLIC KEY ----"));
				string text3;
				for (;;)
				{
					text = streamReader.ReadLine();
					if (text == null)
					{
						text3 = "Incorrect file format - data missing";
						X509KeyFormat.log.Error(text3);
						throw new SFTPException(text3);
					}
					// A line with ": " after its first character is a header; the first line
					// without one is where the Base64 body starts, and it stays in text.
					if (text.IndexOf(": ") <= 0)
					{
						break;
					}
					// Header values ending in a backslash continue on the next line, so those
					// lines are skipped as well.
					while (text.EndsWith("\\"))
					{
						text = streamReader.ReadLine();
					}
				}
				string text4 = "";
				// Joins body lines with no separator until a line ending with the end marker; the
				// marker line itself is not added.
				do
				{
					text4 += text;
					text = streamReader.ReadLine();
					if (text == null)
					{
						text3 = "Incorrect file format - data missing";
						X509KeyFormat.log.Error(text3);
						throw new SFTPException(text3);
					}
				}
				while (!text.EndsWith("---- END SSH2 PUBLIC KEY ----"));
				result = Base64Codec.Decode(Encoding.ASCII.GetBytes(text4));
			}
			finally
			{
				// Closing the reader also closes the underlying memory stream, whether parsing
				// succeeded or threw.
				streamReader.Close();
			}
			return result;
		}

		private const string BeginMarker = "---- BEGIN SSH2 PUBLIC KEY ----";

		private const string EndMarker = "---- END SSH2 PUBLIC KEY ----";

		private static Logger log;
	}
}
