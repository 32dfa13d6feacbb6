/*
 * Base class for all SOCKS proxy settings. It stores the proxy IP address and port, and an
 * optional public address. Subclasses supply the protocol-specific negotiator through
 * CreateNegotiator.
 */
using System.Net;
using EnterpriseDT.Net;

namespace EnterpriseDT.Util.Socks;

public abstract class SocksContext
{
    public const int DEFAULT_PROXY_PORT = 1080;
    private IPAddress m_proxyAddress;
    private int m_proxyPort;
    private string m_publicProxyAddress;

    /// <summary>
    /// An unconfigured context has a null address and port -1 until the properties are set.
    /// </summary>
    protected internal SocksContext()
    {
        m_proxyAddress = null;
        m_proxyPort = -1;
    }

    /// <summary>
    /// Port defaults to 1080 when none is given.
    /// </summary>
    protected internal SocksContext(string proxyAddress) : this(proxyAddress, DEFAULT_PROXY_PORT)
    {
    }

    protected internal SocksContext(string proxyAddress, int proxyPort)
    {
        // Host names are resolved here, once, when the object is built. Later DNS changes are not
        // picked up.
        m_proxyAddress = AddressResolver.Resolve(proxyAddress);
        m_proxyPort = proxyPort;
    }

    protected internal SocksContext(IPAddress proxyAddress) : this(proxyAddress, DEFAULT_PROXY_PORT)
    {
    }

    protected internal SocksContext(IPAddress proxyAddress, int proxyPort)
    {
        m_proxyAddress = proxyAddress;
        m_proxyPort = proxyPort;
    }

    public IPAddress ProxyAddress
    {
        get => m_proxyAddress;
        set => m_proxyAddress = value;
    }

    public int ProxyPort
    {
        get => m_proxyPort;
        set => m_proxyPort = value;
    }

    public string PublicProxyAddress
    {
        // Falls back to the loopback address string when no public address has been set. Assigning
        // null restores that fallback.
        get
        {
            if (m_publicProxyAddress == null)
                return IPAddress.Loopback.ToString();
            return m_publicProxyAddress;
        }
        set => m_publicProxyAddress = value;
    }

    internal abstract ProxyHelperBase CreateNegotiator();
}
