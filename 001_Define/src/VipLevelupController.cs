/*
 * Plays a VIP level-up popup. The static OPEN loads the prefab asynchronously, places it under the
 * UI root and sets the emblem for the user's current VIP level. Start hides the object, then after
 * 0.3 s plays the sound, registers the back button and plays the intro with the second clip
 * queued. Closing plays the third clip, and OnFinishCloseAnim unregisters and destroys the popup.
 */
using UnityEngine;

/// <summary>
/// - VIP Level Up Animation 표시
/// - Back Key 터치로 창을 닫을 수 있음
/// </summary>
public class VipLevelupController : MonoBehaviour
{
	[SerializeField]
	private UITexture emblem;

	[SerializeField]
	private Animation anim;

	private static System.Action openedCallback;
	private static System.Action<GameObject> createdCallback;

	private void Start()
	{
		gameObject.SetActive(false);
		anim.Stop();

		Util.DelayAction(Main.Inst, 0.3f, () =>
			{
				AudioCommonManager.Inst.PlayAudio(AUDIO_ID.VIP_LVUP, false, false);

				BackButtonController.Inst.Register(this, OnClick_Close);
				gameObject.SetActive(true);
				anim.Play();
				anim.PlayQueued("VIPLevelUp_Popup2", QueueMode.CompleteOthers);
			});
	}

	public void OnClick_Close()
	{
		if (CloseAnimation()) {
			Util.DelayAction(Main.Inst, 0.3f, () =>
				{
					// A current slot id of 0 reloads the lobby; otherwise the next scheduled popup
					// is shown.
					if(Main.Inst.gameManager.currentSlotID == 0){
						Main.Inst.LoadScene("Lobby", true);
					}else{
						Main.Inst.popupScheduler.ShowNext();
					}
				});
		}
	}
	bool CloseAnimation()
	{
		// Close is accepted only while the second clip is playing, so presses during the intro or
		// while closing do nothing.
		if (false == anim.IsPlaying("VIPLevelUp_Popup2")) {
			return false;
		}

		anim.Play("VIPLevelUp_Popup3");
		return true;
	}

	public void OnClick_LearnMore()
	{
	}

	public static bool OPEN(object param)
	{
		AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/Game_Common/Prefab/VIPLevelUp", "VIPLevelUp", "Game_Common", prefab =>
			{
				var go = Util.Instantiate(prefab, FindObjectOfType<UIRoot>().gameObject);
				var vc = go.GetComponent<VipLevelupController>();

				string emblemName = "common_emblem_vip" + Main.Inst.gameManager.UserMgr.Get().vip;
				vc.emblem.mainTexture = AssetBundleManager.getAsset<Texture2D>("AssetBundles/Game_Common/Texture/Vip/" + emblemName, emblemName, "Game_Common");
			});

		// Returns true right away, while the prefab load finishes later.
		return true;
	}
	public void OnFinishCloseAnim()
	{
		BackButtonController.Inst.Unregister(this);
		Object.Destroy(gameObject);

		Debug.Log("VipLevelUpController::Close");
	}

}
