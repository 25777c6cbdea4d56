/*
 * Builds a map from "category:id" keys to interface text in one language, read either from a
 * downloaded "string" table or from an asset bundle, as AppConfig.useNewTableSystem selects. The
 * constructor runs Load once, when the singleton is first used. Load can run again to rebuild the
 * map, and it then picks up a code stored by SaveLanguage, because Load asks GetLanguageCode each
 * time. GetLanguageCode prefers a saved code found in the "language" DB table, then the entry
 * matching the device language, then "english".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class LanguageTable : ISingleton<LanguageTable>
{
    private XmlNodeList nodes;
    private Dictionary<string, string> tableNode = new Dictionary<string, string>();

    public LanguageTable()
    {
        Load();
    }

    /// <summary>
    /// Checks the same source Load would read; because it is static, it can be called without
    /// creating the singleton.
    /// </summary>
    public static bool IsLoaded()
    {
        if (AppConfig.useNewTableSystem)
        {
            string tmp = DataDownloadManager.Inst.GetTableAsset("string");
            return string.IsNullOrEmpty(tmp) ? false : true;
        }
        else
        {
            return (AssetBundleManager.getAsset<TextAsset>("AssetBundles/Table/string", "string", "Table") == null) ? false : true;
        }
    }

    public bool Load()
    {
        string LanguageCode = GetLanguageCode();

        string dataString = string.Empty;

        if (AppConfig.useNewTableSystem)
        {
            dataString = DataDownloadManager.Inst.GetTableAsset("string");
        }
        else
        {
            TextAsset asset = AssetBundleManager.getAsset<TextAsset>("AssetBundles/Table/string", "string", "Table");

            if (asset != null)
            {
                dataString = asset.text;
            }
        }

        // When no text is found, the existing map is left as it was and Load still returns true.
        if (!string.IsNullOrEmpty(dataString))
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(dataString);
            nodes = doc.DocumentElement.SelectNodes("group");

            // Only the first group is checked for the language element; if it lacks one, every
            // entry is read in english, and each group is assumed to carry the chosen element.
            if (nodes[0].SelectSingleNode(LanguageCode) == null)
            {
                LanguageCode = "english";
            }

            tableNode.Clear();
            for (int i = 0; i < nodes.Count; ++i)
            {
                // For example, category "profile" and id "male" give the key "profile:male", the
                // form Get expects; Add throws on a repeated key, so each pair must be unique.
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

        // A missing key returns the given default, or an empty string when none is passed.
        return defaultstring == null ? string.Empty : defaultstring;
    }

    /// <summary>
    /// Maps each sex type to its profile entry; any other value returns an empty string.
    /// </summary>
    public string Get(Define.InfoRule.SEX_TYPE sextype)
    {
        if (sextype == Define.InfoRule.SEX_TYPE.Male)
        {
            return LanguageTable.Inst.Get("profile:male");
        }
        else if (sextype == Define.InfoRule.SEX_TYPE.Female)
        {
            return LanguageTable.Inst.Get("profile:female");
        }
        else if (sextype == Define.InfoRule.SEX_TYPE.Other)
        {
            return LanguageTable.Inst.Get("profile:other");
        }
        else
        {
            return string.Empty;
        }
    }

    public void SaveLanguage(string languageCode)
    {
        // The choice is only stored here; the map keeps its current language until Load runs
        // again.
        EncryptedPlayerPrefs.SetString("language", languageCode);

        Debug.Log("SaveLanguage: " + languageCode);
    }

    public string GetLanguageCode()
    {
        string languageCode = EncryptedPlayerPrefs.GetString("language");

        if (!string.IsNullOrEmpty(languageCode))
        {
            // check validation
            bool isValid = false;
            // A saved code is kept only if it matches a code in the language table; otherwise it
            // is cleared so that the device language decides.
            var languageTable = DBManager.Inst.GetTable("language");
            var dbLanguageArray = languageTable != null ? languageTable.MappingArray<DB_Language>() : new DB_Language[0];
            for (int i = 0, max = dbLanguageArray.Length; i < max; ++i)
            {
                var item = dbLanguageArray[i];

                if (item.code == languageCode)
                {
                    isValid = true;
                    break;
                }
            }

            if (!isValid)
            {
                languageCode = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(languageCode))
        {
            var unityLanguageTable = DBManager.Inst.GetTable("language");
            if (unityLanguageTable != null)
            {
                var dbLanguageArray = unityLanguageTable.MappingArray<DB_Language>();
                for (int i = 0, max = dbLanguageArray.Length; i < max; ++i)
                {
                    var item = dbLanguageArray[i];
                    // The device language is compared as its integer enum value against
                    // unity_code; the first match wins.
                    if (item.unity_code == (int)Application.systemLanguage)
                    {
                        languageCode = item.code;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "english";
            }
        }

        return languageCode;
    }
}
