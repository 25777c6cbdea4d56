using UnityEngine;
using System.Collections.Generic;

public class TileController : MonoBehaviour
{	
	public int targetID;
	Dictionary<int, GameObject> symbols;
	
	// 이것으로 현재 심볼을 결정함
	SlotController slotController;
	GameObject currentSymbol;
	int currentSymbolID;

	public void Init()
	{
		symbols = new Dictionary<int, GameObject>();

		SlotMachineManager sm = Main.GetInstance().slotManager;
		if (sm == null)
		{
			Debug.LogError("Slotmachine Manager is null!");
			return;
		}

		// 첫번째 스핀은 반드시 non event type만 나타나도록하기 위해 slot 정보를 얻어온다.
		DB_Slot TableSlot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(Main.GetInstance().gameManager.currentSlotID);
		if (TableSlot == null) {
			Debug.LogError("!!!!!!!!!!!!!!!");
			return;
		}

		// 미리 모든 심볼을 한번씩 Instantiate한다.
		// 만약 심볼 종류가 너무 많다면 여기서 문제가 생길 수 있다.
		// 만약 그렇다면 이 구조를 수정해야함. 지금은 이렇게 하는 수밖에 없다..
		foreach (KeyValuePair<int, string> iter in sm.dicSprites)
		{
			// 만약 타일 심볼에 배치해 놓으면 안되는 심볼이라면 건너뛴다.
			DB_SymbolTable symbolTable = ISingleton<DBManager>.Inst.GetTable("symbol").Mapping<DB_SymbolTable>(iter.Key);
			if (symbolTable == null) {
				Debug.LogError("Can't found SymbolTable - Id :" + iter.Key);
				continue;
			}

			// scatter이고 현재 슬롯의 event_type이 1이 아니라면 무시.
			if (symbolTable.symbol_type == (int)Define.GameRule.SYMBOL_TYPE.SCATTER && TableSlot.event_type != 1) continue;
			// wild이고 wild type이 1이 아니면 무시
			else if (symbolTable.symbol_type == (int)Define.GameRule.SYMBOL_TYPE.WILD && TableSlot.wild_type != 1) continue;
			// event이고 wild type이 1이나 0이면 무시
			else if (symbolTable.symbol_type == (int)Define.GameRule.SYMBOL_TYPE.WILD1X3 && TableSlot.wild_type <= 1) continue;

			// 여기서 모든 에셋들을 로드하고 인스턴시에이트 해버림
			// 이 당에 넣어줘야 나중에 애니메이션을 실행할수 있다.
			// Instantiate는 비싸서 무리가 와도 한번만 하고 캐싱하기로한다.
			DB_Slot slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(SceneInGame.SlotId);

			string path = string.Format("AssetBundles/InGame_Slot{0:00}/Symbol/{1}", slot.theme_id, iter.Value);
			GameObject prefab = AssetBundleManager.getAsset<GameObject>(path, iter.Value, "InGame_Slot");
			GameObject gameobj = prefab != null ? (GameObject)Object.Instantiate(prefab) : null;
			if (gameobj != null)
			{
				gameobj.transform.parent = transform;
				gameobj.transform.localPosition = Vector3.zero;
				gameobj.transform.localScale = Vector3.one;
				StopAnimation(gameobj);
				SetSymbolType(gameobj, symbolTable.symbol_type);

				gameobj.SetActive(false);
				symbols.Add(iter.Key, gameobj);
			}
			else
			{
				Debug.LogError("Symbol prefab not found : " + path);
			}
		}
	}

	void SetSymbolType(GameObject gameobj, int type)
	{
		Transform WildNode = gameobj.transform.Find("Type/Wild");
		Transform ScatterNode = gameobj.transform.Find("Type/Scatter");

		if (WildNode == null || ScatterNode == null)
		{
			return;
		}
		
		switch(type)
		{
		case (int)Define.GameRule.SYMBOL_TYPE.NORMAL:
			{
				WildNode.gameObject.SetActive(false);
				ScatterNode.gameObject.SetActive(false);
			}
			break;
		case (int)Define.GameRule.SYMBOL_TYPE.WILD:
			{
				WildNode.gameObject.SetActive(true);
				ScatterNode.gameObject.SetActive(false);
			}
			break;
		case (int)Define.GameRule.SYMBOL_TYPE.WILD1X3:
			{
				WildNode.gameObject.SetActive(false);
				ScatterNode.gameObject.SetActive(false);
			}
			break;
		case (int)Define.GameRule.SYMBOL_TYPE.SCATTER:
			{
				WildNode.gameObject.SetActive(false);
				ScatterNode.gameObject.SetActive(true);
			}
			break;
		default:
			{
				WildNode.gameObject.SetActive(false);
				ScatterNode.gameObject.SetActive(false);
			}
			break;
		}
	}
	
	public void SetSlotController(SlotController slot)
	{
		slotController = slot;
	}
	
	public void SetSymbol(int id = int.MaxValue)
	{
		SlotMachineManager sm = Main.GetInstance().slotManager;
		if (sm == null)
		{
			Debug.LogError("ERROR!!!");
		}
		
		// 심볼 ID를 지정해 주면 그것으로 바꾼다.
		// 이 함수는 joker 때문에 존재함.
		if (id == int.MaxValue)
		{
			// 심볼 id를 랜덤으로 지정해준다.
			int rand = Random.Range(0, sm.listSymbolId.Count);
			id = Main.GetInstance().slotManager.listSymbolId[rand];
		}
		
		// 현재 심볼이 캐쉬된 심볼이 아니라면 인스턴시에이트 했던 것이므로 파괴함
		if (symbols.ContainsValue(currentSymbol) == false)
		{
			Object.DestroyObject(currentSymbol);
		}
		
		// 심볼을 캐쉬에서 찾아봄
		if (symbols.ContainsKey(id))
		{
			// 고유심볼 파괴 - 재사용
			if (currentSymbol != null)
			{
				currentSymbol.SetActive(false);
			}
			currentSymbol = symbols[id];
			currentSymbol.SetActive(true);
		}
		// 캐쉬하지 않은 일반심볼. 즉 joker나 빈 심볼은 에셋을 나중에 임의로 인스턴시에이트 해서 적용하는 방식이다.
		else
		{
			string str = "symbol_" + id.ToString("000");
			GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/Symbol/" + str, str, "InGame_Common");
			GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : null;
			if (go != null)
			{
				// UI는 월드 포지션을 사용 안하고 로컬 포지션으로 세팅함.
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				StopAnimation(go);
				
				if (currentSymbol != null)
				{
					currentSymbol.SetActive(false);
				}
				currentSymbol = go;
				currentSymbol.SetActive(true);
			}
		}
		
		currentSymbolID = id;
	}
	
	public void StartAnimation()
	{
		Animation anim = currentSymbol.GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
	}
	
	public void StopAnimation()
	{
		Animation anim = currentSymbol.GetComponent<Animation>();
		if (anim != null)
		{
			anim[anim.clip.name].normalizedTime = 1f;
			anim.Sample();
			anim.Stop();
		}
		
		currentSymbol.transform.localPosition = Vector3.zero;
		currentSymbol.transform.localScale = Vector3.one;
		}

	public void StopAnimation(GameObject obj)
	{
		Animation anim = obj.GetComponent<Animation>();
		if (anim != null)
		{
			anim[anim.clip.name].normalizedTime = 1f;
			anim.Sample();
			anim.Stop();
		}

		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}

	public int GetSymbolId()
	{
		return currentSymbolID;
	}
}
