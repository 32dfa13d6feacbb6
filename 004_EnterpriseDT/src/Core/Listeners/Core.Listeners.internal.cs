/*
 * Extends the connection callbacks with one that receives session packets.
 */
namespace Core.Listeners
{
    using Core.Callbacks;
    using Ssh.Packets;

    internal interface ISessionListener : IConnectionCallbacks
    {
        void OnSession(SshPacket packet);
    }
}
