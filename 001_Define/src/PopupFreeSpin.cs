/*
 * Free-spin offer popup with two faces, the main Window and a cancel-confirmation Popup. OPEN
 * instantiates it, copies slot, count and message id onto the instance before Start runs, and
 * wires the main buttons; Start fills the labels and wires the confirmation buttons. Confirming
 * locks "freespin" and sends either a message receipt plus a slot join, or a daily free-spin
 * request whose reply OnReceiveNetwork handles. Leaving releases the lock, plays the closing tween
 * and moves the popup scheduler on.
 */
using UnityEngine;

public class PopupFreeSpin : GameBehaviour
{
	private GameObject window;
	private GameObject popup;
	private int slotId;
	private int freespinCount;
	private long messageId;
	
	void Start()
	{		
		window = transform.Find("Window").gameObject;
		
		popup = transform.Find("Popup").gameObject;
		UIButton cancle = popup.transform.Find ("Window/CancleButton").GetComponent<UIButton>();
		UIButton confirm = popup.transform.Find ("Window/ConfirmButton").GetComponent<UIButton>();
		
		// These delegates bind by method name, so renaming PopupCancle or PopupConfirm unbinds the
		// buttons.
		cancle.onClick.Add(new EventDelegate(this, "PopupCancle"));
		confirm.onClick.Add(new EventDelegate(this, "PopupConfirm"));
		
		UILabel lbCount = window.transform.Find ("Banner/Sprite/Label").GetComponent<UILabel> ();
		UILabel lbTitle = window.transform.Find ("SlotTitle/Title").GetComponent<UILabel>();
		
		Define.InfoRule.LobbyAllSlot allSlot = ISingleton<LobbyAllSlotManager>.Inst.Get(slotId);
		DB_Slot dbSlot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(slotId);
		
		lbCount.text = freespinCount.ToString();
		// Slot ids are padded to four digits, so slot 7 reads "slot:title_0007".
		lbTitle.text = ISingleton<LanguageTable>.Inst.Get("slot:title_" + slotId.ToString("0000"));
		
		// 배너에 번호를 넘겨주면 됨
		LobbyMainAllSlotBannerController controller = window.transform.Find("Banner/BannerNormal").GetComponent<LobbyMainAllSlotBannerController>();
		controller.Load(allSlot, true);

        BackButtonController.Inst.Register(this, OnCancleClick, false);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BackButtonController.Inst.Unregister(this);
    }

    /// <summary>
    /// Plays the window's scale tween in reverse and destroys the popup when it finishes. It asks
    /// the scheduler for the next popup right away, without waiting for the tween.
    /// </summary>
    public void OnClick_Exit()
    {
		Helper.LockExecute.UNLOCK("freespin");
        NetSender.Inst.Request_SetDailyFreeSpin(false);
        
		TweenScale tweenSc = transform.Find ("Popup/Window").gameObject.GetComponent<TweenScale>();
		tweenSc.onFinished.Add(new EventDelegate(this, "OnFinished"));
		tweenSc.PlayReverse();

        Main.Inst.popupScheduler.ShowNext();
    }
	
	public void OnFinished() {
		Debug.Log ("Onfinished");
		Destroy(gameObject);
	}

	public class FreeSpinParam
	{
		public int slotId;
		public int count;
		public EventDelegate callback;
		public bool isDaily;
		public long messageId;

		public FreeSpinParam(int slotId, int count, EventDelegate callback = null, bool isDaily = true, long messageId = 0)
		{
			this.slotId = slotId;
			this.count = count;
			this.callback = callback;
			this.isDaily = isDaily;
			this.messageId = messageId;
		}
	}
	
	/// <summary>
	/// Returns false only when the prefab cannot be loaded. A null callback makes confirm call
	/// OnClickConfirm. A zero messageId (the daily offer) makes cancel ask for confirmation first,
	/// while a message offer closes at once.
	/// </summary>
	public static bool OPEN(object param)
	{
		FreeSpinParam fsparam = (FreeSpinParam)param;
		
		GameObject popupPref = AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/Popup_FreeSpin", "Popup_FreeSpin", "Game_Common");

        if (popupPref == null)
        {
            Debug.LogError("AssetBundles/Game_Common/Prefab/Popup_FreeSpin.prefab is not exist");
            return false;
        }

		GameObject popup = (GameObject) GameObject.Instantiate(popupPref);
		popup.SetActive(true);
		popup.transform.parent =  GameObject.Find("UI Root").transform;
		popup.transform.localPosition = Vector3.zero;
		popup.transform.localScale =  Vector3.one;
		
		UIButton cancle = popup.transform.Find ("Window/CancleButton").GetComponent<UIButton>();
		UIButton confirm = popup.transform.Find ("Window/ConfirmButton").GetComponent<UIButton>();
		
		PopupFreeSpin instance = popup.GetComponent<PopupFreeSpin>();
		instance.slotId = fsparam.slotId;
		instance.freespinCount = fsparam.count;
		instance.messageId = fsparam.messageId;
		
		if(fsparam.callback == null) {			
			confirm.onClick.Add(new EventDelegate(instance.OnClickConfirm));
		}
		else {
			confirm.onClick.Add(fsparam.callback);
		}
		
		UILabel lbTitle = popup.transform.Find ("Window/TitleBg/Title").GetComponent<UILabel>();
		lbTitle.text = ISingleton<LanguageTable>.Inst.Get(fsparam.isDaily ? "dailyfreespin:title": "freespin:title");
		
		if(fsparam.messageId == 0) {
			cancle.onClick.Add(new EventDelegate(instance.OnCancleClick));
		}
		else {
			cancle.onClick.Add(new EventDelegate(instance.OnClick_Exit));
		}
		
		return true;
	}
	
	/// <summary>
	/// Swaps to the confirmation face and points the back button at PopupCancle, so back returns to
	/// the offer instead of closing it.
	/// </summary>
	private void OnCancleClick() {
        BackButtonController.Inst.Register(this, PopupCancle, true);

		window.SetActive(false);
		popup.SetActive(true);
		
		TweenScale tween = popup.transform.Find("Window").GetComponent<TweenScale>();
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	private void PopupConfirm()
	{
		this.OnClick_Exit();
	}
	
	private void PopupCancle()
	{
        BackButtonController.Inst.Unregister(this, PopupCancle);

		window.SetActive(true);
		popup.SetActive(false);
		
		// 트윈을 통한 동작하는 팝업에 대하여 종료시 리셋하고 다시 트윈동작
		TweenScale tween = window.GetComponent<TweenScale>();
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	private void OnClick(GameObject obj)
	{
		this.OnClick_Exit();
	}
	
	/// <summary>
	/// The lock stops repeat taps from sending a second request; OnClick_Exit releases it.
	/// </summary>
	public void OnClickConfirm()
	{
		if(messageId != 0) {
            if(!Helper.LockExecute.LOCK("freespin",-1))
				return;

			NetSender.Inst.Request_ReceiveMessage(new long[] { messageId });
			NetSender.Inst.Request_SlotJoin (slotId);
		}
		else {
            if(!Helper.LockExecute.LOCK("freespin",-1))
                return;

			NetSender.Inst.Request_SetDailyFreeSpin(true);
		}
	}
	
	/// <summary>
	/// Only the "setdailyfreespin" reply is handled. Flag "Y" joins the slot, and any other flag
	/// clears the stored free-spin slot and count.
	/// </summary>
	public override void OnReceiveNetwork(Param param)
	{
		if(param.netData.key == "setdailyfreespin")
		{
			if(param.netData.N["dailyFreespin"]["flag"].Value == "Y") {
				NetSender.Inst.Request_SlotJoin (slotId);
			}
			else {
				Main.Inst.gameManager.freeSpinSlotID = 0;
				Main.Inst.gameManager.freeSpinCount = 0;
			}
		}
	}
}
