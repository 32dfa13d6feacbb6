using System.IO;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// Writes key text in lines of at most 70 characters. Header lines (such as "Comment: ...")
	/// are continued with a backslash at the end of each broken line (RFC 4716).
	/// </summary>
	internal class KeyTextHelper
	{
		internal static void WriteWrappedLine(TextWriter writer, string text, bool header)
		{
			PemEncoding.PemWriter.WriteBase64Lines((StreamWriter)writer, text, header);
		}
	}
}
