/*
 * Keeps the same kind of keyed text map as LanguageTable, but reads the file Table/local_string
 * from Resources, so it needs no downloaded or bundled table. The language comes from
 * LanguageTable.Inst.GetLanguageCode, which creates that singleton, and so loads its table, if it
 * does not yet exist.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class LocalLanguageTable : ISingleton<LocalLanguageTable>
{
    private XmlNodeList nodes;
    private Dictionary<string, string> tableNode = new Dictionary<string, string>();

    public LocalLanguageTable()
    {
        Load();
    }

    public bool Load()
    {
        string LanguageCode = LanguageTable.Inst.GetLanguageCode();

        TextAsset asset = Resources.Load(string.Format("Table/local_string")) as TextAsset;

        // If the resource is absent, the map stays empty and every Get returns its default.
        if (asset != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(asset.text);
            nodes = doc.DocumentElement.SelectNodes("group");

            // As in LanguageTable, only the first group decides the fallback to english.
            if (nodes[0].SelectSingleNode(LanguageCode) == null)
            {
                LanguageCode = "english";
            }

            tableNode.Clear();
            for (int i = 0; i < nodes.Count; ++i)
            {
                string key = nodes[i].SelectSingleNode("category").InnerText + ":" + nodes[i].SelectSingleNode("id").InnerText;
                tableNode.Add(key, nodes[i].SelectSingleNode(LanguageCode).InnerText);
            }
        }

        return true;
    }

    public string Get(string id, string defaultstring = null)
    {
        string temp = null;

        if (tableNode.TryGetValue(id, out temp))
        {
            return temp;
        }

        return defaultstring == null ? string.Empty : defaultstring;
    }
}
