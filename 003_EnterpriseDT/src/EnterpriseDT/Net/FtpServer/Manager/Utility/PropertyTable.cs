using System;

namespace EnterpriseDT.Net.FtpServer.Manager.Utility
{
	/// <summary>
	/// A dynamic property table to be used in the PropertyGrid
	/// </summary>  
	public class PropertyTable : PropertyBag
	{
		/// <summary>
		/// Values are keyed by property name, so a grid property and an indexer key with the same
		/// name share one entry.
		/// </summary>
		private System.Collections.Hashtable packed;
		private bool changed;

		#region Constructors

		/// <summary>
		/// Creates a new <see cref="PropertyTable" />
		/// </summary>
		public PropertyTable()
		{
			packed = new System.Collections.Hashtable();
			changed = false;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets or sets a value
		/// </summary>
		public object this[string key]
		{
			get 
			{
				return packed[key]; 
			}

			set
			{ 
				// The first assignment to a key only seeds its value and never sets the changed
				// flag; only replacing an existing value with an unequal one counts as a change.
				if (!packed.ContainsKey(key)) 
				{ 
					packed[key] = value; 
				} 
				else if (!object.Equals(packed[key], value)) 
				{ 
					packed[key] = value; 
					changed = true; 
				}
			}
		}

		#region EventHandlers

		/// <summary>
		/// Raises the GetValue event
		/// </summary>
		/// <param name="e"><see cref="PropertySpecEventArgs"/></param>
		protected override void OnGetValue(PropertySpecEventArgs e)
		{ 
			e.Value = packed[e.Property.Name]; 
			base.OnGetValue(e);
		}
  
		/// <summary>
		/// Raises the SetValue event
		/// </summary>
		/// <param name="e"><see cref="PropertySpecEventArgs"/></param>
		protected override void OnSetValue(PropertySpecEventArgs e)
		{ 
			// Unlike the indexer, a grid edit of a key not yet stored counts as a change unless
			// the new value is null, since a missing key reads back as null.
			if (!object.Equals(packed[e.Property.Name], e.Value)) 
			{ 
				changed = true; 
			}
			packed[e.Property.Name] = e.Value; 
			base.OnSetValue(e); 
		}
		#endregion 

		#endregion 

		#region Properties

		/// <summary>
		/// Gets whether any of the properties have changed
		/// </summary>
		public bool HasChanged 
		{ 
			get 
			{ 
				// Never reset once set; it stays true even if a value is edited back to its
				// original.
				return changed; 
			}
		}
		#endregion
	}
}
