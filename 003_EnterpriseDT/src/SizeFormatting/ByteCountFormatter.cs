/*
 * Turns a byte count into a rounded, digit-grouped kilobyte string.
 */
namespace SizeFormatting {
	internal class ByteCountFormatter {
		public ByteCountFormatter() {
		}

		#region utility functions        
		/// <summary>
		/// Adding 512 rounds to the nearest kilobyte: 1535 bytes gives 1 KB, and 1536 gives 2 KB.
		/// </summary>
		internal static string FormatKilobytes(long bytes) {
			//convert to kilobytes
			bytes = (bytes + 512) / 1024;
			return bytes.ToString("###,###,###,###,##0 KB");
		}
        #endregion

	}
}
