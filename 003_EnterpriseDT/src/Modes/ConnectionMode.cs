/*
 * Two connection modes, where Standard is 0 and so the default value.
 */
namespace Modes
{
    internal enum ConnectionMode
    {
        Standard,
        Secure,
    }
}
