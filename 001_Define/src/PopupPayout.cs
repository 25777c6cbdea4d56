/*
 * Builds and drives the payout popup for the slot machine the game manager currently has selected.
 * On first start, Init reads that machine's slot row and symbol rows from the DB tables. It
 * removes the event and wild pages from the grid when the row does not enable them, then fills the
 * remaining pages and creates one page dot per page. The grid's center-on-child callback tells the
 * popup which page is showing, and the arrow buttons scroll the panel by one view width. The
 * window's TweenScale drives both opening and closing, and bClose tells OnClose which direction
 * just finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupPayout : MonoBehaviour 
{
	int slotId;

	EventDelegate delegateItem;

	bool bClose;

	UIScrollView ScrollView;

	Vector2 scrollViewSize;

	UIGrid grid;

	int totalPage;
  	
  	int currentPage;

  	List<UISprite> uiPageDots;

  	UIButton leftBtn;

  	UIButton rightBtn;

  	UISprite spPayLine;

  	UILabel lbTitle;

  	Transform _transform;

  	GameObject goJackpotLabel;

	void Awake()
	{
		_transform = transform;
	}

	void Start() 
	{
		slotId = Main.Inst.gameManager.currentSlotID;

		// OnClose is attached to the tween's onFinished, so it runs after both the opening and
		// closing animations; bClose decides whether it hides the popup.
		delegateItem = new EventDelegate(this, "OnClose");
		
		var window = _transform.Find ("Window").gameObject.GetComponent<TweenScale>();
		window.onFinished.Add (delegateItem);

		uiPageDots = new List<UISprite>();
		
		Init();

		BackButtonController.Inst.Register(this, OnClick_Exit, onFirst: true);
	}

	void Init()
	{
		// With no valid slot id, no page is built and grid stays null, which OPEN checks before
		// repositioning.
		if (slotId < 1)
		{
			return;
		}

		ScrollView = _transform.Find ("Window/Scroll View").GetComponent<UIScrollView>();
		if(ScrollView == null)
		{
			Debug.LogError("Can't found scroll view : " + name);
		}
		scrollViewSize = ScrollView.gameObject.GetComponent<UIPanel>().GetViewSize();		

		grid = _transform.Find ("Window/Scroll View/UIGrid").GetComponent<UIGrid>();
		grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnCenterCallback;	

		lbTitle = _transform.Find ("Window/Title/Label").GetComponent<UILabel>();
		
		var slotTable = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(slotId);

		// Only event_type 1 keeps the Event page. It is removed from the grid rather than just
		// hidden so that child indices in OnCenterCallback still match page numbers.
		if (slotTable.event_type != 1)
		{
			var trans = _transform.Find ("Window/Scroll View/UIGrid/Event");
			trans.gameObject.SetActive(false);
			grid.RemoveChild(trans);
		}

		// The Wild page stays only for wild_type 2 or 3.
		if (slotTable.wild_type != 2 && slotTable.wild_type != 3)
		{
			var trans = _transform.Find ("Window/Scroll View/UIGrid/Wild");
			trans.gameObject.SetActive(false);
			grid.RemoveChild(trans);
		}

		grid.Reposition();

		// The page count must match the grid pages kept above: one page each for event_type 1 and
		// wild_type 2 or 3, on top of the two fixed pages.
		SetBottom(slotTable.event_type == 1 ? true : false, 
					(slotTable.wild_type != 2 && slotTable.wild_type != 3) ? false : true);
		

		var symbolDatList = ISingleton<DBManager>.Inst.GetTable("symbol").MappingArray<DB_SymbolTable>();		

		var symbolList = new List<DB_SymbolTable>();

		string scatter_img = string.Empty;
		string wild3x_img = string.Empty;
		int scatter_id = -1;
		int wild3x_id = -1;

		// Collects every symbol in the slot's symbol_group. If several rows match, the last type-2
		// row wins as the scatter and the last type-6 row wins as the wild. The type-6 match
		// counts only when wild_type is above 1.
		foreach (var symbolData in symbolDatList)
		{
			if(symbolData.symbol_group == slotTable.symbol_group)
			{
				if(symbolData.symbol_type == 2)
				{
					scatter_img = symbolData.resource;
					scatter_id = symbolData.id;
				}

				if(slotTable.wild_type > 1 && symbolData.symbol_type == 6)
				{
					wild3x_img = symbolData.resource;
					wild3x_id = symbolData.id;
				}

				symbolList.Add(symbolData);
			}
		}

		Debug.Log(symbolList);					

		if (slotTable.event_type == 1)
		{
			SetEventPage(scatter_img, scatter_id, slotTable.symbol_group);
		}

		// The wild page is filled whenever a type-6 symbol was found.
		if (!string.IsNullOrEmpty(wild3x_img))
		{		
			SetWild3Page(wild3x_img, wild3x_id, slotTable.symbol_group);			
		}

		spPayLine = grid.transform.Find("Payline/PaylinePage/Sprite").GetComponent<UISprite>();
		// Any other line_type leaves the sprite unchanged.
		switch (slotTable.line_type)
		{
		case 1:
			spPayLine.spriteName = "payline_9_img";
			break;
		case 2:
			spPayLine.spriteName = "payline_25_img";
			break;
		case 3:
			spPayLine.spriteName = "payline_40_img";
			break;
		}

		goJackpotLabel = grid.transform.Find("Payout/PayoutPage/Bg/JackpotLabel").gameObject;

		// event_type 2 hides the jackpot label on the payout page.
		if (slotTable.event_type == 2)
		{
			goJackpotLabel.SetActive(false);
		}

		SetPayoutData(slotTable.payout_id, symbolList, string.IsNullOrEmpty(wild3x_img) ? false : true);
	}

	/// <summary>
	/// Runs when UICenterOnChild snaps to a child. The child's position in the grid becomes the
	/// page index, and its LanguageAttacher key sets the title.
	/// </summary>
	public void OnCenterCallback(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		var children = grid.GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			if(children[i].gameObject == obj)
			{
				var la = obj.GetComponent<LanguageAttacher>();
				lbTitle.text = ISingleton<LanguageTable>.Inst.Get(la.keyName);
				
				SetPage(i);
				return;
			}
		}
	}

	void SetBottom(bool scatter, bool wild3x)
	{
		// Two pages always exist; each optional page adds one. For example, scatter and wild both
		// on gives 4.
		totalPage = 2;

		if(scatter)
		{
			totalPage ++;
		}

		if(wild3x)
		{
			totalPage ++;
		}

		leftBtn = _transform.Find ("Window/Page/LeftBtn").GetComponent<UIButton>();
		leftBtn.onClick.Add (new EventDelegate (this, "OnClick_MoveLeft"));
		
		rightBtn = _transform.Find ("Window/Page/RightBtn").GetComponent<UIButton>();
		rightBtn.onClick.Add (new EventDelegate (this, "OnClick_MoveRight"));
		
		SetPageBtn();
		SetPage(0);
	}

	/// <summary>
	/// Spacing between page dots in local units.
	/// </summary>
	float pageDotDist = 40f;
	void SetPageBtn()
	{
		var trans = _transform.Find ("Window/Page/page1");
		
		// Centers the dot row on the template. For 4 pages, deltaX = 40 * 3 * -0.5 = -60, so the
		// dots sit at -60, -20, 20 and 60.
		var deltaX = pageDotDist * ((float)((totalPage) - 1)) * -0.5f;	

		for (int i = 0 ; i < totalPage; i++)
		{	
			var copy = GameObject.Instantiate(trans.gameObject) as GameObject;
			copy.transform.parent = trans.parent;
			copy.transform.localPosition = new Vector3((float) (deltaX + i * pageDotDist), 0f, 0f);
			copy.transform.localScale = Vector3.one;
			
			var uisp = copy.GetComponent<UISprite>();
			
			uiPageDots.Add(uisp);
		}
		
		// The template is hidden so only the clones show; the clones' list order is the page order
		// used by SetPage.
		trans.gameObject.SetActive(false);		
	}

	void SetPage(int page)
	{
		currentPage = page;

		// Both arrows are shown first, then hidden at the ends. With one page, both stay hidden.
		rightBtn.gameObject.SetActive(true);
		leftBtn.gameObject.SetActive(true);

		if (currentPage == totalPage-1)
		{
			rightBtn.gameObject.SetActive(false);
		}

		if (currentPage == 0)
		{
			leftBtn.gameObject.SetActive(false);
		}

		for (int i = 0; i < uiPageDots.Count; i++)
		{
			if(i == currentPage)
			{
				uiPageDots[i].color = Define.UIRule.ColorUtil.PageDotOn;
			}
			else
			{
				uiPageDots[i].color = Define.UIRule.ColorUtil.PageDotOff;
			}
		}
	}

	void SetWild3Page(string resource, int symbol_id , int symbol_group)
	{
		resource = "icon_" + resource;
		var wild3xPage = grid.transform.Find("Wild/EventPage");		
		var icon = wild3xPage.Find ("EventIcon").GetComponent<UITexture>();
		// For symbol_group 3, "{0:00}" yields the path segment "InGame_Slot03".
		icon.mainTexture = AssetBundleManager.getAsset<Texture2D>(string.Format("AssetBundles/InGame_Slot{0:00}/AllSymbols/{1}",symbol_group, resource ), resource, "InGame_Slot");
		
		var labelCont1 = wild3xPage.Find ("LabelContent1").GetComponent<UILabel>();						

		labelCont1.text = ISingleton<LanguageTable>.Inst.Get("payout:wild_desc_" + symbol_id);

		var labelCont2 = wild3xPage.Find ("LabelContent2").GetComponent<UILabel>();				
		
		labelCont2.text = ISingleton<LanguageTable>.Inst.Get("payout:wild_supple_" + symbol_id);		
	}

	void SetEventPage(string resource, int symbol_id, int symbol_group)
	{
		resource = "icon_" + resource;

		var eventPage = grid.transform.Find("Event/EventPage");

		var icon = eventPage.Find ("EventIcon").GetComponent<UITexture>();		
		icon.mainTexture = AssetBundleManager.getAsset<Texture2D>(string.Format("AssetBundles/InGame_Slot{0:00}/AllSymbols/{1}", symbol_group, resource ), resource, "InGame_Slot");			

		var labelCont1 = eventPage.Find ("LabelContent1").GetComponent<UILabel>();				

		var labelCont2 = eventPage.Find ("LabelContent2").GetComponent<UILabel>();

		var desc01 = ISingleton<LanguageTable>.Inst.Get("payout:scatter_desc_" + symbol_id);
		var desc02 = ISingleton<LanguageTable>.Inst.Get("payout:scatter_supple_" + symbol_id);		
		
		labelCont1.text = desc01;
		labelCont2.text = desc02;
	}

	/// <summary>
	/// Type-3 symbols fill slot Symbol00, and type-1 symbols fill "Symbol" plus their two-digit
	/// symbol_num; for example, 7 becomes Symbol07. All other types are skipped.
	/// </summary>
	void SetPayoutData(string payoutId, List<DB_SymbolTable> symbols, bool is1x3Wild) 
	{
		Transform trans = grid.transform.Find("Payout/PayoutPage/Bg");
		
		var n = symbols.Count;
		var symbolNum = 0;

		// When a 1x3 wild exists, the Symbol00 slot is hidden.
		if (is1x3Wild)
		{
			trans.Find("Symbol00").gameObject.SetActive(false);
		}

		for (int i = 0; i < n; i++)
		{
			if(symbols[i].symbol_type == 3)
			{
				symbolNum = 0;
			}
			else if(symbols[i].symbol_type == 1)
			{
				symbolNum = symbols[i].symbol_num;
			}
			else
			{
				continue;
			}

			var t = trans.Find("Symbol" + symbolNum.ToString("00"));
			SetSymbolData(payoutId, t, symbols[i]);
		}
	}

	DB_SymbolTable GetSymbolData(List<DB_SymbolTable> symbols, int i)
	{
		foreach (var item in symbols)
		{
			if(item.symbol_num == i)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Overwritten on each SetSymbolData call, depending on how many payout rows the symbol has.
	/// </summary>
	float payoutDist = 30f;
	void SetSymbolData(string payoutId, Transform symbol, DB_SymbolTable data) 
	{		
		Debug.LogWarning(string.Format("{0} {1}", data.resource, data.symbol_group));
		string icon = "icon_" + data.resource;
		UITexture tex = symbol.Find("Sprite").GetComponent<UITexture>();
		tex.mainTexture = AssetBundleManager.getAsset<Texture2D>(string.Format("AssetBundles/InGame_Slot{0:00}/AllSymbols/{1}",data.symbol_group, icon ), icon, "InGame_Slot");		

		// Types 3 and 6 show only their icon and get no payout rows.
		if (data.symbol_type == 3 || data.symbol_type == 6)
		{
			return;
		}		

		// payoutId names a DB table. Only rows whose symbol_id equals this symbol's id are listed,
		// in table order.
		DB_PayoutTable[] payoutTable = ISingleton<DBManager>.Inst.GetTable(payoutId).MappingArray<DB_PayoutTable>();
		List<DB_PayoutTable> clientTable = new List<DB_PayoutTable>();
		foreach(DB_PayoutTable d in payoutTable)
		{
			if(d.symbol_id == data.id)
			{
				clientTable.Add(d);
			}
		}		

		var obj = symbol.Find("Sprite/Label").gameObject;
		var n = clientTable.Count;

		if (n < 3)
		{
			payoutDist = 30f;
		}
		else
		{
			payoutDist = 40f;
		}
		
		// Centers the rows vertically around the template. With n = 3, the spacing is 40 and
		// deltaY = 40, giving y = 40, 0 and -40. With n = 2, the spacing is 30, giving 15 and -15.
		var deltaY = payoutDist * ((float)(n - 1)) * 0.5f;
		
		for (int i = 0; i < n; i++)
		{	
			// Each row clones the template label: the clone shows match_num, and its child label
			// shows score.
			var copy = GameObject.Instantiate(obj) as GameObject;
			copy.SetActive(true);
			copy.transform.parent = obj.transform.parent;
			copy.transform.localScale = Vector3.one;
			copy.transform.localPosition = new Vector3(obj.transform.localPosition.x, (float) (deltaY - i * payoutDist), 0f);
			
			var lb = copy.GetComponent<UILabel>();
			lb.text = clientTable[i].match_num.ToString();
			
			var lability = copy.transform.Find("Label").GetComponent<UILabel>();
			lability.text = clientTable[i].score.ToString();
		}
		
		// The template is hidden after cloning, so a symbol with no payout rows shows no labels.
		obj.SetActive(false);
	}

	/// <summary>
	/// Only starts the reverse tween; OnClose does the hiding when the tween finishes.
	/// </summary>
	public void OnClick_Exit()
	{
		bClose = true;

		TweenScale window = _transform.Find ("Window").gameObject.GetComponent<TweenScale>();
		window.PlayReverse();
	}
	
	public void OnClose()
	{
		if(bClose)
		{
			BackButtonController.Inst.Unregister(this);
			this.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Reopens an already-built popup. It replays the opening tween and registers the back button
	/// again, since OnClose unregistered it. currentPage is reset without updating the arrows or
	/// dots.
	/// </summary>
	public void OPEN()
	{
		bClose = false;
		this.gameObject.SetActive (true);
		TweenScale window = _transform.Find ("Window").gameObject.GetComponent<TweenScale>();
		window.PlayForward();

		if(grid != null)
		{
			grid.Reposition();
			currentPage = 0;
		}

		BackButtonController.Inst.Register(this, OnClick_Exit, onFirst: true);
	}

	/// <summary>
	/// Moving the panel by +width shows the previous page. After 0.1 s, Recenter snaps to the
	/// nearest child, which fires OnCenterCallback and updates currentPage, the dots and the title.
	/// </summary>
	public void OnClick_MoveLeft()
	{
		Vector3 vec = ScrollView.gameObject.transform.localPosition + new Vector3(scrollViewSize.x, 0f, 0f);		
		SpringPanel.Begin(ScrollView.gameObject, vec, 8f);

		Util.DelayAction(this, 0.1f, () => { ScrollView.centerOnChild.Recenter(); });
	}

	/// <summary>
	/// Mirror of OnClick_MoveLeft: moving the panel by -width shows the next page.
	/// </summary>
	public void OnClick_MoveRight()
	{
		Vector3 vec = ScrollView.gameObject.transform.localPosition - new Vector3(scrollViewSize.x, 0f, 0f);		
		SpringPanel.Begin(ScrollView.gameObject, vec, 8f);

		Util.DelayAction(this, 0.1f, () => { ScrollView.centerOnChild.Recenter(); });
	}	

}
