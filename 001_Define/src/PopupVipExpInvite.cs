/*
 * Shows the VIP experience invitation: an animated letter greeting the user by name, with a sound.
 * For the first 5 seconds after Start, touches on the background do nothing. A later touch opens a
 * SimplePopup with the experience details and destroys the invitation. When that popup closes,
 * CallbackExit stores a flag in encrypted prefs and asks the server to start the experience. OPEN
 * matches the scheduler's ShowMethod signature.
 */
using Define;
using System;
using UnityEngine;

public class PopupVipExpInvite : MonoBehaviour
{
	private Animator anim;

	private ColliderCheckerForNGUI checker;

	private float time;

	private UILabel note;

	private void Start()
	{
		this.anim = base.transform.Find("MailObject").GetComponent<Animator>();
		if (this.anim == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		this.anim.Play("VipExperience");
		this.checker = base.transform.Find("Background").GetComponent<ColliderCheckerForNGUI>();
		this.checker.FuncOnTouch = new DG_ON_TOUCH(this.OnTouch);
		this.note = base.transform.Find("MailObject/Mail/Note/Label").GetComponent<UILabel>();
		this.note.text = string.Format(ISingleton<LanguageTable>.Inst.Get("vipexperience:invite", null), Main.Inst.gameManager.UserMgr.Get().name);
		// Real time since startup, which Time.timeScale does not affect, so the 5-second guard
		// holds even while the game is paused.
		this.time = Time.realtimeSinceStartup;
		AudioCommonManager.Inst.PlayAudio(AUDIO_ID.VIP_INVITE, false, false);
	}

	/// <summary>
	/// The invitation is destroyed only when a touch is accepted, so early touches simply leave it
	/// open.
	/// </summary>
	public void OnTouch()
	{
		if (this.time + 5f < Time.realtimeSinceStartup)
		{
			Define.AssetBundle.Data vipExpPopupData = Define.AssetBundle.VipExpPopupData;
			SimplePopup.Option option = new SimplePopup.Option();
			option.title = "vipexperience:popup_title";
			option.isCloseAfterConfirm = true;
			option.onAfterClose = new Action(PopupVipExpInvite.CallbackExit);
			SimplePopup.Show(vipExpPopupData, null, option);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Static so it can run after this object is gone, through the SimplePopup close callback.
	/// </summary>
	public static void CallbackExit()
	{
		EncryptedPlayerPrefs.SetInt(Lobby.NoticeAndEventController.ConditionVipExpirence, 1);
		NetSender.Inst.Request_StartUserVipExperience();
	}

	/// <summary>
	/// Returns true as soon as loading starts, before the prefab exists, so the scheduler counts it
	/// as open at once. The param argument is not used.
	/// </summary>
	public static bool OPEN(object param)
	{
		AssetBundleManager.getAssetAsync(Main.Inst, "AssetBundles/Game_Common/Prefab/VipExperience", "VipExperience", "Game_Common", delegate(GameObject prefab)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			Util.InitGameObject(gameObject.transform, GameObject.Find("UI Root").transform);
			gameObject.SetActive(true);
			gameObject.name = "VipExperienceInvite";
		}, true);
		return true;
	}
}
