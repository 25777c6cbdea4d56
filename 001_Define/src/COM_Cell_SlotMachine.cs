/*
 * A slot-machine cell that looks up its slot row and shows the minimum bet, locking the cell with
 * a level label when the user's level is below the slot's limit.
 */
using UnityEngine;

public class COM_Cell_SlotMachine : ICOM_Cell
{
	public int		SlotId;
	public bool		isAutoLoad = true;
	
	void Start()
	{
		if( isAutoLoad == true )
		{
			// SlotId 0 means it was not set in the Inspector, so the id comes from the click
			// parameter.
			if( SlotId == 0 )
				SlotId	= clickParam;
			
			Main.WaitAttach(this, Init);
		}
	}
	
	void Init()
	{
		DB_Slot slotDB = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(SlotId);
		// A missing slot row is shown as locked at a fixed "LV.75" with an empty bet label.
		if(slotDB == null)
		{
			SetLock(true, string.Format("LV.{0}", 75));
			lblText.text = string.Empty;
			return;
		}
		
		int userLevel	= Main.GetInstance().gameManager.UserMgr.Get().level;
		
		if( slotDB.limit_level > userLevel )
		{
			// For example, with limit_level 20 and user level 12 the cell shows "LV.20"; SetLock
			// may still unlock it for Event or Today bands.
			SetLock( true, string.Format("LV.{0}", slotDB.limit_level) );
		}
		else
		{
			SetLock( false, string.Empty );
		}
		
		lblText.text	= slotDB.min_bet.ToString();
	}
}
