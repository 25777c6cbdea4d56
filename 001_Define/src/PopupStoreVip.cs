/*
 * Hosts a store panel and a VIP panel in one window and switches between them. OPEN loads the
 * prefab asynchronously, places it under the UI Root and sets the opening mode and store tab.
 * Start reads those fields on the first frame and builds the matching panel. Each panel is added
 * as a component the first time it is needed and is afterwards only shown or hidden. Leaving goes
 * back from VIP to the store if the window was opened as a store. Otherwise it may ask for
 * confirmation, then plays the close tween and destroys the object after 0.4 seconds.
 */
using Define;
using UIRule = Define.UIRule;
using InfoRule = Define.InfoRule;
using Helper;
using System;
using UnityEngine;

public class PopupStoreVip : GameBehaviour
{
	private int value;

	private StorePanel store;

	private VipPanel vip;

	/// <summary>
	/// Tracks which panel is showing now. OnClick_Exit uses it to decide whether to step back to
	/// the store or close.
	/// </summary>
	private UIRule.POPUPSTOREVIP_TYPE popupType;

	private UIRule.STORE_TYPE storetype;

	/// <summary>
	/// True only when the window was opened in STORE mode. This is what lets exit from VIP return
	/// to the store instead of closing.
	/// </summary>
	private bool bOpenByShop;

	/// <summary>
	/// Runs after OPEN's callback has assigned popupType and storetype, so the mode chosen by the
	/// caller decides the first panel.
	/// </summary>
	private void Start()
	{
		if (this.popupType == UIRule.POPUPSTOREVIP_TYPE.STORE)
		{
			this.bOpenByShop = true;
			this.SetStore();
			ValrinorPlatformController.Inst.SendLogBucket(InfoRule.ZINNYLOG_MODECODE.store_mode);
		}
		else
		{
			this.bOpenByShop = false;
			Main.Inst.storeManager.SetStoreTopClear();
			this.SetVip();
		}
		BackButtonController.Inst.Register(this, new Action(this.OnClick_Exit), true);
	}

	/// <summary>
	/// Adds the panel component to the existing child at runtime. The prefab child must exist, and
	/// calling it twice would add a second component, which is why callers check vip first.
	/// </summary>
	private VipPanel InitVipPanel()
	{
		VipPanel vipPanel = base.transform.Find("Window/VIP").gameObject.AddComponent<VipPanel>();
		vipPanel.Init();
		return vipPanel;
	}

	private StorePanel InitStorePanel()
	{
		StorePanel storePanel = base.transform.Find("Window/Store").gameObject.AddComponent<StorePanel>();
		storePanel.Init();
		return storePanel;
	}

	/// <summary>
	/// Builds the store panel lazily and hides the VIP panel if it exists. It also points the
	/// panel's VIP button at OnTouchVipBtn.
	/// </summary>
	public void SetStoreType(UIRule.STORE_TYPE type)
	{
		if (this.store == null)
		{
			this.store = this.InitStorePanel();
		}
		this.store.SetActive(true);
		this.store.SetStoreType(type);
		this.store.vipBtn.FuncOnTouch = new DG_ON_TOUCH(this.OnTouchVipBtn);
		if (this.vip != null)
		{
			this.vip.SetActive(false);
		}
	}

	public void SetVip()
	{
		if (this.vip == null)
		{
			this.vip = this.InitVipPanel();
		}
		this.vip.SetData();
		this.vip.SetActive(true);
		if (this.store != null)
		{
			this.store.SetActive(false);
		}
		this.popupType = UIRule.POPUPSTOREVIP_TYPE.VIP;
	}

	public void SetStore()
	{
		Define.InfoRule.StoreInfo storeInfo = Main.Inst.storeManager.GetStoreInfo();
		// Only an unset tab is chosen here: an active ticket event picks TICKET, anything else
		// CHIPS. The choice is kept, so coming back from VIP reopens the same tab.
		if (this.storetype == default(UIRule.STORE_TYPE))
		{
			if (storeInfo.isEvent > 0L && storeInfo.eventType == InfoRule.StoreEventType.ticket)
			{
				this.storetype = UIRule.STORE_TYPE.TICKET;
			}
			else
			{
				this.storetype = UIRule.STORE_TYPE.CHIPS;
			}
		}
		this.SetStoreType(this.storetype);
		// Called after SetStoreType so that the store panel is guaranteed to exist.
		this.store.InitSellItems();
		this.popupType = UIRule.POPUPSTOREVIP_TYPE.STORE;
	}

	public void OnTouchVipBtn()
	{
		this.SetVip();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Passes null as the callback, so this popup's handler is removed when the object is
		// destroyed.
		BackButtonController.Inst.Unregister(this, null);
	}

	public void OnClick_Exit()
	{
		// In a store-opened window the back action from VIP only switches panels, and registers
		// the handler again so the next back press still reaches this method.
		if (this.bOpenByShop && this.popupType == UIRule.POPUPSTOREVIP_TYPE.VIP)
		{
			BackButtonController.Inst.Register(this, new Action(this.OnClick_Exit), true);
			this.SetStore();
			return;
		}
		// A positive VIP experience rate asks first. Confirm keeps the window open and
		// re-registers the back handler, while cancel plays the same close sequence as the else
		// branch.
		if (Main.Inst.storeManager.GetVipExpRate() > 0)
		{
			PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(UIRule.SELECT_TYPE.YES_NO_REVERSE, false, true)
			{
				strTitle = ISingleton<LanguageTable>.Inst.Get("vipexperience:stroe_vippoint_title", null),
				strDescription = ISingleton<LanguageTable>.Inst.Get("vipexperience:store_vippoint_desc", null),
				callbackConfirm = delegate
				{
					BackButtonController.Inst.Register(this, new Action(this.OnClick_Exit), true);
				},
				callbackCancel = delegate
				{
					TweenScale component = base.transform.Find("Window").GetComponent<TweenScale>();
					component.PlayReverse();
					Util.DelayAction(this, 0.4f, new Action(this.OnFinished));
				},
				useScheduler = false
			};
			PopupSelect.OPEN(param);
		}
		else
		{
			TweenScale component = base.transform.Find("Window").GetComponent<TweenScale>();
			component.PlayReverse();
			Util.DelayAction(this, 0.4f, new Action(this.OnFinished));
		}
	}

	public void RescaleWindow()
	{
		if (this.store != null)
		{
			this.store.RescaleScrollView();
		}
	}

	public void OnFinished()
	{
		Main.Inst.storeManager.SetClosePopup();
		Debug.Log("Onfinished");
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// The default storetype leaves the tab choice to SetStore. LoadingAttacher.DEATTACH runs only
	/// once the prefab has loaded.
	/// </summary>
	public static void OPEN(UIRule.POPUPSTOREVIP_TYPE type, UIRule.STORE_TYPE storetype = default(UIRule.STORE_TYPE))
	{
		AssetBundleManager.getAssetAsync(Main.Inst, "AssetBundles/Game_Common/Prefab/StoreVip", "StoreVip", "Game_Common", delegate(GameObject prefab)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			gameObject.SetActive(true);
			gameObject.name = "StoreVIP";
			gameObject.transform.parent = GameObject.Find("UI Root").transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			PopupStoreVip component = gameObject.GetComponent<PopupStoreVip>();
			component.popupType = type;
			component.storetype = storetype;
			LoadingAttacher.DEATTACH(null);
		}, true);
	}

	/// <summary>
	/// Skips every check in OnClick_Exit: it reverses the window's scale tween and destroys the
	/// object after 0.4 s, the delay used by every close path here.
	/// </summary>
	public void OnClick_Exit_Force()
	{
		TweenScale component = base.transform.Find("Window").GetComponent<TweenScale>();
		component.PlayReverse();
		Util.DelayAction(this, 0.4f, new Action(this.OnFinished));
	}

	/// <summary>
	/// Pops the scheduler's open stack before closing, so queued popups can continue.
	/// </summary>
	public override void OnClosePopup(GameBehaviour.Param param)
	{
		Main.Inst.popupScheduler.ShowNext();
		this.OnClick_Exit_Force();
	}
}
