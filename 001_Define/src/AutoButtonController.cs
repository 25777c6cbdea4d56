using UnityEngine;

/// <summary>
/// 인게임 오토 버튼. 누르면 오토 스핀을 켜고 끈다 (SlotMachineManager.SetAuto).
/// 오토나 프리스핀 중에는 IDLE 이 아니므로 아래 패널의 스핀 버튼이 막힌다.
/// </summary>
public class AutoButtonController : MonoBehaviour
{
	public enum BUTTON_STATE
	{
		IDLE,
		AUTO,
		FREESPIN
	}

	public static AutoButtonController Inst = null;

	private BUTTON_STATE state = BUTTON_STATE.IDLE;
	private SpinController spinCont = null;

	public BUTTON_STATE AutoButtonState
	{
		get { return state; }
	}

	void Awake()
	{
		Inst = this;
	}

	void OnDestroy()
	{
		if (Inst == this)
			Inst = null;
	}

	public void SetButton(Define.UIRule.AUTOBUTTON_STATE s)
	{
		switch (s)
		{
			case Define.UIRule.AUTOBUTTON_STATE.AUTO:
				state = BUTTON_STATE.AUTO;
				break;
			case Define.UIRule.AUTOBUTTON_STATE.SPIN:
				state = BUTTON_STATE.IDLE;
				break;
			case Define.UIRule.AUTOBUTTON_STATE.FREESPIN:
				state = BUTTON_STATE.FREESPIN;
				break;
		}
	}

	public SpinController getSpinController()
	{
		if (spinCont == null)
		{
			GameObject stick = GameObject.Find("SpinStick");
			if (stick != null)
				spinCont = stick.GetComponent<SpinController>();
		}
		return spinCont;
	}

	// NGUI 클릭
	void OnClick()
	{
		if (Main.Inst.slotManager == null)
			return;

		if (state == BUTTON_STATE.IDLE)
			Main.Inst.slotManager.SetAuto(true);
		else if (state == BUTTON_STATE.AUTO)
			Main.Inst.slotManager.SetAuto(false);
	}
}
