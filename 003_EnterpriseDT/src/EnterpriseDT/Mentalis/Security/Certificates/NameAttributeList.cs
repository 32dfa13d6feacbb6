using System.Collections.Generic;

namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// The attributes of a distinguished name in their encoded order.
	/// </summary>
	public class NameAttributeList
	{
		private List<NameAttribute> attributes = new List<NameAttribute>();

		public void Add(NameAttribute attribute)
		{
			attributes.Add(attribute);
		}

		public int Count
		{
			get { return attributes.Count; }
		}

		public NameAttribute GetByIndex(int index)
		{
			return attributes[index];
		}
	}

	/// <summary>
	/// One attribute of a distinguished name, such as 2.5.4.3 (the common name) and its value.
	/// </summary>
	public class NameAttribute
	{
		private string oid;
		private string value;

		public NameAttribute(string oid, string value)
		{
			this.oid = oid;
			this.value = value;
		}

		public string OID
		{
			get { return oid; }
		}

		public string Value
		{
			get { return value; }
		}
	}
}
