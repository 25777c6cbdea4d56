/*
 * Body of a game-server request: named values gathered with Add and sent as one JSON object in
 * UTF-8 (the server reads the POST body as JSON). Values keep their JSON kind: text, number,
 * boolean, or array (of values or of objects such as Define.PostBox with their public fields).
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NetPacket_Json
{
	private JObject data = new JObject();

	public void Add(string key, object value)
	{
		data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
	}

	public byte[] GetNetworkData()
	{
		return Encoding.UTF8.GetBytes(toString());
	}

	public string toString()
	{
		return data.ToString(Formatting.None);
	}
}
