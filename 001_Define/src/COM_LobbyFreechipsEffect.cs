/*
 * A lobby free-chips button that runs its own countdown to the user's tsFreechip timestamp. While
 * time remains, the button is disabled, the countdown label shows and the text is grey. At zero it
 * shows particles and "collect now", and the button is enabled. SetEndTime loads the remaining
 * time whenever the object is enabled and on every free-chip update. Update then lowers
 * timeCounter each frame and calls EnableFreechip on every frame, which guards most changes so
 * repeated calls do not toggle objects.
 */
using UnityEngine;

public class COM_LobbyFreechipsEffect : GameBehaviour
{
	public GameObject			EffectParticle;
	public UILabel				labelCountdown;
	public UILabel				labelFreeChip;
	public UILabel				labelCollectNow;
	
	UIButton					btnFreechips;
	
	/// <summary>
	/// Starts far above zero so the button stays in the disabled state until SetEndTime supplies
	/// the real remaining time.
	/// </summary>
	float						timeCounter = 99999f;
	int							lastTimeCount = 99999;
	
	protected override void Awake()
	{
		base.Awake();
		btnFreechips = GetComponent<UIButton>() as UIButton;
	}
	
	void Start()
	{
	}
	
	void OnEnable()
	{
		Main.WaitAttach(this, SetEndTime);
	}
	
	void Update()
	{
		// The whole second is captured before the decrement, so the label text is rebuilt only on
		// the frame a second boundary is crossed.
		lastTimeCount = (int)timeCounter;
		timeCounter = Mathf.Max(0f, timeCounter - Time.deltaTime);
		
		if( timeCounter == 0f )
		{
			EnableFreechip(true);
		}
		else
		{
			if( lastTimeCount != (int)timeCounter )
				labelCountdown.text = Util.SecToString_24H((int)timeCounter);
			
			EnableFreechip(false);
		}
	}
	
	void EnableFreechip(bool bEnable)
	{
		if( bEnable )
		{
			if( EffectParticle.activeSelf == false )
				EffectParticle.SetActive(true);
			if( labelCountdown.gameObject.activeSelf == true )
				labelCountdown.gameObject.SetActive(false);
			// Re-enables only a button that is off or still in the Disabled visual state; the
			// state is set instantly through the second argument.
			if( btnFreechips.enabled == false
			 || btnFreechips.state	== UIButtonColor.State.Disabled )
			{
				btnFreechips.enabled = true;
				btnFreechips.SetState(UIButtonColor.State.Normal, true);
			}
			
			labelFreeChip.color = Util.Color(255, 255, 255);
			labelCollectNow.enabled = true;
		}
		else
		{
			if( EffectParticle.activeSelf == true )
				EffectParticle.SetActive(false);
			if( labelCountdown.gameObject.activeSelf == false )
				labelCountdown.gameObject.SetActive(true);
			// Disables the button and forces the Disabled visual state instantly.
			if( btnFreechips.enabled == false
			 || btnFreechips.state	!= UIButtonColor.State.Disabled )
			{
				btnFreechips.enabled = false;
				btnFreechips.SetState(UIButtonColor.State.Disabled, true);
			}
			
			labelFreeChip.color = Util.Color(141, 141, 141);
			labelCollectNow.enabled = false;
		}
	}
	
	public void SetEndTime()
	{
		long tsFreechip = Main.GetInstance().gameManager.UserMgr.Get().tsFreechip;
		float leftTime = Mathf.Max(0, tsFreechip - Main.GetInstance().serverTime.GetCurrentServerTime());
		// 코루틴 이슈로 여기서 타이머 돌림.
		timeCounter = leftTime;
		Debug.Log("SetEndTime: "+timeCounter);
		// Applies the state at once instead of waiting for the next Update.
		if( timeCounter <= 0 )
		{
			EnableFreechip(true);
		}
		else
		{
			EnableFreechip(false);
		}
	}
	
	public override void OnUpdatedFreeChip (Param param)
	{
		SetEndTime();
	}
};
