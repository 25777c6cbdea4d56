/*
 * Shows a store banner that advertises either a VIP experience multiplier or a timed chip/ticket
 * sale, and hides itself when neither applies. Start caches the child widgets by path and then
 * calls SetBannerData, which writes to those widgets, so it has to run after the lookups. In sale
 * mode a label timer counts down the remaining server time, and a coroutine raises the popup-close
 * trigger once that time has passed.
 */
using System.Collections;
using UnityEngine;

public class StoreBannerController : GameBehaviour 
{
	private UISprite		spBanner;
	private UILabel			lbValue;
	private UILabel			lbSale;
	private UILabel			lbType;
	private UILabel			lbTime;
	private Transform		trEnds;

	void Start()
	{
		spBanner = GetComponent<UISprite>();
		lbValue = transform.Find("Value").GetComponent<UILabel>();
		lbSale = transform.Find("Sale").GetComponent<UILabel>();
		lbType = transform.Find("Type").GetComponent<UILabel>();
		lbTime = transform.Find("Time").GetComponent<UILabel>();
		trEnds = transform.Find("Ends");

		SetBannerData();
	}

	public void SetBannerData()
	{
		// VIP experience wins: any positive rate returns early, so a running sale is not shown to
		// such a user. Example: a rate of 2 shows "2X".
		int vipExp = Main.Inst.storeManager.GetVipExpRate();
		if(vipExp > 0)
		{
			spBanner.spriteName = "popup_store_banner_vip";
			lbValue.text = vipExp.ToString() + "X";
			lbValue.color = Util.ToColor(0xf9d339);
			lbSale.text = ISingleton<LanguageTable>.Inst.Get("store:vipexperience_banner");
			lbSale.color = Util.ToColor(0xf9d339);
			lbType.text = ISingleton<LanguageTable>.Inst.Get("store:vipexperience_account");
            lbType.gameObject.SetActive(true);
            // This branch has no countdown, so the time label and the "Ends" marker are hidden.
            lbTime.gameObject.SetActive(false);
            trEnds.gameObject.SetActive(false);

            gameObject.SetActive(true);
			return;
		}

		Define.InfoRule.StoreInfo storeData = Main.Inst.storeManager.GetStoreInfo();
		// Remaining time is eventEnd minus the current server time. The banner hides when the
		// event flag is 0 or when that difference is zero or negative, e.g. end 1000 and now 1000.
		if(storeData.isEvent == 0 || storeData.eventEnd - Main.Inst.serverTime.GetCurrentServerTime() <= 0)
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		lbType.gameObject.SetActive(true);
		lbTime.gameObject.SetActive(true);
		trEnds.gameObject.SetActive(true);
		// An event type outside these three cases leaves sprite and texts unchanged, while the
		// countdown below still starts.
		switch(storeData.eventType)
		{
			case Define.InfoRule.StoreEventType.chip:
		 		spBanner.spriteName = "popup_store_banner_1";
				lbValue.text = storeData.eventAmount.ToString() + "X";
				lbValue.color = Util.ToColor(0xffb81e);
				lbSale.color = Util.ToColor(0xffb81e);
				lbSale.text = ISingleton<LanguageTable>.Inst.Get("store:sale", "SALE");
				lbType.text = ISingleton<LanguageTable>.Inst.Get("store:chips", "Chips");
				lbType.color = Util.ToColor((uint)0x56c3de);
				break;
			case Define.InfoRule.StoreEventType.ticket:
				spBanner.spriteName = "popup_store_banner_2";
				lbValue.text = storeData.eventAmount.ToString() + "X";
				lbValue.color = Util.ToColor(0xf4ff49);
				lbSale.color = Util.ToColor(0xf4ff49);
				lbSale.text = ISingleton<LanguageTable>.Inst.Get("store:sale", "SALE");
				lbType.text = ISingleton<LanguageTable>.Inst.Get("store:ticket", "Ticket");
				lbType.color = Util.ToColor((uint)0x56c3de);
				break;
			case Define.InfoRule.StoreEventType.chipnticket:
				spBanner.spriteName = "popup_store_banner_3";
				lbValue.text = storeData.eventAmount.ToString() + "X";
				lbValue.color = Util.ToColor(0xff7f21);
				lbSale.color = Util.ToColor(0xff7f21);
				lbSale.text = ISingleton<LanguageTable>.Inst.Get("store:sale", "SALE");
				lbType.text = ISingleton<LanguageTable>.Inst.Get("store:salestring", "Chips & Ticket");
				lbType.color = Util.ToColor((uint)0xffe764);
				break;
		}

		// The remaining time is computed again here and on the next line instead of being reused,
		// so each call reads the server clock afresh.
		Helper.LabelTimer.ATTACH(this, lbTime, storeData.eventEnd - Main.Inst.serverTime.GetCurrentServerTime(), Define.Common.TimeDisplayType.HourMinSec, Define.Common.TimerType.DAY_TYPE);

		// WaitForSeconds counts scaled game time, so the close fires after the remaining seconds
		// of game time.
		StartCoroutine(EventTimeOff(storeData.eventEnd - Main.Inst.serverTime.GetCurrentServerTime()));
	}

	IEnumerator EventTimeOff(float time)
	{
		yield return new WaitForSeconds(time);
		
		Trigger("OnClosePopup");
	}

}
