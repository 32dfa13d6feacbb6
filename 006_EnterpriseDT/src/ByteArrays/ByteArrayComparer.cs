namespace ByteArrays
{
  /// <summary>
  /// Compares byte arrays by content.
  /// </summary>
  internal class ByteArrayComparer
  {
    /// <summary>
    /// True when both are null, or both hold the same bytes.
    /// </summary>
    public static bool AreEqual(byte[] a, byte[] b)
    {
      if (a == null || b == null)
        return a == b;
      if (a.Length != b.Length)
        return false;
      for (int i = 0; i < a.Length; i++)
        if (a[i] != b[i])
          return false;
      return true;
    }
  }
}
