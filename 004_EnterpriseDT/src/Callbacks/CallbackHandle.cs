using EnterpriseDT.Net.FtpServer.Core;
using ProviderResolution;

namespace Callbacks
{
    /// <summary>
    /// An object provider whose objects a callback supplies, for plug-ins created on behalf of a
    /// script engine.
    /// </summary>
    internal class CallbackHandle : IObjectProvider
    {
        private ResolveProviderHandler resolver;

        internal CallbackHandle(ResolveProviderHandler resolver)
        {
            this.resolver = resolver;
        }

        public object GetObject(string name)
        {
            return resolver(name);
        }
    }
}
