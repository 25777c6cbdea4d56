/*
 * Drives a toggle menu button whose "Detail" child holds Payouts and Settings buttons. Start finds
 * the toggle and panel, binds the two buttons by method name and hides the panel. ClickToggle
 * passes this object to uiManager.ReleasePopupMenus, then mirrors the toggle value onto the panel.
 * Both menu actions open their popup and then close the menu through OnClosePopupMenu.
 */
using UnityEngine;
using System.Collections;
using Valrinor;

public class IngameMenuController : MonoBehaviour {

	UIToggle toggle;
	GameObject detailObj;

	// Use this for initialization
	void Start () {
		toggle = GetComponent<UIToggle>();
		detailObj = transform.Find("Detail").gameObject;
		
		// A missing toggle is only logged here, and ClickToggle then does nothing.
		if(toggle == null)
			Debug.LogError("Need Toggle Component! : " + this.name);

		var payout = detailObj.transform.Find("Payouts").GetComponent<UIButton>();
		var setting = detailObj.transform.Find("Settings").GetComponent<UIButton>();
		
		// EventDelegate looks methods up by name, so these strings must match OnPayout and
		// OnSetting.
		payout.onClick.Add((new EventDelegate(this, "OnPayout")));
		setting.onClick.Add((new EventDelegate(this, "OnSetting")));

		detailObj.gameObject.SetActive(false);
	}

	public void OnPayout()
	{
		Main.Inst.uiManager.PopupPayoutOpen();
		OnClosePopupMenu();
	}

	public void OnSetting()
	{
		PopupOption.OPEN ();
		OnClosePopupMenu();
	}

	public void ClickToggle()
	{
		if(toggle == null)
			return;
		
		Main.Inst.uiManager.ReleasePopupMenus(this.gameObject);
		
		if(toggle.value)
			detailObj.gameObject.SetActive(true);
		else
			detailObj.gameObject.SetActive(false);
	}

	public void OnClosePopupMenu()
	{
		// The toggle is cleared as well as the panel, so the next click opens the menu again.
		toggle.value = false;
		detailObj.gameObject.SetActive(false);
	}

	private IEnumerator Reposition()
	{
		//tweenrotation 에러 수정 차례를 기다린다.
		yield return null;
		
		UIPanel panel = gameObject.transform.parent.GetComponent<UIPanel>();
		
		// Example: a window 1000 wide gives x = 430, so this button moves to +430 and HomeButton
		// to the mirrored -430.
		float x = panel.GetWindowSize().x / 2 - 70;
		
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x, pos.y, pos.z);
		
		gameObject.transform.parent.FindChild("HomeButton").localPosition = new Vector3(-x, pos.y, pos.z);
	}
}
