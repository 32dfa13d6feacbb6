/*
 * Holds the settings for reaching a SOCKS4 proxy: the proxy address and port kept by the base
 * class, a user name, and a flag for client name resolution. CreateNegotiator passes this object
 * to a Socks4Negotiator, which reads these values when it connects.
 */
using System.Net;

namespace EnterpriseDT.Util.Socks;

public class Socks4Context : SocksContext
{
    private string m_userName;
    private bool m_useClientNameResolution;

    public Socks4Context()
    {
        m_userName = "";
        m_useClientNameResolution = true;
    }

    /// <summary>
    /// Constructors that take a user name but no flag set client name resolution to false. The
    /// parameterless constructor sets it to true.
    /// </summary>
    public Socks4Context(string proxyAddress, string userName) : base(proxyAddress)
    {
        // Each constructor first writes the defaults (empty name, resolution on) and then
        // overwrites them, so the last assignment decides the value.
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = false;
    }

    public Socks4Context(string proxyAddress, string userName, bool useClientNameResolution) : base(proxyAddress)
    {
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = useClientNameResolution;
    }

    public Socks4Context(string proxyAddress, int proxyPort, string userName) : base(proxyAddress, proxyPort)
    {
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = false;
    }

    public Socks4Context(string proxyAddress, int proxyPort, string userName, bool useClientNameResolution) : base(proxyAddress, proxyPort)
    {
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = useClientNameResolution;
    }

    public Socks4Context(IPAddress proxyAddress, string userName, bool useClientNameResolution) : base(proxyAddress)
    {
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = useClientNameResolution;
    }

    public Socks4Context(IPAddress proxyAddress, int proxyPort, string userName, bool useClientNameResolution) : base(proxyAddress, proxyPort)
    {
        m_userName = "";
        m_useClientNameResolution = true;
        m_userName = userName;
        m_useClientNameResolution = useClientNameResolution;
    }

    /// <summary>
    /// The base class calls this factory to get the SOCKS4 handshake object. The negotiator keeps a
    /// reference to this context, so later property changes are visible to it.
    /// </summary>
    internal override ProxyHelperBase CreateNegotiator()
    {
        return new Socks4Negotiator(this);
    }

    public string UserName
    {
        get => m_userName;
        set => m_userName = value;
    }

    public bool UseClientNameResolution
    {
        get => m_useClientNameResolution;
        set => m_useClientNameResolution = value;
    }

    public override string ToString()
    {
        // Shows the resolved IP address, not the host name given. A context built with no
        // arguments prints an empty address and port -1, for example "SOCKS4 - :-1".
        return "SOCKS4 - " + ProxyAddress + ":" + ProxyPort;
    }
}
