/*
 * Fills the gift tab of a user profile with up to three active gift effects and their countdowns,
 * plus a scrolling list of recently received gifts. Init shows a loading overlay and asks the
 * profile cache for the character. The Load callback fills both sections and removes the overlay,
 * or closes the profile window if no profile came back. Each effect countdown runs on its own
 * added GameBehaviour, which is tracked so that OnDisable can stop and destroy it together with
 * the grid rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Define;
using InfoRule = Define.InfoRule;
using System;

public class COM_ProfileGiftHistory : GameBehaviour {

    public UILabel[] labelEffectName; 
    public UILabel[] labelEffectExpires;

    public GameObject prefabRow;
	public GameObject prefabRowDummy;

    public UIGrid scrollGrid;
	public GameObject contents;

	public UILabel labelEmptyEffect;
	public UILabel labelEmptyGift;

	/// <summary>
	/// Extra components that Load adds, one per effect, to host label timers; OnDisable empties
	/// this list.
	/// </summary>
	private List<GameBehaviour> timerBehaviours = new List<GameBehaviour>();

	public void Init(string characterId, bool isReload) {
		// On a first open the contents stay hidden until Load succeeds; a reload keeps the old
		// contents visible meanwhile.
		if (!isReload) {
			this.contents.SetActive(false);
		}
		Helper.LoadingAttacher.ATTACH(this.gameObject);
		global::UserProfileCacheManager.Inst.Load(characterId, this.Load, false);
	}

	private void Load(InfoRule.UserProfile profile) {
		if (profile == null) {
			Helper.LoadingAttacher.DEATTACH(this.gameObject);
			ProfileController profileController = UnityEngine.Object.FindObjectOfType<ProfileController>();
			if (profileController != null) {
				profileController.OnClick_Close();
			}
			return;
		}
		this.contents.SetActive(true);
		if (profile.characterItem != null) {
			DBTable itemTable = DBManager.Inst.GetTable("item");
			// Only three effect label slots exist, so items past the third are ignored; both label
			// arrays need at least three entries.
			int effectCount = Mathf.Min(3, profile.characterItem.Length);
			for (int i = 0; i < effectCount; i++) {
				this.labelEffectName[i].gameObject.SetActive(true);
				this.labelEffectExpires[i].gameObject.SetActive(true);
				int itemType = itemTable.Get<int>(profile.characterItem[i].id, "type");
				// Types 1 and 2 fill the localized text with 2 and type 3 fills it with 1; any
				// other type shows a dash.
				if (itemType == 1) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost01", null), 2);
				}
				else if (itemType == 2) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost02", null), 2);
				}
				else if (itemType == 3) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost03", null), 1);
				}
				else {
					this.labelEffectName[i].text = "-";
				}
				// Seconds left until expire by server time, floored at 0; for example, expire 1000
				// and server time 1200 give 0.
				int remainSeconds = (int)Mathf.Max(0f, profile.characterItem[i].expire - Main.Inst.serverTime.GetCurrentServerTime());
				Debug.LogWarning(string.Format("### Gift Effects: {0}, {1}sec", itemType, remainSeconds));
				GameBehaviour monoBehaviour = base.gameObject.AddComponent<GameBehaviour>();
				this.timerBehaviours.Add(monoBehaviour);
				Helper.LabelTimer.ATTACH(monoBehaviour, this.labelEffectExpires[i], remainSeconds, Common.TimeDisplayType.HourMinSec, Common.TimerType.DAY_TYPE);
				base.StartCoroutine(this.FinishTime(this.labelEffectName[i], this.labelEffectExpires[i], remainSeconds, monoBehaviour));
			}
			for (int j = effectCount; j < 3; j++) {
				this.labelEffectName[j].gameObject.SetActive(false);
				this.labelEffectExpires[j].gameObject.SetActive(false);
			}
			this.labelEmptyEffect.gameObject.SetActive(false);
		}
		else {
			for (int k = 0; k < 3; k++) {
				this.labelEffectName[k].gameObject.SetActive(false);
				this.labelEffectExpires[k].gameObject.SetActive(false);
			}
			// The empty-effect label is shown only when characterItem is null.
			this.labelEmptyEffect.gameObject.SetActive(true);
		}
		if (profile.recentGift != null) {
			DBTable itemTable = DBManager.Inst.GetTable("item");
			int giftCount = profile.recentGift.Length;
			int row = 0;
			for (row = 0; row < giftCount; row++) {
				DB_Item item = itemTable.Mapping<DB_Item>(profile.recentGift[row].itemId);
				GameObject rowObject = Util.Instantiate(this.prefabRow, this.scrollGrid.gameObject);
				rowObject.SetActive(true);
				COM_GiftRecordRow giftRow = rowObject.GetComponent<COM_GiftRecordRow>();
				giftRow.sprItem.spriteName = item.resource;
				giftRow.labelItemName.text = LanguageTable.Inst.Get(string.Format("item:{0}", item.resource), null);
				if (item.chip_gift > 0) {
					giftRow.labelItemDesc.text = string.Format(LanguageTable.Inst.Get(string.Format("item:desc_{0}", item.resource), null), item.chip_gift);
				}
				else {
					giftRow.labelItemDesc.text = LanguageTable.Inst.Get(string.Format("item:desc_{0}", item.resource), null);
				}
				giftRow.labelUserName.text = profile.recentGift[row].characterName;
				giftRow.characterId = profile.recentGift[row].characterId;
				TextureCacheManager.Inst.Attach(giftRow.textureUser, profile.recentGift[row].characterThumb, 280, 280, FilterMode.Bilinear);
			}
			// Pads the grid with dummy rows up to four, so two gifts add two dummies and no gifts
			// add four.
			while (row < 4) {
				GameObject dummyRow = Util.Instantiate(this.prefabRowDummy, this.scrollGrid.gameObject);
				dummyRow.SetActive(true);
				row++;
			}
			// Reposition lays out the new rows before the parent scroll view is reset.
			this.scrollGrid.Reposition();
			this.scrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			// With no gifts, the empty-gift label is shown over the four dummy rows.
			this.labelEmptyGift.gameObject.SetActive(giftCount == 0);
		}
		else {
			this.labelEmptyGift.gameObject.SetActive(true);
		}
		Helper.LoadingAttacher.DEATTACH(this.gameObject);
	}

    /// <summary>
    /// Waits out an effect's remaining seconds, hides its two labels and destroys the timer host
    /// one second later; the null check covers a host that OnDisable has already destroyed.
    /// </summary>
    private IEnumerator FinishTime(UILabel uILabel1, UILabel uILabel2, int sec, GameBehaviour gb) {

        yield return new WaitForSeconds(sec);

        uILabel1.gameObject.SetActive(false);
        uILabel2.gameObject.SetActive(false);

        if (gb != null) {
            gb.StopAllCoroutines();

            Destroy(gb,1);
        }
    }

    void OnDisable() {

	    // Removes every grid row so the next Load starts from an empty list.
	    List<Transform> list = this.scrollGrid.GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			Destroy(list[i].gameObject);
		}
		this.scrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		for (int i = 0; i < this.timerBehaviours.Count; i++) {
			if (this.timerBehaviours[i] != null) {
				this.timerBehaviours[i].StopAllCoroutines();
				Destroy(this.timerBehaviours[i]);
			}
		}
		this.timerBehaviours.Clear();
	}
}
