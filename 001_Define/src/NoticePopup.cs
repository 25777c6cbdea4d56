/*
 * Toast under the UI Root that tells of a completed mission or achievement. NoticePopupManager
 * hands it one request at a time (Set, then Show) and waits while IsShowing. Showing it also tells
 * the server that the player has seen it, so it is not announced again.
 */
using UnityEngine;
using System.Collections;

public class NoticePopup : MonoBehaviour
{
	public class MissionAchievementData
	{
		public MissionAchievementManager.Category category;
		public int id;
		public uint requireNum;

		public MissionAchievementData(MissionAchievementManager.Category category, int id, uint requireNum)
		{
			this.category = category;
			this.id = id;
			this.requireNum = requireNum;
		}
	}

	public GameObject window;
	public UILabel lblTitle;
	public UILabel lblExplain;
	public float showSec = 3f;

	private NoticePopupManager.Data data;

	public bool IsShowing { get; private set; }

	public void Set(NoticePopupManager.Data data)
	{
		this.data = data;

		if (data.type == NoticePopupManager.Type.MissionAndAchievement)
		{
			MissionAchievementData info = (MissionAchievementData)data.param;
			bool isAchievement = info.category == MissionAchievementManager.Category.Achievement;
			int type = isAchievement ?
				ISingleton<DBManager>.Inst.GetTable("achivement").Mapping<DB_Achievement>(info.id).type :
				ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(info.id).type;

			string titleId = Define.Locale.Id.Text.GetMissionText(type, isAchievement, true);
			string explainId = Define.Locale.Id.Text.GetMissionText(type, isAchievement, false);
			lblTitle.text = ISingleton<LanguageTable>.Inst.Get(titleId, titleId);
			lblExplain.text = string.Format(ISingleton<LanguageTable>.Inst.Get(explainId, explainId), info.requireNum);
		}
	}

	public void Show()
	{
		IsShowing = true;
		window.SetActive(true);

		if (data.type == NoticePopupManager.Type.MissionAndAchievement)
		{
			MissionAchievementData info = (MissionAchievementData)data.param;
			NetSender.Inst.Request_ConfirmMissionAndAchievementPopup(info.category, info.id);
		}
		StartCoroutine(Hide());
	}

	private IEnumerator Hide()
	{
		yield return new WaitForSeconds(showSec);
		window.SetActive(false);
		IsShowing = false;
	}
}
