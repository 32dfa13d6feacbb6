namespace App.Security.Stores
{
	using System;
	using System.Security.Cryptography.X509Certificates;
	using System.Collections;
	
	/// <summary>
	/// Represents a collection of certificate stores.
	/// </summary>
	internal class CertificateStoreCollection : CertificateStore
	{
		/// <summary>
		/// Mirrors the stores added to the native collection handle; the copy constructor replays
		/// this list.
		/// </summary>
		private ArrayList m_stores;

		/// <summary>
		/// Creates a new CertificateStoreCollection class.
		/// </summary>
		/// <param name="stores">The stores to put in the collection.</param>
		/// <exception cref="EnterpriseDT.Mentalis.Security.Certificates.CertificateException">One of the stores could not be added to the collection.</exception>
		/// <exception cref="ArgumentNullException"><b>stores</b> is null.</exception>
		/// <exception cref="ArgumentException"><b>stores</b> contains another CertificateStoreCollection.</exception>
		public CertificateStoreCollection(CertificateStore[] stores) : base(NativeCrypto.CertOpenStore(new IntPtr(11), 0, 0, 0, null), false)
		{		
			if (stores == null)
				throw new ArgumentNullException();
			for(int i = 0; i < stores.Length; i++)
			{
				// Every entry is checked before any is added, so a rejected array leaves the
				// native collection empty. A null entry fails here with a NullReferenceException.
				if (stores[i].ToString() == this.ToString()) 
					throw new ArgumentException("A certificate store collection cannot hold other certificate store collections."); 
			}
			for(int i = 0; i < stores.Length; i++)
			{
				// A failure partway leaves the earlier stores attached to the native handle while
				// the constructor throws.
				if (NativeCrypto.CertAddStoreToCollection(base.StoreHandle, stores[i].StoreHandle, 0, 0) == 0)
					throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
			}
			// Filled only after every native add has succeeded.
			this.m_stores = new ArrayList();
			this.m_stores.AddRange(stores);
		}

		/// <summary>
		/// Creates a copy of a CertificateStoreCollection class.
		/// </summary>
		/// <param name="collection">The collection to copy.</param>
		/// <exception cref="ArgumentNullException"><b>collection</b> is null.</exception>
		/// <exception cref="EnterpriseDT.Mentalis.Security.Certificates.CertificateException">One of the stores could not be added to the collection.</exception>
		public CertificateStoreCollection(CertificateStoreCollection collection) : base(NativeCrypto.CertOpenStore(new IntPtr(11), 0, 0, 0, null), false)
		{
			if (collection == null)
				throw new ArgumentNullException();
			// The list is copied, but the store objects are shared with the source collection;
			// each is then added to this instance's own native handle.
			this.m_stores = new ArrayList(collection.m_stores);
			for(int i = 0; i < this.m_stores.Count; i++)
			{
				if (NativeCrypto.CertAddStoreToCollection(base.StoreHandle, ((CertificateStore)this.m_stores[i]).StoreHandle, 0, 0) == 0)
					throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
			}
		}

		/// <summary>
		/// Adds a certificate store to the collection.
		/// </summary>
		/// <param name="store">The certificate store to add.</param>
		/// <exception cref="ArgumentNullException"><b>store</b> is null.</exception>
		/// <exception cref="ArgumentException"><b>store</b> is another <see cref="CertificateStoreCollection"/> class.</exception>
		/// <exception cref="EnterpriseDT.Mentalis.Security.Certificates.CertificateException"><b>store</b> could not be added to the collection.</exception>
		public void Add(CertificateStore store)
		{
			if (store == null)
				throw new ArgumentNullException();
			// Same test as in the constructor: a store whose ToString equals this one's counts as
			// a collection.
			if (store.ToString() == this.ToString())
				throw new ArgumentException("A certificate store collection cannot hold other certificate store collections.");
			// The native add comes first, so a failure leaves both the handle and m_stores
			// unchanged.
			if (NativeCrypto.CertAddStoreToCollection(base.StoreHandle, store.StoreHandle, 0, 0) == 0)
				throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
			this.m_stores.Add(store);
		}

		/// <summary>
		/// Removes a certificate store from the collection.
		/// </summary>
		/// <param name="store">The store to remove.</param>
		/// <exception cref="ArgumentNullException"><b>store</b> is null.</exception>
		public void Remove(CertificateStore store)
		{
			if (store == null)
				throw new ArgumentNullException();
			// The native result is not checked; ArrayList.Remove uses Equals and ignores a store
			// that is not in the list.
			NativeCrypto.CertRemoveStoreFromCollection(base.StoreHandle, store.StoreHandle);
			this.m_stores.Remove(store);
		}
    }
}
