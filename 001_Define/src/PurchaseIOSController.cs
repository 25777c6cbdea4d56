/*
 * Runs the store purchase flow on iOS and keeps a receipt until the game server confirms it.
 * InitNative connects billing once and resends any receipt left over from an earlier session.
 * Purchase starts a store flow and shows a loading overlay. OnPurchaseFlowFinished saves the
 * receipt and then sends it. OnReceiveNetwork takes the server reply, applies the returned
 * character values, logs the sale and removes the saved receipt.
 */
using UnityEngine;
using System.Collections;
using Lobby;

public class PurchaseIOSController : GameBehaviour
{
	/// <summary>
	/// Set by Purchase and read in OnPurchaseFlowFinished, because the store result does not carry
	/// this flag.
	/// </summary>
	private bool isVipExperiencePopup = false;
	private enum STATE
	{
		None,
		InitNative,
		InitNativeDone,
		InitNativeFail,
	}
	
	private PurchaseIOSController.STATE State = PurchaseIOSController.STATE.None;

	private static PurchaseIOSController _inst = null;
	/// <summary>
	/// Creates its own GameObject on first access, so callers never need to place the component in
	/// a scene.
	/// </summary>
	public static PurchaseIOSController Inst
	{
		get
		{
			if (_inst == null)
			{
				var obj = new GameObject("PurchaseIOSController");
				_inst = obj.AddComponent<PurchaseIOSController>();
			}
			return _inst;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// Keeps the controller and its event subscriptions alive across scene loads while a
		// purchase is in flight.
		DontDestroyOnLoad(this);
	}
	
	public void Init()
	{
	}
	
	private bool isInited = false;
	/// <summary>
	/// isInited turns true only after a successful connection, so calling again after a failure
	/// starts a new attempt.
	/// </summary>
	public void InitNative()
	{
		if (isInited == false)
			StartCoroutine(_WaitInit());
	}

	IEnumerator _WaitInit()
	{
		yield return null;
		
		// Subscribes before Init, so a connection result that arrives quickly is not missed.
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinished;
		
		SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
		
		//Retry request purchase from saved receipt data.
		var recept = EncryptedPlayerPrefs.GetString("saved_recept");
		// The saved receipt is resent after three seconds whether or not billing has connected
		// yet, since the server checks the receipt on its own.
		if (string.IsNullOrEmpty(recept) == false)
		{
			yield return new WaitForSeconds(3f);
			var purchase_data = JsonFx.Json.JsonReader.Deserialize<AppleReceipt>(recept);
			NetSender.Inst.Request_ApplePurchase(purchase_data);
		}
	}
	
	private void OnBillingConnectFinished (UM_BillingConnectionResult result)
	{
		// Unsubscribes so each subscription handles exactly one connection result.
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinished;
		if(result.isSuccess) 
		{
			isInited = true;
			State = PurchaseIOSController.STATE.InitNativeDone;
			Debug.Log ("### OnBillingConnectFinished: Success");
			Trigger ("OnClosePopup");
		}
		else
		{
			State = PurchaseIOSController.STATE.InitNativeFail;
			Debug.LogWarning ("### OnBillingConnectFinished: Failed - " + result.message);
		}
	}
	
	public void Purchase(string productId, bool isVipExperiencePopup)
	{
		if(isInited == false)
		{
			Debug.LogError("Purchse is not Inited.");
			return;
		}
		
		// The overlay is detached on every path: here if the product is missing, in
		// OnPurchaseFlowFinished on failure, and in OnReceiveNetwork after the server replies.
		Helper.LoadingAttacher.ATTACH();
		this.isVipExperiencePopup = isVipExperiencePopup;
		
		Debug.Log("Purchase: " + productId);
		UM_InAppProduct product = UltimateMobileSettings.Instance.GetProductById(productId);
		if(product != null){
			Debug.Log("Purchase IOS Id: " + product.IOSId);
			GamePauseController.Lock();
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinished;
			SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(productId);
		}
		else
		{
			Debug.LogWarning("UM_InAppPurchaseManager product not found: " + productId);
			Helper.LoadingAttacher.DEATTACH();
		}
	}
	
	private void OnPurchaseFlowFinished(UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinished;
		// The one-second delay keeps the game paused briefly after the native store UI closes.
		Util.DelayAction(this, 1f, GamePauseController.Unlock);
		
		//if send broken receipt to server. server receipt check error by apple.
		if(result.isSuccess == false)
		{
			Helper.LoadingAttacher.DEATTACH();
			return;
		}
		
		Debug.Log(result.IOS_PurchaseInfo.Receipt);
		
		var purchase_data = new AppleReceipt();
		purchase_data.productId = result.product.id;
		purchase_data.receiptData = result.IOS_PurchaseInfo.Receipt;
		purchase_data.transactionId = result.IOS_PurchaseInfo.TransactionIdentifier;
		purchase_data.isVipExperiencePopup = this.isVipExperiencePopup;
		purchase_data.currency = result.product.CurrencyCode;
		
		//Save data for retry purchase
		var save_data = JsonFx.Json.JsonWriter.Serialize(purchase_data);
		// Saved before sending, so a reply lost to a crash or a closed app is retried on the next
		// InitNative. Only one slot exists, so a newer purchase overwrites an older unconfirmed
		// receipt.
		EncryptedPlayerPrefs.SetString("saved_recept", save_data);
		
		NetSender.Inst.Request_ApplePurchase(purchase_data);
	}

	/// <summary>
	/// JsonFx serializes these public fields by name, so renaming one changes both the saved JSON
	/// and what is sent.
	/// </summary>
	public class AppleReceipt
	{
		public string productId;
		public string receiptData;
		public string transactionId;
		public bool isVipExperiencePopup;
		public string currency; //USD or KRW..
	}	

	public override void OnReceiveNetwork(Param param)
	{
		if(param.netData.key == "applepurchase")
		{
			var result = param.netData.N["result"];
			var characterInfo = param.netData.N["characterInfo"];
			
			// When give is false nothing is applied, but the saved receipt is still deleted below,
			// so that receipt is not retried.
			if(result["give"].AsBool)
			{
				var _info = Main.Inst.gameManager.UserMgr.Get();
				_info.level = characterInfo["characterLevel"].AsInt;
				_info.exp = characterInfo["characterExp"].AsInt;
				_info.expPercent = characterInfo["characterExpBar"].AsFloat;
				_info.vip = characterInfo["characterVipTier"].AsInt;
				_info.vipOrigin = _info.vip;
				//체험VIP
				_info.bVipExperience = characterInfo["isVipExperience"].AsInt == 1 ? true : false;
				_info.vipExperienceLevel = characterInfo["characterVipExperienceLevel"].AsInt;
				// vipOrigin keeps the purchased tier while vip shows the trial level. For example,
				// tier 2 with an active trial at level 4 gives vip 4 and vipOrigin 2.
				if(_info.bVipExperience == true)
				{
					_info.vip = _info.vipExperienceLevel;
				}
				_info.vipExperienceTime = Util.toLong(characterInfo["characterVipExperienceExpire"].Value);
				//체험VIP팝업
				_info.bVipExperienceEmpirePopup = characterInfo["characterVipExperienceExpirePopup"].AsInt == 1 ? true : false;
				//체험VIP 팝업보기
				_info.bVipExperiencePopup = characterInfo["enableVipExperiencePopup"].AsInt == 1 ? true : false;
				_info.point = characterInfo["characterVipPnt"].AsInt;
				_info.chip = Util.toLong(characterInfo["characterChips"].Value);
				_info.ticket = Util.toLong(characterInfo["characterTicket"].Value);
				_info.tsFreechip = Util.toLong(characterInfo["getFreeChips"].Value);
				_info.isDailyChips = characterInfo["isDailyChips"].AsInt;

				Trigger("OnClosePopup");

				if(Main.Inst.uiManager != null)
				{
					Main.Inst.uiManager.SetChip(_info.chip);
				}

				// Accepts the flag either as the string "true" or as a boolean value.
				if(characterInfo["vipTierLevelUp"].Value == "true" || characterInfo["vipTierLevelUp"].AsBool)
				{
					Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.VipLevelUp, new PopupScheduler.InitData(VipLevelupController.OPEN));
					Main.Inst.popupScheduler.RequestShow();
				}

				// Slot 0 means the lobby, so ID 0 gives "Lobby" and ID 7 gives "InGame_7".
				string _slotName = (Main.Inst.gameManager.currentSlotID == 0) ? "Lobby" : "InGame_" + Main.Inst.gameManager.currentSlotID;
				var purchaseItem = Main.Inst.storeManager.GetStoreItem(result["storeId"].AsInt);
				string _saleType = string.Empty;
				// An item with both chips and tickets counts as "package". An item with neither
				// leaves the type empty.
				if(purchaseItem.chip > 0 && purchaseItem.ticket > 0)
					_saleType = "package";
				else if(purchaseItem.chip > 0)
					_saleType = "chip";
				else if(purchaseItem.ticket > 0)
					_saleType = "ticket";
				
				TrackLogManager.Inst.Purchase(purchaseItem.cashUSD.ToString(), 
				                              purchaseItem.billingCode,
				                              _saleType,
				                              _slotName,
				                              result["transactionId"].Value,
				                              result["fromLastPurchase"].AsInt);
				//Counter for first paid only.
				var purchaseCount = result["purchaseCount"].AsInt;
				// Only the first three purchases are logged, with a count from 1 to 3.
				if(purchaseCount <= 3)
					TrackLogManager.Inst.PurchaseTimes(purchaseCount, _info.level, purchaseItem.billingCode, _saleType, _slotName);
				
				// Because of the else branch, a package logs only its chip acquisition.
				if(purchaseItem.chip > 0)
					TrackLogManager.Inst.ChipAcq(purchaseItem.chip.ToString(), "purchase", _slotName);
				else if(purchaseItem.ticket > 0)
					TrackLogManager.Inst.TicketAcq(purchaseItem.ticket.ToString(), "purchase", _slotName);

				Trigger("OnUpdatedUserInfo");

				// Records that this player has paid at least once.
				EncryptedPlayerPrefs.SetInt(NoticeAndEventController.ConditionPayment, 1);
			}

			//Remove saved purchase buffer. but wrong receipt(timeout or expire) contents can not be recovered!
			EncryptedPlayerPrefs.DeleteKey("saved_recept");

			ValrinorPlatformController.Inst.RequestMailboxCount();
			Helper.LoadingAttacher.DEATTACH();
		}
	}
}
