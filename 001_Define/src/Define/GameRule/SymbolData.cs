/*
 * An id-and-count pair compared by value. Its hash comes from the text "id_count", e.g. "3_5", so
 * equal pairs hash alike.
 */
using UnityEngine;

namespace Define.GameRule
{
	public class SymbolData
	{
		public int id;
		public int count;

		public override bool Equals(object obj)
		{
			SymbolData db = obj as SymbolData;
			return db.id == id && db.count == count;
		}

		public override int GetHashCode()
		{
			return string.Format("{0}_{1}", id, count).GetHashCode();
		}
	}
}
