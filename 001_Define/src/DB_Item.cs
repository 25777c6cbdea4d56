/*
 * Data-only item row: type and category, VIP requirement, prices in chips, tickets and USD, times
 * in seconds, flags and a resource name.
 */
using UnityEngine;

public class DB_Item
{
	public int id;
	public int type;
	public int category_type;
	public int require_vip;
	public int chip_purchase;
	public int ticket_purchase;
	public int usd_purchase;
	public int chip_gift;
	public int effect_time_sec;
	public int visual_time_sec;
	public int range;
	public int featured_range;
	public int featured_is;
	public int new_is;
    public int ani_is;
    public string resource;
}
