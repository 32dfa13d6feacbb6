/*
 * Named bit values: None is zero, and each other member sets one distinct bit, so members can be
 * OR-ed without overlapping.
 */
namespace AccessFlags
{
	internal enum AccessFlag
	{
		None	= 0,

		Flag32	= 0x20,

		Flag4096 = 0x1000,
	}
}
