using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Keeps the plug-ins (and plug-in editors) made for a session, by name.
    /// </summary>
    public interface IPlugInProvider
    {
        IPlugIn GetPlugIn(string name);

        void AddPlugIn(string name, IPlugIn plugin);

        IPlugIn GetPlugInEditor(string name);

        void AddPlugInEditor(string name, IPlugIn plugin);
    }

    /// <summary>
    /// Resolves the host names of IP filter rules; released when its owner is
    /// disposed.
    /// </summary>
    public interface IIpFilterResolver
    {
        void Release();
    }
}
