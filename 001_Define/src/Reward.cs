using UnityEngine;
using SimpleJSON;

/// <summary>
/// 보상 아이콘과 수량 표시 (미션, 업적, 메시지). 메시지의 rewardItemType 은 chip, ticket, freespin, item, exp 이고,
/// freespin 의 rewardItemId 는 슬롯 id 라서 수량은 언제나 rewardItemCnt 이다.
/// </summary>
public class Reward : MonoBehaviour
{
	[SerializeField]
	private UITexture icon;
	[SerializeField]
	private UILabel amount;
	[SerializeField]
	private GameObject completeMark;

	public Define.Common.RewardType Type { get; private set; }
	public long Value { get; private set; }

	public bool IsCompleted
	{
		set
		{
			if (completeMark != null)
				completeMark.SetActive(value);
		}
	}

	public void Init(DB_Mission mission)
	{
		Define.Common.RewardType type = Define.Common.RewardType.None;
		int value = 0;
		int additional = 0;
		mission.GetRewardInfo(ref type, ref value, ref additional);
		Set(type, value);
	}

	public void Init(DB_Achievement achievement, bool completed)
	{
		Define.Common.RewardType type = Define.Common.RewardType.None;
		int value = 0;
		int additional = 0;
		achievement.GetRewardInfo(ref type, ref value, ref additional);
		Set(type, value);
		IsCompleted = completed;
	}

	public void Init(JSONNode data)
	{
		Define.Common.RewardType type;
		switch (data["rewardItemType"].Value)
		{
			case "chip":		type = Define.Common.RewardType.Chip;		break;
			case "ticket":		type = Define.Common.RewardType.Ticket;		break;
			case "freespin":	type = Define.Common.RewardType.FreeSpin;	break;
			case "item":		type = Define.Common.RewardType.Item;		break;
			case "exp":			type = Define.Common.RewardType.Exp;		break;
			default:			type = Define.Common.RewardType.None;		break;
		}

		long value;
		long.TryParse(data["rewardItemCnt"].Value, out value);
		Set(type, value);
	}

	private void Set(Define.Common.RewardType type, long value)
	{
		Type = type;
		Value = value;

		if (amount != null)
			amount.text = Define.UIRule.TransValueToString.ToMoney(value);

		string iconName = GetIcon(type);
		if (icon != null && !string.IsNullOrEmpty(iconName))
		{
			icon.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/" + iconName);
			icon.MakePixelPerfect();
		}
	}

	private string GetIcon(Define.Common.RewardType type)
	{
		switch (type)
		{
			case Define.Common.RewardType.Chip:
				return "ingame_popup_mission_reward_chip";
			case Define.Common.RewardType.Ticket:
				return "ingame_popup_mission_reward_ticket";
			case Define.Common.RewardType.Exp:
				return "ingame_popup_mission_reward_exp";
			case Define.Common.RewardType.FreeSpin:
				return "ingame_popup_mission_reward_freespin";
			case Define.Common.RewardType.Item:
				return "luckyItem_img";
			default:
				return string.Empty;
		}
	}
}
