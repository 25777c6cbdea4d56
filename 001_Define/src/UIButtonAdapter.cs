/*
 * While disableForSpin is set, keeps an NGUI button disabled whenever reels are rolling or a free
 * spin is running, and releases popup menus when the button is clicked. SetEnableBtn takes
 * priority: while it has disabled the button, Update returns early, so a change in spin state
 * cannot turn the button back on.
 */
using UnityEngine;
using System.Collections.Generic;
using Define.UIRule;

/// <summary>
/// 팝업 메뉴가 있을 시, 화면 터치되면 팝업 메뉴를 Release시키는 기능
/// </summary>
public class UIButtonAdapter : MonoBehaviour
{
	public INGAME_BUTTON_TYPE id;
	public bool disableForSpin;
	public EventDelegate OnCloseFunc;

	UIButton button;
	List<EventDelegate> listDelegate = new List<EventDelegate>();
	bool bEnable = true;

	void Start()
	{
		button = GetComponent<UIButton>();
		// Without a UIButton, spin handling is turned off, so Update never touches the null button
		// reference.
		if (button == null)
			disableForSpin = false;
		else
			button.isEnabled = bEnable;

		if (OnCloseFunc != null)
			listDelegate.Add(OnCloseFunc);
	}
	
	void Update()
	{
		if (!bEnable)
			return;

		if (!disableForSpin)
			return;

		if (Main.Inst.slotManager != null)
		{
			if (Main.Inst.slotManager.slotState == Define.GameRule.SLOT_STATE.ROLLING || Main.Inst.slotManager.IsFreeSpin())
				button.isEnabled = false;
			else
				button.isEnabled = true;
		}
	}

	public void OnClick()
	{
		if (Main.Inst.slotManager == null || Main.Inst.uiManager == null )
			return;
		
		Main.Inst.uiManager.ReleasePopupMenus(gameObject);
	}

	public void OnClose()
	{
		EventDelegate.Execute(listDelegate);
	}

	public void SetEnableBtn(bool enable = true)
	{
		bEnable = enable;

		if (button != null )
			button.isEnabled = bEnable;
	}
}
