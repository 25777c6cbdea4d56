/*
 * Shows one profile popup under a parent, which defaults to the "UI Root" object. SHOW loads the
 * prefab from an asset bundle, titles it with the current user's name and raises a static count
 * that OnDestroy lowers, so IS_POPUPED blocks a second copy. Both buttons open their popup under
 * the same parent and then destroy this one.
 */
using UnityEngine;
using System;
using Define;
using InfoRule = Define.InfoRule;
using Helper;

public class PopupProfileController: COM_PopupWindow {
	private Define.InfoRule.UserProfile profile;

	// Command
	private static int ReferenceCount = 0;
	private void Init(InfoRule.UserProfile profile) {
		this.profile = profile;

	}
	#region OverrideFunc
	override protected void OnDestroy() {
		base.OnDestroy();
		ReferenceCount = Mathf.Max(0, ReferenceCount-1);
	}

	#endregion

	public void OnClick_GiftHistory() {
		PopupGiftHistoryController.SHOW(profile, this.transform.parent.gameObject);
		UnityEngine.Object.Destroy(this.gameObject);
	}
	public void OnClick_EditProfile() {
		PopupProfileEditController.SHOW(this.transform.parent.gameObject);
		UnityEngine.Object.Destroy(this.gameObject);
	}
	public static void SHOW(GameObject parent = null) {
		if(IS_POPUPED()) {
			return;
		}

		if(parent == null) {
			parent = GameObject.Find("UI Root");
		}
		
		GameObject obj = Util.Instantiate(AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/Popup_Profile", "Popup_Profile", "Game_Common"), parent);
		obj.SetActive(true);
		
		PopupProfileController instance = obj.GetComponent<PopupProfileController>();
		instance.SetTitle(Main.Inst.gameManager.UserMgr.Get().name);
		instance.Init(null);
		ReferenceCount += 1;
	}
	public static bool IS_POPUPED() {
		return ReferenceCount > 0 ? true : false;
	}
}
