/*
 * Abstract MD4 hash base that sets the hash size to 128 bits and offers factories; the
 * parameterless Create passes "MD4" to the named overload, which returns the provider for two
 * accepted names, otherwise null.
 */
using System.Security.Cryptography;

namespace Md4Cryptography
{
	/// <summary>
	/// Base class for MD4 hash algorithm implementations.
	/// </summary>
	internal abstract class Md4HashAlgorithm : HashAlgorithm
	{
		public Md4HashAlgorithm() : base()
		{
			HashSizeValue = 128;
		}

		public static Md4HashAlgorithm Create()
		{
			return Create("MD4");
		}
		public static Md4HashAlgorithm Create(string algName)
		{
            try
            {
                // Names are matched ignoring case; a null name throws here and, like any failure
                // in construction, is swallowed by the catch so the method returns null.
                if (algName.ToUpper() == "MD4"
                    || algName.ToLower() == "enterprisedt.mentalis.security.cryptography.md4cryptoserviceprovider")
                {
                    return new Md4Implementation.Md4CryptoServiceProvider();
                }
            }
            catch
            {
            }
            return null;
		}

	}
}
