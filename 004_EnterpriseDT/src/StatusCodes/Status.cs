/*
 * Outcome codes with no gaps to fill: Ok is 0x1, and Failed is 0x18 (24), which shares no bits
 * with Ok.
 */
namespace StatusCodes {
	internal enum Status {

		Ok         = 0x1,

		Failed            = 0x18,

		
	}
}
