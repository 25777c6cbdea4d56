/*
 * Fills one store row, either from a StoreItemInfo or from a JSON node. It shows the base amount,
 * the VIP multiplier, the paid total, VIP points, the price, a flag and a chip or ticket icon.
 * InitComponents caches the labels that both SetData overloads write to, so it has to run first.
 * When the store event applies to the item kind, SetEventValue swaps the plain amount label for an
 * event panel. OnClickBtn sends the billing code stored by the last SetData call to the purchase
 * controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Define;
using UIRule = Define.UIRule;
using InfoRule = Define.InfoRule;

/// <summary>
/// 아이템 저장소 - 아이템 정보 보여주는 컴포넌트
/// </summary>
public class SellItemController : MonoBehaviour
{
    /// <summary>
    /// A type of 1 reads the chip amount and 2 reads the ticket amount. Any other value leaves the
    /// amount at 0 and shows the ticket icon.
    /// </summary>
    public int type;
    public int id;
    private UILabel itemValue;         // 아이템 가격
    private UILabel times;             // VIP의 지급칩 증가율
    private UILabel totalValue;        // 실제 지급될 양
    private UILabel lbVIPpoint;        // VIP 포인트
    private UILabel sellPrice;         // 판매가격
    private GameObject eventValue;     // 이벤트 결과 정보
    /// <summary>
    /// Set by SetData and sent to the purchase call when the button is clicked.
    /// </summary>
    private string billingCode = string.Empty;       // 빌링코드
    private UISprite background;    // 배경
    public float saleValue;     // 아이템 칩 가격 할인율
    public float salePoint;     // 아이템 vip 포인트 할인율
    public Define.UIRule.SELLITEM_TYPE SellItemType;

    private UIButton BuyButton;
    private List<GameObject> IconType;             // 아이템 종류 아이콘 ( 0=chip, 1=ticket )

    /// <summary>
    /// Each child is found by a fixed path. Find returns null for a missing child, so GetComponent
    /// or gameObject on that result throws here.
    /// </summary>
    public void InitComponents()
    {
        itemValue = transform.Find("Value").GetComponent<UILabel>();
        times = transform.Find("TierTimes").GetComponent<UILabel>();
        totalValue = transform.Find("ResultValue").GetComponent<UILabel>();
        lbVIPpoint = transform.Find("VipPoint").GetComponent<UILabel>();
        sellPrice = transform.Find("Btn/CashValue").GetComponent<UILabel>();
        IconType = new List<GameObject>();
        IconType.Add(transform.Find("IconType/Chip").gameObject);
        IconType.Add(transform.Find("IconType/Ticket").gameObject);
        eventValue = transform.Find("EventValue").gameObject;
        eventValue.SetActive(false);

        BuyButton = transform.Find("Btn").GetComponent<UIButton>();
        BuyButton.onClick.Add(new EventDelegate(this, "OnClickBtn"));
        background = GetComponent<UISprite>();
    }

    public void SetData(InfoRule.StoreItemInfo info)
    {
        type = info.type;
        id = info.id;
        billingCode = info.billingCode;
        int value = 0;
        int eventValueMultiple = 1;
        InfoRule.StoreInfo storeInfo = Main.Inst.storeManager.GetStoreInfo();
        int nVipExpRate = Main.Inst.storeManager.GetVipExpRate();

        // For chip items, the event multiplier applies unless the event type is ticket. For ticket
        // items, it applies whenever eventType is nonzero. Otherwise the multiplier stays 1.
        if (type == 1)
        {
            value = info.chip;
            if (storeInfo.isEvent > 0 && storeInfo.eventType != InfoRule.StoreEventType.ticket)
                eventValueMultiple = storeInfo.eventAmount;
        }
        else if (type == 2)
        {
            value = info.ticket;
            if (storeInfo.isEvent > 0 && storeInfo.eventType != 0)
                eventValueMultiple = storeInfo.eventAmount;
        }

        // Resets to the plain amount view first, so a reused row does not keep an earlier event
        // panel. SetEventValue below may switch it back.
        itemValue.gameObject.SetActive(true);
        eventValue.gameObject.SetActive(false);
        itemValue.text = UIRule.TransValueToString.ToPoint(value);
        float vipRate = 1f + DBTools.VipBonusValue(Main.Inst.gameManager.UserMgr.Get().vip, type);
        times.text = "x" + vipRate.ToString();
        // Rounding happens before the event multiplier. For example, with value 1000, vipRate 1.5
        // and multiplier 2, round(1500) is 1500, and 1500 × 2 gives a total of 3000.
        totalValue.text = UIRule.TransValueToString.ToPoint((long)Mathf.Round(value * vipRate) * eventValueMultiple);
        // The two-value text is used only when the VIP experience rate is positive and the
        // experience point figure is larger than the normal one.
        if (nVipExpRate > 0 && info.vipPointByVipExperience > info.vipPoint)
        {
            lbVIPpoint.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:includepts_vipexperience"), info.vipPoint, info.vipPointByVipExperience);
        }
        else
        {
            lbVIPpoint.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:includepts"), info.vipPoint);
        }
        // With the "0.##" format, 4.99 shows as "$4.99" and 5 shows as "$5".
        sellPrice.text = "$" + info.cashUSD.ToString("0.##");

        // 월등히 상단 - 최고의 기회, 최대 이벤트 판매 중 
        UIRule.STORE_FLAG flag = UIRule.STORE_FLAG.NONE;
        // If both flags are 1, MostPopular is chosen and BestValue is not shown.
        if (info.isMostPopular == 1)    // 최대 이벤트 판매 중
            flag = UIRule.STORE_FLAG.MOST_POPULAR;
        else if (info.isBestValue == 1) // 최고의 기회
            flag = UIRule.STORE_FLAG.BEST_VALUE;
        SetFlag(flag);

        if (storeInfo.isEvent > 0)
        {
            SetEventValue(type, value, storeInfo);
        }

        if (type == 1)
        {
            IconType[0].SetActive(true);
            IconType[1].SetActive(false);
        }
        else
        {
            IconType[0].SetActive(false);
            IconType[1].SetActive(true);
        }
    }

    /// <summary>
    /// Follows the same steps as the StoreItemInfo overload. It reads the values from JSON keys and
    /// always uses the plain VIP point text.
    /// </summary>
    public void SetData(SimpleJSON.JSONNode N)
    {
        type = N["type"].AsInt;
        id = N["id"].AsInt;
        billingCode = N["code"].Value;
        int chip = 0, eventValueMultiple = 1;
        InfoRule.StoreInfo storeInfo = Main.Inst.storeManager.GetStoreInfo();

        if (type == 1)
        {
            chip = N["chip"].AsInt;
            if (storeInfo.isEvent > 0 && storeInfo.eventType != InfoRule.StoreEventType.ticket)
                eventValueMultiple = storeInfo.eventAmount;
        }
        else if (type == 2)
        {
            chip = N["ticket"].AsInt;
            if (storeInfo.isEvent > 0 && storeInfo.eventType != 0)
                eventValueMultiple = storeInfo.eventAmount;
        }

        itemValue.gameObject.SetActive(true);
        eventValue.gameObject.SetActive(false);
        itemValue.text = UIRule.TransValueToString.ToPoint(chip);
        float vipRate = 1f + DBTools.VipBonusValue(Main.Inst.gameManager.UserMgr.Get().vip, type);
        times.text = "x" + vipRate.ToString();
        totalValue.text = UIRule.TransValueToString.ToPoint((long)Mathf.Round(chip * vipRate) * eventValueMultiple);  // '(스토어_칩기본양 x VIP_VIP보너스) x 이벤트적용 = 팝업_ {2} 합계 칩수' 
        lbVIPpoint.text = String.Format(ISingleton<LanguageTable>.Inst.Get("store:includepts"), N["vipPoint"].Value);
        sellPrice.text = "$" + N["cashUSD"].AsFloat.ToString("0.##");

        // 월등히 상단 - 최고의 기회, 최대 이벤트 판매 중 
        UIRule.STORE_FLAG flag = UIRule.STORE_FLAG.NONE;
        if (N["isMostPopular"].AsInt == 1)  // 최대 이벤트 판매 중
            flag = UIRule.STORE_FLAG.MOST_POPULAR;
        else if (N["isBestValue"].AsInt == 1)  // 최고의 기회 
            flag = UIRule.STORE_FLAG.BEST_VALUE;
        SetFlag(flag);

        if (storeInfo.isEvent > 0)
        {
            SetEventValue(type, chip, storeInfo);
        }

        if (type == 1)
        {
            IconType[0].SetActive(true);
            IconType[1].SetActive(false);
        }
        else
        {
            IconType[0].SetActive(false);
            IconType[1].SetActive(true);
        }
    }

    /// <summary>
    /// The VIP bonus flag is read from the store manager at click time, not when the row was
    /// filled.
    /// </summary>
    public void OnClickBtn()
    {
        Debug.Log("BillingCode=" + billingCode);
        bool isVipBonus = (Main.Inst.storeManager.GetVipExpRate() > 0) ? true : false;
        PurchaseAndroidController.Inst.Purchase(billingCode, isVipBonus);
    }

    /// <summary>
    /// A p of 1 selects the bg2 sprite. Any other value selects bg1.
    /// </summary>
    public void SetBg(int p)
    {
        if (p == 1)
            background.spriteName = "popup_store_list_bg2";
        else
            background.spriteName = "popup_store_list_bg1";
    }

    /// <summary>
    /// Looks the flag objects up on every call. If either one is missing, it logs and leaves both
    /// unchanged.
    /// </summary>
    public void SetFlag(UIRule.STORE_FLAG flag)
    {
        Transform mostPopularTransform = transform.Find("Flag/MostPopular");
        Transform bestValueTransform = transform.Find("Flag/BestValue");
        if (mostPopularTransform == null || bestValueTransform == null)
        {
            Debug.LogError("Can't found Flags : " + mostPopularTransform + " " + bestValueTransform);
            return;
        }

        switch (flag)
        {
            case UIRule.STORE_FLAG.NONE:
                mostPopularTransform.gameObject.SetActive(false);
                bestValueTransform.gameObject.SetActive(false);
                break;
            case UIRule.STORE_FLAG.MOST_POPULAR:
                mostPopularTransform.gameObject.SetActive(true);
                bestValueTransform.gameObject.SetActive(false);
                break;
            case UIRule.STORE_FLAG.BEST_VALUE:
                mostPopularTransform.gameObject.SetActive(false);
                bestValueTransform.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Returns without changes when the event kind doesn't match the item: a chip item during a
    /// ticket event, or a ticket item during a chip event.
    /// </summary>
    public void SetEventValue(int type, int nVal, InfoRule.StoreInfo storeInfo)
    {
        if (type == 1 && storeInfo.eventType == InfoRule.StoreEventType.ticket)
            return;
        else if (type == 2 && storeInfo.eventType == InfoRule.StoreEventType.chip)
            return;

        // 이벤트 타입에 맞는 정보 설정
        itemValue.gameObject.SetActive(false);
        eventValue.gameObject.SetActive(true);
        UILabel itemValueInEvent = eventValue.transform.Find("Value").GetComponent<UILabel>();
        itemValueInEvent.text = UIRule.TransValueToString.ToPoint(nVal);
        UILabel eventValueInEvent = eventValue.transform.Find("EventValue").GetComponent<UILabel>();
        // The event panel shows the base amount and the amount times eventAmount. For example,
        // 1000 with eventAmount 2 shows 1000 and 2000.
        eventValueInEvent.text = UIRule.TransValueToString.ToPoint(nVal * storeInfo.eventAmount);
        UILabel percent = eventValue.transform.Find("Percent").GetComponent<UILabel>();
        // The percent text receives eventAmount × 100 as a string, so an eventAmount of 2 passes
        // "200".
        percent.text = String.Format(ISingleton<LanguageTable>.Inst.Get("store:morechips"), (storeInfo.eventAmount * 100).ToString());
    }
}
