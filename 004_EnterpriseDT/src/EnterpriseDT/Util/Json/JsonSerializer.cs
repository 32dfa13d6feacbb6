using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace EnterpriseDT.Util.Json
{
	/// <summary>
	/// A JSON object: named members kept in the order they were added, reachable by name or by
	/// position.
	/// </summary>
	public class JsonObject : IDictionary<string, object>, IDictionary
	{
		private readonly Dictionary<string, object> members;
		private readonly List<string> order = new List<string>();

		public JsonObject() : this(StringComparer.Ordinal)
		{
		}

		public JsonObject(IEqualityComparer<string> comparer)
		{
			members = new Dictionary<string, object>(comparer);
		}

		public object this[int index]
		{
			get { return members[order[index]]; }
		}

		public object this[string key]
		{
			get { return members[key]; }
			set
			{
				if (!members.ContainsKey(key))
					order.Add(key);
				members[key] = value;
			}
		}

		/// <summary>
		/// A copy of this object's members; nested objects and arrays are shared.
		/// </summary>
		public JsonObject Clone()
		{
			JsonObject copy = new JsonObject(members.Comparer);
			foreach (KeyValuePair<string, object> member in this)
				copy[member.Key] = member.Value;
			return copy;
		}

		public ICollection<string> Keys
		{
			get { return order.AsReadOnly(); }
		}

		public ICollection<object> Values
		{
			get { return order.ConvertAll(k => members[k]); }
		}

		public int Count
		{
			get { return members.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(string key, object value)
		{
			members.Add(key, value);
			order.Add(key);
		}

		public bool ContainsKey(string key)
		{
			return members.ContainsKey(key);
		}

		public bool Remove(string key)
		{
			if (!members.Remove(key))
				return false;
			order.RemoveAll(k => members.Comparer.Equals(k, key));
			return true;
		}

		public bool TryGetValue(string key, out object value)
		{
			return members.TryGetValue(key, out value);
		}

		public void Add(KeyValuePair<string, object> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			members.Clear();
			order.Clear();
		}

		public bool Contains(KeyValuePair<string, object> item)
		{
			object value;
			return members.TryGetValue(item.Key, out value) && Equals(value, item.Value);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			foreach (KeyValuePair<string, object> member in this)
				array[arrayIndex++] = member;
		}

		public bool Remove(KeyValuePair<string, object> item)
		{
			return Contains(item) && Remove(item.Key);
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			foreach (string key in order)
				yield return new KeyValuePair<string, object>(key, members[key]);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		// The members as any dictionary, in their order, for callers that take one.
		object IDictionary.this[object key]
		{
			get { return members[(string)key]; }
			set { this[(string)key] = value; }
		}

		ICollection IDictionary.Keys
		{
			get { return order.AsReadOnly(); }
		}

		ICollection IDictionary.Values
		{
			get { return order.ConvertAll(k => members[k]); }
		}

		bool IDictionary.IsFixedSize
		{
			get { return false; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return members; }
		}

		void IDictionary.Add(object key, object value)
		{
			Add((string)key, value);
		}

		bool IDictionary.Contains(object key)
		{
			return key is string && members.ContainsKey((string)key);
		}

		void IDictionary.Remove(object key)
		{
			Remove((string)key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			var ordered = new System.Collections.Specialized.OrderedDictionary();
			foreach (string key in order)
				ordered.Add(key, members[key]);
			return ordered.GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			foreach (KeyValuePair<string, object> member in this)
				array.SetValue(new DictionaryEntry(member.Key, member.Value), index++);
		}

		public override string ToString()
		{
			return JsonSerializer.SerializeObject(this);
		}
	}

	/// <summary>
	/// Writes objects as JSON text and reads JSON text into JsonObject, JsonArray, string, long,
	/// double, bool and null.
	/// </summary>
	public static class JsonSerializer
	{
		public static object DeserializeObject(string json)
		{
			return DeserializeObject(json, false);
		}

		/// <summary>
		/// With <paramref name="caseInsensitive"/> the objects read match their member names
		/// without regard to case. Malformed text throws SerializationException.
		/// </summary>
		public static object DeserializeObject(string json, bool caseInsensitive)
		{
			Reader reader = new Reader(json, caseInsensitive);
			object value = reader.ReadValue();
			reader.SkipWhite();
			if (reader.Position != json.Length)
				throw new SerializationException("Unexpected text after JSON value at " + reader.Position);
			return value;
		}

		public static string SerializeObject(object value)
		{
			return SerializeObject(value, JsonFormat.Default);
		}

		public static string SerializeObject(object value, JsonFormat format)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, value, format, 0);
			return builder.ToString();
		}

		private static void Write(StringBuilder b, object value, JsonFormat format, int depth)
		{
			if (value == null || value is DBNull)
				b.Append("null");
			else if (value is string || value is char || value is Guid || value is Enum)
				WriteString(b, value.ToString());
			else if (value is bool)
				b.Append((bool)value ? "true" : "false");
			else if (value is DateTime)
				WriteString(b, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			else if (value is double || value is float || value is decimal)
				b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (value is IConvertible && value.GetType().IsPrimitive)
				b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (value is IDictionary<string, object>)
				WriteObject(b, (IDictionary<string, object>)value, format, depth);
			else if (value is IDictionary)
			{
				JsonObject members = new JsonObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
					members[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
				WriteObject(b, members, format, depth);
			}
			else if (value is IEnumerable)
				WriteArray(b, (IEnumerable)value, format, depth);
			else
				WriteObject(b, Members(value), format, depth);
		}

		/// <summary>
		/// The public fields and properties of an object, named by their JsonField attribute where
		/// they have one.
		/// </summary>
		private static JsonObject Members(object value)
		{
			JsonObject members = new JsonObject();
			foreach (MemberInfo member in value.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				PropertyInfo property = member as PropertyInfo;
				FieldInfo field = member as FieldInfo;
				if ((property == null || !property.CanRead || property.GetIndexParameters().Length > 0) && field == null)
					continue;
				JsonFieldAttribute attribute = (JsonFieldAttribute)Attribute.GetCustomAttribute(member, typeof(JsonFieldAttribute));
				string name = attribute != null && attribute.Name != null ? attribute.Name : member.Name;
				members[name] = property != null ? property.GetValue(value, null) : field.GetValue(value);
			}
			return members;
		}

		private static void NewLine(StringBuilder b, JsonFormat format, int depth)
		{
			b.Append('\n').Append(' ', depth * format.IndentSpaceCount);
		}

		private static void WriteObject(StringBuilder b, IDictionary<string, object> members, JsonFormat format, int depth)
		{
			b.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, object> member in members)
			{
				if (!first)
					b.Append(',').Append(format.IsSpaceBetweenElements && !format.IsObjectMultiLine ? " " : "");
				if (format.IsObjectMultiLine)
					NewLine(b, format, depth + 1);
				WriteString(b, member.Key);
				b.Append(format.IsSpaceAfterPropertyName ? ": " : ":");
				Write(b, member.Value, format, depth + 1);
				first = false;
			}
			if (format.IsObjectMultiLine && !first)
				NewLine(b, format, depth);
			b.Append('}');
		}

		private static void WriteArray(StringBuilder b, IEnumerable items, JsonFormat format, int depth)
		{
			b.Append('[');
			bool first = true;
			foreach (object item in items)
			{
				if (!first)
					b.Append(',').Append(format.IsSpaceBetweenElements && !format.IsArrayMultiLine ? " " : "");
				if (format.IsArrayMultiLine)
					NewLine(b, format, depth + 1);
				Write(b, item, format, depth + 1);
				first = false;
			}
			if (format.IsArrayMultiLine && !first)
				NewLine(b, format, depth);
			b.Append(']');
		}

		private static void WriteString(StringBuilder b, string s)
		{
			b.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': b.Append("\\\""); break;
					case '\\': b.Append("\\\\"); break;
					case '\b': b.Append("\\b"); break;
					case '\f': b.Append("\\f"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					case '\t': b.Append("\\t"); break;
					default:
						if (c < ' ')
							b.Append("\\u").Append(((int)c).ToString("x4"));
						else
							b.Append(c);
						break;
				}
			}
			b.Append('"');
		}

		private class Reader
		{
			private readonly string s;
			private readonly bool caseInsensitive;
			public int Position;

			public Reader(string s, bool caseInsensitive)
			{
				this.s = s;
				this.caseInsensitive = caseInsensitive;
			}

			public void SkipWhite()
			{
				while (Position < s.Length && char.IsWhiteSpace(s[Position]))
					Position++;
			}

			private SerializationException Error(string what)
			{
				return new SerializationException("Invalid JSON: " + what + " at " + Position);
			}

			private char Next()
			{
				SkipWhite();
				if (Position >= s.Length)
					throw Error("unexpected end");
				return s[Position];
			}

			private void Expect(char c)
			{
				if (Next() != c)
					throw Error("expected '" + c + "'");
				Position++;
			}

			public object ReadValue()
			{
				char c = Next();
				if (c == '{')
					return ReadObject();
				if (c == '[')
					return ReadArray();
				if (c == '"')
					return ReadString();
				if (c == '-' || char.IsDigit(c))
					return ReadNumber();
				foreach (KeyValuePair<string, object> word in new[] {
					new KeyValuePair<string, object>("true", true), new KeyValuePair<string, object>("false", false),
					new KeyValuePair<string, object>("null", null) })
				{
					if (string.CompareOrdinal(s, Position, word.Key, 0, word.Key.Length) == 0)
					{
						Position += word.Key.Length;
						return word.Value;
					}
				}
				throw Error("unexpected character '" + c + "'");
			}

			private JsonObject ReadObject()
			{
				JsonObject result = caseInsensitive ? new JsonObject(StringComparer.OrdinalIgnoreCase) : new JsonObject();
				Expect('{');
				if (Next() == '}')
				{
					Position++;
					return result;
				}
				while (true)
				{
					if (Next() != '"')
						throw Error("expected member name");
					string name = ReadString();
					Expect(':');
					result[name] = ReadValue();
					char c = Next();
					Position++;
					if (c == '}')
						return result;
					if (c != ',')
						throw Error("expected ',' or '}'");
				}
			}

			private JsonArray ReadArray()
			{
				JsonArray result = new JsonArray();
				Expect('[');
				if (Next() == ']')
				{
					Position++;
					return result;
				}
				while (true)
				{
					result.Add(ReadValue());
					char c = Next();
					Position++;
					if (c == ']')
						return result;
					if (c != ',')
						throw Error("expected ',' or ']'");
				}
			}

			private string ReadString()
			{
				Expect('"');
				StringBuilder b = new StringBuilder();
				while (true)
				{
					if (Position >= s.Length)
						throw Error("unterminated string");
					char c = s[Position++];
					if (c == '"')
						return b.ToString();
					if (c != '\\')
					{
						b.Append(c);
						continue;
					}
					if (Position >= s.Length)
						throw Error("unterminated string");
					c = s[Position++];
					switch (c)
					{
						case 'b': b.Append('\b'); break;
						case 'f': b.Append('\f'); break;
						case 'n': b.Append('\n'); break;
						case 'r': b.Append('\r'); break;
						case 't': b.Append('\t'); break;
						case 'u':
							if (Position + 4 > s.Length)
								throw Error("bad escape");
							b.Append((char)int.Parse(s.Substring(Position, 4), NumberStyles.HexNumber));
							Position += 4;
							break;
						default: b.Append(c); break;
					}
				}
			}

			private object ReadNumber()
			{
				int start = Position;
				while (Position < s.Length && "+-0123456789.eE".IndexOf(s[Position]) >= 0)
					Position++;
				string text = s.Substring(start, Position - start);
				long l;
				if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					return l;
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				throw Error("bad number '" + text + "'");
			}
		}
	}
}
