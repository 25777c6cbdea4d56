/*
 * Wraps the current player's UserInfo record, loaded from JSON by Init, which must run before any
 * other member reads User. Chip and ticket changes are checked against the balance and then
 * announced through GameBehaviour.Trigger, mostly as "OnUpdatedUserInfo".
 */
using System.Reflection;

public class UserManager
{
	public enum Type
	{
		Normal,
		DormancyUser,
		VIP
	}

	public Define.InfoRule.UserInfo User;
	int MaxLevel = 25;

	public UserManager()
	{
	}

	public void Init(SimpleJSON.JSONNode node)
	{
		Define.InfoRule.UserInfo userInfo = NetUtil.JsonLoader.UserInfo(node);
		User = userInfo;
	}

	public Type GetUserType()
	{
		// 7*24*60*60 = 604800, which is seven days counted in seconds. Dormancy is tested first,
		// so an idle VIP reports DormancyUser.
		if (User.currentAccess - User.lastAccess > 7 * 24 * 60 * 60)
		{
			return Type.DormancyUser;
		}
		if (User.vip > 0)
		{
			return Type.VIP;		
		}
		return Type.Normal;
	}

	public void Set<T>(string key, T val)
	{
		// GetField returns null for an unknown key. The resulting exception is caught below and
		// only logged, as are failed conversions.
		FieldInfo prop = User.GetType().GetField(key);
		try
		{
			if (prop.FieldType.IsEnum)
			{
				// Enum fields are given the value converted to int.
				prop.SetValue(User, System.Convert.ChangeType(val, typeof(int)));
			}
			else
			{
				prop.SetValue(User, System.Convert.ChangeType(val, prop.FieldType));
			}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogError(e);
		}
	}

	public Define.InfoRule.UserInfo Get()
	{
		return User;
	}

	public bool AvailableUseChip(int chip)
	{
		// Spending the exact balance is allowed. For example, 500 chips and a request of 500 gives
		// 0, which is true.
		if (User.chip - chip >= 0)
			return true;
		return false;
	}

	public bool AvailableUseTicket(int ticket)
	{
		if (User.ticket - ticket >= 0)
			return true;
		return false;
	}

	public bool AvailableOpenLuckyBox()
	{
		// Reads through the Main singleton rather than User. Opening is available only when the
		// ticket price is 0 or below.
		if(Main.Inst.gameManager.UserMgr.Get().luckyBoxTicketPrice <= 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 슬롯 게임에서 사용하는 칩 (유저 없을 때, 칩으로 배팅을 게임이 불가능한 경우도 있기 떄문에 별도의 함수 생성)
	/// </summary>
	/// <returns><c>true</c>, if schlot chip was used, <c>false</c> otherwise.</returns>
	/// <param name="chip">Chip.</param>
	public bool UseSlotChip(int chip)
	{
		if (chip <= 0) return false;
		if (!AvailableUseChip(chip)) return false;

		// Unlike UseChip, this pushes the new balance straight to the chip label and fires
		// "OnUseChip" with the amount instead of "OnUpdatedUserInfo".
		User.chip -= chip;
		Main.Inst.uiManager.SetChip(User.chip);
		GameBehaviour.Trigger("OnUseChip", chip);
		return true;
	}

	public bool UseChip(int chip)
	{
		if (chip <= 0) return false;
		if (!AvailableUseChip(chip)) return false;

		User.chip -= chip;
		GameBehaviour.Trigger("OnUpdatedUserInfo");
		return true;
	}

	public bool UseTicket(int ticket)
	{
		if (ticket <= 0) return false;
		if (!AvailableUseTicket(ticket)) return false;
		User.ticket -= ticket;
		GameBehaviour.Trigger("OnUpdatedUserInfo");
		return true;
	}
	

	public void SetChip(long chip)
	{
		User.chip = chip;

		GameBehaviour.Trigger("OnUpdatedUserInfo");
	}

	public void EarnChip(int chip)
	{
		if (chip <= 0) return;

		User.chip += chip;
		GameBehaviour.Trigger("OnUpdatedUserInfo");
	}

	public void EarnTicket(int ticket)
	{
		if (ticket <= 0) return;

		User.ticket += ticket;
		GameBehaviour.Trigger("OnUpdatedUserInfo");
	}

	public void SetChipAndTicket(long chip, int ticket)
	{
		// Skipped only when both values are negative. If just one is negative, both are still
		// written.
		if (chip < 0 && ticket < 0) return;

		User.chip = chip;
		User.ticket = ticket;
		GameBehaviour.Trigger("OnUpdatedUserInfo");
	}

	public void ResetFreeChipTime(long nextTs, bool isUserTrigger)
	{
		User.tsFreechip = nextTs;
		if (isUserTrigger)
		{
			GameBehaviour.Trigger("OnUpdatedUserInfo");
		}

		// "OnUpdatedFreeChip" always fires, while the general user event fires only for
		// user-triggered resets.
		GameBehaviour.Trigger("OnUpdatedFreeChip");
	}

	//레벨업 경험치 퍼센트
	public float GetCurrentExpPercent()
	{
		// The stored value is 0 to 100 scaled to a fraction. For example, 75 gives 0.75.
		return User.expPercent * 0.01f; //1.0f 기준이라 다시 수정
	}

	//현재 유저의 칩 정보
	public long GetCurrentChip()
	{
		return User.chip;
	}

	public void SetCurrentItem(int itemId, long starttime)
	{
		User.currentItemId = itemId;
		User.currentItemStartTime = starttime;
	}

	public void UpdateUserInfo(SimpleJSON.JSONNode charInfo, bool isUpdateInventory = false)
	{
		User.UpdateInfo(charInfo);

		if(isUpdateInventory)
		{
			User.UpdateInventoryAndLuckyBox(charInfo);
		}

		Main.Inst.gameManager.CheckVipExperience();
		// The cached profile for this player is dropped so the next Load fetches fresh data from
		// the server.
		UserProfileCacheManager.Inst.Remove(User.characterId);
		GameBehaviour.Trigger("OnUpdatedUserInfo");
	}
}
