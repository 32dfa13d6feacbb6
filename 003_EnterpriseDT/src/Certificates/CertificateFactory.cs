/*
 * Creates an X.509 certificate: CreateCertificate joins the subject parts into a distinguished
 * name through BuildDistinguishedName, makes a new RSA key of the requested size, and passes the
 * key, name and validity dates to X509CertificateGenerator.
 */
namespace Certificates{using System;using System.IO;using System.Text;using System.Security.Cryptography;using System.Net;using System.Security.Cryptography.X509Certificates;using EnterpriseDT.Mentalis.Security.Tools;/// <summary>
/// Creates X.509 certificates with a new RSA key.
/// </summary>
class CertificateFactory{public CertificateFactory(){}
/// <summary>
/// PersistKeyInCsp keeps the new RSA key in the provider's key container after use, and
/// ReferencePrivateKey is set on the settings.
/// </summary>
public static X509Certificate2 CreateCertificate(string commonName,string organization,string organizationalUnit,string street,string locality,string state,string country,DateTime startDate,DateTime endDate,int keySize){string subject=BuildDistinguishedName(commonName,organization,organizationalUnit,street,locality,state,country);CertificateSettings settings=new CertificateSettings();settings.StartDate=startDate;settings.EndDate=endDate;settings.ReferencePrivateKey=true;RSACryptoServiceProvider rsa=new RSACryptoServiceProvider(keySize);rsa.PersistKeyInCsp=true;return X509CertificateGenerator.Create(rsa,subject,settings);}
/// <summary>
/// Empty parts still appear as empty attributes: commonName "host" and country "US" with the rest
/// empty give "CN=host,O=,OU=,STREET=,L=,S=,C=US".
/// </summary>
private static string BuildDistinguishedName(string commonName,string organization,string organizationalUnit,string street,string locality,string state,string country){string format="CN={0},O={1},OU={2},STREET={3},L={4},S={5},C={6}";return string.Format(format,commonName,organization,organizationalUnit,street,locality,state,country);}}}
