using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// The IDs of the configuration's built-in rows (config/config.sql holds them): groups, the
    /// administrator, the admin site, folder node types, web apps and plug-ins.
    /// </summary>
    internal static class SystemGuids
    {
        internal static readonly Guid AdminSite = new Guid("a3b2c1d0-0000-4000-8000-000000000010");
        internal static readonly Guid AdminUser = new Guid("a3b2c1d0-0000-4000-8000-000000000601");
        internal static readonly Guid VirtualFolder = new Guid("a3b2c1d0-0000-4000-8000-000000000201");
        internal static readonly Guid WindowsFolder = new Guid("a3b2c1d0-0000-4000-8000-000000000202");
        internal static readonly Guid ShareFolder = new Guid("a3b2c1d0-0000-4000-8000-000000000203");
        internal static readonly Guid NetworkMacroFolder = new Guid("a3b2c1d0-0000-4000-8000-000000000204");
        internal static readonly Guid UsersGroup = new Guid("a3b2c1d0-0000-4000-8000-000000000301");
        internal static readonly Guid AdminsGroup = new Guid("a3b2c1d0-0000-4000-8000-000000000302");
        internal static readonly Guid FileManagerWebApp = new Guid("a3b2c1d0-0000-4000-8000-000000000401");
        internal static readonly Guid LoginWebApp = new Guid("a3b2c1d0-0000-4000-8000-000000000402");
        internal static readonly Guid AdminAPI = new Guid("a3b2c1d0-0000-4000-8000-000000000403");
        internal static readonly Guid ScriptUserConfig = new Guid("a3b2c1d0-0000-4000-8000-000000000404");
        internal static readonly Guid ExtensionUser = new Guid("a3b2c1d0-0000-4000-8000-000000000405");
    }
}
