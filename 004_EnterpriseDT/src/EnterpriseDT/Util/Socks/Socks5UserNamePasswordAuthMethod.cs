/*
 * Performs the SOCKS5 user name/password sub-negotiation after the proxy has chosen method 2.
 * Authenticate checks both lengths, packs version 1 and length-prefixed ASCII fields into one
 * buffer, and sends it. It then reads a two-byte reply and treats anything other than 1,0 as
 * failure.
 */
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net;
using System;

namespace EnterpriseDT.Util.Socks;

public class Socks5UserNamePasswordAuthMethod : Socks5AuthMethod
{
    /// <summary>
    /// This is the method identifier a SOCKS5 client offers for user name/password authentication.
    /// </summary>
    public const byte CODE = (byte) 2;
    private static readonly Logger log = Logger.GetLogger("Socks5UserNamePasswordAuthMethod");
    private string m_userName;
    private string m_password;

    public Socks5UserNamePasswordAuthMethod()
    {
        m_userName = "";
        m_password = "";
    }

    public Socks5UserNamePasswordAuthMethod(string userName, string password)
    {
        m_userName = "";
        m_password = "";
        m_userName = userName;
        m_password = password;
    }

    public string UserName
    {
        get => m_userName;
        set => m_userName = value;
    }

    public string Password
    {
        get => m_password;
        set => m_password = value;
    }

    internal override byte Code => CODE;

    internal override void Authenticate(BaseSocket socket)
    {
        // Each length is sent in one byte, so 256 characters or more are rejected before anything
        // is written to the socket.
        if (m_userName.Length >= 256)
            throw new SocksException("SOCKS5 UserName too long - maximum {0} characters.", 256);
        if (m_password.Length >= 256)
            throw new SocksException("SOCKS5 Password too long - maximum {0} characters.", 256);
        // Layout is version, name length, name, password length, password. For name "bob" and
        // password "pw" that is 2+3+1+2 = 8 bytes: 1,3,'b','o','b',2,'p','w'.
        byte[] numArray = new byte[2 + m_userName.Length + 1 + m_password.Length];
        numArray[0] = (byte) 1;
        numArray[1] = (byte) m_userName.Length;
        Array.Copy(ProxyHelperBase.GetAsciiBytes(m_userName), 0, numArray, 2, m_userName.Length);
        numArray[2 + m_userName.Length] = (byte) m_password.Length;
        Array.Copy(ProxyHelperBase.GetAsciiBytes(m_password), 0, numArray, 2 + m_userName.Length + 1, m_password.Length);
        log.Debug("Sending request:");
        socket.Send(numArray);
        byte[] bytes = new byte[2];
        socket.Receive(bytes);
        log.Debug("Response received:");
        ProxyHelperBase.DumpBytes(log, "  ", bytes);
        // The reply byte 0 must be version 1 and byte 1 must be status 0. Otherwise the socket is
        // closed before the exception, so the caller gets no usable connection.
        if ((int) bytes[0] != 1 || (int) bytes[1] != 0)
        {
            socket.Close();
            throw new SocksException("SOCKS5 Authentication failure.");
        }
    }
}
