/*
 * Serializable property bag for a certificate's subject fields (common name, organisation, unit,
 * street, locality, state, country), its validity window and its key size. Every property is a
 * plain get/set over a private field, with no validation, so empty strings, default dates or a
 * NotAfter earlier than NotBefore are all stored exactly as given.
 */
using System;
using System.Reflection;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// Marked serializable so instances can be persisted or passed between application domains
	/// using the standard .NET serializers.
	/// </summary>
	[Serializable]
	[System.Reflection.Obfuscation(Exclude=true)]
  public class CertificateInfo
	{
    #region Fields

    private string commonName;

    private string organization;

    private string organizationalUnit;

    private string street;

    private string locality;

    private string state;

    private string country;

    /// <summary>
    /// Backing field for NotBefore, the start of the validity window.
    /// </summary>
    private DateTime dateFrom;

    /// <summary>
    /// Backing field for NotAfter, the end of the validity window.
    /// </summary>
    private DateTime dateTo;

    private int keySize;

    #endregion

    public string CommonName
    {
      get
      {
        return commonName;
      }
      set
      {
        commonName = value;
      }
    }

    public string Organization
    {
      get
      {
        return organization;
      }
      set
      {
        organization = value;
      }
    }

    public string OrganizationalUnit
    {
      get
      {
        return organizationalUnit;
      }
      set
      {
        organizationalUnit = value;
      }
    }

    public string Street
    {
      get
      {
        return street;
      }
      set
      {
        street = value;
      }
    }

    public string Locality
    {
      get
      {
        return locality;
      }
      set
      {
        locality = value;
      }
    }

    public string State
    {
      get
      {
        return state;
      }
      set
      {
        state = value;
      }
    }

    public string Country
    {
      get
      {
        return country;
      }
      set
      {
        country = value;
      }
    }

    /// <summary>
    /// Returns dateFrom, which is DateTime.MinValue until it is set.
    /// </summary>
    public DateTime NotBefore
    {
      get
      {
        return dateFrom;
      }
      set
      {
        dateFrom = value;
      }
    }

    public DateTime NotAfter
    {
      get
      {
        return dateTo;
      }
      set
      {
        dateTo = value;
      }
    }

    public int KeySize
    {
      get
      {
        return keySize;
      }
      set
      {
        keySize = value;
      }
    }
  }
}
