// Stand-in for JsonFx 1.x (JsonFx.Json JsonReader/JsonWriter, the static calls the game makes), handing on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static T Deserialize<T>(string value) { return JsonConvert.DeserializeObject<T>(value); }
	}

	public class JsonWriter
	{
		public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }
	}
}
