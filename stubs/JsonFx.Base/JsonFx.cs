/*
 * Stand-in for the JsonFx 1.x JSON library that the SDK embeds under
 * Valrinor.Base.Pathfinding.Serialization.JsonFx (only its attribute and interface files ship).
 * Only the members the SDK calls; reading and writing hand on to Newtonsoft.Json and give the
 * value shapes the SDK's callers cast to: whole numbers as int (long when too big), other numbers
 * as double, objects as Dictionary<string, object>, arrays as an array of the items' common type
 * (object[] when they differ), enums written by name, typed reading into the caller's class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value)) return default(T);
			JToken token;
			using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
				token = JToken.ReadFrom(reader);
			object plain = ToValue(token);
			if (plain is T || (plain == null && default(T) == null)) return (T)plain;
			if (plain is Array && typeof(T).IsAssignableFrom(typeof(List<object>)))
				return (T)(object)((IEnumerable)plain).Cast<object>().ToList();
			return token.ToObject<T>(JsonSerializer.Create(JsonWriter.settings));
		}

		static object ToValue(JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				var dictionary = new Dictionary<string, object>();
				foreach (var property in (JObject)token) dictionary[property.Key] = ToValue(property.Value);
				return dictionary;
			case JTokenType.Array:
				var items = token.Select(ToValue).ToList();
				Type itemType = null;
				foreach (var item in items) {
					var type = item == null ? typeof(object) : item.GetType();
					itemType = (itemType == null || itemType == type) ? type : typeof(object);
				}
				var array = Array.CreateInstance(itemType ?? typeof(object), items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			case JTokenType.Integer:
				var number = ((JValue)token).Value;
				if (!(number is long)) return (double)(System.Numerics.BigInteger)number;
				long whole = (long)number;
				return (whole >= int.MinValue && whole <= int.MaxValue) ? (object)(int)whole : whole;
			case JTokenType.Float:
				return Convert.ToDouble(((JValue)token).Value);
			default:
				return ((JValue)token).Value;
			}
		}
	}

	public class JsonWriter
	{
		internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			Converters = { new StringEnumConverter() },
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string Serialize(object value) { return JsonConvert.SerializeObject(value, settings); }
	}

	public static class TypeCoercionUtility
	{
		public static Type GetTypeInfo(Type type) { return type; }
	}

	public class DataWriterProvider
	{
		/// <summary>The media type of a Content-Type value, without its parameters.</summary>
		public static string ParseMediaType(string type)
		{
			if (string.IsNullOrEmpty(type)) return string.Empty;
			return type.Split(';')[0].Trim();
		}
	}
}
