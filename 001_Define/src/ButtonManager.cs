/*
 * Handles the lobby button: opens a yes/no popup filled with localized leave texts and, when the
 * player confirms, broadcasts OnLeaveInGame through GameBehaviour.Trigger.
 */
using UnityEngine;
using Define;
using UIRule = Define.UIRule;

public class ButtonManager : MonoBehaviour {
	
	private static EventDelegate.Callback onClick_Setting = null;

	public void OnClick_Lobby()
	{
		PopupSelect.OPEN(new PopupSelect.PopupSelectParam(UIRule.SELECT_TYPE.YES_NO, false, true)
		{
			strTitle = ISingleton<LanguageTable>.Inst.Get("ingame:leave_title"),
			strDescription = ISingleton<LanguageTable>.Inst.Get("ingame:leave_ask"),
			strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn1"),
			strBtnCancel = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn2"),
			
			callbackConfirm = () =>
			{
				GameBehaviour.Trigger("OnLeaveInGame");
			}
		});
	}
}
