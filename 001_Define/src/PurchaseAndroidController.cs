/*
 * Runs the Android store purchase flow from one persistent singleton. Purchase first resends any
 * receipt left under saved_recept. PurchaseProcess then waits for billing to connect and asks the
 * game server to prepare a transaction. The server's googlepurchaseprepare reply opens the native
 * purchase with the server transaction id as developer payload. OnPurchaseFlowFinished saves the
 * store result as a GoogleRecept and sends it to the server. The googlepurchase or
 * googlepurchasebackground reply refreshes the cached user info, logs analytics and deletes the
 * saved receipt; State, isInited and the stored ids carry data between these callbacks.
 */
using UnityEngine;
using System.Collections;
using Helper;

public class PurchaseAndroidController : GameBehaviour
{
    #region GoogleRecept
    /// <summary>
    /// Receipt sent to the server and also stored as JsonFx JSON in encrypted prefs;
    /// PurchaseBackground deserializes it from that same JSON, so renaming a field changes what a
    /// saved receipt restores.
    /// </summary>
    public class GoogleRecept
    {
        public string orderId = null;
        public string purchaseState = null;
        public string productId = null;
        public long purchaseTime = 0;
        public string purchaseToken = null;

        /// <summary>
        /// OnPurchaseFlowFinished always sets this to "Y".
        /// </summary>
        public string consumingResult = null;

        public string email = null;
        /// <summary>
        /// transactionId and developerPayload both receive the store's developer payload, which
        /// OpenNativePurchase sets to the game server transaction id.
        /// </summary>
        public string transactionId = null;
        public string developerPayload = null;
        public bool isVipExperiencePopup = false;
        public string currency = null;
    }
    #endregion
    
    // ==========================================
    #region State
    private enum STATE
    {
        None = 0,
        /// <summary>
        /// PurchaseProcess moves None or InitNativeFail to InitNative, and OnBillingConnectFinished
        /// moves it to InitNativeDone or InitNativeFail, so a failed connection can be retried by
        /// the next purchase.
        /// </summary>
        InitNative,
        InitNativeDone,
        InitNativeFail,
    };

    private STATE State = STATE.None;
    /// <summary>
    /// Set only when billing connects successfully and never cleared; InitNative and
    /// OpenNativePurchase both check it.
    /// </summary>
    private bool isInited = false;
    /// <summary>
    /// Taken from the latest Purchase call and copied into the receipt built after the store flow.
    /// </summary>
    private bool isVipExperiencePopup = false;

    private string productId = string.Empty;
    private string transactionId = string.Empty;
    /// <summary>
    /// Server transaction of the purchase in progress; sent back with the cancel request when the
    /// store flow fails.
    /// </summary>
    private string lastGameServerTransactionId = string.Empty; 
    #endregion
    
    // ==========================================
    #region Define
    protected override void Awake()
    {
        base.Awake();

        // Keeps the controller, its coroutines and its event subscriptions alive across scene
        // loads.
        DontDestroyOnLoad(this);
    }

    private static PurchaseAndroidController _inst = null;
    /// <summary>
    /// Only this getter assigns _inst; the first access creates a new GameObject carrying the
    /// component.
    /// </summary>
    public static PurchaseAndroidController Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new GameObject("PurchaseAndroidController").AddComponent<PurchaseAndroidController>();
            }

            return _inst;
        }
    }
    
    /// <summary>
    /// Only resends a stored receipt; it does not connect billing.
    /// </summary>
    public void Init()
    {
        PurchaseBackground();
    }
    
    public void InitNative()
    {
        if (!isInited)
        {
            StartCoroutine(_WaitInit());
        }
    }
    
    IEnumerator _WaitInit()
    {
        // Waits one frame before subscribing and starting the billing connection.
        yield return null;

        // initialize UM InAppPurchaseManager
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinished;
        SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
    }
    
    void OnBillingConnectFinished(UM_BillingConnectionResult result)
    {
        // Unsubscribes first so each subscription handles exactly one connection result.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinished;

        if (result.isSuccess)
        {
            isInited = true;
            State = STATE.InitNativeDone;

			Debug.Log("### OnBillingConnectFinished: Success");
			int count = SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.Products.Count;
			for (int i = 0; i < count; ++i)
			{
                Debug.Log(string.Format("### AndroidInAppPurchaseManager Inventory Product: {0}", SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.Products[i].OriginalJson));
			}

			count = SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.Purchases.Count;
			for (int i = 0; i < count; ++i)
			{
				Debug.Log(string.Format("### AndroidInAppPurchaseManager Inventory Purchases: {0}", SA_Singleton<AndroidInAppPurchaseManager>.instance.Inventory.Purchases[i].originalJson));
			}

            Trigger("OnClosePopup");
        }
        else
        {
            State = STATE.InitNativeFail;
            Debug.LogWarning("### OnBillingConnectFinished: Failed - " + result.message);
        }
    }
    #endregion

    // ======================================
    #region Android Purchase
    private void OnPurchaseFlowFinished(UM_PurchaseResult result)
    {        
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinished;
        // The pause lock taken in OpenNativePurchase is released after a delay of 1 through
        // Util.DelayAction, on success and on failure alike.
        Util.DelayAction(this, 1, GamePauseController.Unlock);

        if (!result.isSuccess)
        {
            // On failure the server transaction is cancelled, the loading overlay removed and any
            // stored earlier receipt resent.
            NetSender.Inst.Request_GooglePurchaseCancel(this.lastGameServerTransactionId);
			
            LoadingAttacher.DEATTACH();
            PurchaseBackground();
            return;
        }

        Debug.Log(result.Google_PurchaseInfo.originalJson);
        var native_recept = SimpleJSON.JSONNode.Parse(result.Google_PurchaseInfo.originalJson);

        GoogleRecept recept = new GoogleRecept();
        recept.orderId = native_recept["orderId"].Value;
        recept.purchaseState = native_recept["purchaseState"].Value; // 0:Purchased, 1:Cancel
        recept.productId = native_recept["productId"].Value;
        // purchaseTime arrives as a JSON string and is converted with Util.toLong.
        recept.purchaseTime = Util.toLong(native_recept["purchaseTime"].Value);
        recept.purchaseToken = native_recept["purchaseToken"].Value;

        recept.consumingResult = "Y";

        recept.email = string.Empty;
        recept.transactionId = result.Google_PurchaseInfo.developerPayload;
        recept.developerPayload = result.Google_PurchaseInfo.developerPayload;
        recept.isVipExperiencePopup = isVipExperiencePopup;
        recept.currency = result.product.CurrencyCode;
        // Saved before the request so a receipt is not lost if no reply arrives; Init and Purchase
        // resend it, and only the server's purchase reply deletes it.
        EncryptedPlayerPrefs.SetString("saved_recept", JsonFx.Json.JsonWriter.Serialize(recept));

        NetSender.Inst.Request_GooglePurchase(recept);
    }
    #endregion
    
    // ======================================
    #region Event
    public override void OnLevelUp(Param param)
    {
        ValrinorPlatformController.Inst.RequestMailboxCount();
    }
    #endregion
    
    // ======================================
    #region Native message
    public override void OnReceiveNetwork(Param param)
    {
        // purchase google
        if( param.netData.key == "googlepurchaseprepare" )
        {
            var json = param.netData.N["transactionInfo"];

            // The server sends a numeric store id, which is mapped back to the billing code used
            // for the store lookup.
            this.productId = Main.Inst.storeManager.Id2BillingCode(json["productId"].AsInt);
            this.transactionId = json["transactionId"].Value;

            OpenNativePurchase(this.productId, this.transactionId);
        }
        else if (param.netData.key == "googlepurchase" || param.netData.key == "googlepurchasebackground")
        {
            var result = param.netData.N["result"];
            var native_characterInfo = param.netData.N["characterInfo"];
            // When give is false, no balances change, but the saved receipt is still deleted
            // below.
            if (result["give"].AsBool)
            {
                Define.InfoRule.UserInfo UserInfo = Main.Inst.gameManager.UserMgr.Get();
        		
                UserInfo.level = native_characterInfo["characterLevel"].AsInt;
                UserInfo.exp = native_characterInfo["characterExp"].AsInt;
                UserInfo.expPercent = native_characterInfo["characterExpBar"].AsFloat;
                UserInfo.vip = native_characterInfo["characterVipTier"].AsInt;
                // vipOrigin keeps the real tier; during a VIP experience vip shows the experience
                // level instead, e.g. tier 2 with isVipExperience 1 and experience level 5 gives
                // vip 5, vipOrigin 2.
                UserInfo.vipOrigin = UserInfo.vip;
                UserInfo.bVipExperience = native_characterInfo["isVipExperience"].AsInt == 1 ? true : false;
                UserInfo.vipExperienceLevel = native_characterInfo["characterVipExperienceLevel"].AsInt;
                if (UserInfo.bVipExperience)
                {
                    UserInfo.vip = UserInfo.vipExperienceLevel;
                }

                UserInfo.vipExperienceTime = Util.toLong(native_characterInfo["characterVipExperienceExpire"].Value);
                UserInfo.bVipExperienceEmpirePopup = native_characterInfo["characterVipExperienceExpirePopup"].AsInt == 1 ? true : false;
                UserInfo.bVipExperiencePopup = native_characterInfo["enableVipExperiencePopup"].AsInt == 1 ? true : false;
                UserInfo.point = native_characterInfo["characterVipPnt"].AsInt;
                UserInfo.chip = Util.toLong(native_characterInfo["characterChips"].Value);
                UserInfo.ticket = Util.toLong(native_characterInfo["characterTicket"].Value);
                UserInfo.tsFreechip = Util.toLong(native_characterInfo["getFreeChips"].Value);
                UserInfo.isDailyChips = native_characterInfo["isDailyChips"].AsInt;

                Trigger("OnClosePopup");
                if (Main.Inst.uiManager != null)
                {
                    Main.Inst.uiManager.SetChip(UserInfo.chip);
                }

                // 이벤트에 Google purchase Event 등록(Lobby and In game on-off를 여기서 구분해야 한다.)
                if(param.netData.key == "googlepurchase" )
                {
                    // Only the foreground googlepurchase reply schedules the VIP level-up popup;
                    // background receipt replies do not. The flag is accepted either as the string
                    // "true" or as a JSON boolean.
                    if(native_characterInfo["vipTierLevelUp"].Value == "true" || native_characterInfo["vipTierLevelUp"].AsBool == true)
                    {
                        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.VipLevelUp, new PopupScheduler.InitData(VipLevelupController.OPEN));
                        Main.Inst.popupScheduler.RequestShow();
                    }
                }

                // Slot id 0 means the lobby; slot 7 would give "InGame_7".
                string zone = Main.Inst.gameManager.currentSlotID == 0 ? "Lobby" : "InGame_"+Main.Inst.gameManager.currentSlotID;
                Define.InfoRule.StoreItemInfo purchaseItemInfo = Main.Inst.storeManager.GetStoreItem(result["storeId"].AsInt);

                string product_type = string.Empty;
                // An item with chip 1000 and ticket 5 logs as "package", chip only as "chip",
                // ticket only as "ticket", and neither leaves an empty string.
                if (purchaseItemInfo.chip > 0 && purchaseItemInfo.ticket > 0)
                {
                    product_type = "package";
                }
                else if (purchaseItemInfo.chip > 0)
                {
                    product_type = "chip";
                }
                else if (purchaseItemInfo.ticket > 0) 
                {
                    product_type = "ticket";
                }
                ISingleton<TrackLogManager>.Inst.Purchase(purchaseItemInfo.cashUSD.ToString(), purchaseItemInfo.billingCode, product_type, zone, result["transactionId"].Value, result["fromLastPurchase"].AsInt);

                int purchase_count = result["purchaseCount"].AsInt;
                // First-purchase milestones are logged only for purchase counts of 3 or below.
                if(purchase_count <= 3)
                    ISingleton<TrackLogManager>.Inst.PurchaseTimes(purchase_count, UserInfo.level, purchaseItemInfo.billingCode, product_type, zone);

                // Because of the else-if, a package with both chips and tickets logs only a chip
                // acquisition.
                if (purchaseItemInfo.chip > 0)
                {
                    ISingleton<TrackLogManager>.Inst.ChipAcq(purchaseItemInfo.chip.ToString(), "purchase", zone);
                }
                else if (purchaseItemInfo.ticket > 0)
                {
                    ISingleton<TrackLogManager>.Inst.TicketAcq(purchaseItemInfo.ticket.ToString(), "purchase", zone);
                }

                Trigger("OnUpdatedUserInfo");

                // Records that the player has paid, for the notice and event controller's payment
                // condition.
                EncryptedPlayerPrefs.SetInt(Lobby.NoticeAndEventController.ConditionPayment, 1);
            }

            // Runs for both give outcomes, so the receipt is dropped once the server has answered.
            EncryptedPlayerPrefs.DeleteKey("saved_recept");
            ValrinorPlatformController.Inst.RequestMailboxCount();
            LoadingAttacher.DEATTACH();
        }
    }
    #endregion

    // ======================================
    #region Logic
    public void Purchase(string productId, bool isVipExperiencePopup)
    {
        // A pending receipt is resent, but the new purchase still goes ahead.
        string saved_recept = EncryptedPlayerPrefs.GetString("saved_recept");
        if (!string.IsNullOrEmpty(saved_recept))
        {
            PurchaseBackground();
        }
        LoadingAttacher.ATTACH();
        this.isVipExperiencePopup = isVipExperiencePopup;
        StartCoroutine(PurchaseProcess(productId));
    }
    
    private IEnumerator PurchaseProcess(string purchaseId)
    {
        yield return null;

        // If another call is already connecting billing, this call only removes its loading
        // overlay and starts no purchase.
        if ( State != STATE.InitNative )
        {
            if (State == STATE.None || State == STATE.InitNativeFail)
            {
                State = STATE.InitNative;

                // initialize UM InAppPurchaseManager
                UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinished;
                SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
            }

            // Polls every 0.1 seconds until the connection callback sets InitNativeDone or
            // InitNativeFail.
            while (true)
            {
                if (State == STATE.InitNativeFail)
                {
                    Debug.LogWarning("Purchase Native Init failed.");
                    break;
                }
                else if (State == STATE.InitNativeDone)
                {
                    break;
                }

                yield return new WaitForSeconds(0.1f);
            }

            if (State == STATE.InitNativeDone)
            {
                // The billing code is turned back into a store index for the prepare request; the
                // server answers with googlepurchaseprepare.
                int purchaseIdx = Main.Inst.storeManager.BillingCode2Id(purchaseId);
                NetSender.Inst.Request_GooglePurchasePrepare(purchaseIdx);
            }
            else
            {
                LoadingAttacher.DEATTACH();
                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM)
                {
					strTitle = LanguageTable.Inst.Get("popup:error_title"),
					strDescription = LanguageTable.Inst.Get("popup:err_purchase_error"),
					strBtnConfirm = LanguageTable.Inst.Get("button:confirm", "Confirm")
                });
            }
        }
        else
        {
            LoadingAttacher.DEATTACH();
        }
    }

    void PurchaseBackground()
    {
        string saved_recept = EncryptedPlayerPrefs.GetString("saved_recept");
        // An empty or missing saved receipt means nothing is pending.
        if (string.IsNullOrEmpty(saved_recept))
        {
            return;
        }
        string recept = saved_recept;
        GoogleRecept parsed_recept = JsonFx.Json.JsonReader.Deserialize<GoogleRecept>(recept);
        NetSender.Inst.Request_GooglePurchaseBackground(parsed_recept);
    }
    #endregion

    // ==================================
    #region Native
    void OpenNativePurchase(string productId, string gameServerTransactionId)
    {
        if (!this.isInited)
        {
            Debug.LogError("Purchse is not Inited.");
            return;
        }

        Debug.Log("Purchase: " + productId);
        // Stored so OnPurchaseFlowFinished can cancel this server transaction if the store flow
        // fails.
        lastGameServerTransactionId = gameServerTransactionId;

		// The billing code is looked up in the Ultimate Mobile settings; the purchase uses its
		// AndroidId, and the server transaction id returns as developerPayload in
		// OnPurchaseFlowFinished.
		UM_InAppProduct _product = UltimateMobileSettings.Instance.GetProductById(productId);
        if (_product != null)
        {
            Debug.Log("Purchase Android Id: " + _product.AndroidId);
			GamePauseController.Lock();
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(_product.AndroidId, gameServerTransactionId);
			// OnPurchaseFlowFinished unsubscribes itself, so each opened purchase handles exactly
			// one result.
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinished;
        }
		else
        {
            // Nothing further runs here: no pause lock, no subscription and no server request.
            Debug.LogWarning("UM_InAppPurchaseManager product not found: " + productId);
        }
    } 
    #endregion
}
