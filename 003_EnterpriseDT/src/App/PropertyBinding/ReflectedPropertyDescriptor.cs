/*
 * PropertyDescriptor that takes its display metadata (name, category, description, visibility)
 * from a PropertySpec and reaches the value through a reflected PropertyInfo. Reads go to the
 * instance captured at construction, while writes and resets go to the component argument.
 * Read-only state and reset support come from ReadOnlyAttribute and DefaultValueAttribute on the
 * reflected property.
 */
namespace App.PropertyBinding {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Reflection;
    using DevExpress.XtraBars;
    using log4net;
    using log4net.Config;
    using DevExpress.XtraEditors.Repository;

    internal class ReflectedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptors.PropertySpec spec;
        private PropertyInfo propertyInfo;
        private object instance;

        /// <summary>
        /// The descriptor's name is the reflected property's name, whatever display name the spec
        /// gives.
        /// </summary>
        internal ReflectedPropertyDescriptor(PropertyDescriptors.PropertySpec property, PropertyInfo propInfo, Attribute[] attributes, object instance) : base(propInfo.Name, attributes)
        {
            this.spec = property;
            this.propertyInfo = propInfo;
            this.instance = instance;
        }

        public override bool IsBrowsable
        {
            get
            {
                // Shown only when both the spec's category and the spec itself are visible.
                return this.spec.GetCategory().GetVisible() && this.spec.IsVisible();
            }
        }

        public override string DisplayName
        {
            get
            {
                return this.spec.GetDisplayName();
            }
        }

        public override string Category
        {
            get
            {
                return this.spec.GetCategory().GetName();
            }
        }

        public override string Description
        {
            get
            {
                return this.spec.GetDescription();
            }
        }

        public override bool CanResetValue(object component)
        {
            DefaultValueAttribute defaultValue = (DefaultValueAttribute) this.GetAttribute(this.propertyInfo, typeof(DefaultValueAttribute));
            // Reset is offered only when the property declares a DefaultValueAttribute.
            return !(defaultValue == null);
        }

        public override Type ComponentType
        {
            get
            {
                return this.instance.GetType();
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored; the empty index array suits a non-indexed
            // property.
            return this.propertyInfo.GetValue(this.instance, new object[0]);
        }

        public override bool IsReadOnly
        {
            get
            {
                ReadOnlyAttribute readOnly = (ReadOnlyAttribute) this.GetAttribute(this.propertyInfo, typeof(ReadOnlyAttribute));
                // Read-only when there is no setter, or when ReadOnlyAttribute says so;
                // ReadOnly(false) cannot make a setter-less property writable.
                return !this.propertyInfo.CanWrite || readOnly != null && readOnly.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this.propertyInfo.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            DefaultValueAttribute defaultValue = (DefaultValueAttribute) this.GetAttribute(this.propertyInfo, typeof(DefaultValueAttribute));
            if (defaultValue != null)
            {
                // Without a DefaultValueAttribute the call does nothing.
                this.propertyInfo.SetValue(component, defaultValue.Value, new object[0]);
            }
        }

        public override void SetValue(object component, object value)
        {
            this.propertyInfo.SetValue(component, value, new object[0]);
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Always false, so a property grid treats no value as changed from its default.
            return false;
        }

        private object GetAttribute(PropertyInfo info, Type attributeType)
        {
            // Searches inherited attributes too and returns the first match, or null when there is
            // none.
            object[] attributes = info.GetCustomAttributes(attributeType, true);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0];
            }
            return null;
        }
    }
}
