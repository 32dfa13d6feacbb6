namespace EnterpriseDT.Net.FtpServer.Core { internal partial class Site {} }
namespace Directories2 { internal partial class VirtualFile {} }
namespace Users2 { internal partial class FtpUser {} }
namespace PlugInHosts { internal abstract partial class IUserSession { internal IUserSession(EnterpriseDT.Net.FtpServer.Core.Site s, object c){} internal virtual void Close3(){} internal virtual void StartLoginTimeout(){} internal IUserSession(EnterpriseDT.Net.FtpServer.Core.Site s, System.Net.IPEndPoint a, System.Net.IPEndPoint b, EnterpriseDT.Util.Debug.LogTag t){} } }
namespace Connections2 { internal abstract partial class ConnectionBase { internal ConnectionBase(EnterpriseDT.Net.FtpServer.Core.Site s, EnterpriseDT.Net.FtpServer.Core.ConnectionContext c, bool n, EnterpriseDT.Util.Debug.ILogTag t){} public abstract string GetProtocolName(); internal abstract bool IsClosed(); internal abstract void Initialize(); internal abstract void Open(); internal abstract void Close(); } }
namespace EnterpriseDT.Net.FtpServer.Core { internal partial class ConnectionContext {} }
namespace Sockets2 { internal partial class SecureSocket {} }
namespace SessionContracts { internal partial interface ISessionContext {} }
namespace Transports { internal partial class VirtualFileSystem {} }
namespace ListenerManagement { internal partial class Listener {} internal partial class ProtocolStatus {} }
namespace EnterpriseDT.Net.FtpServer.FileSystem {}
namespace EnterpriseDT.Net.FtpServer.Configuration { class _X1{} }
namespace EnterpriseDT.Net.FtpServer.Plugin { class _X2{} }
namespace EnterpriseDT.Net.FtpServer.Log { class _X3{} }
namespace EnterpriseDT.Net.FtpServer.Auth { class _X4{} }
namespace SiteCommands2 { class SiteCommandProcessor {} }
namespace FtpConfiguration { internal class SiteConfigBase { internal SiteConfigBase(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow r){} public virtual int TimeoutLogin {get{return 0;}} } }
namespace EnterpriseDT.Mentalis.Security.Ssl { class _X5 {} }
namespace PassiveMode { internal abstract class ListenerBase { internal abstract void Close(); internal abstract void Listen(); protected abstract Users2.FtpUser User {get;} protected abstract EnterpriseDT.Util.Debug.ILogTag GetLogTag(); protected abstract void OnConnected(System.Net.Sockets.Socket s, bool u, EnterpriseDT.Util.Debug.ILogTag t); } }
namespace EnterpriseDT.Mentalis.Security.Ssl { class SslAlgorithms {} }
