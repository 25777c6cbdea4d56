/*
 * Turns presses on the spin button into spin requests for SlotController, animating the button
 * and, in STICK mode, a stick sprite. In STICK mode, pressing or dragging pulls the button down by
 * up to minStickYvalue and shrinks the stick to match. Letting go sets bRelease, and Update then
 * moves both back up each frame, calling slotCont.ClickingButton when the button reaches its
 * origin. A plain touch goes through ClickingButton, which pushes the button down and releases it
 * 0.1 seconds later through the same path. Input is ignored unless the slot state is READY.
 */
using UnityEngine;
using System.Collections;

public class SpinController : MonoBehaviour
{
	private	tk2dSprite	spinButton;
	private	tk2dSprite	stick;
	public	ColliderChecker	checker;
	private	bool	bPress = false;

	private	Vector3	originSpritePos;
	private	Vector2	stickSize;
	private	Vector2	originStickSize;

	private	int		maxStickYvalue;
	private int		minStickYvalue;
	public	float	minStickY = 0.5f;

	public	float	fReleaseSpeed = 5;

	private	bool	bRelease = false;

	public	Define.UIRule.SPINCONTROLLER_TYPE spinContType;
	public	SlotController slotCont;

	private float testTime;
	private bool bClick;

	void Start()
	{
		Transform spinTrans = null;
		if (checker == null)
		{
			spinTrans = transform.FindChild("SpinButton");
			if (spinTrans == null)
			{
				return;
			}

            spinButton = spinTrans.GetComponent<tk2dSprite>();
            checker = spinTrans.GetComponent<ColliderChecker>();

			if (checker == null)
			{
				Debug.LogError("Can't found collider" + name);
				return;
			}
		}
		else
		{
			spinTrans = transform.FindChild("SpinButton");
			spinButton = spinTrans.GetComponent<tk2dSprite>();
		}

		if (spinButton == null || checker == null)
		{
			Debug.LogError("Can't found spinButton");
			return;
		}

		// With no type set, the mode is STICK when a child named Stick exists and BUTTON
		// otherwise.
		if (spinContType == Define.UIRule.SPINCONTROLLER_TYPE.NONE)
		{
			spinContType = Define.UIRule.SPINCONTROLLER_TYPE.STICK;
			if (transform.FindChild("Stick") == null)
			{
				spinContType = Define.UIRule.SPINCONTROLLER_TYPE.BUTTON;
			}
		}

		if (spinContType == Define.UIRule.SPINCONTROLLER_TYPE.STICK)
		{
			spinTrans = transform.FindChild("Stick");
			if (spinTrans == null)
			{
				Debug.LogError("Can't found Stick!");
				return;
			}

            stick = spinTrans.GetComponent<tk2dSprite>();

			if (stick == null)
			{
				Debug.LogError("Can't found stick");
				return;
			}

			checker.FuncOnPress = DelegateOnPress;
			checker.FuncOnDrag = DelegateOnDrag;
			checker.FuncOnTouch = DelegateOnTouch;

			originStickSize = stickSize = stick.GetUntrimmedBounds().size;
			originSpritePos = spinButton.transform.position;

			// The pull range is a fraction of the stick's height: height 100 with minStickY 0.5
			// lets the button move down 50.
			maxStickYvalue = (int)stickSize.y;
			minStickYvalue = (int)(stickSize.y * minStickY);
		}
		else if (spinContType == Define.UIRule.SPINCONTROLLER_TYPE.BUTTON)
		{
			// minStickYvalue stays 0 here, so ClickingButton leaves the button at its origin
			// height.
			originSpritePos = spinButton.transform.position;
			checker.FuncOnTouch = DelegateOnTouch;
		}

	}

	void Update()
	{
		testTime += Time.deltaTime;
		if (checker == null)
		{
			return;
		}

		if (!bPress)
		{
			if (checker.IsClicking)
			{
				bPress = true;
			}
		}

		if (checker.IsDrag)
		{
		}

		if (bRelease)
		{
			UpdateReleaseStick();
		}
	}

	bool CheckPopup()
	{
		if (Main.Inst.uiManager == null)
		{
			return true;
		}

		return Main.Inst.uiManager.IsPopupOpen();
	}

	void UpdateReleaseStick()
	{
		// This local shadows the field and records whether the stick is back to full size this
		// frame; the field clears only when that and the button's return happen in the same frame.
		bool bRelease = false;

		stickSize.y += fReleaseSpeed;
		float yScale = stickSize.y / originStickSize.y;
		if (stickSize.y > originStickSize.y)
		{
			stickSize = originStickSize;
			yScale = 1;
			bRelease = true;
		}

		if (stick != null)
		{
			stick.scale = new Vector3(1, yScale, 1);
		}

		Vector3 spinPos = spinButton.transform.position;
		spinPos.y += fReleaseSpeed;
		// Once the button passes its origin it snaps back and the spin is requested; clearing
		// bClick lets ClickingButton accept the next press.
		if (spinPos.y > originSpritePos.y)
		{
			spinPos = originSpritePos;
			if (bRelease)
			{
				this.bRelease = false;
			}

			slotCont.ClickingButton();
			bClick = false;
		}
		spinButton.transform.position =  spinPos;
	}

	void DelegateOnPress(bool isPress)
	{
		if (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.READY)
		{
			checker.SetRelease();
			return;
		}

		// On letting go, the return animation starts only if the button was actually moved.
		if (!isPress)
		{
			//손을 뗐을 때는 값을 저장해서 풀어주기 (손때면 끝)
			if (spinButton.transform.position != originSpritePos)
			{
				ReleaseStick();
			}

			testTime = 0;
			return;
		}

		if (Main.Inst.uiManager.IsPopupOpen())
		{
			checker.SetRelease();
			return;
		}

		Main.Inst.uiManager.ReleasePopupMenus();

        Vector3 spinPosition = spinButton.transform.position;
        spinPosition.y = checker.currentMousePos.y;
		// The button follows the pointer's y, clamped between origin and origin minus
		// minStickYvalue. With origin 0, range 50 and the pointer at -80, it stops at -50, so
		// stick height 100 drops to 50 and its y scale to 0.5.
		if (spinPosition.y > originSpritePos.y)
		{
            spinPosition.y = originSpritePos.y;
		}
		else if (spinPosition.y < originSpritePos.y - minStickYvalue)
		{
            spinPosition.y = originSpritePos.y - minStickYvalue;
		}

        spinButton.transform.position = spinPosition;
		float moveStick = originSpritePos.y - spinPosition.y;
        
		stickSize.y = originStickSize.y - moveStick;
		float yScale = stickSize.y / originStickSize.y;

		if (stickSize.y > originStickSize.y)
		{
			stickSize = originStickSize;
			yScale = 1;
		}

		stick.scale = new Vector3(1, yScale, 1);
	}

	void DelegateOnDrag(Vector2 delta)
	{
		if (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.READY)
		{
			return;
		}
		Vector3 spinPos = spinButton.transform.position;
		spinPos.y = checker.currentMousePos.y;

		if (spinPos.y > originSpritePos.y)
		{
			spinPos.y = originSpritePos.y;
		}
		else if (spinPos.y < originSpritePos.y - minStickYvalue)
		{
			spinPos.y = originSpritePos.y - minStickYvalue;
		}

		spinButton.transform.position = spinPos;
		float moveStick = originSpritePos.y - spinPos.y;

		stickSize.y = originStickSize.y - moveStick;
		float yScale = stickSize.y / originStickSize.y;

		if (stickSize.y > originStickSize.y)
		{
			stickSize = originStickSize;
			yScale = 1;
		}

		stick.scale = new Vector3(1, yScale, 1);
	}

	void DelegateOnTouch()
	{
		if (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.READY)
		{
			return;
		}

		if (Main.Inst.uiManager.IsPopupOpen())
		{
			checker.SetRelease();
			return;
		}

		ClickingButton();
	}

	void	ReleaseStick()
	{
        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BTN_SPIN);
		bRelease = true;
		bPress = false;
	}

	#region public
	public	void	ClickingButton()
	{
		// bClick blocks repeat clicks until the release animation brings the button back to its
		// origin.
		if (bClick)
		{
			return;
		}

		if (Main.Inst.slotManager.slotState != Define.GameRule.SLOT_STATE.READY)
		{
			return;
		}

        Vector3 spinPosition = spinButton.transform.position;
        spinPosition.y = originSpritePos.y - minStickYvalue;
        spinButton.transform.position = spinPosition;
		float moveStick = originSpritePos.y - spinPosition.y;

		stickSize.y = originStickSize.y - moveStick;
		float yScale = stickSize.y / originStickSize.y;

		if (stickSize.y > originStickSize.y)
		{
			stickSize = originStickSize;
			yScale = 1;
		}

		if (stick != null)
		{
			stick.scale = new Vector3(1, yScale, 1);
		}

		bClick = true;
		// test waits 0.1 seconds and then calls ReleaseStick, whose return animation finally
		// requests the spin.
		StartCoroutine(test());
	}

	IEnumerator test()
	{
		yield return new WaitForSeconds(0.1f);
		ReleaseStick();
	}
	#endregion public
}
