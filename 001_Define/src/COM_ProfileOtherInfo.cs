/*
 * Shows another player's profile with like, friend, join and report controls. Init sets the report
 * button from the stored ban list, remembers a one-shot callback and requests the profile from the
 * cache. Load then either fills the view and sets the three button groups from the profile, or
 * closes the profile window and opens an error popup. In both cases the callback fires after Load.
 * OnClickReport toggles the ban and refreshes the photo here, in the lobby friends list and in an
 * open leaderboard.
 */
using UnityEngine;
using Define;
using UIRule = Define.UIRule;
using InfoRule = Define.InfoRule;
using System;

public class COM_ProfileOtherInfo : GameBehaviour {

    public GameObject contents;

	[SerializeField]
    private GameObject[] btnLike;
	[SerializeField]
    private GameObject[] btnJoin;
	[SerializeField]
    private GameObject[] btnFriend;
	[SerializeField]
	private UIButton btnReport;

	public GameObject LayoutOnline;
	public GameObject LayoutOffline;

	readonly string ReportBtnSprite = "popup_btn_mini_02";
	readonly string ReportCancelBtnSprite = "popup_btn_mini_05";

	/// <summary>
	/// The last profile that Load received; OnClickReport passes it on when it refreshes the photo.
	/// </summary>
	private InfoRule.UserProfile profile;

	private string _characterId;
	/// <summary>
	/// Invoked after the next Load and then cleared, so a later Load does not fire it again.
	/// </summary>
	private Action callbackLoadDone = null;
	public InfoRule.UserProfile GetProfile() {
		return this.profile;
	}

    public void Init(string characterId, bool isReload, Action callback) {

		if (!isReload) {
			this.contents.SetActive(false);
		}
		Helper.LoadingAttacher.ATTACH(this.gameObject);

		this._characterId = characterId;

		this.btnReport.normalSprite = Main.Inst.gameManager.OthersMgr.IsBanUser(characterId) ? this.ReportCancelBtnSprite : this.ReportBtnSprite;
		// Searching inactive children too finds the label even while it is hidden.
		this.btnReport.GetComponentInChildren<UILabel>(true).text = Main.Inst.gameManager.OthersMgr.IsBanUser(characterId) ? LanguageTable.Inst.Get("profile:report02", "REPORT CANCEL") : LanguageTable.Inst.Get("profile:report01", "REPORT");

		this.callbackLoadDone = callback;
		UserProfileCacheManager.Inst.Load(characterId, this.Load, false);
    }

    void Load(InfoRule.UserProfile profile) {

		if (profile != null) 
		{
			this.profile = profile;

			this.contents.SetActive(true);

			Helper.LoadingAttacher.DEATTACH(this.gameObject);
			ProfileInfoAttacher.ATTACH(this.gameObject, profile);

			this.SetLikeButton(profile);
			this.SetFriendButton(profile);
			this.SetJoinButton(profile);
		}
		else {
			Helper.LoadingAttacher.DEATTACH(this.gameObject);
			
			ProfileController profileController = GameObject.FindObjectOfType<ProfileController>();
			if (profileController != null) {
				profileController.OnClick_Close();
			}

			string strTitle = LanguageTable.Inst.Get("popup:err_profile_title", null);
			string strDesc = LanguageTable.Inst.Get("popup:err_profile_mesg", null);
			if (Debug.isDebugBuild) {
				// Debug builds append the requested character id to the message.
				strDesc = string.Format("{0} (UID={1})", strDesc, _characterId);
			}
			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(UIRule.SELECT_TYPE.CONFIRM, false, true) { strTitle = strTitle, strDescription = strDesc });
		}

		if (callbackLoadDone != null) {
			callbackLoadDone();
			callbackLoadDone = null;
		}
    }

    void SetLikeButton(InfoRule.UserProfile profile) {

		// Seconds until another like is allowed, floored at 0; any positive value selects the
		// waiting variant with its countdown.
		float sec = Mathf.Max(0, profile.remainLikeAgainTime - Main.GetInstance().serverTime.GetCurrentServerTime());

        if (sec > 0)
        {
			// btnLike[1] is the waiting variant, showing the like count and a countdown;
			// btnLike[0] is the available one.
			btnLike[0].SetActive(false);
			btnLike[1].SetActive(true);

			btnLike[1].transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = UIRule.TransValueToString.ToMoney(profile.likeCount);
			Helper.LabelTimer.ATTACH(this, btnLike[1].transform.FindChild("LabelLikeTime").gameObject.GetComponent<UILabel>(), sec, Common.TimeDisplayType.MinSec, Common.TimerType.DAY_TYPE);
        }
        else
        {
			btnLike[0].SetActive(true);
			btnLike[1].SetActive(false);
			btnLike[0].transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = UIRule.TransValueToString.ToMoney(profile.likeCount);
        }
    }

    void SetFriendButton(InfoRule.UserProfile profile) {

		// Exactly one of three buttons is shown, and a pending request takes precedence over an
		// existing friendship.
		if (profile.inTheRequest) {

			this.btnFriend[0].SetActive(false);
			this.btnFriend[1].SetActive(false);
			this.btnFriend[2].SetActive(true);
		}
		else
		if (profile.isFriend) {

			this.btnFriend[0].SetActive(false);
			this.btnFriend[1].SetActive(true);
			this.btnFriend[2].SetActive(false);
		}
		else {

			this.btnFriend[0].SetActive(true);
			this.btnFriend[1].SetActive(false);
			this.btnFriend[2].SetActive(false);
		}
    }

    void SetJoinButton(InfoRule.UserProfile profile) {

	    // A positive slotId for the last table selects the online layout. There, btnJoin[0] shows
	    // only when the viewer is not in a slot; in every other case btnJoin[1] shows.
	    if (profile.lastPlayTableInfo.slotId > 0) {
			if (Main.Inst.gameManager.currentSlotID > 0) {
				this.btnJoin[0].SetActive(false);
				this.btnJoin[1].SetActive(true);
			}
			else {
				this.btnJoin[0].SetActive(true);
				this.btnJoin[1].SetActive(false);
			}
			this.LayoutOnline.SetActive(true);
			this.LayoutOffline.SetActive(false);
		}
		else {
			this.btnJoin[0].SetActive(false);
			this.btnJoin[1].SetActive(true);
			this.LayoutOnline.SetActive(false);
			this.LayoutOffline.SetActive(true);
		}
    }

	void OnClickReport()
	{
		// Toggles the ban state and swaps the sprite and label to the opposite action.
		if(Main.Inst.gameManager.OthersMgr.IsBanUser(this._characterId))
		{
			Main.Inst.gameManager.OthersMgr.RemoveBanUser(this._characterId);
			this.btnReport.normalSprite = ReportBtnSprite;
			this.btnReport.GetComponentInChildren<UILabel>().text = LanguageTable.Inst.Get("profile:report01", "REPORT");
		}
		else
		{
			Main.Inst.gameManager.OthersMgr.AddBanUser(this._characterId);
			this.btnReport.normalSprite = ReportCancelBtnSprite;
			this.btnReport.GetComponentInChildren<UILabel>().text = LanguageTable.Inst.Get("profile:report02", "REPORT CANCEL");
		}

		// Refreshes the photo here, then in the lobby friends list when a lobby exists, and in the
		// leaderboard only while it is open.
		ProfileInfoAttacher.Update(this.gameObject, this.profile, Define.InfoRule.USERINFO_TYPE.PHOTO);

		if (SceneLobbyV2.Inst != null)
		{
			SceneLobbyV2.Inst.lobbyMainFriendsController.UpdateUserProfile(_characterId);
		}
		
		if (COM_Leaderboard.IsOpened())
		{
			COM_Leaderboard.Instance.UpdateProfilePicture(_characterId);
		}
	}
}
