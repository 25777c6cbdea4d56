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

	private List<GameBehaviour> timerBehaviours = new List<GameBehaviour>();

	public void Init(string characterId, bool isReload) {
		if (!isReload) {
			this.contents.SetActive(false);
		}
		Helper.LoadingAttacher.ATTACH(this.gameObject);
		global::UserProfileCacheManager.Inst.Load(characterId, new System.Action<InfoRule.UserProfile>(this.Load), false);
	}

	private void Load(InfoRule.UserProfile profile) {
		if (profile == null) {
			Helper.LoadingAttacher.DEATTACH(this.gameObject);
			ProfileController component = UnityEngine.Object.FindObjectOfType<ProfileController>();
			if (component != null) {
				component.OnClick_Close();
			}
			return;
		}
		this.contents.SetActive(true);
		if (profile.characterItem != null) {
			DBTable table = DBManager.Inst.GetTable("item");
			int num = Mathf.Min(3, profile.characterItem.Length);
			for (int i = 0; i < num; i++) {
				this.labelEffectName[i].gameObject.SetActive(true);
				this.labelEffectExpires[i].gameObject.SetActive(true);
				int num2 = table.Get<int>(profile.characterItem[i].id, "type");
				if (num2 == 1) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost01", null), 2);
				}
				else if (num2 == 2) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost02", null), 2);
				}
				else if (num2 == 3) {
					this.labelEffectName[i].text = string.Format(LanguageTable.Inst.Get("profile:boost03", null), 1);
				}
				else {
					this.labelEffectName[i].text = "-";
				}
				int num3 = (int)Mathf.Max(0f, (float)(profile.characterItem[i].expire - Main.Inst.serverTime.GetCurrentServerTime()));
				Debug.LogWarning(string.Format("### Gift Effects: {0}, {1}sec", num2, num3));
				GameBehaviour monoBehaviour = base.gameObject.AddComponent<GameBehaviour>();
				this.timerBehaviours.Add(monoBehaviour);
				Helper.LabelTimer.ATTACH(monoBehaviour, this.labelEffectExpires[i], num3, Common.TimeDisplayType.HourMinSec, Common.TimerType.DAY_TYPE);
				base.StartCoroutine(this.FinishTime(this.labelEffectName[i], this.labelEffectExpires[i], num3, monoBehaviour));
			}
			for (int j = num; j < 3; j++) {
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
			this.labelEmptyEffect.gameObject.SetActive(true);
		}
		if (profile.recentGift != null) {
			DBTable table2 = DBManager.Inst.GetTable("item");
			int num4 = profile.recentGift.Length;
			int num5 = 0;
			for (num5 = 0; num5 < num4; num5++) {
				DB_Item dB_Item = table2.Mapping<DB_Item>(profile.recentGift[num5].itemId);
				GameObject gameObject = Util.Instantiate(this.prefabRow, this.scrollGrid.gameObject);
				gameObject.SetActive(true);
				COM_GiftRecordRow component2 = gameObject.GetComponent<COM_GiftRecordRow>();
				component2.sprItem.spriteName = dB_Item.resource;
				component2.labelItemName.text = LanguageTable.Inst.Get(string.Format("item:{0}", dB_Item.resource), null);
				if (dB_Item.chip_gift > 0) {
					component2.labelItemDesc.text = string.Format(LanguageTable.Inst.Get(string.Format("item:desc_{0}", dB_Item.resource), null), dB_Item.chip_gift);
				}
				else {
					component2.labelItemDesc.text = LanguageTable.Inst.Get(string.Format("item:desc_{0}", dB_Item.resource), null);
				}
				component2.labelUserName.text = profile.recentGift[num5].characterName;
				component2.characterId = profile.recentGift[num5].characterId;
				TextureCacheManager.Inst.Attach(component2.textureUser, profile.recentGift[num5].characterThumb, 280, 280, FilterMode.Bilinear);
			}
			while (num5 < 4) {
				GameObject gameObject2 = Util.Instantiate(this.prefabRowDummy, this.scrollGrid.gameObject);
				gameObject2.SetActive(true);
				num5++;
			}
			this.scrollGrid.Reposition();
			this.scrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			this.labelEmptyGift.gameObject.SetActive((num4 == 0) ? true : false);
		}
		else {
			this.labelEmptyGift.gameObject.SetActive(true);
		}
		Helper.LoadingAttacher.DEATTACH(this.gameObject);
	}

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
