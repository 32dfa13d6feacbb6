using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Position of a property in the property editors (lower first).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyOrderAttribute : Attribute
	{
		private int order;

		/// <summary>A property at the given position.</summary>
		public PropertyOrderAttribute(int order)
		{
			this.order = order;
		}

		/// <summary>The position.</summary>
		public int Order
		{
			get { return order; }
		}
	}
}
