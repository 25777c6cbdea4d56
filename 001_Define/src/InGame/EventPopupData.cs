/*
 * Fills an in-game event reward popup with an icon, a slot-themed congratulation and a localized
 * reward line.
 */
using UnityEngine;
using SimpleJSON;
using Newtonsoft.Json;

namespace InGame
{
    class EventPopupData : SimplePopupData
    {
		[SerializeField] private UITexture mainImage;

		public void Init(int slotId, int rewardType, int eventThumb, string won)
		{
			// Found by path on first use when it was not assigned in the inspector.
			if (mainImage == null)
			{
				mainImage = this.transform.Find("Content/Reward/Images/Reward").GetComponent<UITexture>();
			}
			string eventImg = string.Format("event_icon_{0}", eventThumb);
			DB_Slot slot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(slotId);
			// Free-spin rewards use a bundled texture; other rewards load event_icon_N from the
			// slot theme's bundle, where {0:00} turns theme 7 into InGame_Slot07.
			if (rewardType == 3)
			{
				mainImage.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/ingame_popup_mission_reward_freespin");
			}
			else
			{
				mainImage.mainTexture = AssetBundleManager.getAsset<Texture2D>(string.Format("AssetBundles/InGame_Slot{0:00}/EventIcons/{1}", slot.theme_id, eventImg), eventImg, "InGame_Slot");
			}
			mainImage.gameObject.SetActive(true);
			mainImage.MakePixelPerfect();

			UILabel labelMain = this.transform.Find("Content/Labels/Label").GetComponent<UILabel>();
			UILabel labelComplete = this.transform.Find("Content/Labels/Congratulation").GetComponent<UILabel>();
			// The key joins the theme id and 10; for example, theme 7 gives scatter:complete_710.
			labelComplete.text = LanguageTable.Inst.Get(string.Format("scatter:complete_{0}10", slot.theme_id), null);
			UILabel labelDescription = this.transform.Find("Content/Labels/DescLabel").GetComponent<UILabel>();
			labelDescription.text = LanguageTable.Inst.Get("scatter:complete_reward", null);

			string rewardFrom = string.Empty;
			// The reward type picks the localized format: 1 for chip, 2 for ticket and 3 for free
			// spin; 0 and unknown types use an empty key.
			switch (rewardType)
			{
				case 0:
					rewardFrom = string.Empty;
					break;
				case 1:
					rewardFrom = "reward_popup:Chip";
					break;
				case 2:
					rewardFrom = "reward_popup:Ticket";
					break;
				case 3:
					rewardFrom = "reward_popup:FreeSpin";
					break;
				default:
					rewardFrom = string.Empty;
					break;
			}

			// The won amount is inserted at {0} of that format.
			labelMain.text = string.Format(LanguageTable.Inst.Get(rewardFrom, null), won);
		}
    }
}
