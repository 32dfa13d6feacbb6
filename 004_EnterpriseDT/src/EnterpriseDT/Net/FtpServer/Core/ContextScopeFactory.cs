using System;
using System.Security.Principal;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Scopes in which code runs as the server's own process identity rather than as an
    /// impersonated user: sockets, certificates and the like are opened there.
    /// </summary>
    internal class ContextScopeFactory
    {
        private static ContextScopeFactory instance = new ContextScopeFactory();

        internal static ContextScopeFactory GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Reverts any impersonation until the scope is disposed. Only Windows impersonates, so
        /// elsewhere the scope has nothing to revert.
        /// </summary>
        internal IDisposable CreateScope()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return new ProcessScope(null);
            return new ProcessScope(WindowsIdentity.Impersonate(IntPtr.Zero));
        }

        private class ProcessScope : IDisposable
        {
            private WindowsImpersonationContext context;

            internal ProcessScope(WindowsImpersonationContext context)
            {
                this.context = context;
            }

            public void Dispose()
            {
                if (context != null)
                    context.Undo();
            }
        }
    }
}
