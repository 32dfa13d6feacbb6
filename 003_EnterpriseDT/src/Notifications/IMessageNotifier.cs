/*
 * Adds a Notify method taking a prompt string to the shared close and error callbacks.
 */
using Callbacks;

namespace Notifications
{
    internal interface IMessageNotifier : IConnectionCallbacks
    {
        void Notify(string prompt);
    }
}
