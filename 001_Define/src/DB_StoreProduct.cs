/*
 * Store product row: code, USD price, title, and chip and ticket amounts.
 */
using UnityEngine;

public class DB_StoreProduct
{
	public int id;
	public int type;
	public string code;
	public float cash_usd;
	public string package_title;
	public int chip_purchase;
	public int ticket_purchase;
}
