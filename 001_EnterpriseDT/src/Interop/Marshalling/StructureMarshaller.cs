using System;
using System.Reflection;

namespace Interop.Marshalling {
	/// <summary>
	/// This class contains helper methods needed for the data object implementation
	/// </summary>
	internal class StructureMarshaller {
				
		/// <summary>
		/// Converts the block of memory supplied (data) into a specified type.
		/// </summary>
		public static object ReadStructure(IntPtr data, Type type) {

			// Poor-mans IntPtr to struct converter
			object blob = Activator.CreateInstance(type);
			// Fields are read back to back in the order GetFields returns them, each advancing the
			// offset by its attribute's size.
			int offset = 0;
			
			foreach(FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				
				iPIWlLdk7VSdVxYOvDy.N8XiH4dnuOZ7H0tAtJG attr = GetDataTypeAttribute(field, type);
				field.SetValue(blob, attr.APgT7mSTp(data, offset));				
				offset += attr.CraNyu26d();
			}
			
			return blob;
		}
					
		private static iPIWlLdk7VSdVxYOvDy.N8XiH4dnuOZ7H0tAtJG GetDataTypeAttribute(FieldInfo field, Type type) {

			object[] attrs = field.GetCustomAttributes(typeof(iPIWlLdk7VSdVxYOvDy.N8XiH4dnuOZ7H0tAtJG), false);
				
			// One public instance field without the attribute aborts the whole read.
			if(attrs == null || attrs.Length == 0)
				throw new ApplicationException("Missing WinAPIDataType attribute for type: " + type.FullName);

			// Only the first matching attribute is used.
			return (iPIWlLdk7VSdVxYOvDy.N8XiH4dnuOZ7H0tAtJG)attrs[0];
		}		
		
	}
}
