using System;
using System.Text;

namespace EnterpriseDT.Util.HexDump.Encoding
{
  /// <summary>
  /// Converts between bytes and their text form as pairs of hex digits.
  /// </summary>
  public class HexDumpEncoding
  {
    /// <summary>
    /// Reads two hex digits per byte; an odd digit count or a non-hex character throws.
    /// </summary>
    public static byte[] DecodeToBytes(string hex)
    {
      if (hex.Length % 2 != 0)
        throw new FormatException("Odd number of hex digits");
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      return bytes;
    }

    public static string EncodeToString(byte[] bytes)
    {
      StringBuilder builder = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
        builder.Append(b.ToString("X2"));
      return builder.ToString();
    }
  }
}
