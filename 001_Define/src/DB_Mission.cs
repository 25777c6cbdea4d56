/*
 * Mission row: level and type, event dates kept as strings, VIP tier and slot requirements, and
 * reward columns. GetRewardInfo picks the first positive reward in the order chip, ticket, exp,
 * free spin, gift quantity.
 */
using UnityEngine;
using Define;

public class DB_Mission
{
	public int id;
	public int user_level;
	public int type;
	public int event_type;
	public string event_start_date;
	public string event_end_date;
	public int vip_tier;
	public int require_slot_id;
	public int require_x_chip;
	public int reward_chip;
	public int reward_ticket;
	public int reward_exp;
	public int reward_freespin;
	public int freespin_slot_id;
	public int reward_gift_quantity;
	public int reward_gift_type;
	public int reward_gift_id;

	/// <summary>
	/// Makes the same choice as DB_Achievement's version. Gift type and gift id are never reported,
	/// and when no reward is positive only type changes, to None.
	/// </summary>
	public void GetRewardInfo(ref Common.RewardType type, ref int amount, ref int additionalData)
	{
		if (reward_chip > 0)
		{
			type = Common.RewardType.Chip;
			amount = reward_chip;
		}
		else if (reward_ticket > 0)
		{
			type = Common.RewardType.Ticket;
			amount = reward_ticket;
		}
		else if (reward_exp > 0)
		{
			type = Common.RewardType.Exp;
			amount = reward_exp;
		}
		else if (reward_freespin > 0)
		{
			type = Common.RewardType.FreeSpin;
			amount = reward_freespin;
			additionalData = freespin_slot_id;
		}
		else if (reward_gift_quantity > 0)
		{
			type = Common.RewardType.Item;
			amount = reward_gift_quantity;
		}
		else
		{
			type = Common.RewardType.None;
		}
	}
}
