using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Model.Menu;
using PropertyDescriptors;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// The categories and properties of a connection that an FTPConnectionEditor shows, with
	/// their display names, descriptions and order.
	/// </summary>
	public class FTPConnectionProperties
	{
		private List<PropertyCategory> categories = new List<PropertyCategory>();

		/// <summary>
		/// Every browsable property of a connection, in the category its attribute names.
		/// </summary>
		public FTPConnectionProperties() : this(true)
		{
		}

		/// <summary>
		/// Every browsable property of a connection (addAll), or none, for AddCategory and
		/// AddProperty to fill.
		/// </summary>
		public FTPConnectionProperties(bool addAll)
		{
			if (!addAll)
				return;
			foreach (PropertyInfo info in typeof(SecureFTPConnection).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (info.GetIndexParameters().Length > 0)
					continue;
				BrowsableAttribute browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(info, typeof(BrowsableAttribute));
				CategoryAttribute category = (CategoryAttribute)Attribute.GetCustomAttribute(info, typeof(CategoryAttribute));
				if ((browsable != null && !browsable.Browsable) || category == null)
					continue;
				PropertyCategory cat = GetCategory(category.Category);
				if (cat == null)
				{
					cat = new PropertyCategory(category.Category);
					categories.Add(cat);
				}
				cat[info.Name] = new PropertySpec(cat, info);
			}
		}

		/// <summary>
		/// Adds a category (properties are added to it by name).
		/// </summary>
		public void AddCategory(string name, string displayName, bool visible)
		{
			if (GetCategory(name) == null)
				categories.Add(new PropertyCategory(name, displayName, visible));
		}

		/// <summary>
		/// Adds a property of the connection to a category added before; an order of 0 or more
		/// places it among the ordered ones, -1 sorts it by name.
		/// </summary>
		public void AddProperty(string category, string name, string displayName, string description, bool visible, int order)
		{
			PropertyCategory cat = GetCategory(category);
			if (cat == null)
				throw new ArgumentException("No category " + category);
			cat[name] = new PropertySpec(cat, name, displayName, description, visible, order);
		}

		private PropertyCategory GetCategory(string name)
		{
			foreach (PropertyCategory cat in categories)
				if (cat.GetName() == name)
					return cat;
			return null;
		}

		/// <summary>
		/// Descriptors of the visible properties that the component has, category by category.
		/// </summary>
		internal PropertyDescriptorCollection GetProperties(object component)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			if (component == null)
				return new PropertyDescriptorCollection(list.ToArray());
			foreach (PropertyCategory cat in categories)
			{
				foreach (PropertySpec spec in cat.GetSortedChildren())
				{
					PropertyInfo info = component.GetType().GetProperty(spec.GetPropertyName());
					if (info == null)
						continue;
					spec.BindDescriptor(info, component);
					if (spec.GetDescriptor() != null)
						list.Add(spec.GetDescriptor());
				}
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}
	}
}
