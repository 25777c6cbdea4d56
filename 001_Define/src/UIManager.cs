/*
 * Drives the in-game slot screen's NGUI layer under the scene object "UI Root". The constructor
 * finds that root and makes a background touch close the popup menus. It indexes the enabled
 * button adapters by id, caches the chip and bet labels, wires both store buttons to one handler
 * and registers five other-player slots. Later calls read the bet, line count and win from
 * Main.Inst.slotManager to redraw the bottom window. Like and gift animations turn character ids
 * into item-icon transforms through GetTransformFromID, which checks the local player first and
 * then OthersMgr seat lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
	/// <summary>
	/// Filled once in the constructor. It holds only adapters whose component was enabled at that
	/// moment, keyed by the adapter's own id.
	/// </summary>
	Dictionary<Define.UIRule.INGAME_BUTTON_TYPE, UIButtonAdapter> dicButtons;
	GameObject uiRoot;
	GameObject uiMainGame;
	IngameEventTypeController uiEventRibbon;
	UILabel chipLabel = null;
	UILabel totalbetLabel = null;
	UILabel DescBetLabel = null;
	/// <summary>
	/// Keys are seat indices 0 to 4, assigned by InitOthers in the order Player1 to Player5.
	/// </summary>
	Dictionary<int, OtherPlayer> dicOthers = null; 
	AutoButtonController autoButton = null;
	ColliderCheckerForNGUI collider;
	
	private SocialBarController socialBar;

	private PopupPayout payout;

	private Transform myItemTransform;
	private Transform giftItemPanel;
	
	GameObject [] popupMenus;
	int nPopupOpen;

	/// <summary>
	/// The value last written to the chip label, after any social-mode deduction.
	/// </summary>
	long showChip;
	PopupGiftShop popupGiftShop;
	
	
	
	public UIManager()
	{
		dicButtons = new Dictionary<Define.UIRule.INGAME_BUTTON_TYPE, UIButtonAdapter>();
		
		// The constructor needs an active object named "UI Root" carrying a
		// ColliderCheckerForNGUI. Otherwise the next line throws.
		uiRoot = GameObject.Find("UI Root");
		collider = uiRoot.GetComponent<ColliderCheckerForNGUI>();
		collider.FuncOnTouch = OnTouchBackground;
		
		// Passing true also finds adapters on inactive objects, so hidden popups are registered.
		// Disabled components are still skipped below.
		UIButtonAdapter[] adapters = uiRoot.transform.GetComponentsInChildren<UIButtonAdapter>(true);
		foreach( UIButtonAdapter adapter in adapters) 
		{
			if( adapter.enabled == false)
				continue;
			// Dictionary.Add throws if two enabled adapters share an id, which would abort
			// construction.
			dicButtons.Add( adapter.id, adapter);
		}
		
		uiMainGame = uiRoot.transform.Find("MainGame").gameObject;
		giftItemPanel = uiRoot.transform.Find("GiftItemPanel");

		myItemTransform = uiMainGame.transform.Find("Player/User/Item/ItemIcon");
		
		Transform chipTrans = uiMainGame.transform.Find("Player/Chip/ChipValue");
		Transform totalbetTrans = uiMainGame.transform.Find("Player/TotalBet/TotalBetValue");
		// The chip and total-bet labels are optional and stay null when their paths are absent.
		// The description label on the next line is required.
		if (chipTrans != null) chipLabel = chipTrans.GetComponent<UILabel>();
		if (totalbetTrans != null) totalbetLabel = totalbetTrans.GetComponent<UILabel>();
		DescBetLabel = uiMainGame.transform.Find("Player/TotalBet/Label").GetComponent<UILabel>();
		Transform autoTrans = uiMainGame.transform.Find("Player/AutoButton");
		if( autoTrans != null)
			autoButton = autoTrans.GetComponent<AutoButtonController>();
		
		UIButton chipButton = uiMainGame.transform.Find("Player/Chip/StoreButton/ChipButton").GetComponent<UIButton>();
		UIButton eventButton = uiMainGame.transform.Find("Player/Chip/StoreButton/EventButton").GetComponent<UIButton>();
		
		// Both the chip and event store buttons open the same store popup through OnPopup.
		UIEventListener listeners = UIEventListener.Get(chipButton.gameObject);
		listeners.onClick = OnPopup;
		listeners = UIEventListener.Get(eventButton.gameObject);
		listeners.onClick = OnPopup;
		
		socialBar = uiMainGame.transform.Find("TopIcons/SocialProgress").GetComponent<SocialBarController>();

		payout = uiMainGame.transform.Find("PopupPayout").GetComponent<PopupPayout>();
		
		// Win Title
		winTitle = uiRoot.transform.Find("WinTitle").GetComponent<WinTitleController>();
		
		// The dictionary must exist before InitOthers adds the seats to it.
		dicOthers = new Dictionary<int, OtherPlayer>();
		InitOthers();
	}

	public void SetGiftShop(PopupGiftShop giftShop)
	{
		popupGiftShop = giftShop;
	}

	public void GiftShopClose()
	{
		if(popupGiftShop != null)
			popupGiftShop.OnClick_Exit();
	}

	public void ResetBetLists()
	{
		if (dicButtons.ContainsKey(Define.UIRule.INGAME_BUTTON_TYPE.BET))
		{
			PopupListController popuList = dicButtons[Define.UIRule.INGAME_BUTTON_TYPE.BET].GetComponent<PopupListController>();
			if (popuList != null)
				popuList.ResetValues();
		}
		// The bet list is always reset, but the totals are redrawn only while the slot is READY,
		// so a spin in progress keeps its ROLLING or RESULT text.
		if (Main.Inst.slotManager.slotState == Define.GameRule.SLOT_STATE.READY) {
			SetTotalBet (Main.GetInstance().slotManager.GetBetValue() * Main.GetInstance().slotManager.GetLineCount ());
		}
	}

	public GameObject GetUIRoot()
	{
		return uiRoot;
	}
	
	private void OnPopup(GameObject obj)
	{
		// Returns when the "store" lock with a 1-second argument is not granted, so the loading
		// attach and the store request are skipped.
		if(!Helper.LockExecute.LOCK("store", 1f)) return;
		Helper.LoadingAttacher.ATTACH(null);
		
		// Auto play is switched off before the store opens, except during free spins, where the
		// auto flag is left alone.
		if( !Main.Inst.slotManager.IsFreeSpin() && Main.Inst.slotManager.IsAuto() == true)
			Main.Inst.slotManager.SetAuto(false);
		
		Main.Inst.storeManager.SetPopupStore(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, true, Define.UIRule.STORE_TYPE.NONE);
		NetSender.Inst.Request_StoreList();
	}

	public void InitOthers()
	{
		Transform obj = uiMainGame.transform.Find("OtherPlayers");

		// Seats map as Player1 to id 0 through Player5 to id 4. The first missing seat stops the
		// loop, so later seats are never registered. Running this twice throws on Add because the
		// ids are already present.
		for (int i = 0; i < 5; ++i)
		{
			Transform otherTrans = obj.Find("Player" + (i + 1));
			if (otherTrans == null)
			{
				Debug.LogError("Can't found Player : " + (i + 1));
				return;
			}

			OtherPlayer otherUI = otherTrans.GetComponent<OtherPlayer>();
			if(otherUI != null)
			{
				otherUI.Init();

				otherUI.SetId(i);
				dicOthers.Add(i, otherUI);

				Define.InfoRule.UserProfile profile = Main.Inst.gameManager.OthersMgr.GetUserInfo(i);

				if(profile != null)
				{
					int vip = profile.vip;
					// A vipExperienceLevel of 99 overrides the displayed VIP level. For example,
					// profile.vip 2 with level 99 shows as VIP 5.
					if (profile.vipExperienceLevel == 99)
						vip = 5;
					otherUI.SetPlayerData(profile.level, vip, profile.name, profile.photo);	
				}
			}
		}
	}

	public OtherPlayer GetOtherUI(int id)
	{
		OtherPlayer other;
		if (dicOthers.TryGetValue(id, out other))
			return other;
		// Unknown seat ids log an error and return null, so callers must null-check.
		Debug.LogError("Error!");
		return null;
	}
	
	/// <summary>
	/// Always redraws the READY bottom window from slotManager's current bet and line count.
	/// </summary>
	public void SetTotalBet(long value)
	{
		SetBottomWindow (Define.UIRule.BOTTOM_WINDOW.READY);
	}
	
	public void SetBottomWindow(Define.UIRule.BOTTOM_WINDOW type, int bottomLine = 0)
	{
		switch (type)
		{
			// spin 전
			case Define.UIRule.BOTTOM_WINDOW.READY:
			{
				// The total bet is bet times lines. For example, a bet of 100 on 20 lines shows
				// 2000, and the description lists 20, 100 and 2000.
				long totalBet = Main.Inst.slotManager.GetBetValue() * Main.Inst.slotManager.GetLineCount();
				
				totalbetLabel.text = Define.UIRule.TransValueToString.ToPoint(totalBet);
				DescBetLabel.text = string.Format(
					ISingleton<LanguageTable>.Inst.Get("ingame:spin_before"),
					Main.Inst.slotManager.GetLineCount(), 
					Define.UIRule.TransValueToString.ToMoney ((long)Main.Inst.slotManager.GetBetValue()),
					Define.UIRule.TransValueToString.ToMoney (totalBet));
			}
				break;
			// spin 중
			case Define.UIRule.BOTTOM_WINDOW.ROLLING:
			{
				long totalBet = Main.Inst.slotManager.GetBetValue() * Main.Inst.slotManager.GetLineCount();
				
				// During a spin the total label shows the "ingame:goodluck" text, while the
				// description keeps the pre-spin bet summary.
				totalbetLabel.text = ISingleton<LanguageTable>.Inst.Get("ingame:goodluck");
				DescBetLabel.text = string.Format(
					ISingleton<LanguageTable>.Inst.Get("ingame:spin_before"),
					Main.Inst.slotManager.GetLineCount(), 
					Define.UIRule.TransValueToString.ToMoney ((long)Main.Inst.slotManager.GetBetValue()),
					Define.UIRule.TransValueToString.ToMoney (totalBet));
			}
				break;
			// spin 결과
			case Define.UIRule.BOTTOM_WINDOW.RESULT:
			{
				long Won = Main.Inst.slotManager.Won;
				long totalBet = Main.Inst.slotManager.GetBetValue() * Main.Inst.slotManager.GetLineCount();
				
				totalbetLabel.text = Define.UIRule.TransValueToString.ToPoint(Main.Inst.slotManager.Won);
				// With bottomLine 0 only the win amount changes and the previous description
				// stays. A nonzero line shows that line's pay on a win, or restores the bet
				// summary when nothing was won.
				if (bottomLine != 0) {
					if (Won > 0) {
						DescBetLabel.text = string.Format(
							ISingleton<LanguageTable>.Inst.Get("ingame:spin_after"),
							bottomLine, 
							Main.Inst.slotManager.GetLinePay (bottomLine));
					} else {
						DescBetLabel.text = string.Format(
							ISingleton<LanguageTable>.Inst.Get("ingame:spin_before"),
							Main.Inst.slotManager.GetLineCount(), 
							Define.UIRule.TransValueToString.ToMoney ((long)Main.Inst.slotManager.GetBetValue()),
							Define.UIRule.TransValueToString.ToMoney (totalBet));
					}
				}
			}
				break;
		}
	}
	
	public void SetChip(long value)
	{
		if(chipLabel == null) return;
		
		// In social mode the social total is subtracted before display. For example, 10000 chips
		// with a social total of 1500 shows 8500, and showChip becomes 8500.
		if( socialMode == true)
			value -= Main.Inst.gameManager.GetSocialTotalValue();
		
		string chip = Define.UIRule.TransValueToString.ToMoney(value);
		chipLabel.text = chip;
		showChip = value;
	}

	bool socialMode = false;
	
	public void SetSocialMode(bool socialMode)
	{
		this.socialMode = socialMode;
	}
	
	// 사용자가 라인 변경시
	public void SetLineNum(int num)
	{
		if (dicButtons.ContainsKey(Define.UIRule.INGAME_BUTTON_TYPE.LINE))
		{
			LineButtonController lineCtrl = dicButtons[Define.UIRule.INGAME_BUTTON_TYPE.LINE].GetComponent<LineButtonController>();
			if (lineCtrl != null)
				lineCtrl.SetValue(num);
		}

		// After the line control is updated, the bottom window is redrawn with the new bet total.
		SetTotalBet (Main.GetInstance().slotManager.GetBetValue() * Main.GetInstance().slotManager.GetLineCount ()); 
	}

	public void SetBetNum(int betCount)
	{
		if (dicButtons.ContainsKey(Define.UIRule.INGAME_BUTTON_TYPE.BET))
		{
			PopupListController popuList = dicButtons[Define.UIRule.INGAME_BUTTON_TYPE.BET].GetComponent<PopupListController>();
			if (popuList != null)
				popuList.SetValue(betCount);
		}
		
		SetTotalBet (Main.GetInstance().slotManager.GetBetValue() * Main.GetInstance().slotManager.GetLineCount ()); 
	}

	public void DestroyMe()
	{
	}


	public void SetAuto(bool p)
	{
		// Ignored during free spins, so the FREESPIN state set by SetFreeSpin is not overwritten
		// by AUTO or SPIN.
		if(autoButton != null && Main.GetInstance().slotManager.IsFreeSpin() == false)
		{
			if( p == true)
			{
				autoButton.SetButton(Define.UIRule.AUTOBUTTON_STATE.AUTO);
			}else {
				autoButton.SetButton(Define.UIRule.AUTOBUTTON_STATE.SPIN);
			}
		}

	}
	
	public void ReleasePopupMenus(GameObject notThisObject = null)
	{
		foreach (UIButtonAdapter adapter in dicButtons.Values)
		{
			// Every registered adapter is closed except the one on notThisObject. With the default
			// null, all of them close.
			if (notThisObject != adapter.gameObject) adapter.OnClose();
		}		
	}
	
	public void OnTouchBackground()
	{
		ReleasePopupMenus();
	}

	public void SetFreeSpin()
	{
		if(autoButton != null)
			autoButton.SetButton(Define.UIRule.AUTOBUTTON_STATE.FREESPIN);
	}

	public void RemoveOtherUser(int id)
	{
		OtherPlayer other = GetOtherUI(id);
		if (other == null)
		{
			Debug.LogError("Can't foun other player");
			return;
		}

		other.Remove();
	}


	public void UpdateSocialPoint(int tableSocialPoint, string tableSocialChips)
	{
		socialBar.SetSocialPoint(tableSocialPoint, tableSocialChips, false);
	}

	public void PopupPayoutOpen()
	{
		if (payout != null)
			payout.OPEN();
	}

	private string oldSendCharId = string.Empty;
	private List<string> oldRecvCharIds = new List<string>();

	public void SendLike(string sendCharId, List<string> recvCharIds)
	{
		// 같은 리스트가 왔을경우 무시한다.
		if (sendCharId == oldSendCharId && recvCharIds.Count == oldRecvCharIds.Count)
		{
			int count = recvCharIds.Count;
			int sameCounter = 0;

			for (int i = 0; i < count; ++i)
			{
				if (!oldRecvCharIds.Contains(recvCharIds[i])) break;
				sameCounter++;
			}

			if (sameCounter == count) return;
		}

		Transform sender = GetTransformFromID(sendCharId);

		if (sender == null)
		{
			Debug.Log("senderTrans Id Error!");
			return;
		}

		float delay = 0f;

		foreach(string id in recvCharIds)
		{
			Transform receiver = GetTransformFromID(id);

			// Receivers without a visible seat are skipped, and the rest still animate.
			if (receiver == null)
			{
				continue;
			}

			LikeController.SendLike(sender, receiver);
			delay += 0.2f;
		}

		// The history is stored only after the sender resolved. A call that failed on the sender
		// is therefore not treated as a repeat next time.
		oldSendCharId = sendCharId;
		oldRecvCharIds = recvCharIds;
	}

	public void SendGiftItem(int itemId, string sendCharId, List<string> recvCharIds, long itemStartTime, bool resetUI = true)
	{
		Transform sender = GetTransformFromID(sendCharId);

		if (sender == null)
		{
			Debug.Log("Sender UI Error!");
			return;
		}

		int remainVisualTime = Util.GetItemRemainVisualTime(itemId, itemStartTime);
		// Gifts whose visual time has already run out are dropped with no animation and no local
		// item check.
		if (remainVisualTime <= 0) return;

		float delay = 0f;
		string myCharacterId = Main.Inst.gameManager.UserMgr.Get().characterId;

		foreach(string id in recvCharIds)
		{
			// 마이 아템일경우 UI 즉시 갱신.
			if(myCharacterId == id)
				Main.Inst.slotManager.CheckMyItem(sendCharId, resetUI);

			Transform receiver = GetTransformFromID(id);

			if (receiver == null)
			{
				continue;
			}
			
			GiftItemController.SendItem(sender, receiver, itemId, remainVisualTime, delay);
			// Only receivers that resolved get a stagger. The first flies at 0, the second at 0.2
			// and the third at 0.4 seconds.
			delay += 0.2f;
		}
	}

	public Transform GetTransformFromID(string id)
	{
		string myId = Main.Inst.gameManager.UserMgr.Get().characterId;

		OthersManager othersManager = Main.Inst.gameManager.OthersMgr;
		// The local player resolves to the cached own item icon, without any OthersMgr lookup.
		if(id == myId)
			return myItemTransform;

		int uiID = othersManager.FindUser(id);
		// A FindUser result of -1 means the id has no seat, and null is returned without logging.
		if( uiID == -1)
			return null;
		
		OtherPlayer other = GetOtherUI(uiID);
		if(other == null)
		{
			Debug.LogError("Not found otherplayer ui : " + id + " uiID : " + uiID);
			return null;
		}

		return other.GetItemTransform();
	}

	public Transform GetGiftItemPanel()
	{
		return giftItemPanel;
	}

	public void PlaySocialEffect(int count)
	{
		// When the social bar is hidden no gauge plays, and the slot is moved straight to READY if
		// a slotManager exists.
		if(socialBar.gameObject.activeSelf)
		{
			socialBar.PlayMySocialGage(count);
		}else if(Main.Inst.slotManager != null)
		{
			Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
		}
	}

	public void PlaySocialRecieve()
	{
		if (socialBar.gameObject.activeSelf)
		{
			socialBar.PlayWinSocialEvent();
		}
	}

	public bool IsPopupOpen()
	{
		// Each call looks up the UI camera again and casts up to 100 units from the current mouse
		// position.
		Camera camera = uiRoot.transform.Find("Camera").GetComponent<Camera>();
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray, 100);
		
		for (int i = 0, max = hit.Length; i < max; i++)
		{
			// Any hit other than the root's own background collider counts as an open popup.
			if (hit[i].collider.gameObject != uiRoot)
				return true;
		}
		
		return false;
	}

	public bool CheckWinTitlePassUI()
	{
		Camera camera = uiRoot.transform.Find("Camera").GetComponent<Camera>();
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray, 100);
		
		for (int i = 0, max = hit.Length; i < max; i++)
		{
			// Same test as IsPopupOpen, except that hits on the auto button also do not count.
			if (hit[i].collider.gameObject != uiRoot && (autoButton == null || hit[i].collider.gameObject != autoButton.gameObject))
				return true;
		}
		
		return false;
	}

	public void SetPopupOpen(bool open)
	{
		if(open)
		{
			// Opens and closes must be paired so that the counter returns to zero.
			nPopupOpen++;
		}else 
		{
			nPopupOpen--;
		}
	}
	
	public void SetEventRibbon(IngameEventTypeController ribbon)
	{
		uiEventRibbon = ribbon;
	}

	public void UpdateBannerData(string slotEventType, int slotEventAmount)
	{
		if(uiEventRibbon != null)
			uiEventRibbon.UpdateBanner(slotEventType, slotEventAmount);
	}

	WinTitleController winTitle = null;
	public void PlayWinTitleEvent(Define.GameRule.NEW_WINGRADE grade, bool bShare, long winMoney)
	{
		// winTitle is set in the constructor from the "WinTitle" child, and null is passed as
		// Play's last argument.
		winTitle.Play(grade, bShare, winMoney, null);
	}
}
