/*
 * Draws the social point gauge as two mirrored bars with sampled header animations, and keeps
 * three labels showing the reward value. A gauge gain goes from PlayMySocialGage through the gauge
 * chip animation to UpdatePointAfterAnim. That method reads the point from the game manager, moves
 * the bar through SetSocialPoint and returns the slot to READY. A completed event goes from
 * PlayWinSocialEvent, which waits for READY and shows the centre effect, to OnFinishCenterEffect,
 * which resets the bar and queues ResultPopup. SetSocialPoint either jumps the bar or eases it
 * through the nested TweeningTo, which Update advances each frame.
 */
using UnityEngine;
using System.Collections;

using Lib;

public class SocialBarController : MonoBehaviour
{
	public float MaxValue = 900f / 1000f; //UV값을 1.0f부터 0.9f사이의 값으로 설정해야하기 때문.
	private float timeVal = 0.5f;

	Animation LeftAni;
	Animation RightAni;

	UITexture spLeftBar;
	UITexture spRightBar;

	string clipname;

	UILabel lbChip;
	UILabel lbAniChip;
	UILabel lbGageChip;

	int maxSocialValue;
	int curSocialValue;
	GameObject winSocialEvent;

	int		updatePoint;
	float	timer;
	bool	bCheckUpdate;

	TweeningTo tweener;
	ExtendedAnimator gaugeChip;
	ExtendedAnimator centerEffect;

	// Use this for initialization
	void Start()
	{
		Transform leftObj = transform.Find("LeftBar");
		Transform rightObj = transform.Find("RightBar");

		if (leftObj == null || rightObj == null)
		{
			Debug.LogError("SocialbarController Error!!!");
		}

		LeftAni = leftObj.Find("Header").GetComponent<Animation>();
		RightAni = rightObj.Find("Header").GetComponent<Animation>();

		LeftAni.Stop();
		RightAni.Stop();

		// Both headers are sampled by this name, so the right header needs a clip with the same
		// name.
		clipname = LeftAni.clip.name;

		spLeftBar = leftObj.Find("Texture").GetComponent<UITexture>();
		spRightBar = rightObj.Find("Texture").GetComponent<UITexture>();

		lbChip = transform.Find("Center/Value").GetComponent<UILabel>();
		lbAniChip = transform.Find("Center_EffectAll/Center_Effect/Value").GetComponent<UILabel>();
		Animator anim = transform.Find("Social_Gage/Social_GageChip").GetComponent<Animator>();
		gaugeChip = gameObject.AddComponent<ExtendedAnimator>();
		gaugeChip.Init(anim, "Social_GageChip", UpdatePointAfterAnim);
		lbGageChip = anim.transform.Find("GageCenterChip/Value").GetComponent<UILabel>();

		winSocialEvent = transform.Find("Center_EffectAll").gameObject;
		anim = winSocialEvent.transform.Find("Center_Effect").GetComponent<Animator>();
		centerEffect = winSocialEvent.AddComponent<ExtendedAnimator>();
		centerEffect.Init(anim, "ProgressCente", OnFinishCenterEffect, true);

		// This first SetSocialPoint passes bInit, which jumps the bar without using the tweener,
		// so tweener can be created last.
		SetPercent(0);
		maxSocialValue = Main.Inst.gameManager.tableSocialMaxPoint;
		SetSocialPoint(Main.Inst.gameManager.tableSocialPoint, Define.UIRule.TransValueToString.ToMoney(Main.Inst.gameManager.tableSocialRewardChips), true);

		tweener = new TweeningTo();
	}

	void UpdatePointAfterAnim()
	{
		//업데이트실행.
		SetSocialPoint(Main.Inst.gameManager.tableSocialPoint, Define.UIRule.TransValueToString.ToMoney(Main.Inst.gameManager.GetSocialTotalValue()));

		if (Main.Inst.slotManager != null)
		{
			Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
		}
	}

	void OnFinishCenterEffect()
	{
		winSocialEvent.SetActive(false);
		
		//Social Bar 실행시켜줌.
		SetSocialPoint(Main.Inst.gameManager.tableSocialPoint, Define.UIRule.TransValueToString.ToMoney(Main.Inst.gameManager.tableSocialRewardChips), true);
		Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup, new PopupScheduler.InitData(ResultPopup, null));
		Main.Inst.popupScheduler.RequestShow();
	}

	public void PlayMySocialGage(int count)
	{
		// Only counts 1 to 3 play the gauge; anything else returns the slot to READY here, since
		// UpdatePointAfterAnim will not run to do it.
		if (count == 0 || count > 3)
		{
			//사회헌신 포인트가 없을때는 더 이상 진행하지 않음
			if (Main.Inst.slotManager != null)
			{
				Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
			}
			Debug.LogError("Error Social Count : " + count);
			return;
		}

		gaugeChip.Play();

		AudioCommonManager.Inst.PlayAudio(AUDIO_ID.SOCIALCHIP_2);
	}

	public bool ResultPopup(object param)
	{
		SetPercent(0);

		long chip = Main.Inst.gameManager.GetSocialTotalValue();

		System.Action<GameObject, SimplePopup.Option> action = (obj, popupOption) =>
		{
			InGame.SocialActionPopupData data = obj.GetComponent<InGame.SocialActionPopupData>();
			data.Init(Define.UIRule.TransValueToString.ToMoney(Main.Inst.gameManager.GetSocialTotalValue()));
		};

		SimplePopup.Option option = new SimplePopup.Option();
		option.title = "social:title";
		option.isManagedByPopupScheduler = true;
		option.onAfterClose = () =>
		{
			if (Main.Inst.uiManager != null)
			{
				Main.Inst.uiManager.SetChip(Main.Inst.gameManager.UserMgr.Get().chip);
			}
		};

		if (Main.Inst.slotManager.IsAuto())
		{
			option.autoCloseTime = 5.0f;			//자동잠김인경우 5초 띄움//
		}
		else
		{
			option.autoCloseTime = 0;				//자동잠김이 아닌경우 팝업이 자동으로 닫치지 않음//
		}

		SimplePopup.Show(Define.AssetBundle.SocialActionPopupData, action, option);

		return true;
	}

	public void PlayWinSocialEvent()
	{
		StartCoroutine(_PlayWinSocialEvent());
	}

	public IEnumerator _PlayWinSocialEvent()
	{
		while (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.READY)
		{
			yield return null;
		}

		winSocialEvent.SetActive(true);

		if (Main.Inst.gameManager.OthersMgr != null)
		{
			Main.Inst.gameManager.OthersMgr.AllSocialWin();
		}

		AudioCommonManager.Inst.PlayAudio(AUDIO_ID.SOCIALCHIP_3);
	}

	public void SetSocialPoint(int point, string value, bool bInit = false)
	{
		// A zero maximum would divide by zero in ChangeValue and in the tweener, so nothing is
		// drawn.
		if (maxSocialValue == 0)
		{
			Debug.Log("Max Social Value is Zero!");
			return;
		}

		// A non-initial point that is not above the current one is not drawn now. CheckUpdateValue
		// stores it, and Update applies it with bInit after 10 seconds unless an accepted update
		// cancels it first.
		if (!bInit && curSocialValue >= point)
		{
			CheckUpdateValue(point);
			return;
		}

		bCheckUpdate = false;

		if (bInit)
		{
			ChangeValue(point);
		}
		else
		{
			tweener.Set(this, point, curSocialValue, timeVal);
		}
		lbChip.text = value;
		lbAniChip.text = value;
		lbGageChip.text = value;

		curSocialValue = point;
	}

	void Update()
	{
		if (tweener != null)
		{
			tweener.Update();
		}

		if (bCheckUpdate)
		{
			timer -= Time.deltaTime;

			if (timer < 0)
			{
				bCheckUpdate = false;
				SetSocialPoint(updatePoint, Define.UIRule.TransValueToString.ToMoney(Main.Inst.gameManager.GetSocialTotalValue()), true);
			}
		}
	}

	private void CheckUpdateValue(int point)
	{
		// The 10-second timer starts only with the first deferred call; later calls replace the
		// point but keep the deadline.
		if (!bCheckUpdate)
		{
			timer = 10f;
		}

		updatePoint = point;
		bCheckUpdate = true;
	}

	private void SetPercent(float percent)
	{
		// The fill is scaled by MaxValue, so a full gauge fills 0.9 and percent 0.5 fills 0.45.
		float per = MaxValue * percent;
		spLeftBar.fillAmount = per;
		spRightBar.fillAmount = per;

		//Left
		LeftAni[clipname].normalizedTime = percent;
		// The clip is enabled, sampled at the fill's normalized time and disabled again, so the
		// header pose tracks the gauge without playing.
		LeftAni[clipname].enabled = true;
		LeftAni.Sample();
		LeftAni[clipname].enabled = false;

		//Right
		RightAni[clipname].normalizedTime = percent;
		RightAni[clipname].enabled = true;
		RightAni.Sample();
		RightAni[clipname].enabled = false;
	}

	private void ChangeValue(int newValue)
	{
		float new_per = (float)newValue / (float)maxSocialValue;
		SetPercent(new_per);
	}

	#region TweeningTo
	class TweeningTo
	{
		SocialBarController barController;

		private float targetValue;
		private float currentValue;
		private float remainTime;

		private float unitValuePer1Sec;


		public void Update()
		{
			if (remainTime <= 0)
				return;

			remainTime -= Time.deltaTime;
			currentValue += unitValuePer1Sec * Time.deltaTime;

			// Once the target is reached or time runs out, the value is clamped, so the last frame
			// lands exactly on the target.
			if (currentValue >= targetValue || remainTime <= 0)
			{
				currentValue = targetValue;
				remainTime = 0;
			}

			barController.SetPercent(currentValue / barController.maxSocialValue);
		}

		public void Set(SocialBarController controller, float targetVal, float currentVal, float time)
		{
			// If a tween for the same controller is still running, it continues from its in-flight
			// value instead of currentVal, so the bar does not jump back.
			if (barController != controller)
			{
				barController = controller;
				currentValue = currentVal;
			}
			else if (remainTime <= 0)
			{
				currentValue = currentVal;
			}

			targetValue = targetVal;
			remainTime = time;

			// The rate covers the remaining gap in the given time: 300 to 600 in 0.5 seconds is
			// 600 points per second.
			unitValuePer1Sec = (targetValue - currentValue) / time;
		}
	}
	#endregion
}
