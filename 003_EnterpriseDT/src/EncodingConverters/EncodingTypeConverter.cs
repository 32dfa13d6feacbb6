/*
 * Converts between encoding names and Encoding objects in both directions, choosing the direction
 * from the runtime type of the value rather than from the requested type.
 */
using EncodingConverters;
using System.ComponentModel;
using System.Text;
using System.Globalization;
namespace EncodingConverters {
internal class EncodingTypeConverter : TypeConverter {
public EncodingTypeConverter() {
}static EncodingTypeConverter() {
}public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType){
return (sourceType == typeof(string)) || (sourceType == typeof(Encoding));
}public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value){
if (value is string) {
// Encoding.GetEncoding throws for a name it does not recognize.
return value == null ? Encoding.ASCII : Encoding.GetEncoding((string)value);
}
// Any non-string value is cast to Encoding, so null yields an empty string and another type throws
// InvalidCastException.
return value == null ? "" : ((Encoding)value).EncodingName;
}public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType){
return (destinationType == typeof(string)) || (destinationType == typeof(Encoding));
}public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType){
// This is the same dispatch as ConvertFrom, and destinationType is never consulted.
if (value is string) {
return value == null ? Encoding.ASCII : Encoding.GetEncoding((string)value);
}
return value == null ? "" : ((Encoding)value).EncodingName;
}
}}
