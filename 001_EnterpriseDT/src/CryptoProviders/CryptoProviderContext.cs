/*
 * Keeps one shared instance holding two cached native provider handles: m_hProv, acquired with no
 * container name, and m_hRSAProvider, acquired for a fixed named container. Each static accessor
 * calls AcquireContext on that instance first, so only the first successful call for a handle does
 * native work and later calls return the stored value. AcquireContext walks m_dwProviderTypes in
 * order, falling back from a missing keyset to creating one and from the machine keyset to the
 * user keyset. Both handles share m_fFailed and m_dwProviderType, so a failure on either makes
 * every later call throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using KeyHashing;

namespace CryptoProviders
{

    internal class CryptoProviderContext
	{
		private int m_hProv;
		private int m_hRSAProvider;
		private bool m_fFailed;
		private int m_dwProviderType;
		//
		// statics
		//
		private static int[] m_dwProviderTypes = {24/*PROV_RSA_AES*/ , 1/*PROV_RSA_FULL*/};
		private static CryptoProviderContext m_It;

		
		static CryptoProviderContext()
		{
			m_It = new CryptoProviderContext();
		}

        internal CryptoProviderContext() { }

		public void AcquireContext(ref int hProvDest, string pszContainer) 
		{
			// The unlocked check skips the lock once the handle is set; the repeat inside the lock
			// stops a second thread from acquiring it again after it has waited.
			if (hProvDest == (int)0) 
			{
				lock(this) 
				{
					if (hProvDest == (int)0 && !m_fFailed) 
					{
						int dwFlags;
						//
						// Create valid default provider flags
						//
						int dwDefaultFlags = 0;
						int dwMachineFlags = 0;
						// Only a non-interactive process on Windows NT 5 or later asks for silent,
						// machine-keyset acquisition; otherwise both flag sets stay zero.
						if (!Environment.UserInteractive &&
							Environment.OSVersion.Platform == PlatformID.Win32NT &&
							Environment.OSVersion.Version.Major >= 5) 
						{
							dwDefaultFlags = 0x00000040/*CRYPT_SILENT*/;
							dwMachineFlags = 0x00000020/*CRYPT_MACHINE_KEYSET*/;
						}
						for (int i = 0; i < m_dwProviderTypes.Length; i++) 
						{
							dwFlags = dwDefaultFlags | dwMachineFlags;
							// Set before each try, so after a success it holds the provider type
							// that worked.
							m_dwProviderType = m_dwProviderTypes[i];
							if (E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.iifuM66Kn(ref hProvDest, pszContainer, null,
								m_dwProviderTypes[i], dwFlags) == 0) 
							{                
								// Failed to acquire the context.
								                    
								// Could be that the key does not exist; create a new one
								if (Marshal.GetLastWin32Error() ==
									unchecked((int)0x80090016)) /*NTE_BAD_KEYSET*/ 
								{
									// The result of this create attempt is not checked; the handle
									// test below decides whether the loop ends.
									E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.iifuM66Kn(ref hProvDest, pszContainer, null,
										m_dwProviderTypes[i], dwFlags | 8 /*CRYPT_NEWKEYSET*/);
								}
								// Retry without the machine keyset
								else if (dwMachineFlags != 0) 
								{
									dwFlags = dwDefaultFlags;
									if (E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.iifuM66Kn(ref hProvDest, pszContainer, null,
										m_dwProviderTypes[i], dwFlags) == 0 &&
										Marshal.GetLastWin32Error() ==
										unchecked((int)0x80090016)) /*NTE_BAD_KEYSET*/ 
									{
										E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.iifuM66Kn(ref hProvDest, pszContainer, null,
											m_dwProviderTypes[i], dwFlags | 8 /*CRYPT_NEWKEYSET*/);
									}
								}
							}
							if (hProvDest != (int)0) 
							{
								break;
							}
						}
						if (hProvDest == (int)0) 
						{
							m_fFailed = true;
							m_dwProviderType = 0;
						}
					}
					if (m_fFailed) 
					{
						throw new CryptographicException(
							"Couldn't acquire crypto service provider context (" +
							Marshal.GetLastWin32Error() + ")");
					}
				}
			}
		}
		
		~CryptoProviderContext()
		{
			if(m_hProv != (int)0)
			{
				E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.pGXkNjBN5(m_hProv, 0);
			}
			if(m_hRSAProvider != (int)0)
			{
				E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.pGXkNjBN5(m_hRSAProvider, 0);
			}
		}

		public static int ProviderHandle()
		{
			m_It.AcquireContext(ref m_It.m_hProv, null);
			
			return m_It.m_hProv;
		}


		public static int ProviderType()
		{
			m_It.AcquireContext(ref m_It.m_hProv, null);

			return m_It.m_dwProviderType;
		}


		public static int FallbackHandle()
		{
			m_It.AcquireContext(ref m_It.m_hRSAProvider,
				"{48959A69-B181-4cdd-B135-7565701307C5}");
				
			return m_It.m_hRSAProvider;
		}
	}
}
