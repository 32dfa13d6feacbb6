/*
 * Four ordered levels, Off through High, numbered 0 to 3 with no gaps.
 */
namespace Modes
{
  internal enum Mode {
		Off              = 0,
		Low       = 1,
		Medium          = 2,
		High           = 3,
	}
}
