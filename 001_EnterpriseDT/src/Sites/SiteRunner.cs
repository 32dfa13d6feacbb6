/*
 * Runs one configured site: it builds per-site policy objects from a configuration row, starts and
 * stops the site's listeners, and answers queries about the connections they hold. Start adds up
 * to two ConnectionGroup listeners to one shared list, one bound to the FTP interface addresses
 * and one to the SFTP addresses, then starts them. Stop closes and clears those listeners. The
 * session queries walk the same list, each group and then each ClientConnection in it, skipping
 * connections that have no session. The server supplies the virtual file system and the user
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Commands;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Data;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Database;
using EnterpriseDT.Util.Debug;
using UserSessions;

namespace Sites;

internal class SiteRunner
{
    private static Logger log;

    /// <summary>
    /// Supplies the site's name, ID, interface lists and default home directory; the constructor
    /// also passes it to each policy object.
    /// </summary>
    protected ConfigDataSet.SiteRow siteRow;

    private Server server;

    private AccountPolicy accountPolicy;

    private IpRules ipRules;

    private TransferPolicy transferPolicy;

    private SessionLimits sessionLimits;

    private LoginPolicy loginPolicy;

    /// <summary>
    /// Start adds listener groups here and Stop clears them; every session query and count below
    /// iterates this list.
    /// </summary>
    private SessionList groups = new SessionList();

    /// <summary>
    /// Builds all five policy objects from the same row; no listeners exist until Start runs.
    /// </summary>
    internal SiteRunner(ConfigDataSet.SiteRow siteRow, Server server)
    {
        this.siteRow = siteRow;
        this.server = server;
        accountPolicy = new AccountPolicy(siteRow);
        ipRules = new IpRules(siteRow);
        transferPolicy = new TransferPolicy(siteRow);
        sessionLimits = new SessionLimits(siteRow);
        loginPolicy = new LoginPolicy(siteRow);
    }

    static SiteRunner()
    {
        log = Logger.GetLogger("Site");
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsSystem()
    {
        return siteRow.System;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal bool HasActiveSessions()
    {
        return groups.ko();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal Guid SiteId()
    {
        return siteRow.SiteID;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal SessionLimits SessionLimits()
    {
        return sessionLimits;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal LoginPolicy LoginPolicy()
    {
        return loginPolicy;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal string Name()
    {
        return siteRow.Name;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal Server Server()
    {
        return server;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal AccountPolicy AccountPolicy()
    {
        return accountPolicy;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal IpRules IpRules()
    {
        return ipRules;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal TransferPolicy TransferPolicy()
    {
        return transferPolicy;
    }

    /// <summary>
    /// Not cached here: each call asks the server again.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal VirtualFileSystem FileSystem()
    {
        return server.GetVirtualFileSystem();
    }

    /// <summary>
    /// The server's user manager is handed out under the SecurityPolicy type.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal SecurityPolicy SecurityPolicy()
    {
        return server.GetUserManager();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal string DisplayKey()
    {
        return groups.kn();
    }

    /// <summary>
    /// Returns null both when no interfaces are configured and, through ParseAddresses, when none
    /// of the configured strings parses.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal IPAddress[] FtpAddresses()
    {
        string[] fTPInterfaces = siteRow.FTPInterfaces;
        if (fTPInterfaces == null)
        {
            return null;
        }

        return ParseAddresses(fTPInterfaces);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal IPAddress[] SftpAddresses()
    {
        string[] sFTPInterfaces = siteRow.SFTPInterfaces;
        if (sFTPInterfaces == null)
        {
            return null;
        }

        return ParseAddresses(sFTPInterfaces);
    }

    /// <summary>
    /// Sums a per-group count over every listener group; with no groups the total is 0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal int CountActiveSessions()
    {
        int num = 0;
        foreach (ConnectionGroup item in groups)
        {
            num += item.msBt3v0qP();
        }

        return num;
    }

    /// <summary>
    /// Resolves the site's default home directory ID through the server's virtual file system, in
    /// the context of the given session.
    /// </summary>
    internal FileSystemNode GetHomeNode(ISession session)
    {
        return server.GetVirtualFileSystem().GetNode(session, siteRow.DefaultHomeDirID);
    }

    internal void Start()
    {
        // The FTP group is added if either of two IpRules checks holds; its bind addresses come
        // from FtpAddresses and may be null.
        if (IpRules().SntEZ56AB() || IpRules().c0pn3WbHL())
        {
            groups.AddListener(new ConnectionGroup(this, new ClientEndpoint(IpRules().PISsFLscd()), FtpAddresses()));
        }

        // When the SFTP group is enabled only through the first TransferPolicy check,
        // ConfigEdition must also be at least 2; the second check on its own is enough regardless
        // of edition.
        bool flag = TransferPolicy().bWTOGDlvj() && !((int)ConfigStore.Instance.DataSet.ConfigEdition < 2);
        if (TransferPolicy().VpoMVRgYa() || flag)
        {
            groups.AddListener(new ConnectionGroup(this, new ServerEndpoint(TransferPolicy().qin3VaekI()), SftpAddresses()));
        }

        // Listeners start only after both possible groups have been added.
        groups.StartListeners();
        log.Info("Site {0} started", Name());
    }

    internal void Stop()
    {
        // Closing comes before clearing so that every listener still in the list gets closed.
        groups.CloseListeners();
        groups.ClearListeners();
        log.Info("Site {0} stopped", Name());
    }

    internal void CloseAll()
    {
        // Iterates a copied array rather than the live groups while sessions are closed.
        UserSession[] array = GetConnections();
        foreach (UserSession session in array)
        {
            session.Close();
        }
    }

    /// <summary>
    /// Connections without a session yet are skipped; with no sessions an empty array, not null, is
    /// returned.
    /// </summary>
    internal UserSession[] GetConnections()
    {
        List<UserSession> list = new List<UserSession>();
        foreach (ConnectionGroup item in groups)
        {
            foreach (ClientConnection item2 in item)
            {
                UserSession session = item2.Su1eHHdmD();
                if (session != null)
                {
                    list.Add(session);
                }
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// The break leaves only the inner loop, so the scan goes on through the remaining groups; if
    /// no session has the ID, nothing is closed.
    /// </summary>
    internal void CloseConnection(int sessionId)
    {
        ClientConnection connection = null;
        foreach (ConnectionGroup item in groups)
        {
            foreach (ClientConnection item2 in item)
            {
                if (item2.Su1eHHdmD() != null && item2.Su1eHHdmD().SessionId() == sessionId)
                {
                    connection = item2;
                    break;
                }
            }
        }

        if (connection != null)
        {
            connection.Close();
        }
    }

    /// <summary>
    /// Connections without a session or without a user are skipped; each match adds one, so a user
    /// with three open connections gives 3.
    /// </summary>
    internal int CountUserConnections(string userId)
    {
        int num = 0;
        foreach (ConnectionGroup item in groups)
        {
            foreach (ClientConnection item2 in item)
            {
                if (item2.Su1eHHdmD() != null && item2.Su1eHHdmD().User() != null && item2.Su1eHHdmD().User().UserID == userId)
                {
                    num++;
                }
            }
        }

        return num;
    }

    private static IPAddress[] ParseAddresses(string[] interfaces)
    {
        List<IPAddress> list = new List<IPAddress>();
        IPAddress address;
        foreach (string text in interfaces)
        {
            if (IPAddress.TryParse(text, out address))
            {
                list.Add(address);
            }
            else
            {
                log.Log(Level.ERROR, "Invalid IP address for FTP interface: {0}", text);
            }
        }

        if (list.Count <= 0)
        {
            return null;
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns the same site name that Start and Stop write to the log.
    /// </summary>
    public override string ToString()
    {
        return siteRow.Name;
    }
}
