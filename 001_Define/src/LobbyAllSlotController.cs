/*
 * Drives a lobby window that lists slot entries and lets the user join one or create a room. Load
 * starts LazyLoadSlot, which waits half a second and then builds one row for each id from
 * LobbyAllSlotManager. It then scrolls so that the highest-level slot the user qualifies for sits
 * near the middle of the view. Load also unlocks or locks the room-type toggles from the
 * room_create field of the user's VIP tier row. Choosing a row through OnChange_Toggle stores its
 * id, and OnClick_Enter sends either a create request for the checked room type or a plain join
 * request. OnDisable destroys the rows, and Close releases the join lock.
 */
using System.Collections;
using UnityEngine;
using Helper;
using GameRule = Define.GameRule;
using System.Collections.Generic;
using Define;

public class LobbyAllSlotController : ILobbyWindowController
{
    public GameObject scrollBackground;
    public UIScrollViewEx scrollView;
    public UIGrid GridContainer;
    public COM_List_AllSLot PrefabSlot;
    public GameObject InviteOnly_LockIcon;
    public GameObject InviteOnly_Toggle;
    public UILabel InviteOnly_Label;
    public GameObject FriendOnly_LockIcon;
    public GameObject FriendOnly_Toggle;
    public UILabel FriendOnly_Label;
    public UIButton BtnSlotJoin;    
    public COM_TweenScaleReplay tweenScaleReplay;

    /// <summary>
    /// Holds the rows built by LazyLoadSlot. It stays null until that coroutine passes its first
    /// wait, and is set back to null by OnDisable.
    /// </summary>
    GameObject[] slotList = null;
    /// <summary>
    /// A value of -1 means nothing is selected. OnClick_Enter ignores any id of zero or below.
    /// </summary>
    int SelectedSlotId = -1;

    /// <summary>
    /// Destroys every built row and drops the array, so the next Load builds a fresh list instead
    /// of adding rows to old ones.
    /// </summary>
    void OnDisable()
    {
        if (slotList != null)
        {
            for (int i = 0, cnt = slotList.Length; i < cnt; ++i)
            {
                Destroy(slotList[i]);
                slotList[i] = null;
            }
            slotList = null;
        }
    }

    public override void Load()
    {
        StartCoroutine(LazyLoadSlot());

        int vip = Main.Inst.gameManager.UserMgr.Get().vip;
        // Looks up the tier row for the user's vip value. Its room_create field picks one of the
        // three toggle setups below.
        DB_VipTier _vipTier = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(vip));
        // vipTier 0일때 기본설정 : FREE
        // vipTier 1일때 기본설정 : FREE, Invite_Only
        // vipTier 2이상일때 기본설정 : FREE, Invite_Only, FRIEND_ONLY
        
        if (_vipTier.room_create == (int)(Define.GameRule.SLOTTABLE_TYPE.FRIEND_ONLY))
        {//FRIEND_ONLY
            InviteOnly_LockIcon.gameObject.SetActive(false);
            InviteOnly_Toggle.gameObject.SetActive(true);
            FriendOnly_LockIcon.gameObject.SetActive(false);
            FriendOnly_Toggle.gameObject.SetActive(true);
        }
        else if (_vipTier.room_create == (int)(Define.GameRule.SLOTTABLE_TYPE.INVITE_ONLY))
        {//INVITE_ONLY
            InviteOnly_LockIcon.gameObject.SetActive(false);
            InviteOnly_Toggle.gameObject.SetActive(true);
            FriendOnly_LockIcon.gameObject.SetActive(true);
            FriendOnly_Toggle.gameObject.SetActive(false);
        }
        else
        {
            // Any other room_create value, FREE included, hides both toggles and shows both lock
            // icons.
            InviteOnly_LockIcon.gameObject.SetActive(true);
            InviteOnly_Toggle.gameObject.SetActive(false);
            FriendOnly_LockIcon.gameObject.SetActive(true);
            FriendOnly_Toggle.gameObject.SetActive(false);
        }

        // Each label fills its localized string with whatever Util.DB_VipTier_Finder returns for
        // that room_create type.
        InviteOnly_Label.text = string.Format(ISingleton<LanguageTable>.Inst.Get("allslot:string003"), Util.DB_VipTier_Finder("room_create", (int)Define.GameRule.SLOTTABLE_TYPE.INVITE_ONLY));
        FriendOnly_Label.text = string.Format(ISingleton<LanguageTable>.Inst.Get("allslot:string103"), Util.DB_VipTier_Finder("room_create", (int)Define.GameRule.SLOTTABLE_TYPE.FRIEND_ONLY));

        // The join button stays disabled until OnChange_Toggle selects a row that is not locked.
        BtnSlotJoin.enabled = false;
        BtnSlotJoin.SetState(UIButtonColor.State.Disabled, true);

        // The back button runs CloseCallback. Close removes this registration.
        BackButtonController.Inst.Register(this, CloseCallback, true);
    }

    public override void Close()
    {
        // Releases the lock taken in OnClick_Enter, so a later visit can send a request again.
        Helper.LockExecute.UNLOCK("joinslot");
        gameObject.SetActive(false);

        TextureCacheManager.Inst.Purge( true );

        BackButtonController.Inst.Unregister(this);
    }

    void CloseCallback()
    {
        // Only plays the scale tween in reverse; Close is not called from here.
        tweenScaleReplay.PlayTween_R();
    }

    IEnumerator LazyLoadSlot()
    {
        // The loading overlay covers the list until the coroutine's last line removes it.
        Helper.LoadingAttacher.ATTACH(scrollBackground);
        yield return new WaitForSeconds(0.5f);

        int[] ids = ISingleton<LobbyAllSlotManager>.Inst.GetIdxs();
        int cnt = ids.Length;
        slotList = new GameObject[cnt];

        int userLevel = Main.Inst.gameManager.UserMgr.Get().level;
        int maxLevel = 0;
        int focusSlotIdx = -1;
        for (int i = 0; i < cnt; i++)
        {
            Define.InfoRule.LobbyAllSlot _allAlot = ISingleton<LobbyAllSlotManager>.Inst.Get(ids[i]);
            slotList[i] = CreateList(i, _allAlot);
            // Keeps the row with the largest limitLevel that does not exceed the user's level.
            // Because the comparison is strict, ties keep the earlier row, and a limit of 0 never
            // wins. For limits 1, 5 and 10 at user level 7, the focus is index 1.
            if (_allAlot.limitLevel <= userLevel && _allAlot.limitLevel > maxLevel)
            {
                maxLevel = _allAlot.limitLevel;
                focusSlotIdx = i;
            }
        }

        GridContainer.Reposition();
        scrollView.ResetPosition();

        // Waits until the end of the frame before the clip and cell sizes are read for the offset.
        yield return new WaitForEndOfFrame();

        // Turns the index into a 1-based number. When no row qualified, -1 becomes 0.
        int focusNo = focusSlotIdx + 1;
        Debug.Log("AllSlot list : " + focusNo);
        
        float scrollHeight = scrollView.panel.baseClipRegion.w;
        float cellHeight = GridContainer.cellHeight;
        float offset = (scrollHeight - cellHeight) / 2;
        // With a clip height of 600, a cell height of 100, 10 rows and focusNo 5: the offset is
        // 250 and the target is 400-250=150. That is under the cap of 1000-600=400, so y=150. A
        // list shorter than the view gives a negative cap, and the outer Max keeps y at 0.
        float y = Mathf.Max(0, Mathf.Min(cellHeight * cnt - scrollHeight, Mathf.Max(0, cellHeight * (focusNo - 1) - offset)));
        scrollView.MoveRelative(new Vector3(0, y, 0));

        Helper.LoadingAttacher.DEATTACH(scrollBackground);
    }

    GameObject CreateList(int idx, Define.InfoRule.LobbyAllSlot slotData)
    {
        GameObject list = Util.Instantiate(PrefabSlot.gameObject, GridContainer.gameObject);
        list.SetActive(true);
        list.GetComponent<COM_List_AllSLot>().Init(slotData);

        COM_LobbyBanner avt = null;
        COM_LobbyBanner avtNormal = list.transform.FindChild("Row/Normal").gameObject.GetComponent<COM_LobbyBanner>();
        COM_LobbyBanner avtVip = list.transform.FindChild("Row/Vip").gameObject.GetComponent<COM_LobbyBanner>();
        // Each row has both a Normal and a Vip banner child, and only the one that matches isVip
        // stays active.
        if (!slotData.isVip)
        {
            avtNormal.gameObject.SetActive(true);
            avtVip.gameObject.SetActive(false);
            avt = avtNormal;
        }
        else
        {
            avtNormal.gameObject.SetActive(false);
            avtVip.gameObject.SetActive(true);
            avt = avtVip;
        }

        // List rows always ask for the Small banner size, with the normal band and no event type.
        Define.InfoRule.SlotBannerInfo info = new Define.InfoRule.SlotBannerInfo(slotData.id, slotData.image, Define.InfoRule.SlotBannerInfo.BannerSize.Small,
                                                                            Define.InfoRule.SlotBannerInfo.BandType._normal, Define.InfoRule.SlotBannerInfo.EventType.none);
        avt.LoadSlot(info, Define.InfoRule.SlotBannerInfo.BannerSize.Small);

        return list;
    }

    public void OnClick_Exit()
    {
        Close();
    }

    public void OnClick_Enter()
    {
        if (SelectedSlotId <= 0)
            return;

        if (LockExecute.LOCK("joinslot", -1) == false)
            return;

        LoadingAttacher.ATTACH(GameObject.FindObjectOfType<UIRoot>().gameObject);
        // If both toggles are on, FRIEND_ONLY wins. With neither on, the click joins instead of
        // creating a room.
        if (FriendOnly_Toggle.GetComponent<UIToggle>().value)
        {
            NetSender.Inst.Request_CreateSlot(SelectedSlotId, GameRule.SLOTTABLE_TYPE.FRIEND_ONLY);
        }
        else if (InviteOnly_Toggle.GetComponent<UIToggle>().value)
        {
            NetSender.Inst.Request_CreateSlot(SelectedSlotId, GameRule.SLOTTABLE_TYPE.INVITE_ONLY);
        }
        else
        {
            NetSender.Inst.Request_SlotJoin(SelectedSlotId);
        }
    }

    public void OnChange_Toggle(COM_List_AllSLot slot)
    {
        // UIToggle.current is the toggle that fired. Calls that switch a row off are ignored, so
        // the last selection is kept.
        if (UIToggle.current.value)
        {
            SelectedSlotId = slot.GetSlotId();

            // A locked slot still becomes the selection, but the join button stays disabled, so
            // OnClick_Enter cannot be reached through it.
            if (ISingleton<LobbyAllSlotManager>.Inst.IsLock(SelectedSlotId))
            {
                BtnSlotJoin.enabled = false;
                BtnSlotJoin.SetState(UIButtonColor.State.Disabled, true);
            }
            else
            {
                BtnSlotJoin.enabled = true;
                BtnSlotJoin.SetState(UIButtonColor.State.Normal, true);
            }
            
        }
    }

    public void OnChange_Toggle_InviteOnly()
    {
        if (UIToggle.current.value)
        {
            Debug.Log("OnChange_Toggle_Invite");
        }
    }

    public void OnChange_Toggle_FriendOnly()
    {
        if (UIToggle.current.value)
        {
            Debug.Log("OnChange_Toggle_FriendOnly");
        }
    }
}
