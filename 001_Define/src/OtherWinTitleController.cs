using UnityEngine;
using NEW_WINGRADE = Define.GameRule.NEW_WINGRADE;

/// <summary>
/// 다른 유저 사진 위에 뜨는 당첨 타이틀. 서버의 effect 는 당첨 등급(NEW_WINGRADE)이고,
/// 자식 순서가 타이틀 종류(0 = Win, 1 = BigWin, 2 = MegaWin, 3 = EpicWin, 4 = JACKPOT)이다.
/// 하나를 켜고 showTime 뒤에 끈다. 등급이 아닌 값(없음, 레벨업 등)은 타이틀을 띄우지 않는다.
/// </summary>
public class OtherWinTitleController : MonoBehaviour
{
	public float showTime = 3.0f;

	public void PlayWinTitle(int type)
	{
		int title = GetTitleIndex((NEW_WINGRADE)type);
		if (title < 0 || title >= transform.childCount)
			return;

		CancelInvoke("HideWinTitle");
		HideWinTitle();

		transform.GetChild(title).gameObject.SetActive(true);
		Invoke("HideWinTitle", showTime);
	}

	int GetTitleIndex(NEW_WINGRADE grade)
	{
		switch (grade)
		{
			case NEW_WINGRADE.WIN:
				return 0;
			case NEW_WINGRADE.BIGWIN:
			case NEW_WINGRADE.SUPER_BIGWIN:
				return 1;
			case NEW_WINGRADE.MEGA_WIN:
			case NEW_WINGRADE.SUPER_MEGAWIN:
				return 2;
			case NEW_WINGRADE.EPIC_WIN:
				return 3;
			case NEW_WINGRADE.MINI_JACKPOT:
			case NEW_WINGRADE.MINOR_JACKPOT:
			case NEW_WINGRADE.MAJOR_JACKPOT:
			case NEW_WINGRADE.MEGA_JACKPOT:
				return 4;
			default:
				return -1;
		}
	}

	void HideWinTitle()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
