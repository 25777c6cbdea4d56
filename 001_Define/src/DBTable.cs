/*
 * One data table, read the way ConfigTable and LanguageTable read theirs: XML text from the download
 * manager (or the "Table" asset bundle), <root><group><column>value</column>...</group>...</root>.
 * Each group is a row of column texts; rows are found by their "id" column or by their position.
 * Mapping fills the public fields of a DB_* class whose names match the columns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

public class DBTable
{
	List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
	Dictionary<int, int> rowIndexById = new Dictionary<int, int>();

	public int Count
	{
		get { return rows.Count; }
	}

	// Returns false when the table has no text (a missing file), so DBManager.GetTable answers null.
	public bool Load(string tableName)
	{
		string xmlString = string.Empty;
		if(AppConfig.useNewTableSystem == true)
		{
			xmlString = ISingleton<DataDownloadManager>.Inst.GetTableAsset(tableName);
		}
		else
		{
			TextAsset ta = AssetBundleManager.getAsset<TextAsset>("AssetBundles/Table/" + tableName, tableName, "Table");
			if(ta != null)
				xmlString = ta.text;
		}

		if(string.IsNullOrEmpty(xmlString))
			return false;

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xmlString);

		XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("group");

		rows.Clear();
		rowIndexById.Clear();
		for(int i=0; i<nodes.Count; i++){
			Dictionary<string, string> row = new Dictionary<string, string>();
			foreach(XmlNode column in nodes[i].ChildNodes){
				if(column.NodeType == XmlNodeType.Element)
					row[column.Name] = column.InnerText;
			}
			rows.Add(row);

			// The first row with an id wins; tables without an id column (score_compare) are read by position.
			string idText;
			int id;
			if(row.TryGetValue("id", out idText) && int.TryParse(idText, out id) && rowIndexById.ContainsKey(id) == false)
				rowIndexById.Add(id, i);
		}

		return true;
	}

	public T Get<T>(int id, string column)
	{
		int index;
		if(rowIndexById.TryGetValue(id, out index) == false)
			return default(T);

		return GetFromIdx<T>(index, column);
	}

	public T GetFromIdx<T>(int rowIndex, string column)
	{
		string text;
		if(rowIndex < 0 || rowIndex >= rows.Count || rows[rowIndex].TryGetValue(column, out text) == false)
			return default(T);

		return (T)ToValue(text, typeof(T));
	}

	public bool ContainKey(int id, string column)
	{
		int index;
		return rowIndexById.TryGetValue(id, out index) && rows[index].ContainsKey(column);
	}

	// The row with this id as a new T, or null when there is none.
	public T Mapping<T>(int id) where T : class, new()
	{
		int index;
		if(rowIndexById.TryGetValue(id, out index) == false)
			return null;

		return MapRow<T>(rows[index]);
	}

	// Every row in table order.
	public T[] MappingArray<T>() where T : class, new()
	{
		T[] array = new T[rows.Count];
		for(int i=0; i<rows.Count; i++)
			array[i] = MapRow<T>(rows[i]);

		return array;
	}

	T MapRow<T>(Dictionary<string, string> row) where T : class, new()
	{
		T item = new T();
		foreach(FieldInfo field in typeof(T).GetFields()){
			string text;
			if(row.TryGetValue(field.Name, out text))
				field.SetValue(item, ToValue(text, field.FieldType));
		}
		return item;
	}

	// An empty cell reads as the type's default (0 for numbers); numbers use invariant culture.
	static object ToValue(string text, Type type)
	{
		if(type == typeof(string))
			return text;
		if(string.IsNullOrEmpty(text))
			return type.IsValueType ? Activator.CreateInstance(type) : null;

		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}
}
