/*
 * Lifecycle phases numbered in declared order, from Initial at 0 to Stopped at 4.
 */
namespace Phases
{
    internal enum Phase
    {
        Initial,
        Starting,
        Running,
        Stopping,
        Stopped,
    }
}
