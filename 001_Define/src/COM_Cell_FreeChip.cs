/*
 * A free-chip cell that counts down to the user's tsFreechip timestamp and switches its button
 * between a waiting face and a ready face. SetEndTime takes the seconds left from server time and
 * resets the state; it runs after Main attaches, on OnEnable once Main exists, and on every
 * free-chip update. Update lowers timeCounter each frame. It calls _UpdateButton only when the
 * whole-second value changes, which swaps the texture row, the button's enabled flag, the label
 * and the effect.
 */
using UnityEngine;

public class COM_Cell_FreeChip : ICOM_Cell
{
	public GameObject EffectEnable;
	
	public float		timeCounter;
	/// <summary>
	/// Holds the whole-second value last drawn; SetEndTime sets it to -1 so that the next Update
	/// always differs from it and redraws.
	/// </summary>
	int					lastTime;
	
	public enum STATE
	{
		READY,
		WAIT,
		UNKNOWN,
	};
	
	public STATE State = STATE.UNKNOWN;
	
	void Start()
	{
		Main.WaitAttach(this, SetEndTime);
	}
	
	void Update()
	{
		timeCounter = Mathf.Max(0f, timeCounter - Time.deltaTime);
		
		// Redraws once per second. For example, 3.4 drops to 2.9 after half a second, (int) goes
		// from 3 to 2, and the button updates.
		if( lastTime != (int)timeCounter )
		{
			lastTime = (int)timeCounter;
			_UpdateButton();
		}
	}
	
	void OnEnable()
	{
		if( Main.IsInstance() )
			SetEndTime();
	}
	
	void _UpdateButton(bool forceUpdate=false)
	{
		int lastSec = (int)timeCounter;
		
		if( lastSec == 0 )
		{
			// Once READY, later per-second calls at zero do nothing, so the delayed switch below
			// is not scheduled again.
			if( !forceUpdate && State == STATE.READY )
				return;
			
			State = STATE.READY;
			
			lblText.text = Util.SecToString_24H(lastSec);	// 안보이게 텍스트 초기화
			
			if( !forceUpdate )
			{
				// When the countdown reaches zero during play, the ready face appears after a
				// one-second delay; a forced update from SetEndTime applies it at once instead.
				Util.DelayAction( this, 1.0f, () => 
				{
					texButton.uvRect = new Rect(0f, 0.5f, 1f, 0.5f);
					
					texButton.GetComponent<UIButton>().enabled = true;
					lblText.gameObject.SetActive(false);
					EffectEnable.SetActive(true);
				});
				return;
			}
			else
			{
				texButton.uvRect = new Rect(0f, 0.5f, 1f, 0.5f);
				
				texButton.GetComponent<UIButton>().enabled = true;
				lblText.gameObject.SetActive(false);
				EffectEnable.SetActive(true);
				return;
			}
		}
		else
		{
			// 초기에는 텍스트가 바로 보이면 안됨. "아직 FreeChip이 없습니다." 까지 기다려줘야 함.
			if( State != STATE.WAIT )
			{
				// Row y=0 of the texture is the waiting face and row y=0.5 is the ready face; the
				// button stays disabled while waiting.
				texButton.uvRect = new Rect(0f, 0f, 1f, 0.5f);
				
				texButton.GetComponent<UIButton>().enabled = false;
				lblText.gameObject.SetActive(true);
				EffectEnable.SetActive(false);
			}
			
			lblText.text = Util.SecToString_24H(lastSec);
			
			State = STATE.WAIT;
		}
	}
	
	public override void SetButtonImage (string name)
	{
		base.SetButtonImage(name);
		
		if( texButton != null )
			texButton.height = 274;
	}
	
	public void SetEndTime()
	{
		long tsFreechip = Main.GetInstance().gameManager.UserMgr.Get().tsFreechip;
		float leftTime = Mathf.Max(0, tsFreechip - Main.GetInstance().serverTime.GetCurrentServerTime());
		// 코루틴 이슈로 여기서 타이머 돌림.
		State = STATE.UNKNOWN;
		// Remaining seconds, floored at 0 so a timestamp in the past gives an immediate READY.
		timeCounter = leftTime;
		lastTime = -1;
		
		// Forced, so the READY face is applied even when State was already READY, and without the
		// one-second delay.
		_UpdateButton(true);
	}
	
	public override void OnUpdatedFreeChip (Param param)
	{
		SetEndTime();
	}
}
