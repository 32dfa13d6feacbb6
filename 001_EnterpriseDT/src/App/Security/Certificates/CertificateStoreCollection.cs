/*
 * Wraps a native collection store, opened in the base constructor, that aggregates other
 * certificate stores into one handle. Each member is attached with CertAddStoreToCollection and
 * also kept in storeList, which lets the copy constructor attach the same members to a new native
 * collection. AddStore and RemoveStore keep the native collection and the list in step. A store
 * whose ToString equals this collection's is refused, so collections are not nested.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using EnterpriseDT.Mentalis.Security.Cryptography;
using EnterpriseDT.Mentalis.Security.Certificates;

namespace App.Security.Certificates
{
	class CertificateStoreCollection:CertificateStore
	{
		// Methods: Public
		public CertificateStoreCollection(CertificateStore[] stores)
			: base(E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertOpenStore(new IntPtr(0xb), 0, 0, 0, null), false)
		{
			int num;
			if (stores == null)
			{
				throw new ArgumentNullException();
			}
			// All stores are checked in a first pass, so one nested collection rejects the whole
			// array before any native add is made. A null element throws NullReferenceException
			// here.
			for (num = 0; num < stores.Length; num++)
			{
				if (stores[num].ToString() == this.ToString())
				{
					throw new ArgumentException("A certificate store collection cannot hold other certificate store collections.");
				}
			}
			for (num = 0; num < stores.Length; num++)
			{
				// The native call returns 0 on failure, which becomes a CertificateException.
				if (E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertAddStoreToCollection(this.GetHandle(), stores[num].GetHandle(), 0, 0) == 0)
				{
					throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
				}
			}
			// The list is filled only after every native add has succeeded.
			this.storeList = new ArrayList();
			this.storeList.AddRange(stores);
		}
		/// <summary>Initializes a new <see cref="CertificateStoreCollection" /> that holds the stores of the specified collection.</summary>
		/// <param name="collection">A <see cref="CertificateStoreCollection" /> that specifies the certificate store collection to copy.</param>
		/// <exception cref="T:System.ArgumentNullException"><i>collection</i> is a null reference (<b>Nothing</b> in Visual Basic).</exception>
		public CertificateStoreCollection(CertificateStoreCollection collection)
			: base(E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertOpenStore(new IntPtr(0xb), 0, 0, 0, null), false)
		{
			if (collection == null)
			{
				throw new ArgumentNullException();
			}
			// The list is copied rather than shared, so later AddStore or RemoveStore calls on
			// either collection leave the other's list alone; each member is then re-added to this
			// collection's own handle.
			this.storeList = new ArrayList(collection.storeList);
			for (int i = 0; i < this.storeList.Count; i++)
			{
				if (E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertAddStoreToCollection(this.GetHandle(), ((CertificateStore)this.storeList[i]).GetHandle(), 0, 0) == 0)
				{
					throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
				}
			}
		}
		public void AddStore(CertificateStore store)
		{
			if (store == null)
			{
				throw new ArgumentNullException();
			}
			// This is the same nesting check the constructor applies.
			if (store.ToString() == this.ToString())
			{
				throw new ArgumentException("A certificate store collection cannot hold other certificate store collections.");
			}
			if (E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertAddStoreToCollection(this.GetHandle(), store.GetHandle(), 0, 0) == 0)
			{
				throw new EnterpriseDT.Mentalis.Security.Certificates.CertificateException("Could not add the store to the collection.");
			}
			// The store is recorded only once the native add has succeeded.
			this.storeList.Add(store);
		}
		public void RemoveStore(CertificateStore store)
		{
			if (store == null)
			{
				throw new ArgumentNullException();
			}
			E0TxxpTrLNucHRlbhSA.CertificateNativeMethods.CertRemoveStoreFromCollection(this.GetHandle(), store.GetHandle());
			// ArrayList.Remove does nothing when the store isn't in the list.
			this.storeList.Remove(store);
		}

		// Fields
		private ArrayList storeList;
	}
}
