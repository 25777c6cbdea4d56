/*
 * GalraLin's JSON layer over Newtonsoft.Json, with the value shapes GalraLin's callers cast to:
 * whole numbers as long, other numbers as double, objects as Dictionary<string, object>, arrays
 * as List<object>; enums are written by name. Text that is not JSON reads as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GalraLin.Common {
  public static class NZJson {
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
      Converters = { new StringEnumConverter() },
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    public static T JsonToObject<T>(string json) {
      if (string.IsNullOrEmpty(json))
        return default(T);

      try {
        using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
          return (T)ToValue(JToken.ReadFrom(reader));
      } catch (JsonException) {
        return default(T);
      }
    }

    public static string ObjectToJson(object value) {
      return JsonConvert.SerializeObject(value, settings);
    }

    static object ToValue(JToken token) {
      switch (token.Type) {
        case JTokenType.Object:
          var dictionary = new Dictionary<string, object>();
          foreach (var property in (JObject)token)
            dictionary[property.Key] = ToValue(property.Value);
          return dictionary;
        case JTokenType.Array:
          return token.Select(ToValue).ToList();
        case JTokenType.Integer:
          var number = ((JValue)token).Value;
          return number is long ? number : (double)(System.Numerics.BigInteger)number;
        case JTokenType.Float:
          return Convert.ToDouble(((JValue)token).Value);
        default:
          return ((JValue)token).Value;
      }
    }
  }
}
