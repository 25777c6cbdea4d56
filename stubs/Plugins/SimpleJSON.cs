// Stand-in for SimpleJSON (JSONNode, JSONArray): a JSON tree read with Newtonsoft.Json's JsonTextReader and written back with its JsonTextWriter.
// As the game relies on: a missing key or index gives a node that == null, with Value "" and AsInt 0 (and an empty array from AsArray);
// values read as text, so a JSON null reads "null" and AsBool takes "true"/"false".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return new JSONMissing(); } }
		public virtual JSONNode this[int aIndex] { get { return new JSONMissing(); } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }

		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
		}

		public virtual bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b)) return b;
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0;
			}
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		// Extension of the game's SimpleJSON copy: whether an object holds the key.
		public virtual bool Contains(string key) { return false; }

		// Extension of the game's SimpleJSON copy: the key's value as T, or defaultValue when it is absent or does not convert.
		public T TryGet<T>(string key, T defaultValue)
		{
			if (!Contains(key)) return defaultValue;
			try
			{
				return (T)Convert.ChangeType(this[key].Value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Decimal;
					return reader.Read() ? Read(reader) : null;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode Read(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					JSONObject obj = new JSONObject();
					while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
					{
						string key = (string)reader.Value;
						reader.Read();
						obj.items[key] = Read(reader);
					}
					return obj;
				case JsonToken.StartArray:
					JSONArray arr = new JSONArray();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
						arr.items.Add(Read(reader));
					return arr;
				case JsonToken.String:
					return new JSONValue((string)reader.Value, true);
				case JsonToken.Null:
				case JsonToken.Undefined:
					return new JSONValue("null", false);
				case JsonToken.Boolean:
					return new JSONValue((bool)reader.Value ? "true" : "false", false);
				default:
					return new JSONValue(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), false);
			}
		}

		internal virtual void Write(JsonTextWriter writer) { writer.WriteNull(); }

		public override string ToString()
		{
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(sw)) Write(writer);
			return sw.ToString();
		}

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		// A missing node counts as null; a node equals a string with the same value; otherwise nodes compare by reference.
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aNull = ReferenceEquals(a, null) || a is JSONMissing;
			bool bNull = ReferenceEquals(b, null) || b is JSONMissing;
			if (aNull || bNull) return aNull && bNull;
			string s = b as string;
			return s != null && a is JSONValue && a.Value == s;
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		internal List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : new JSONMissing(); }
		}

		public override int Count { get { return items.Count; } }

		public JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= items.Count) return null;
			JSONNode node = items[aIndex];
			items.RemoveAt(aIndex);
			return node;
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

		internal override void Write(JsonTextWriter writer)
		{
			writer.WriteStartArray();
			foreach (JSONNode node in items) node.Write(writer);
			writer.WriteEndArray();
		}
	}

	// An object node: values by key, or by position in the order they were read.
	internal class JSONObject : JSONNode
	{
		internal Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return aKey != null && items.TryGetValue(aKey, out node) ? node : new JSONMissing();
			}
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < items.Count ? System.Linq.Enumerable.ElementAt(items.Values, aIndex) : new JSONMissing(); }
		}

		public override int Count { get { return items.Count; } }
		public override bool Contains(string key) { return key != null && items.ContainsKey(key); }

		internal override void Write(JsonTextWriter writer)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JSONNode> kv in items)
			{
				writer.WritePropertyName(kv.Key);
				kv.Value.Write(writer);
			}
			writer.WriteEndObject();
		}
	}

	// A string, number, true/false or null, kept as its text.
	internal class JSONValue : JSONNode
	{
		string mValue;
		bool mQuoted;

		internal JSONValue(string value, bool quoted)
		{
			mValue = value;
			mQuoted = quoted;
		}

		public override string Value { get { return mValue; } }

		internal override void Write(JsonTextWriter writer)
		{
			if (mQuoted) writer.WriteValue(mValue);
			else writer.WriteRawValue(mValue);
		}
	}

	// What a missing key or index gives: equal to null, Value "", numbers 0, and an empty array from AsArray.
	internal class JSONMissing : JSONNode
	{
		public override JSONArray AsArray { get { return new JSONArray(); } }
	}
}
