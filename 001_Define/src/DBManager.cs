/*
 * Caches DBTable instances by name, loading each on its first request.
 */
using UnityEngine;
using System.Collections.Generic;

public class DBManager : ISingleton<DBManager>
{
	private Dictionary<string, DBTable> dicDB;

	public DBManager()
	{
		dicDB = new Dictionary<string, DBTable>();
	}
	
	/// <summary>
	/// Returns null when the load fails; a failed table is not cached, so the next call tries
	/// again.
	/// </summary>
	public DBTable GetTable(string dbname)
	{
		if(LazyLoad(dbname)==false)
			return null;
		
		return dicDB[dbname];
	}
	
	bool LazyLoad(string dbname)
	{
		if(dicDB.ContainsKey(dbname)==false)
		{
			DBTable table = new DBTable();
			if( table.Load(dbname) == false)
				return false;

			dicDB.Add(dbname, table);
		}
		
		return true;
	}
}
