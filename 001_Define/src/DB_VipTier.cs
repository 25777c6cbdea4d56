/*
 * Row of the vip_tier table. DBTools.VipBonusValue reads chip_purchase_bonus and
 * ticket_purchase_bonus from it as percents and multiplies them by 0.01.
 */
using UnityEngine;

public class DB_VipTier
{
	public int 		id					;
	public int 		tier				;
	public int 		require_point      	;
	public int 		room_create			;
    public int		last_month_bonus	;
	public int		chip_purchase_bonus	;
	public int 		ticket_purchase_bonus; 
	public int 		levelup_ticket    	;
	public int 		friends_num       	;
	public int 		daily_bonus       	;
	public int 		freechip_bonus      ;
	public int 		freechip_cooltime   ;
	public int 		freespin          	;
}
