/*
 * Lazily acquires native crypto provider handles through one shared static instance, either a
 * default context or one bound to a fixed named container. Each public getter calls AcquireContext
 * with a reference to its own handle field, and then returns that field or the provider type.
 * AcquireContext tries each provider type in turn, creating the key set when it is missing and
 * dropping the machine flag on other failures. The finalizer releases whichever handles are
 * nonzero.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace Crypto.Provider
{
	internal class CryptoContext
	{
		private const int ProvRsaAes = 24;
		private const int ProvRsaFull = 1;
		private const int CryptNewKeyset = 0x8;
		private const int CryptMachineKeyset = 0x20;
		private const int CryptSilent = 0x40;
		private const int NteBadKeyset = unchecked((int) 0x80090016);

		private int aesContext = 0;                  // Main context handle  
		private int guidContext = 0;                 // Handle for the named key container  
		/// <summary>
		/// One flag covers both handles, so a failed acquisition of either one makes every later
		/// acquisition of the other throw as well.
		/// </summary>
		private bool acquireFailed;                  // Set when no context could be acquired
		/// <summary>
		/// Set to the type that produced the most recent handle, whichever handle that was, and
		/// reset to zero when no type succeeds.
		/// </summary>
		private int providerType = 0;                // Provider type of the acquired context 

		/// <summary>
		/// Tried in this order, and the first type that yields a nonzero handle ends the search.
		/// </summary>
		private static int[] ProviderTypes = {
			ProvRsaAes, ProvRsaFull
		};

		/// <summary>
		/// All three static getters go through this single instance, so its lock serialises
		/// acquisition across threads.
		/// </summary>
		private static CryptoContext Instance = new CryptoContext();

		internal CryptoContext() { }

        public static int GetAesContextHandle()
        {
            Instance.AcquireContext(ref Instance.aesContext, null);
            return Instance.aesContext;
        }

        public static int GetProviderType()
        {
            Instance.AcquireContext(ref Instance.aesContext, null);
            return Instance.providerType;
        }

        public static int GetGuidContextHandle()
        {
            Instance.AcquireContext(ref Instance.guidContext, "{48959A69-B181-4cdd-B135-7565701307C5}");
            return Instance.guidContext;
        }

		/// <summary>
		/// Creates a new context if not initialized
		/// </summary>
		/// <param name="handle">Handle to be filled with the settings</param>
		/// <param name="container">Container name</param>
		public void AcquireContext(ref int handle, string container) {

			// The unlocked check is a fast path once the handle is set. The check is repeated
			// inside the lock so that two threads racing here acquire only once.
			if (handle == 0)
			{
				lock (this)
				{
					if (handle == 0 && ! acquireFailed)
					{

						int silentFlags;
						int machineFlags;

						silentFlags = 0;
						machineFlags = 0;

						// A non-interactive process on NT 5 or later asks for silent operation and
						// a machine-wide key set; otherwise both flag sets stay zero.
						if (Environment.UserInteractive == false && Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 5)
						{
							silentFlags = CryptSilent;
							machineFlags = CryptMachineKeyset;
						}

						for (int index = 0; index < ProviderTypes.Length; ++index)
						{
							int flags = silentFlags | machineFlags;

							this.providerType = ProviderTypes[index];

							// A zero return means failure, and the cause is read from the last
							// Win32 error.
							if (NativeCrypto.MN0KQYGjP(ref handle, container, null, ProviderTypes[index], flags) == 0)
							{
								// The key set does not exist yet, so the same call is repeated
								// with CryptNewKeyset to create it.
								if (Marshal.GetLastWin32Error() == NteBadKeyset)
								{
									NativeCrypto.MN0KQYGjP(ref handle, container, null, ProviderTypes[index], flags | CryptNewKeyset);
								}
								else if (machineFlags != 0)
								{
									// Any other failure with the machine key set is retried once
									// in the user key set, which again creates the key set if it
									// is missing.
									flags = silentFlags;

									if (NativeCrypto.MN0KQYGjP(ref handle, container, null, ProviderTypes[index], flags) == 0 && Marshal.GetLastWin32Error() == NteBadKeyset)
										NativeCrypto.MN0KQYGjP(ref handle, container, null, ProviderTypes[index], flags | CryptNewKeyset);
								}
							}
							if (handle != 0)
								break;
						}						

						// Every provider type failed, so the failure is recorded and the loop is
						// not retried on later calls.
						if (handle == 0)
						{
							acquireFailed = true;
							this.providerType = 0;
						}
					}

					// While the handle stays zero, this throws on this call and every later call,
					// quoting the last Win32 error code.
					if (acquireFailed)
						throw new CryptographicException("Couldn't acquire crypto service provider context (" + Marshal.GetLastWin32Error() + ")");
				}
			}
		}

		~CryptoContext()
		{
			// Release the crypto context if used
			if (aesContext != 0)
				NativeCrypto.qOfpWhpXI(aesContext, 0);

			if (guidContext != 0)
				NativeCrypto.qOfpWhpXI(guidContext, 0);
		}
	}
}
