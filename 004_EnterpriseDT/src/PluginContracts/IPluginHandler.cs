using System;
using EnterpriseDT.Net.FtpServer.Trigger;

namespace PluginContracts
{
    /// <summary>
    /// A plug-in that the trigger manager tells of the server's events (the triggers).
    /// </summary>
    internal interface IPluginHandler : IDisposable
    {
        void OnTriggerEvent(TriggerEvent eventInfo);
    }
}
