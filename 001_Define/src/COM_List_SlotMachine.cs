/*
 * Sets up one selectable slot machine row: the cell gets the slot id and its band and event marks,
 * the banner loads asynchronously, and the row toggle is disabled with a level label when the
 * player is below the slot's required level.
 */
using UnityEngine;

public class COM_List_SlotMachine : MonoBehaviour
{
    public COM_Cell_SlotMachine Cell;
    public UILabel lblExplain;
    public UILabel lblLock;
    public UISprite sprLine;
    
    public void SetData( DB_Slot db, bool isSelected, bool showLine = true, ICOM_Cell.BandType bandType = ICOM_Cell.BandType.None, ICOM_Cell.EventType eventType = ICOM_Cell.EventType.None)
    {
        this.Cell.SlotId = db.id;
        // The banner stays hidden until the async load delivers a texture, e.g. id 3 loads
        // Textures/SlotBanner/slot_banner_03.
        this.Cell.texButton.gameObject.SetActive(false);

		Util.LoadImageAsync(this, string.Format("Textures/SlotBanner/slot_banner_{0:00}", db.id), (Texture2D texture) =>
		{
			this.Cell.texButton.mainTexture = texture;
			this.Cell.texButton.gameObject.SetActive(true);
		});


        this.Cell.SetBand(bandType);
        this.Cell.SetEvent( eventType, 0 );

        this.lblExplain.text = ISingleton<LanguageTable>.Inst.Get( string.Format( "slot:desc_{0:0000}", db.id ) );
		Define.InfoRule.UserInfo info = Main.Inst.gameManager.UserMgr.Get();

        int userLevel = info.level;

        // Today and Event bands skip the level lock; otherwise a limit_level above the user's
        // level locks the row, e.g. limit 20 at level 15 shows LV.20.
        if (bandType != ICOM_Cell.BandType.Today && bandType != ICOM_Cell.BandType.Event && db.limit_level > userLevel)
        {
            lblLock.text = string.Format("LV.{0}", db.limit_level);
            var selectToggle = this.gameObject.GetComponent<UIToggle>();
            selectToggle.enabled = false;
            selectToggle.activeSprite.gameObject.SetActive(false);
        }
        else
        {
            var selectToggle = this.gameObject.GetComponent<UIToggle>();
            if (isSelected)
                selectToggle.startsActive = isSelected;
        }

        this.sprLine.gameObject.SetActive( showLine );
    }

    public int GetSlotId()
    {
        return this.Cell.SlotId;
    }
}
