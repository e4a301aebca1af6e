/*
 * Holds one JSON value in _value as null, bool, double, string, List<JValue> or Dictionary<string,
 * JValue>. Decode builds that tree from a JsonDocument through FromElement, Encode walks it back
 * out through Write, and the conversion operators move values in and out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace EVDAFEN.JSON
{
	/// <summary>
	/// A JSON value: null, a boolean, a number, a string, an array or an object. Parsing and writing
	/// are done by System.Text.Json.
	/// </summary>
	public class JValue
	{
		public enum EncodeMode
		{
			Json,
		}

		object _value;

		JValue(object pValue)
		{
			_value = pValue;
		}

		/// <summary>
		/// A new object with no members.
		/// </summary>
		public static JValue EmptyObject
		{
			get { return new JValue(new Dictionary<string, JValue>()); }
		}

		public bool IsNull { get { return _value == null; } }

		public bool IsObject { get { return _value is Dictionary<string, JValue>; } }

		/// <summary>
		/// An object's member, or null when it has none by that name.
		/// </summary>
		public JValue this[string pKey]
		{
			get
			{
				JValue member;
				Dictionary<string, JValue> members = _value as Dictionary<string, JValue>;
				return members != null && members.TryGetValue(pKey, out member) ? member : null;
			}
			// Setting null stores a JValue holding null, so the member exists and is written as
			// null; setting on a value that isn't an object throws InvalidCastException.
			set { ((Dictionary<string, JValue>)_value)[pKey] = value ?? new JValue(null); }
		}

		/// <summary>
		/// Invalid JSON gives null.
		/// </summary>
		public static JValue Decode(string pJson)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(pJson))
				{
					// The tree is built before the document is disposed.
					return FromElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JValue FromElement(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, JValue> members = new Dictionary<string, JValue>();
					foreach (JsonProperty p in pElement.EnumerateObject())
						members[p.Name] = FromElement(p.Value);
					return new JValue(members);
				case JsonValueKind.Array:
					List<JValue> items = new List<JValue>();
					foreach (JsonElement e in pElement.EnumerateArray())
						items.Add(FromElement(e));
					return new JValue(items);
				case JsonValueKind.String:
					return new JValue(pElement.GetString());
				case JsonValueKind.Number:
					// Every number is held as a double, so 3 becomes 3.0.
					return new JValue(pElement.GetDouble());
				case JsonValueKind.True:
					return new JValue(true);
				case JsonValueKind.False:
					return new JValue(false);
				default:
					// JSON null and any other kind become a null value.
					return new JValue(null);
			}
		}

		public string Encode(EncodeMode pMode)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					// The writer is disposed before the stream is read, which flushes its buffered
					// bytes into the stream.
					Write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		void Write(Utf8JsonWriter pWriter)
		{
			if (_value == null) pWriter.WriteNullValue();
			else if (_value is bool) pWriter.WriteBooleanValue((bool)_value);
			else if (_value is double) pWriter.WriteNumberValue((double)_value);
			else if (_value is string) pWriter.WriteStringValue((string)_value);
			else if (_value is List<JValue>)
			{
				pWriter.WriteStartArray();
				foreach (JValue item in (List<JValue>)_value) item.Write(pWriter);
				pWriter.WriteEndArray();
			}
			else
			{
				// Anything not matched above is written as an object.
				pWriter.WriteStartObject();
				foreach (KeyValuePair<string, JValue> member in (Dictionary<string, JValue>)_value)
				{
					pWriter.WritePropertyName(member.Key);
					member.Value.Write(pWriter);
				}
				pWriter.WriteEndObject();
			}
		}

		public override string ToString()
		{
			return Encode(EncodeMode.Json);
		}

		/// <summary>
		/// Stored as a double, matching what Decode gives numbers.
		/// </summary>
		public static implicit operator JValue(int pValue) { return new JValue((double)pValue); }
		public static implicit operator JValue(bool pValue) { return new JValue(pValue); }
		public static implicit operator JValue(string pValue) { return new JValue(pValue); }

		/// <summary>
		/// A number, or a string holding one.
		/// </summary>
		public static explicit operator int(JValue pValue)
		{
			// Truncates toward zero: 2.9 gives 2, and the string "42" gives 42.
			return (int)Convert.ToDouble(pValue._value, CultureInfo.InvariantCulture);
		}

		public static explicit operator bool(JValue pValue)
		{
			// Follows Convert's rules: a number gives true unless it is 0, and a string must read
			// as true or false.
			return Convert.ToBoolean(pValue._value, CultureInfo.InvariantCulture);
		}

		public static explicit operator string(JValue pValue)
		{
			// Non-string values are formatted invariantly: 2.5 gives "2.5" and true gives "True".
			return pValue._value == null ? null : Convert.ToString(pValue._value, CultureInfo.InvariantCulture);
		}
	}
}
