/*
 * Data-only row of a reward center table. It holds an id and type, a VIP flag and tier and a
 * ticket requirement, then twenty chipN amounts, each beside a chipN_per value, in the same layout
 * as DB_DailyBonus.
 */
using UnityEngine;

public class DB_RewardCenter
{
	public int 		id				;
	public int 		type			;
	public int 		vip_is			;
	public int 		vip_tier		;
	public int 		req_ticket	;
	/// <summary>
	/// The twenty pairs are separate named fields with no indexed form, so reading them by number
	/// means naming every field. Renaming one breaks the numbering pattern shared with
	/// DB_DailyBonus.
	/// </summary>
	public int 		chip1			;
	public int 		chip1_per		;
	public int 		chip2			;
	public int 		chip2_per		;
	public int 		chip3			;
	public int 		chip3_per		;
	public int 		chip4			;
	public int 		chip4_per		;
	public int 		chip5			;
	public int 		chip5_per		;
	public int 		chip6			;
	public int 		chip6_per		;
	public int 		chip7			;
	public int 		chip7_per		;
	public int 		chip8			;
	public int 		chip8_per		;
	public int 		chip9			;
	public int 		chip9_per		;
	public int 		chip10			;
	public int 		chip10_per		;
	public int 		chip11			;
	public int 		chip11_per		;
	public int 		chip12			;
	public int 		chip12_per		;
	public int 		chip13			;
	public int 		chip13_per		;
	public int 		chip14			;
	public int 		chip14_per		;
	public int 		chip15			;
	public int 		chip15_per		;
	public int 		chip16			;
	public int 		chip16_per		;
	public int 		chip17			;
	public int 		chip17_per		;
	public int 		chip18			;
	public int 		chip18_per		;
	public int 		chip19			;
	public int 		chip19_per		;
	public int 		chip20			;
	public int 		chip20_per		;
	
}
