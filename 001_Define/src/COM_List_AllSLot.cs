/*
 * Fills a slot list entry with the slot name from LobbyAllSlotManager and a description keyed by
 * its padded id, and keeps the id for GetSlotId.
 */
using UnityEngine;
public class COM_List_AllSLot : MonoBehaviour
{
    public UILabel labelTitle;
    public UILabel labelLine;
    public UILabel labelExplain;
    public COM_LobbyBanner lobbyBannerNormal;
    public COM_LobbyBanner lobbyBannerVip;
    int slotId;


	// Use this for initialization
	void Start ()
	{
	}

    public void Init( Define.InfoRule.LobbyAllSlot slotData )
    {
        slotId = slotData.id;
        labelTitle.text = ISingleton <  LobbyAllSlotManager >.Inst.GetSlotName(slotData.id);
        labelLine.text = string.Empty;
        // The id is padded to four digits, e.g. id 7 looks up slot:desc_0007.
        labelExplain.text = ISingleton <  LanguageTable >.Inst.Get(string.Format("slot:desc_{0:0000}", slotData.id));
    }    


    public int GetSlotId()
    {
        return slotId;
    }    
}
