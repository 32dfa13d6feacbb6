/*
 * Holds the settings for a SOCKS5 proxy: the address and port from the base class, plus the
 * authentication methods to offer. CreateNegotiator passes this object to a Socks5Client, which
 * performs the handshake with these settings.
 */
using App.Proxy.Socks;

namespace EnterpriseDT.Util.Socks;

public class Socks5Context : SocksContext
{
    /// <summary>
    /// Each constructor starts this collection empty. Callers fill it in place through AuthMethods,
    /// because the property has no setter.
    /// </summary>
    private Socks5AuthMethodCollection m_authMethods;

    public Socks5Context()
    {
        m_authMethods = new Socks5AuthMethodCollection();
    }

    public Socks5Context(string proxyAddress) : base(proxyAddress)
    {
        m_authMethods = new Socks5AuthMethodCollection();
    }

    public Socks5Context(string proxyAddress, int proxyPort) : base(proxyAddress, proxyPort)
    {
        m_authMethods = new Socks5AuthMethodCollection();
    }

    public Socks5Context(System.Net.IPAddress proxyAddress) : base(proxyAddress)
    {
        m_authMethods = new Socks5AuthMethodCollection();
    }

    public Socks5Context(System.Net.IPAddress proxyAddress, int proxyPort) : base(proxyAddress, proxyPort)
    {
        m_authMethods = new Socks5AuthMethodCollection();
    }

    /// <summary>
    /// Returns a new client bound to this context. Auth methods added later still reach it, because
    /// it shares the same collection.
    /// </summary>
    internal override ProxyHelperBase CreateNegotiator()
    {
        return new Socks5Client(this);
    }

    public Socks5AuthMethodCollection AuthMethods => m_authMethods;

    public override string ToString()
    {
        return "SOCKS5 - " + ProxyAddress + ":" + ProxyPort;
    }
}
