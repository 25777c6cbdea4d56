/*
 * The SDK facade's JSON entry: text to values and back through the JsonFx reader and writer the
 * SDK embeds (whole numbers as int, arrays as typed arrays, typed reading into classes).
 */
using Valrinor.Base.Pathfinding.Serialization.JsonFx;

namespace Valrinor.Base
{
	public static class NZJson
	{
		public static T JsonToObject<T>(string json) { return JsonReader.Deserialize<T>(json); }

		public static string ObjectToJson(object value) { return JsonWriter.Serialize(value); }
	}
}
