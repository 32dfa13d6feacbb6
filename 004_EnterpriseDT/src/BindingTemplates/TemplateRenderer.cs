/*
 * Fills a text template from a bound collection, with an optional header and footer around a body
 * that is repeated once per item, and each %Name% macro replaced by a value. Render cuts the
 * template at the begin and end markers, and RenderItem rewrites each section macro by macro.
 * GetFieldValue looks up each value in fixed values, then DataRow columns or public properties,
 * then calculators, and falls back to the field name. Formatters can then change the value, and a
 * suffix such as ",10" or ":N2" is applied with string.Format.
 */
namespace BindingTemplates
{
    internal class TemplateRenderer
    {
        /// <summary>
        /// maxLengths caches the longest text per field for max and pad widths; nothing here clears
        /// it, so it persists across Render calls on one instance.
        /// </summary>
        private System.Text.RegularExpressions.Regex macroRegex; private bool sectionsEnabled; private string beginMarker; private string endMarker; private System.Collections.Generic.Dictionary<string, object> values; private System.Collections.Generic.Dictionary<string, string> fieldNames; private System.Collections.Generic.Dictionary<string, int> maxLengths; private System.Collections.Generic.Dictionary<string, EnterpriseDT.Net.FtpServer.Utility.FieldValueFormatter> formatters; private System.Collections.Generic.Dictionary<string, EnterpriseDT.Net.FtpServer.Utility.FieldValueCalculator> calculators;
        public bool SectionsEnabled { get { return sectionsEnabled; } set { sectionsEnabled = value; } }
        public string BeginMarker { get { return beginMarker; } set { beginMarker = value; } }
        public string EndMarker { get { return endMarker; } set { endMarker = value; } }
        /// <summary>
        /// The setters strip % signs, so "%Total%" and "Total" register the same key.
        /// </summary>
        public void SetValue(string name, object value) { values[name.Replace("%", "")] = value; }
        public void SetFieldMapping(string name, string fieldName) { fieldNames[name.Replace("%", "")] = fieldName; }
        public void SetFormatter(string name, EnterpriseDT.Net.FtpServer.Utility.FieldValueFormatter formatter) { formatters[name.Replace("%", "")] = formatter; }
        public void SetCalculator(string name, EnterpriseDT.Net.FtpServer.Utility.FieldValueCalculator calculator) { calculators[name.Replace("%", "")] = calculator; }
        /// <summary>
        /// Wraps any ICollection in a BindingSource so Render can enumerate its items.
        /// </summary>
        public string RenderCollection(System.Collections.ICollection collection, string template) { System.Windows.Forms.BindingSource source = new System.Windows.Forms.BindingSource(); source.DataSource = collection; return Render(source, template); }
        public string Render(System.Windows.Forms.BindingSource source, string template)
        {
            // Because the split pattern has capture groups, matched markers stay in the array:
            // "H%Begin%B%End%F" gives [H, %Begin%, B, %End%, F], so header, body and footer sit at
            // indexes 0, 2 and 4. The marker strings act as regex patterns. With sections off, the
            // whole template is the header.
            string header, body, footer; string[] parts; if (sectionsEnabled) { parts = System.Text.RegularExpressions.Regex.Split(template, "(" + BeginMarker + ")|(" + EndMarker + ")"); if (parts.Length < 5) { throw new EnterpriseDT.Net.FtpServer.Utility.TemplateException("Template must have " + BeginMarker + " and " + EndMarker); } header = parts[0]; body = parts[2]; footer = parts[4]; } else { header = template; body = footer = ""; }
            // Header and footer get a null item, so only fixed values, calculators or the name
            // fallback fill them.
            System.Text.StringBuilder result = new System.Text.StringBuilder(); result.Append(RenderSection(source, header)); if (sectionsEnabled) { foreach (object item in source) { result.Append(RenderItem(source, body, item)); } }
            result.Append(RenderSection(source, footer)); return result.ToString();
        }
        private System.Text.StringBuilder RenderSection(System.Windows.Forms.BindingSource source, string template) { return RenderItem(source, template, null); }
        private System.Text.StringBuilder RenderItem(System.Windows.Forms.BindingSource source, string template, object item)
        {
            // Each search starts at position, so inserted text is never scanned again for macros.
            // Formatters are keyed by macro name, while fixed values and calculators use the
            // mapped field name.
            System.Text.StringBuilder result = new System.Text.StringBuilder(template); int position = 0; while (true) { System.Text.RegularExpressions.Match match = macroRegex.Match(result.ToString(), position); if (match == null || !(match.Success)) { break; } string macro, format; SplitMacro(match.Groups["macro"].Value, out macro, out format); string key = macro.Replace("%", ""); string fieldName = fieldNames.ContainsKey(key) ? fieldNames[key] : key; object value = null; try
                {
                    value = GetFieldValue(item, fieldName); if (formatters.ContainsKey(key)) { value = formatters[key](fieldName, item, value); }
                    // A max(Field) or pad(Field) inside the format is replaced by a number, and
                    // the named field goes through the same mapping.
                    if (format != null) { System.Text.RegularExpressions.Match function = System.Text.RegularExpressions.Regex.Match(format, @"(?<function>(max|pad))\((?<field>[a-zA-Z0-9]+)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase); if (function.Success) { string widthField = fieldName; if (function.Groups["field"].Success) { widthField = function.Groups["field"].Value; widthField = fieldNames.ContainsKey(widthField) ? fieldNames[widthField] : widthField; }
                    // The longest text for the width field across the whole source is computed
                    // once and then reused.
                    int width; if (!maxLengths.TryGetValue(widthField, out width)) { maxLengths[widthField] = width = GetMaxLength(source, widthField); }
                    // pad yields the space that is left: a longest value of 8 and this item's
                    // "Bob" give 5.
                    if (function.Groups["function"].Value.ToLower() == "pad") { object widthValue = GetFieldValue(item, widthField); if (widthValue != null) { width -= widthValue.ToString().Length; } }
                    // For "%Name,max(Name)%" with a longest Name of 8, ",max(Name)" becomes ",8",
                    // which renders as "{0,8}", right-aligned in 8 characters.
                    format = format.Substring(0, function.Index) + width + format.Substring(function.Index + function.Length); } }
                }

                catch (System.Exception ex)
                {
                    // A failure in lookup or in a formatter puts the exception message into the
                    // output in place of the value.
                    value = ex.Message;
                }

                if (value != null)
                {
                    // The suffix follows index 0, so "" gives "{0}" and ":N2" gives "{0:N2}"; a
                    // bad format renders the exception message.
                    result.Remove(match.Index, match.Length); string text; try { format = "{0" + format + "}"; text = string.Format(format, value); }
                    catch (System.Exception ex) { text = ex.Message; }
                    result.Insert(match.Index, text); position = match.Index + text.Length;
                }
                else
                {
                    // A null value leaves the macro text in place, and scanning resumes after it.
                    position = match.Index + match.Length;
                }
            }

            return result;
        }
        private object GetFieldValue(object item, string fieldName)
        {
            // An empty field name renders as empty. Values set with SetValue take priority over
            // item data. DBNull columns and null property values become "", so calculators are not
            // asked for them.
            object result = null; if (fieldName == "") { result = ""; }
            else if (!values.TryGetValue(fieldName, out result)) { if (item is System.Data.DataRowView) { System.Data.DataRow row = ((System.Data.DataRowView)item).Row; if (row.Table.Columns.Contains(fieldName)) { result = !row.IsNull(fieldName) ? row[fieldName] : ""; } } else if (item != null) { System.Type type = item.GetType(); System.Reflection.PropertyInfo property = type.GetProperty(fieldName); if (property != null) { object propertyValue = property.GetValue(item, new object[] { }); result = propertyValue != null ? propertyValue : ""; } } }
            // Calculators run only when no fixed value, column or property supplied a value.
            if (result == null && calculators.ContainsKey(fieldName)) { result = calculators[fieldName](fieldName, item); }
            // An unresolved macro falls back to its field name, so "%Foo%" renders "Foo".
            if (result == null) { result = fieldName; }
            return result;
        }
        /// <summary>
        /// The name ends at the first comma or colon, and the format keeps that separator:
        /// "Amount,10:N2" gives "%Amount%" and ",10:N2".
        /// </summary>
        private static void SplitMacro(string macro, out string name, out string format) { int separator = macro.IndexOfAny(new char[] { ',', ':' }); name = null; format = null; if (separator >= 0) { name = "%" + macro.Substring(0, separator) + "%"; format = macro.Substring(separator); return; } name = "%" + macro + "%"; format = ""; }
        /// <summary>
        /// Measures the ToString text of raw values, not the formatted output; an empty source
        /// gives 0.
        /// </summary>
        private int GetMaxLength(System.Windows.Forms.BindingSource source, string fieldName)
        {
            int maxLength = 0; string text; System.Data.DataRowView rowView; System.Reflection.PropertyInfo property; object propertyValue; foreach (object item in source)
            {
                text = ""; if (item is System.Data.DataRowView) { rowView = (System.Data.DataRowView)item; text = !rowView.Row.IsNull(fieldName) ? rowView.Row[fieldName].ToString() : ""; } else { property = item.GetType().GetProperty(fieldName); if (property != null) { propertyValue = property.GetValue(item, new object[] { }); text = propertyValue != null ? propertyValue.ToString() : ""; } }
                if (text.Length > maxLength) { maxLength = text.Length; }
            }

            return maxLength;
        }
        public TemplateRenderer()
        {
            // A macro is any non-empty run without % between two % signs; sections are on by
            // default.
            macroRegex = new System.Text.RegularExpressions.Regex("%(?<macro>[^%]+)%"); sectionsEnabled = true; beginMarker = "%Begin%"; endMarker = "%End%"; values = new System.Collections.Generic.Dictionary<string, object>(); fieldNames = new System.Collections.Generic.Dictionary<string, string>(); maxLengths = new System.Collections.Generic.Dictionary<string, int>(); formatters = new System.Collections.Generic.Dictionary<string, EnterpriseDT.Net.FtpServer.Utility.FieldValueFormatter>(); calculators = new System.Collections.Generic.Dictionary<string, EnterpriseDT.Net.FtpServer.Utility.FieldValueCalculator>();
        }
    }
}
