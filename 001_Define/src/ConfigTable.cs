/*
 * Loads the config table when constructed into a key-to-text map and answers lookups from it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ConfigTable : ISingleton<ConfigTable>{

	XmlNodeList nodes;
	Dictionary<string, string> tableNode = new Dictionary<string, string>();

	public ConfigTable(){
        Load();
	}

	public bool Load(){
		string xmlString = string.Empty;
    // The flag picks the source: text from the download manager, or the config asset from an asset
    // bundle.
    if(AppConfig.useNewTableSystem == true)
    {
      xmlString = ISingleton<DataDownloadManager>.Inst.GetTableAsset("config");
    }
    else
    {
		  TextAsset ta = AssetBundleManager.getAsset<TextAsset>("AssetBundles/Table/config", "config", "Table");
      xmlString = ta.text;
    }

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(xmlString);

		nodes = xmlDoc.DocumentElement.SelectNodes("group");		
		
		// Cleared first so that a repeated Load replaces the entries. Each group needs key and
		// value children, and a repeated key makes Dictionary.Add throw.
		tableNode.Clear();
		for(int i=0; i<nodes.Count; i++){
			string key = nodes[i].SelectSingleNode("key").InnerText;
			tableNode.Add(key, nodes[i].SelectSingleNode("value").InnerText);
		}		
		
		return true;
	}
	
	public string GetString(string key){
    string str;
    if(tableNode.TryGetValue(key,out str)) {
      return str;
    }
    // A missing key reads as an empty string, which Get passes to Util.toInt.
    return "";
	}

	public int Get(string key){
    return Util.toInt(GetString(key));
	}
}
