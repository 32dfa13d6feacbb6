/*
 * Turns bytes into uppercase two-digit hex values, each followed by a space, with a CRLF after
 * every tenth byte.
 */
using System.Text;

namespace HexDump {
internal class HexFormatter {
    public static string ToHexString(byte[] bytes) {
        return FormatHexBytes(bytes, 0, bytes.Length);
    }

    public static string FormatHexBytes(byte[] bytes, int offset, int count) {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < count; i++) {
            builder.Append(bytes[offset + i].ToString("X2")).Append(' ');
            // For example, i = 9 ends the first line after ten bytes.
            if (i % 10 == 9) builder.Append("\r\n");
        }
        return builder.ToString();
    }
}
}
