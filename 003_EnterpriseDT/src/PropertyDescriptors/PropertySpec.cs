/*
 * Describes one property shown under a property category: its name, a spaced display name, a
 * description, visibility and sort order, taken from reflection attributes or passed in directly.
 * BindDescriptor later ties the spec to a live component through a reflected descriptor, and
 * CompareTo sorts specs by explicit order or else by property name.
 */
namespace PropertyDescriptors {
	using System;
	using System.Reflection;
	using System.ComponentModel;
	using System.Collections;
	using System.Text;

	/// <summary>
	/// This is a property of PropertyCategory.
	/// </summary>
	internal class PropertySpec : IComparable {
		private Model.Menu.PropertyCategory category;
		private string propertyName;
		private string displayName;
		private string description;
		private App.PropertyBinding.ReflectedPropertyDescriptor descriptor;
		private bool visible = true;
		/// <summary>
		/// -1 means no explicit order, so CompareTo falls back to property names.
		/// </summary>
		private int order = -1;

		internal PropertySpec(Model.Menu.PropertyCategory category, PropertyInfo propInfo ) {
			this.category = category;
			this.propertyName = propInfo.Name;
			this.displayName = SplitName(this.propertyName);

			// The first DescriptionAttribute found, inherited ones included, gives the
			// description; without one it stays null.
			System.ComponentModel.DescriptionAttribute descr = (System.ComponentModel.DescriptionAttribute)
				this.GetAttribute(propInfo, typeof(System.ComponentModel.DescriptionAttribute));
			this.description = (descr!=null)?descr.Description:null;

			this.visible = true;

			EnterpriseDT.Net.Ftp.PropertyOrderAttribute order = (EnterpriseDT.Net.Ftp.PropertyOrderAttribute)
				this.GetAttribute(propInfo, typeof(EnterpriseDT.Net.Ftp.PropertyOrderAttribute));
			this.order = (order!=null)?order.Order:-1;
		}

		internal PropertySpec(Model.Menu.PropertyCategory category, string name, string displayName, string description, 
			bool visible, int order) {
			this.category = category;
			propertyName = name;
			this.displayName = displayName;
			this.description = description;
			this.visible = visible;
			this.order = order;
		}

		/// <summary>
		/// Inserts a space before an uppercase letter that follows a lowercase one, or that is
		/// followed by a lowercase one, so acronyms stay together: "FTPServerPort" gives "FTP
		/// Server Port", with a space before S because e follows it and before P because r precedes
		/// it. An empty name returns an empty string.
		/// </summary>
		private string SplitName(string name) {
			if( name.Length == 0 ) { 
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append( name[0] );
			for( int i = 1; i < name.Length; i++ ) {
				if( char.IsLower( name[i-1] ) && char.IsUpper( name[i] )) {
					sb.Append(' ');
				}
				else if( char.IsUpper( name[i] ) && i + 1 < name.Length && char.IsLower( name[i+1] ) ) {
					sb.Append(' ');
				}
				sb.Append( name[i] );
			}
			return sb.ToString();
		}
		internal App.PropertyBinding.ReflectedPropertyDescriptor GetDescriptor(){
			return descriptor;
		}
		/// <summary>
		/// Builds the descriptor only while both this spec and its category are visible, copying
		/// every attribute of the property (inherited included) into it; otherwise it clears the
		/// descriptor, so GetDescriptor returns null for hidden properties.
		/// </summary>
		internal void BindDescriptor(PropertyInfo propInfo, object component){
			if(visible && category.GetVisible()){
				ArrayList list = new ArrayList(propInfo.GetCustomAttributes(true));
				System.Attribute[] attributes = (System.Attribute[]) list.ToArray(typeof(System.Attribute));
				descriptor = new App.PropertyBinding.ReflectedPropertyDescriptor(this, propInfo, attributes, component);
			} else {
				descriptor = null;
			}
		}
		internal string GetPropertyName(){
			return propertyName;
		}

		internal Model.Menu.PropertyCategory GetCategory(){
			return category;
		}
		internal string GetDisplayName(){
			return displayName;
		}
		internal void SetDisplayName(string text){
			displayName = text;
		}
		internal string GetDescription(){
			return description;
		}
		internal void SetDescription(string text){
			description = text;
		}
		internal int GetOrder(){
			return order;
		}
		internal void SetOrder(int value){
			order = value;
		}
		internal bool IsVisible(){
			return visible;
		}
		internal void SetVisible(bool value){
			visible = value;
		}
		public override string ToString(){
			return displayName;
		}

		/// <summary>
		/// Returns the first attribute of the requested type, searching inherited attributes too,
		/// or null when there is none.
		/// </summary>
		private object GetAttribute(PropertyInfo propInfo, Type attributeType) {
			object[] o = propInfo.GetCustomAttributes(attributeType, true);
			if(o != null && o.Length > 0) {
				return o[0];
			}
			return null;
		}
		/// <summary>
		/// Compares by explicit order only when both specs have one: orders 2 and 5 give -1, and
		/// equal orders tie. If either order is -1, the property names are compared as strings
		/// instead. A non-PropertySpec argument throws InvalidCastException.
		/// </summary>
		public int CompareTo(object o) {
			PropertySpec other = (PropertySpec)o;
			if (this.GetOrder()>=0 && other.GetOrder()>=0) { 
				if(this.GetOrder()<other.GetOrder()) return -1;
				else if(this.GetOrder()==other.GetOrder()) return 0;
				return 1;
			} else {
				return GetPropertyName().CompareTo(other.GetPropertyName());
			}
		}
	}
}
