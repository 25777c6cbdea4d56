/*
 * Offers one package product from the "store" table. Start picks a random index, fills the chip,
 * ticket and price labels, stores the show time and makes the back button ask for confirmation.
 * ReservePopup queues the popup through SimplePopup and the popup scheduler while the static
 * refCount is zero, and ShowPopup also requests that it be shown. Any close, whether by back
 * button or by the popup's close action, runs CloseAlert, and only its cancel branch actually
 * closes through the owner.
 */
using Boomlagoon.JSON;
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;
using GameCommon;
using Helper;
using System;

public class PackagePopupData : SimplePopupData
{
    private DB_StoreProduct[] products;
    private int randIndex;

    [SerializeField]
    private UILabel lblChip;
    [SerializeField]
    private UILabel lblTicket;
    [SerializeField]
    private UILabel lblPrice;
    
    void Start()
    {
        products = ISingleton<DBManager>.Inst.GetTable("store").MappingArray<DB_StoreProduct>();
        // low and high become the first and last indices whose type is PACKAGE.
        int low = int.MaxValue;
        int high = 0;
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].type == (int)InfoRule.SHOP_TYPE.PACKAGE)
            {
                low = low > i ? i : low;
                high = high < i ? i : high;
            }
        }
        // The int overload of Random.Range excludes its max, so high + 1 keeps the last package;
        // packages at 4 and 7 give an index from 4 to 7.
        randIndex = UnityEngine.Random.Range(low, high + 1);
        lblChip.text = Define.UIRule.TransValueToString.ToPoint(products[randIndex].chip_purchase);
        lblTicket.text = string.Format(ISingleton<LanguageTable>.Inst.Get("package_popup:bonus_ticket"), Define.UIRule.TransValueToString.ToPoint(products[randIndex].ticket_purchase));
        lblPrice.text = "$" + products[randIndex].cash_usd;

        // The show time is stored as server time under "packagePopupTime".
        EncryptedPlayerPrefs.SetString("packagePopupTime", Main.Inst.serverTime.GetCurrentServerTime().ToString());

        BackButtonController.Inst.Register(this, CloseAlert);
    }

    public void OnClickButton()
    {
        // The second argument is true only when the VIP exp rate is above zero.
        PurchaseAndroidController.Inst.Purchase(products[randIndex].code, Main.Inst.storeManager.GetVipExpRate() > 0 ? true : false);
    }
    
    private void CloseAlert()
    {
        // Confirm re-registers the back handler and leaves the popup open. Cancel closes through
        // the owner after a 0.13 second delay. useScheduler false opens the question directly.
        PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO_REVERSE, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("popup:packages_ask"),
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:yes"),
            strBtnCancel = ISingleton<LanguageTable>.Inst.Get("button:no"),
            
            callbackConfirm = () =>
            {
                BackButtonController.Inst.Register(this, CloseAlert);
            },

            callbackCancel = () =>
            {
                Util.DelayAction(this, 0.13f, () => 
                {
                    this.owner.OnClickClose(true);
                });
            },

            useScheduler = false
        };

        PopupSelect.OPEN(param);
    }

    public void GoToShop()
    {
        Helper.LoadingAttacher.ATTACH();
        Main.Inst.storeManager.SetPopupStore(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, true);
        NetSender.Inst.Request_StoreList();
        
        this.owner.OnClickClose(true);
    }
       
    private void OnDisable()
    {
        BackButtonController.Inst.Unregister(this);
    }
    
    /// <summary>
    /// Number of package popups currently shown; it rises after show and falls after close, and
    /// ReservePopup refuses while it is above zero.
    /// </summary>
    private static int refCount = 0;

    public static bool ReservePopup(object param = null)
    {
        if (refCount > 0)
            return false;

        SimplePopup.InitData popupData = new SimplePopup.InitData(Define.AssetBundle.PackagePopupData, (GameObject obj, SimplePopup.Option option) => 
        {
            Helper.LoadingAttacher.DEATTACH();
            PackagePopupData popup = obj.GetComponent<PackagePopupData>();
            // Clamping keeps the count from dropping below zero on an unmatched close.
            option.onAfterShow = () => { refCount = Mathf.Clamp(++refCount, 0, Int32.MaxValue); };
            option.onAfterClose = () => { refCount = Mathf.Clamp(--refCount, 0, Int32.MaxValue); };
            // The popup's close action runs CloseAlert, so the question is asked before closing.
            option.onClose = new EventDelegate(popup.CloseAlert);
        }, new SimplePopup.Option()
        { 
            title = "package_popup:title", 
            isCloseAfterConfirm = true,
            isUseButtonImage = false,
            isManagedByPopupScheduler = true,
            size = new Vector2(1046, 1200)
        });        
        
        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup, new PopupScheduler.InitData(SimplePopup.Show, popupData));        
        
        return true;
    }
    
    public static bool ShowPopup(object param = null)
    {
        // When the reservation is refused, no show is requested and false is returned.
        if (!ReservePopup(param))
            return false;

        Main.Inst.popupScheduler.RequestShow(new PopupScheduler.PopupType[1] { PopupScheduler.PopupType.OtherPopup });
        
        return true;
    }
    
    public override void OnClosePopup(Param param)
    {
        base.owner.OnClickClose(true);
    }
}
