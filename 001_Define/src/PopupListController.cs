using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Define;
using UIRule = Define.UIRule;
public class PopupListController : MonoBehaviour
{
	UISprite background;
	Vector2 totalSize;
	public UIRule.INGAME_BUTTON_TYPE uiType;
	UISprite defitem;
	public GameObject popupListItem;
	public float padding = 2.0f;
	public int itemCount = 9;
	float defaultItemPadding;
	bool isShowList = false;
	int bgDefaultHeight;
	int bgMaxHeight;
	Transform popupRoot;
	Transform popupItemRoot;
	UILabel btnName;
	UILabel btnLabel;
	UISprite spIcon;
	Color originalColor;
	Dictionary<int, PopupItem> dicPopupItems = new Dictionary<int, PopupItem>();
	
	float itemTopPadding = 30.0f;
	public float tweenScaleTime = 0.5f;

	Color selectColor = Color.white;
	#if !BLADE_PUZZAH
	void Start()
	{
		Main.WaitAttach(this, Init);
	}
	void Init()
	{
		Transform t = null;
		t = transform.Find("PopupList/Background");
		background = t.GetComponent<UISprite>();
		bgDefaultHeight = (int)background.localSize.y;

		if (popupListItem == null)
			Debug.LogError("Need PopupList Item : " + name);
		t = popupListItem.transform.Find("Select");
		defitem = t.GetComponent<UISprite>();
		popupRoot = transform.Find("PopupList");

		popupRoot.gameObject.SetActive(false);

		t = transform.Find("Background");
		Transform l = t.Find("Label");
		btnLabel = l.GetComponent<UILabel>();

		Transform n = t.Find("Name");
		btnName = n.GetComponent<UILabel>();

		Transform i = t.Find("Sprite");
		if(i != null)
		{
			spIcon = i.GetComponent<UISprite>();
		}

		originalColor = btnName.color;

		SetData();
	}
	void SetData()
	{
		switch(uiType)
		{
		case UIRule.INGAME_BUTTON_TYPE.LINE:
			if(CheckNineLine())
			{
				SetItemList(GetLineList(), ClickItem);
			}
			else
			{
				SetDisableBtn();
			}

			break;
		case UIRule.INGAME_BUTTON_TYPE.BET:
			SetItemList(GetBetList(), ClickItem);
			break;
		}
	}

	public void ResetValues()
	{
		if(uiType == UIRule.INGAME_BUTTON_TYPE.BET)
		{
			ResetItemValues(GetBetList());
		}

		SetValue(uiType == UIRule.INGAME_BUTTON_TYPE.BET ? Main.GetInstance().slotManager.GetBetNum() : Main.GetInstance().slotManager.GetLineCount());
	}

	void SetDisableBtn()
	{
		UIButtonAdapter btn = GetComponent<UIButtonAdapter>();
		btn.SetEnableBtn(false);
		DB_Slot currentData = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);
		btnLabel.text = currentData.max_line.ToString();
		popupListItem.SetActive(false);
	}
	bool CheckNineLine()
	{
		DB_Slot currentData = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);
		if(currentData.line_type == 1)
			return true;
		return false;
	}


	List<PopupItem> GetLineList()
	{
		List<PopupItem> line = new List<PopupItem>();
		for(int i = itemCount; i > 0; i--)
		{
			PopupItem item = new PopupItem();
			item.id = i;
			item.labelText = i.ToString();
			line.Add(item);
		}

		return line;
	}

	List<PopupItem> GetBetList()
	{
		List<PopupItem> line = new List<PopupItem>();
		int listCount = Main.GetInstance().slotManager.maxBetTime;
		int bet =  Main.GetInstance().slotManager.GetDefaultBetWithEvent();
		for(int i = listCount; i > 0; i--)
		{
			PopupItem item = new PopupItem();
			item.id = i;
			long mul = (long)bet * i;
			item.labelText = UIRule.TransValueToString.ToMoney(mul);
			line.Add(item);
		}
		return line;
	}

	void UpdateBetList()
	{
		int vip = Main.GetInstance().gameManager.UserMgr.Get().vip;
		int limit = Mathf.Max(5, ISingleton<DBManager>.Inst.GetTable("vip_tier").Get<int>(vip+1, "bet_limit"));
	
		for(int i = 0; i <= 9; i++) {
			if(i + 1 <= limit) {
				transform.Find(string.Format("PopupList/Items/item{0}/Label", 10 - i)).gameObject.GetComponent<UILabel>().color = Util.Color(255, 255, 255, 255);
			} else {
				transform.Find(string.Format("PopupList/Items/item{0}/Label", 10 - i)).gameObject.GetComponent<UILabel>().color = Util.Color(255, 255, 255, 100);
			}
		}
	}

	public void ToggleClick()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if(toggle.value == isShowList)
			return;

		ChangeColor(toggle.value);

		if(toggle.value == true)
		{
			if(Main.Inst.slotManager.IsFreeSpin() == false)
			{
				if(Main.Inst.slotManager.IsAuto())
				{
					Main.GetInstance().slotManager.SetAuto(false);
				}
			}

			StartCoroutine(Show());

			Main.GetInstance().uiManager.ReleasePopupMenus(gameObject);
		}
		else
		{
			StartCoroutine(Hide());
		}
	}
	void ChangeColor(bool p)
	{
		if(p)
		{
			btnName.color = selectColor;
			btnLabel.color = selectColor;

			if(spIcon != null)
			{
				spIcon.color = selectColor;
			}
		}
		else
		{
			btnName.color = originalColor;
			btnLabel.color = originalColor;

			if(spIcon != null)
			{
				spIcon.color = originalColor;
			}
		}
	}

	public void ClickButton()
	{
		Main.GetInstance().slotManager.SetAuto(false);
		if(!isShowList)
		{
			StartCoroutine(Show());
			Main.GetInstance().uiManager.ReleasePopupMenus(gameObject);
		}
	}
	


	public void ClickItem(string key)
	{
		Debug.Log(key);
		switch(uiType)
		{
		case UIRule.INGAME_BUTTON_TYPE.LINE:
			Main.GetInstance().slotManager.SetLineNum(int.Parse(key));
			break;
		case UIRule.INGAME_BUTTON_TYPE.BET:
			Main.GetInstance().slotManager.SetBetNum(int.Parse(key));
			break;
		}

		UIToggle toggle = GetComponent<UIToggle>();

		toggle.value = false;
	}

	public void ResetItemValues(List<PopupItem> listValue)
	{
		if(listValue.Count != dicPopupItems.Count)
			return;

		int listCount = listValue.Count;

		for(int i = 0; i < listCount; i++)
			{
			if(dicPopupItems.ContainsKey(listValue[i].id))
				{
				dicPopupItems[listValue[i].id].itemLabel.text = dicPopupItems[listValue[i].id].labelText =listValue[i].labelText;
				}

			}
		}
	

	public void SetItemList(List<PopupItem> listValue, DG_ON_TOUCH_LIST func)
	{
		if(dicPopupItems == null)
			dicPopupItems = new Dictionary<int, PopupItem>();

		dicPopupItems.Clear();


		popupItemRoot = popupRoot.Find("Items");
		popupItemRoot.parent = popupRoot;
		popupItemRoot.localPosition = Vector3.zero;
		popupItemRoot.localScale = Vector3.one;
		popupItemRoot.name = "Items";

		defaultItemPadding = 0.0f;

		for(int i = 0; i < listValue.Count; i++)
		{
			GameObject tempItem = GameObject.Instantiate(popupListItem) as GameObject;
			tempItem.name = "item" + (i + 1).ToString();
			tempItem.transform.parent = popupItemRoot;
			tempItem.transform.localScale = Vector3.one;

			tempItem.transform.localPosition = new Vector3(defitem.transform.localPosition.x,
			                                               defaultItemPadding + padding + (defitem.localSize.y * 0.5f + (defitem.localSize.y + padding) * i) , defitem.transform.localPosition.z);
		

			ColliderCheckerForNGUI temp = tempItem.GetComponent<ColliderCheckerForNGUI>();

			temp.SetKey(listValue[i].id.ToString());
			temp.FuncOnTouchList = func;

			Transform t1 = tempItem.transform.Find("Select");
			t1.gameObject.SetActive(false);


			Transform l = tempItem.transform.Find("Label");
			listValue[i].itemLabel = l.GetComponent<UILabel>();
			listValue[i].itemLabel.text = listValue[i].labelText;
			listValue[i].select = tempItem.transform.Find("Select").gameObject;
			listValue[i].originalColor = listValue[i].itemLabel.color;

			Transform n = tempItem.transform.Find("Name");
			if(n != null)
			{
				listValue[i].itemName = n.GetComponent<UILabel>();
			}

			Transform s =tempItem.transform.Find("Sprite");
			if(s != null)
			{
				listValue[i].spIcon = s.GetComponent<UISprite>();
			}

			tempItem.SetActive(true);

			listValue[i].target = tempItem;
			dicPopupItems.Add(listValue[i].id, listValue[i]);
		}

		bgMaxHeight = (int)(defaultItemPadding * 2.0f + itemTopPadding + padding + (defitem.localSize.y + padding) * listValue.Count);
		UISprite sprt = popupItemRoot.GetComponent<UISprite>();
		sprt.color = new Color(1,1,1,0);
		defitem.gameObject.SetActive(false);
		if(uiType == UIRule.INGAME_BUTTON_TYPE.BET)
		{
			SetValue(Main.GetInstance().slotManager.GetBetNum());
		}
		else
		{
			SetValue(Main.GetInstance().slotManager.GetLineCount());
		}
		popupListItem.gameObject.SetActive(false);
	}



	public void Close()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		toggle.Set(false);
		ToggleClick();
	}



	IEnumerator Show()
	{

		isShowList = true;

		popupRoot.gameObject.SetActive(true);

		TweenHeight.Begin(background, tweenScaleTime, bgMaxHeight);
		popupItemRoot.gameObject.SetActive(true);
		yield return new WaitForSeconds(tweenScaleTime);
		TweenAlpha.Begin(popupItemRoot.gameObject, 0.1f, 1.0f);
	}


	IEnumerator Hide()
	{

		TweenAlpha.Begin(popupItemRoot.gameObject, 0.1f, 0.0f);
		yield return new WaitForSeconds(0.1f);
		popupItemRoot.gameObject.SetActive(false);

		TweenHeight.Begin(background, tweenScaleTime, bgDefaultHeight);
		yield return new WaitForSeconds(tweenScaleTime);

		popupRoot.gameObject.SetActive(false);

		isShowList = false;

	}

	public void SetValue(int value)
	{
		if(!dicPopupItems.ContainsKey(value))
			return;

		string label = dicPopupItems[value].labelText;
		btnLabel.text =label;
		SetSelect(value);
	}


	void SetSelect(int val)
	{
		foreach(KeyValuePair<int,PopupItem> item in dicPopupItems)
		{
			if(item.Key == val)
			{
				item.Value.select.SetActive(true);

				item.Value.itemLabel.color = selectColor;

				if(item.Value.itemName !=null)
					item.Value.itemName.color = selectColor;

				if(item.Value.spIcon !=null)
					item.Value.spIcon.color = selectColor;
			}
			else
			{
				item.Value.select.SetActive(false);


				item.Value.itemLabel.color = item.Value.originalColor;

				if(item.Value.itemName !=null)
					item.Value.itemName.color = item.Value.originalColor;
				
				if(item.Value.spIcon !=null)
					item.Value.spIcon.color = item.Value.originalColor;


			}
		}
	}
	#endif
	public class PopupItem
	{
		public int id;
		public string labelText;
		public GameObject target;
		public GameObject select;

		public UILabel itemName;
		public UILabel itemLabel;
		public UISprite spIcon;
		public Color originalColor;
		public Color selectColor = Color.white;

	}

}
