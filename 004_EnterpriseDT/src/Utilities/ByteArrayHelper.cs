namespace Utilities
{
	/// <summary>
	/// Comparisons of byte arrays.
	/// </summary>
	internal class ByteArrayHelper
	{
		/// <summary>True if both are null or both hold the same bytes.</summary>
		internal static bool AreEqual(byte[] a, byte[] b)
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
