/*
 * A named group of PropertySpec entries stored by string key, used for display and sorting.
 * Equality, hash code and ordering all come from the name alone, while ToString shows the display
 * name.
 */
using System;
using System.Collections;

namespace Model.Menu {
	internal class PropertyCategory:IComparable {
		
		private String name;
		private String displayName;
		private bool visible;
		
		private Hashtable properties = new Hashtable();
		
		/// <summary>
		/// The display name defaults to the name, and the category starts visible.
		/// </summary>
		internal PropertyCategory(String name) {
			this.name = name;
			this.displayName = name;
			this.visible = true;
		}
		
		internal PropertyCategory(String name, String displayName, bool visible) {
			this.name = name;
			this.displayName = displayName;
			this.visible = visible;
		}
		
		internal String GetName()
		{
			return name;
		}

        /// <summary>
        /// The hash code follows the name, so a category held in a hashed collection must be
        /// removed before it is renamed and added back afterwards.
        /// </summary>
        internal void SetName(String value)
		{
			name = value;
		}

		internal String GetDisplayName()
		{
			return displayName;
		}

        internal void SetDisplayName(String value)
		{
			displayName = value;
		}

        internal bool GetVisible()
		{
			return visible;
		}

        internal void SetVisible(bool value)
		{
			visible = value;
		}

        internal PropertyDescriptors.PropertySpec[] GetSortedChildren() {
			// ArrayList.Sort relies on each PropertySpec's own comparison, so every stored value
			// must be comparable with the others. An empty category returns an empty array.
			ArrayList sorted = new ArrayList(properties.Values);
			sorted.Sort();
			return (PropertyDescriptors.PropertySpec[]) sorted.ToArray(typeof(PropertyDescriptors.PropertySpec));
		}

        internal PropertyDescriptors.PropertySpec this[String key] {
			get {
				// A missing key yields null rather than throwing, and setting an existing key
				// replaces its entry.
				return (PropertyDescriptors.PropertySpec) properties[key];
			}
			set {
				properties[key] = value;
			}
		}
		
		public override int GetHashCode() {
			// A null name makes hashing, Equals and CompareTo throw.
			return name.GetHashCode();
		}
		
		public override bool Equals(Object obj) {
			return obj is PropertyCategory && name.Equals((((PropertyCategory) obj)).name);
		}
		
		public override String ToString() {
			return displayName;
		}

		public int CompareTo(Object obj) {
			// Passing anything other than a PropertyCategory makes the cast throw.
			return name.CompareTo(((PropertyCategory) obj).name);
		}
	}
}
