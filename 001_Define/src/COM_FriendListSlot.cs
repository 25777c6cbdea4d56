/*
 * Drives one row of an incoming friend request list. Accept and ignore hide both choice buttons,
 * show a result label and an undo button, and record the decision for the row's character id with
 * the friend request manager. Undo restores the first layout and sets that id's state back to
 * NONE. The id is read from the linked COM_FriendSlot, so that slot must be loaded before any
 * click reaches this row.
 */
using UnityEngine;

public class COM_FriendListSlot : MonoBehaviour
{
    //CS 정보
    public COM_FriendSlot FriendSlot;

    //구성요소
    public UIButton btnIgnore;  //거절
    public UIButton btnAccept;  //수락
    public UIButton btnUndo;    //취소

    public UILabel labelResult; //수락or거절

    public UISprite sprLine;


	// Use this for initialization
	void Start ()
    {
        // Starting layout: both choices visible, undo and result hidden; OnClick_Undo puts the row
        // back into exactly this layout.
        this.btnIgnore.gameObject.SetActive(true);
        this.btnAccept.gameObject.SetActive(true);
        this.btnUndo.gameObject.SetActive(false);
        this.labelResult.gameObject.SetActive(false);
    }

    //Publilc Method

    //거절버튼
    public void OnClick_Ignore()
    {
        this.btnIgnore.gameObject.SetActive(false);
        this.btnAccept.gameObject.SetActive(false);
        this.btnUndo.gameObject.SetActive(true);
        this.labelResult.gameObject.SetActive(true);
        this.labelResult.text = ISingleton<LanguageTable>.Inst.Get("reqfriend:string002");
        Main.GetInstance().gameManager.FriendReqMgr.SetState(this.FriendSlot.characterId, FriendRequestManager.STATE.IGNORE);
    }

    //수락버튼
    public void OnClick_Accept()
    {
        this.btnIgnore.gameObject.SetActive(false);
        this.btnAccept.gameObject.SetActive(false);
        this.btnUndo.gameObject.SetActive(true);
        this.labelResult.gameObject.SetActive(true);
        this.labelResult.text = ISingleton<LanguageTable>.Inst.Get("reqfriend:string001");
        Main.GetInstance().gameManager.FriendReqMgr.SetState(this.FriendSlot.characterId, FriendRequestManager.STATE.ACCEPT);
    }

    //취소버튼
    public void OnClick_Undo()
    {
        this.btnIgnore.gameObject.SetActive(true);
        this.btnAccept.gameObject.SetActive(true);
        this.btnUndo.gameObject.SetActive(false);
        this.labelResult.gameObject.SetActive(false);
        Main.GetInstance().gameManager.FriendReqMgr.SetState(this.FriendSlot.characterId, FriendRequestManager.STATE.NONE);
    }
}
