/*
 * Adds a fault handler taking an n48ejweXBSo91S9QCFQ.Packet to the shared connection callbacks.
 */
using EnterpriseDT.Net.Ftp;
using Callbacks;

namespace Handlers
{
    internal interface IChannelListener : IConnectionCallbacks
    {
        void HandleFault(n48ejweXBSo91S9QCFQ.Packet request);
    }
}
