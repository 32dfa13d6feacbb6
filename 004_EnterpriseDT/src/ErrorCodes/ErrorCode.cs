/*
 * Gives named error cases fixed 32-bit integer codes, with None at zero and Unknown at -1.
 */
namespace ErrorCodes
{
	internal enum ErrorCode
	{
		None	= 0,

		/// <summary>
		/// Each hex literal is above int.MaxValue, so the unchecked cast reinterprets it as a
		/// negative int; for example, 0x800B0101 (2148204801) becomes -2146762495.
		/// </summary>
		Error01			= unchecked((int)0x800B0101),

		Error02			= unchecked((int)0x80096019),

		Error03	= unchecked((int)0x800B010A),

		Error04	= unchecked((int)0x800B0102),

		Error05			= unchecked((int)0x800B0106),

		Error06	= unchecked((int)0x800B0103),

		Error07		= unchecked((int)0x80096004),

		Error08= unchecked((int)0x800B010F),

		Error09 = unchecked((int)0x800B010C),

		Error10 = unchecked((int)0x800B010E),

		Error11= unchecked((int)0x80092013),

		Error12	= unchecked((int)0x80092010),

		Error13		= unchecked((int)0x800B0109),

		Error14		= unchecked((int)0x800B010D),

		Error15		= unchecked((int)0x800B0110),

		/// <summary>
		/// As an int, -1 has the bit pattern 0xFFFFFFFF, which equals none of the listed codes.
		/// </summary>
		Unknown	= -1,
	}
}
