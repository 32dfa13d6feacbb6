namespace EnterpriseDT.Util.Socks
{
	using System;

	/// <summary>
	/// A collection of Socks5 authentication methods.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class Socks5AuthMethodCollection : System.Collections.IEnumerable
	{
		/// <summary>
		/// Private member to hold the collection object.
		/// </summary>
		private System.Collections.Hashtable authMethods;

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Clear() { authMethods.Clear(); }

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return authMethods.Count; }
		}

		/// <summary>
		/// Adds a new authentication method to the collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Add(Socks5AuthMethod authMethod)
		{
			// Keys are boxed values compared by value, so a second method with the same code
			// throws instead of replacing the first.
			if (authMethods.Contains(authMethod.Code))
				throw new SocksException("A Socks5AuthMethod with the code {0} already exists.", authMethod.Code);

			authMethods[authMethod.Code] = authMethod;
		}

		/// <summary>
		/// Removes an authentication method from the collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Remove(Socks5AuthMethod authMethod)
		{
			object keyw = null;

			/* Find the key that the authMethod is stored under */
			foreach (object key in authMethods.Keys)
			{
				// Reference comparison, so only the same instance is removed, not another method
				// with an equal code.
				if (authMethods[key] == authMethod)
				{
					keyw = key;
					// Removal waits until after the loop, because changing the Hashtable while
					// enumerating its keys would invalidate the enumerator.
					break;
				}
			}

			// An unknown method is ignored rather than reported.
			if (keyw != null)
				authMethods.Remove(keyw);
		}

		/// <summary>
		/// Tests if an authentication method code is contained
		/// within the collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal bool ContainsCode(byte code)
		{return authMethods.ContainsKey(code);}
		
		/// <summary>
		/// Returns an authentication method by its code
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal Socks5AuthMethod GetByCode(byte code) { return (Socks5AuthMethod)authMethods[code]; }

		/// <summary>
		/// Item enumerator
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public System.Collections.IEnumerator GetEnumerator()
		{
			// Hashtable order, not insertion order; adding or removing while enumerating
			// invalidates this enumerator.
			return authMethods.Values.GetEnumerator();
		}

		/// <summary>
		/// Authentication method collection constructor
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public Socks5AuthMethodCollection()
		{
			authMethods = new System.Collections.Hashtable();
		}
	}
}
