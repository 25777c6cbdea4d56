/*
 * Holds a slot id lookup, but Init ignores its JSON and Get returns null for every id.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotListManager
{
	Dictionary<int, Define.InfoRule.SlotInfo> slotList = new Dictionary<int, Define.InfoRule.SlotInfo>();


	public void Init(SimpleJSON.JSONNode N)
	{
	}

	public Define.InfoRule.SlotInfo Get(int id)
	{
		return null;
	}
}
