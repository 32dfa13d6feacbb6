/*
 * Two-state switch where Off is 0, the default value, and On is 1.
 */
namespace Switches
{
    internal enum SwitchState
    {
        Off,
        On,
    }
}
