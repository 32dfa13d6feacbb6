/*
 * Describes one index over JSON data: the Query path, the value Type and an Evaluator string. The
 * Type maps to a CLR type and a folder name, and the Query is split at its first dot into a root
 * segment and a remaining path. The root segment, with "*" wildcards, is matched against incoming
 * paths, and matched values are converted to the index's type.
 */
using System;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.FtpServer.Http.Javascript;

namespace JsonDbIndexing {
	/// <summary>
	/// Represents a defined index on some data in the JsonDB database.
	/// </summary>
	internal class JsonIndexDefinition {

	    // Properties

	    public int IndexID { get; set; }
	    public string Query { get; set; }
	    public JsonDBIndexDataType Type { get; set; }
	    public string Evaluator { get; set; }
        /// <summary>
        /// Built on the first MatchesPattern call from the Query at that moment and reused
        /// afterwards.
        /// </summary>
        Regex regex;

        // Methods

	    public JsonIndexDefinition(int index_id, string query, JsonDBIndexDataType type, string evaluator) {
		    this.IndexID = index_id;
		    this.Query = query;
		    this.Type = type;
		    this.Evaluator = evaluator;
	    }

		public System.Type GetClrType() {
			switch (this.Type) {
				case JsonDBIndexDataType.Date:
					return typeof(DateTime);
				case JsonDBIndexDataType.Number:
					return typeof(double);
				case JsonDBIndexDataType.String:
					return typeof(string);
				case JsonDBIndexDataType.Boolean:
					return typeof(bool);
				default:
					// Any Type value outside the four handled kinds throws.
					throw new System.InvalidCastException();
			}
		}

		public string GetTypeFolderName() {
			switch (this.Type) {
				case JsonDBIndexDataType.Date:
					return "Dates";
				case JsonDBIndexDataType.Number:
					return "Numbers";
				case JsonDBIndexDataType.String:
					return "Strings";
				case JsonDBIndexDataType.Boolean:
					return "Booleans";
				default:
					throw new System.InvalidCastException();
			}
		}

		public string GetRootSegment() {
			// Only the first dot splits: "a.b.c" gives root "a" and remaining "b.c"; "a" gives
			// root "a" and remaining null.
			int dot_pos = this.Query.IndexOf(".");
			if (dot_pos < 0)
				return this.Query;
			else
				return this.Query.Substring(0, dot_pos);
		}

		public string GetRemainingPath() {
			int dot_pos = this.Query.IndexOf(".");
			if (dot_pos < 0)
				return null;
			else
				return this.Query.Substring(dot_pos + 1);
		}

		public bool MatchesPattern(string path) {
		    if (regex == null) {
		        // Each "*" matches a run of characters other than '/' or '.', and the pattern is
		        // anchored at both ends, so root "user*" matches "user12" but not "user1.x".
		        regex = new Regex("^" + this.GetRootSegment().Replace("*", "[^/\\.]*") + "$");
		    }
		    return regex.IsMatch(path);
		}

		internal object ConvertValue(object val) {
			if (val == null)
				return DBNull.Value;

			if (this.Type == JsonDBIndexDataType.Boolean) {
		        // Booleans are stored as 1 or 0; the cast throws if val is not a bool.
		        return ((bool)val)?1:0;
		    }
            // Date strings containing "UTC" are parsed with the JavaScript UTC date format and
            // treated as universal time; all other values go through Convert.ChangeType.
            if (this.Type == JsonDBIndexDataType.Date && val is string && val.ToString().Contains("UTC")) {
		        return DateTime.ParseExact((string)val, Jint.Native.JsDate.FORMATUTC, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal);
		    }
			return Convert.ChangeType(val, this.GetClrType());
		}

	}
}
