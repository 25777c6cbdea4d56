/*
 * Maps VIP tiers to vip_tier rows and turns a row's purchase bonus percent into a fraction.
 */
using UnityEngine;

public class DBTools
{
    public const int	MaxVip		= 10;

	public static int	VipTier2ID(int vip)
	{
		// Tier 99 maps to row 1000; every other tier maps to tier + 1, so tier 0 reads row 1.
		if(vip == 99)
			return 1000;

		return vip + 1;
	}

	public static float	VipBonusValue(int vip, int type)
	{
		DB_VipTier db = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(VipTier2ID(vip));
		if (db == null)
			return 0f;

		if (type == 1)
			return db.chip_purchase_bonus * 0.01f;
		if (type == 2)
			return db.ticket_purchase_bonus * 0.01f;

		return 0;
	}
}
