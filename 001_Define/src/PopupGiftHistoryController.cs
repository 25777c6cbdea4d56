/*
 * Gift-record popup for the player or another profile. SHOW instantiates it under a parent, sets
 * the title and stores the profile with Init before Start runs. Start then reads gifts and item
 * effects from that profile, or from the current user when it is null. It builds one row per
 * recent gift and lists up to five active effects.
 */
using UnityEngine;

public class PopupGiftHistoryController : COM_PopupWindow {

    public UIScrollView ScrollView;
    public UIGrid Grid;
    public COM_GiftRecordRow defaultRow;
    public GameObject EffectLayout;
    /// <summary>
    /// Running suffix for row names, so rows come out as Row000, Row001 and so on.
    /// </summary>
    int rowIdx = 0;

    Define.InfoRule.UserProfile profile;

	private void Init(Define.InfoRule.UserProfile profile)
	{
		this.profile = profile;
	}

    void Start() {
		Define.InfoRule.RecentGift[] recentGift = (profile == null) ? 
			Main.Inst.gameManager.UserMgr.Get().recentGift :
			profile.recentGift;

		if(recentGift != null && recentGift.Length > 0)
        {
            foreach(Define.InfoRule.RecentGift gift in recentGift)
            {
                Define.InfoRule.GiftHistoryInfo info = new Define.InfoRule.GiftHistoryInfo();
                info.id = 0;
                info.itemId = gift.itemId;
                info.name = gift.characterName;
                info.photo = gift.characterThumb;
                info.charId = gift.characterId;
                AddGiftHistory(info);
            }
        }

        Util.DelayAction(this, 0f, delegate
        {
            ScrollView.ResetPosition();
        });

		Define.InfoRule.CharacterItem[] items = (profile == null) ?
			Main.Inst.gameManager.UserMgr.Get().characterItem :
			profile.characterItem;

		if(items != null)
        {
            int idx = 0;
            foreach(Define.InfoRule.CharacterItem item in items)
            {
                // Seconds left before expiry by server time; for example, expire 1000 at time 400
                // gives 600 s. Expired items are skipped without taking a row, and the loop stops
                // after five are shown.
                int time = (int)(item.expire - Main.Inst.serverTime.GetCurrentServerTime());
                if (time <= 0)
                    continue;

                AddGiftEffect(idx++, item, time);
                if (idx >= 5)
                    break;
            }
        }

        Grid.Reposition();
    }

    /// <summary>
    /// idx 0 fills Row01/LabelLeft and Row01/LabelRight, and an item type of 3 reads the text
    /// "item:effect03".
    /// </summary>
    private void AddGiftEffect(int idx, Define.InfoRule.CharacterItem item, int sec)
    {
        UILabel lbEffName = EffectLayout.transform.FindChild(string.Format("Row{0:00}/LabelLeft", idx + 1)).gameObject.GetComponent<UILabel>();
        UILabel lbEffTime = EffectLayout.transform.FindChild(string.Format("Row{0:00}/LabelRight", idx + 1)).gameObject.GetComponent<UILabel>();

        lbEffName.text = ISingleton<LanguageTable>.Inst.Get(string.Format("item:effect{0:00}", item.type));
        lbEffTime.text = Util.SecToString_24H(sec, Define.Common.TimeDisplayType.HourMinSec);
    }

    public void AddGiftHistory(Define.InfoRule.GiftHistoryInfo info)
    {
        GameObject row = Util.Instantiate(defaultRow.gameObject);
        row.GetComponent<COM_GiftRecordRow>().SetData(info);
        row.name = string.Format("Row{0:000}", rowIdx++);
		row.SetActive(true);
    }

    protected override void OnClick_Exit()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns to the profile the history came from. That is the player's own profile popup under
    /// the same parent, or another player's profile by character id.
    /// </summary>
    public void OnClick_Back()
    {
		if(profile == null)
			PopupProfileController.SHOW (transform.parent.gameObject);
		else 
			ProfileController.SHOW (ProfileController.Type.OtherInfo, profile.characterId);
        Destroy(gameObject);
    }

	public static void SHOW(Define.InfoRule.UserProfile profile, GameObject parent = null)
	{
		if (parent == null) {
			parent = GameObject.Find ("UI Root");
		}
		
		GameObject res = AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/Popup_GiftRecords", "Popup_GiftRecords", "Game_Common");
		GameObject popup = Util.Instantiate (res, parent);
		popup.SetActive (true);

		PopupGiftHistoryController ctrl = popup.GetComponent<PopupGiftHistoryController> ();
		if (profile == null)
			ctrl.SetTitle (Main.Inst.gameManager.UserMgr.Get ().name);
		else
			ctrl.SetTitle (profile.name);

		ctrl.Init(profile);
	}
}
