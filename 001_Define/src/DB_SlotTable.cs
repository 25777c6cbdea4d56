/*
 * Row with id, Name, entry level and tier, MinBat and PayLine.
 */
using UnityEngine;

public class DB_SlotTable
{
	public int		id;		
	public string	Name;	
	public int		EntryLV;	
	public int		EntryTier;
	public int		MinBat;
	public int		PayLine;
}
