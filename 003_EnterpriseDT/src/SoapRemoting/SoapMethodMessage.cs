#region Using directives

using System;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization.Formatters;

#endregion

namespace SoapMessages
{
	/// <summary>
	/// Marshallable class holding the data of a method call
	/// for SOAP remoting
	/// </summary>
	[Serializable]
	internal class SoapCommandMessage : ISoapMessage
	{
		#region Private fields

		/// <summary>
		/// Headers
		/// </summary>
		private System.Runtime.Remoting.Messaging.Header[] headers;

		/// <summary>
		/// Name of method
		/// </summary>
		private string methodName;

		/// <summary>
		/// Names of parameters (required for invocation)
		/// </summary>
		private string []paramNames;

		/// <summary>
		/// Declared types of parameters
		/// </summary>
		private Type []paramTypes;

		/// <summary>
		/// Parameter values
		/// </summary>
		private object[] paramValues;		

		/// <summary>
		/// XmlNameSpace
		/// </summary>
		private string xmlNameSpace;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public SoapCommandMessage()
		{
		}

		/// <summary>
		/// Construct a message for a call to a method of a plugin
		/// </summary>
		/// <param name="plugInName">name of plugin</param>
		/// <param name="method">method of plugin</param>
		/// <param name="paramValues">values of parameters</param>
		public SoapCommandMessage(string plugInName, MethodInfo method, object[] paramValues)
		{ 
			// Method name
			this.methodName = method.Name;
			
			// Cache parameter names, types and values
			ParameterInfo[] paramInfos = method.GetParameters();
					
			// Sanity check
			if (paramInfos.Length != paramValues.Length)
			{					
				// The counts must agree because names, types and values are stored as parallel
				// arrays indexed by parameter position.
				throw new ArgumentException(
					string.Format("The method {0}.{1} takes {2} arguments - {3} supplied.",
					method.DeclaringType.FullName,
					method.Name,
					paramInfos.Length,
					paramValues.Length));
			}

			// Create names, types and values
			this.paramNames = new string[paramInfos.Length];
			this.paramTypes = new Type[paramInfos.Length];

			// Each argument is checked before anything is stored. A null is rejected only for
			// value-type parameters. A non-null value must be assignable to the declared type, so
			// a derived instance passes but an unrelated type throws.
			for (int i = 0; i < paramInfos.Length; ++i)
			{
				if (paramValues[i] == null && paramInfos[i].ParameterType.IsValueType)
					throw new ArgumentNullException(paramInfos[i].Name);

				// check value type and declared type match
				if (paramValues[i] != null && !paramInfos[i].ParameterType.IsInstanceOfType(paramValues[i]))
					throw new ArgumentException("Invalid type for argument " + paramInfos[i].Name);

				// Names and types come from the method signature, not from the runtime types of
				// the values.
				this.paramNames[i] = paramInfos[i].Name;
				this.paramTypes[i] = paramInfos[i].ParameterType;
			}

			// The caller's array is kept as is rather than copied, so later changes to it show in
			// the message.
			this.paramValues = paramValues;

			// The XML namespace is the plugin name
			this.xmlNameSpace = plugInName;
		}

		/// <summary>
		/// Provides a <see langword='string'/> that contains a
		/// printable representation of this <see cref='System.Object'/>.
		/// </summary>
		/// <returns>
		/// <para>
		/// A <see langword='String'/> instance
		/// that contains a printable representation of this object,
		/// suitable for debugging or other purposes.
		/// </para>
		/// </returns>
		public override string ToString() 
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(methodName + "(");
			// The loop runs up to the shorter of names and values, so arrays set separately
			// through the properties with different lengths still print. Missing types print as
			// "any" and null values print as "null". Example: Open(String path=a.txt).
			for (int i = 0; i < paramNames.Length && i < paramValues.Length; i++)
				sb.AppendFormat("{0} {1}={2}",
					paramTypes != null && i < paramTypes.Length ? 
					paramTypes[i].Name : "any",
					paramNames[i],
					paramValues[i] != null ? paramValues[i] : "null");
			sb.Append(")");
			return sb.ToString();
		}

		#region Properties

		/// <summary>
		/// Gets or sets the <see cref="Headers"/> property. Provides access
		/// to a value of type <see cref="Headers"/>.
		/// </summary>
		public System.Runtime.Remoting.Messaging.Header[] Headers
		{
			get { return headers; }
			set { headers = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="MethodName"/> property. Provides access
		/// to a value of type <see cref="MethodName"/>.
		/// </summary>
		public string MethodName
		{
			get { return methodName; }
			set { methodName = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ParamNames"/> property. Provides access
		/// to a value of type <see cref="ParamNames"/>.
		/// </summary>
		public string [] ParamNames
		{
			get { return paramNames; }
			set { paramNames = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ParamTypes"/> property. Provides access
		/// to a value of type <see cref="ParamTypes"/>.
		/// </summary>
		public Type[] ParamTypes
		{
			get { return paramTypes; }
			set { paramTypes = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ParamValues"/> property. Provides access
		/// to a value of type <see cref="ParamValues"/>.
		/// </summary>
		public object[] ParamValues
		{
			get { return paramValues; }
			set { paramValues = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="XmlNameSpace"/> property. Provides access
		/// to a value of type <see cref="XmlNameSpace"/>.
		/// </summary>
		public string XmlNameSpace
		{
			get { return xmlNameSpace; }
			set { xmlNameSpace = value; }
		}
		#endregion
	}
}
