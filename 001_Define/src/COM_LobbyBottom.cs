/*
 * Drives the lobby's bottom bar once Main attaches. It shows the player's active profile item icon
 * until the item's display time runs out. It toggles the store event badge when chip-event notices
 * arrive and opens the store or VIP popup on clicks. The item icon is created once from an asset
 * bundle prefab and then reused, and one coroutine handle hides it at expiry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class COM_LobbyBottom : GameBehaviour
{
	public UISprite sprStoreEvent;
	public UISprite labelStoreEvent;
	public UISprite sprStoreEventLight;
	public GameObject userContainer;
	
	private UISprite sprProfileItemIcon;
	private Coroutine coroutineItemInfo = null;
	
	void Start()
	{
		// The store badge starts hidden until OnGetChipsEvent reports an event.
		sprStoreEvent.gameObject.SetActive(false);
		Main.WaitAttach(this, Init);
	}
	
	void Init()
	{
		UpdateItemInfo();
	}

	void UpdateItemInfo()
	{
		bool isExpired = true;
		int itemId = Main.Inst.gameManager.UserMgr.Get().currentItemId;
		long itemStartTime = Main.Inst.gameManager.UserMgr.Get().currentItemStartTime;
		if (itemId > 0)
		{
			// The item shows until its start time plus the item table's visual_time_sec. For
			// example, start 1000 plus 600 gives end 1600, so it is visible while server time is
			// below 1600.
			int visualTimeSec = ISingleton<DBManager>.Inst.GetTable("item").Get<int>(itemId, "visual_time_sec");
			long itemEndTime = itemStartTime + visualTimeSec;
			if (itemEndTime > Main.Inst.serverTime.GetCurrentServerTime())
			{
				// The first time, the prefab loads asynchronously and is placed under
				// userContainer with the sprite name from the item table's resource column. Later
				// calls reuse that sprite with a name built from the id.
				if (sprProfileItemIcon == null)
				{
					AssetBundleManager.getAssetAsync<GameObject>(this, "AssetBundles/Lobby_Common/Prefab/Prefab_ItemIcon", "Prefab_ItemIcon", "Lobby_Common", (GameObject prefab) =>
					{
						string itemResource = ISingleton<DBManager>.Inst.GetTable("item").Get<string>(itemId, "resource");
						sprProfileItemIcon = Util.Instantiate(prefab, userContainer).GetComponent<UISprite>();
						sprProfileItemIcon.gameObject.SetActive(true);
						sprProfileItemIcon.spriteName = itemResource;
						// Any earlier hide timer is stopped so that a single coroutine controls
						// when the icon hides.
						if (coroutineItemInfo != null)
						{
							StopCoroutine(coroutineItemInfo);
						}
						coroutineItemInfo = StartCoroutine(WaitHideItemInfo(itemEndTime));
						isExpired = false;
					});
				}
				else
				{
					sprProfileItemIcon.gameObject.SetActive(true);
					// The format pads the id to three digits; for example, id 7 gives item_007.
					sprProfileItemIcon.spriteName = string.Format("item_{0:000}", itemId);
					if (coroutineItemInfo != null)
					{
						StopCoroutine(coroutineItemInfo);
					}
					coroutineItemInfo = StartCoroutine(WaitHideItemInfo(itemEndTime));
					isExpired = false;
				}
			}
		}
		// With no item, or an item already past its end, the timer is stopped and any existing
		// icon is hidden.
		if (isExpired)
		{
			if (coroutineItemInfo != null)
			{
				StopCoroutine(coroutineItemInfo);
			}
			if (sprProfileItemIcon != null)
			{
				sprProfileItemIcon.gameObject.SetActive(false);
			}
		}
	}
	
	private IEnumerator WaitHideItemInfo(long endTime)
	{
		// The wait is end time minus server time at the moment the coroutine starts; for example,
		// end 1600 and now 1450 waits 150 seconds.
		float sec = endTime - Main.Inst.serverTime.GetCurrentServerTime();
		yield return new WaitForSeconds(sec);
		sprProfileItemIcon.gameObject.SetActive(false);
	}
	
	public override void OnGetChipsEvent( Param param )
	{
		int eventId = param.iVal;
		// A positive event id shows the badge; zero or less hides it.
		if( eventId > 0 )
		{
			Define.InfoRule.StoreInfo info = Main.Inst.storeManager.GetStoreInfo();
			string storeLabel;
			if(info.eventType == Define.InfoRule.StoreEventType.chip)
			{
				storeLabel = string.Format("X {0} CHIP", info.eventAmount);
				
			}else if( info.eventType == Define.InfoRule.StoreEventType.ticket)
			{
				storeLabel =  string.Format("X {0} TICKET", info.eventAmount);
			}
			else
			{
				storeLabel =  string.Format("X {0} SALE!", info.eventAmount);
			}

			sprStoreEvent.gameObject.SetActive(true);
			// The sprite name embeds the event id; for example, id 2 gives lobby_top_btn_event_2x.
			labelStoreEvent.spriteName = string.Format("lobby_top_btn_event_{0}x", eventId);
		}
		else
		{
			sprStoreEvent.gameObject.SetActive(false);
		}
	}
	
	public override void OnLabelTimerEnd()
	{
		sprStoreEvent.gameObject.SetActive(false);
		// Passes false as the popup argument, while OnClick_GetChips passes true, and then asks
		// for a new store list.
		Main.Inst.storeManager.SetPopupStore(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, false, Define.UIRule.STORE_TYPE.NONE);
		NetSender.Inst.Request_StoreList();
	}
 
	public void OnClick_Vip()
	{
		Debug.Log("OnClick_Vip");
		PopupStoreVip.OPEN(Define.UIRule.POPUPSTOREVIP_TYPE.VIP, Define.UIRule.STORE_TYPE.NONE);
	}
 
	public void OnClick_GetChips()
	{
		// COM_LobbyContents removes this loading overlay when the getstore response arrives.
		Helper.LoadingAttacher.ATTACH(null);
		Debug.Log("OnClick_GetChips");
        Main.Inst.storeManager.SetPopupStore(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, true, Define.UIRule.STORE_TYPE.NONE);
		NetSender.Inst.Request_StoreList();
		
		ISingleton<TrackLogManager>.Inst.FirstAction("store"); 
	}
}
