/*
 * Switches a lobby button between a plain chip button and an event button whose sprite shows the
 * sale multiplier. Start resolves the buttons, then SetBannerData picks one from the store info.
 * It runs again when the event time runs out and on each chips event.
 */
using System.Collections;
using UnityEngine;

public class StoreButtonController : GameBehaviour 
{
	UIButton 		ChipButton;
	UIButton 		EventButton;

	UIButton		EventAmountBtn;

	UISprite 		spEventAmount;
	
	void Start()
	{
		ChipButton = transform.Find("ChipButton").GetComponent<UIButton>();

		spEventAmount = transform.Find("EventButton/EventAmount").GetComponent<UISprite>();

		// The event node carries several UIButton components. The one whose tweenTarget is the
		// amount sprite drives that sprite; any other is taken as EventButton, and if there are
		// several, the last one wins.
		UIButton[] sButton = transform.Find("EventButton").GetComponents<UIButton>();
		for(int i = 0; i < (int)sButton.Length; ++i)
		{
			if(sButton[i].tweenTarget == spEventAmount.gameObject)
			{
				EventAmountBtn = sButton[i];
			}
			else
			{
				EventButton = sButton[i];
			}
		}
		
		SetBannerData();
	}

	public void SetBannerData()
	{
		Define.InfoRule.StoreInfo storeData = Main.Inst.storeManager.GetStoreInfo();
		// No event flag, or no remaining server time, shows the chip button instead.
		if(storeData.isEvent == 0 || storeData.eventEnd - Main.Inst.serverTime.GetCurrentServerTime() <= 0)
		{
			ChipButton.gameObject.SetActive(true);
			EventButton.gameObject.SetActive(false);
			return;
		}

		ChipButton.gameObject.SetActive(false);
		EventButton.gameObject.SetActive(true);
		string nowSprite = SetEventAmountSprite(storeData.eventAmount);
		spEventAmount.spriteName = nowSprite;
		
		StartCoroutine(EventTimeOff(storeData.eventEnd - Main.Inst.serverTime.GetCurrentServerTime()));
	}

	private string SetEventAmountSprite(int amount)
	{
		// Names are built from the amount, e.g. 3 gives "lobby_top_btn_event_3x" for normal and
		// hover, and "lobby_top_btn_event_3x_spin" for pressed and disabled.
		string normalSprite = string.Format("lobby_top_btn_event_{0}x", amount);
		string pushSprite = string.Format("lobby_top_btn_event_{0}x_spin", amount);

		EventAmountBtn.normalSprite = normalSprite;
		EventAmountBtn.hoverSprite = normalSprite;
		EventAmountBtn.pressedSprite = pushSprite;
		EventAmountBtn.disabledSprite = pushSprite;
		
		return normalSprite;
	}

	IEnumerator EventTimeOff(float time)
	{
		yield return new WaitForSeconds(time);
		
		// After the wait, rerunning SetBannerData takes the expired branch and brings back the
		// chip button.
		SetBannerData();
	}

	public override void OnGetChipsEvent(Param param)
	{
		SetBannerData();
	}

}
