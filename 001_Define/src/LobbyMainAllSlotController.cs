/*
 * Builds and runs the lobby's list of slot banners. Awake hides the scroll container and the
 * option panel. Start calls ShowSlots, which fetches slot indexes from LobbyAllSlotManager and
 * instantiates a big banner for each 2x2 entry, pairing all other entries two per normal prefab.
 * It then sets the room-option toggles from the user's VIP tier and waits for the banners before
 * enabling the scroll view. Clicking a banner either bounces a locked slot or sends a create or
 * join request that depends on the selected room option.
 */
using UnityEngine;
using System.Collections;
using Define;
using InfoRule = Define.InfoRule;
using GameRule = Define.GameRule;

public class LobbyMainAllSlotController : GameBehaviour
{
    public UIScrollView scrollView;
    public GameObject scrollContainer;
    public GameObject panelSlotOption;
    public UILabel labelSlotOption;
    public UIToggle[] toggleSlot;

    public GameObject prefabBannerBig;
    public GameObject prefabBannerNormal;

    UIPanel panel;
    UIPanel panelScrollView;
    protected override void Awake()
    {
        base.Awake();
        panel = GetComponent<UIPanel>();
        // The first OnEnable comes right after Awake, before any banner exists, so this flag makes
        // it skip the refresh trigger.
        firstflag = true;

        //최초에 false일때 스크롤뷰에서 SetActive(true) 할 경우 내부에서 Reset가 적용 안됨
        scrollContainer.SetActive(false);
        panelScrollView = scrollView.GetComponent<UIPanel>();
        panelSlotOption.SetActive(false);
    }

    void Start()
    {
        ShowSlots();
        
    }

    Vector4 clipRegion = new Vector4();
    void Update()
    {
        // z and w of finalClipRegion are the clip width and height. The position is reset only
        // when the size changes, not on every frame.
        if (clipRegion.z != panelScrollView.finalClipRegion.z || clipRegion.w != panelScrollView.finalClipRegion.w)
        {
            clipRegion = panelScrollView.finalClipRegion;
            //following from suggestion http://www.tasharen.com/forum/index.php?topic=8586.msg41621#msg41621
            scrollView.ResetPosition();
        }
    }
  
    bool firstflag;
    bool isGuideDone;
    void OnEnable()
    {
        if (firstflag == true)
        {
            firstflag = false;
            return;
        }
        // Every later enable tells all banners to refill themselves through OnRefreshLobbyMain.
        GameBehaviour.Trigger("OnRefreshLobbyMain");
    }

    public void SetAlpha(float alpha)
    {
        panel.alpha = alpha;
    }

    public void ShowSlots()
    {
        scrollContainer.SetActive(true);
        int[] idxs = ISingleton<LobbyAllSlotManager>.Inst.GetIdxs();

        // Resetting before any banner is created means WaitShowBanner counts only this batch.
        LobbyMainAllSlotBannerController.COUNT = 0;

        int length = idxs.Length;
        for (int i = 0; i < length; ++i)
        {
            InfoRule.LobbyAllSlot slotData = ISingleton<LobbyAllSlotManager>.Inst.Get(idxs[i]);
            // A 2x2 entry takes a whole banner. Any other entry is paired with the next entry,
            // whatever that entry's size, and i is advanced so the partner is not used again.
            if (slotData.bannerSize == "2x2")
            {
                AddSlot_Big(slotData);
            }
            else
            {
                InfoRule.LobbyAllSlot slotData1 = null;
                if (i < (length - 1))
                {
                    slotData1 = ISingleton<LobbyAllSlotManager>.Inst.Get(idxs[i + 1]);
                }

                i += 1;
                // After the increment, this is true only when the pair ended on the last entry.
                // Example: with four normal entries, the second pair is (2,3) and i becomes 3, so
                // it is true. With three, the last pair is (2,null) and i becomes 3, not 2, so it
                // is false.
                AddSlot_Normal(slotData, slotData1, (i == (length - 1))? true:false);
            }
        }

        SetSlotOption();

        StartCoroutine(WaitShowBanner(length));
    }

    IEnumerator WaitShowBanner(int cnt)
    {
        while (true)
        {
            // Checks once per frame until the number of banners that have run Awake, plus two,
            // equals the number of slot entries.
            if (cnt == (LobbyMainAllSlotBannerController.COUNT+2))
            {
                break;
            }

            yield return null;
        }

        while (true)
        {
            if( NGUITools.GetActive(scrollView)==true)
            {
                break;
            }

            yield return null;
        }
        
        yield return new WaitForEndOfFrame();
        scrollView.enabled = true;
        scrollView.gameObject.SetActive(true);
        Debug.Log("Reset Position ###");
    }

    void SetSlotOption()
    {
        // The tier's room_create decides which option toggles open. 0 locks toggleSlot[1] and [2],
        // 1 opens only [1], and 2 opens both. Any other value leaves both unchanged. Locked
        // toggles show the tier that Util.DB_VipTier_Finder returns for the needed level.
        int myVip = Main.Inst.gameManager.UserMgr.Get().vip;
        DB_VipTier dbvt = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(myVip));

        if (dbvt.room_create == 0)
        {
            _SetSlotOption(toggleSlot[1], false, Util.DB_VipTier_Finder("room_create", 1));
            _SetSlotOption(toggleSlot[2], false, Util.DB_VipTier_Finder("room_create", 2));
        }
        else if (dbvt.room_create == 1)
        {
            _SetSlotOption(toggleSlot[1], true);
            _SetSlotOption(toggleSlot[2], false, Util.DB_VipTier_Finder("room_create", 2));
        }
        else if (dbvt.room_create == 2)
        {
            _SetSlotOption(toggleSlot[1], true);
            _SetSlotOption(toggleSlot[2], true);
        }
    }

    /// <summary>
    /// Locking unchecks and disables the toggle and shows the required tier. Unlocking re-enables
    /// it and restores the checkbox sprite but does not change whether it is checked.
    /// </summary>
    void _SetSlotOption(UIToggle toggle, bool isEnable, int limitTierLevel=0)
    {
        if (isEnable == false)
        {
            toggle.Set(false);
            toggle.enabled = false;
            toggle.gameObject.GetComponent<UISprite>().spriteName = "public_icon_lock";
            toggle.transform.FindChild("Lock").gameObject.SetActive(true);
            toggle.transform.FindChild("Lock/LabelTier").gameObject.GetComponent<UILabel>().text = "Vip Tier " + limitTierLevel;
            toggle.transform.FindChild("Unlock").gameObject.SetActive(false);
        }
        else
        {
            toggle.enabled = true;
            toggle.gameObject.GetComponent<UISprite>().spriteName = "lobby_popup_public_checkbox";
            toggle.transform.FindChild("Lock").gameObject.SetActive(false);
            toggle.transform.FindChild("Unlock").gameObject.SetActive(true);
        }
    }

    void AddSlot_Big(InfoRule.LobbyAllSlot slotData)
    {
        GameObject objBanner = Util.Instantiate(prefabBannerBig, null);

        //get slot data
        objBanner.SetActive(true);
        LobbyMainAllSlotBannerController comp = objBanner.GetComponent<LobbyMainAllSlotBannerController>();
        comp.Load(slotData, false);
    }

    void AddSlot_Normal(InfoRule.LobbyAllSlot slotData1, InfoRule.LobbyAllSlot slotData2, bool bRightBorder)
    {
        GameObject objBanner = Util.Instantiate(prefabBannerNormal, null);

        //get slot data
        objBanner.SetActive(true);
        // The normal prefab is expected to hold at least two banner controllers: comp[0] for the
        // first entry and comp[1] for the second. An empty slot's banner is hidden.
        LobbyMainAllSlotBannerController[] comp = objBanner.GetComponentsInChildren<LobbyMainAllSlotBannerController>();
        if (slotData1 != null)
        {
            comp[0].Load(slotData1, false);

            if (bRightBorder == true)
            {
                comp[0].SetRightBorder(28);
            }

            // isGuideDone limits the guide effect to a single banner per controller: the first
            // normal banner built while the first-play guide is active.
            if (isGuideDone == false && FirstGameExperience.Inst.IsGuide() == true)
            {
                FirstGameExperience.Inst.UseGuide();
                comp[0].AddGuideEffect();
                isGuideDone = true;
            }
        }
		else
		{
			comp[0].gameObject.SetActive(false);
		}

        if (slotData2 != null)
        {
            comp[1].Load(slotData2, false);
        }
		else
		{
			comp[1].gameObject.SetActive(false);
		}
    }

    //click
	public void OnClick_Notice()
    {
        SceneLobbyV2.Inst.noticeAndEventController.Show(Lobby.NoticeAndEventController.PopupType.NoticeAndEvent);
    }

    public void OnClick_Setting()
    {
        ISingleton<TrackLogManager>.Inst.FirstAction("option");
        PopupOption.OPEN();
    }

    public void OnClick_Slot(LobbyMainAllSlotBannerController com)
    {
        //비활성화된 슬롯은 롤한다.
        InfoRule.LobbyAllSlot data = com.GetSlotData();
        // Locked slots only play the bounce and never reach the network request.
        if (ISingleton<LobbyAllSlotManager>.Inst.IsLock(data))
        {
            com.Play_Lock();
            return;
        }

        //바쁘게 누를 경우 버그 
        if (!Helper.LockExecute.LOCK("buttons", 10f))
        {
            return;
        }

        // A loading overlay goes up before the request. The 10 s "buttons" lock blocks repeat
        // clicks in the meantime.
        Helper.LoadingAttacher.ATTACH(null);

        com.OnPress_Slot();

        // The 0.2 s delay lets the press animation play first. FRIEND and INVITE create a
        // restricted room, while PUBLIC, the default, joins the slot.
        Util.DelayAction(this, 0.2f, ()=>
        {
            if(optSlot==SLOTOPTION.FRIEND)
            {
                NetSender.Inst.Request_CreateSlot(data.id, GameRule.SLOTTABLE_TYPE.FRIEND_ONLY);
            }
            else if (optSlot == SLOTOPTION.INVITE)
            {
                NetSender.Inst.Request_CreateSlot(data.id, GameRule.SLOTTABLE_TYPE.INVITE_ONLY);
            }
            else
            {
                NetSender.Inst.Request_SlotJoin(data.id);
            }
        });

        ISingleton<TrackLogManager>.Inst.FirstAction("slot_" + data.id);
    }

    public void OnClick_InviteOnly()
    {
    }

    public void OnClick_FriendsOnly()
    {
    }

    enum SLOTOPTION
    {
        PUBLIC,
        INVITE,
        FRIEND,
    }
    /// <summary>
    /// Starts as PUBLIC, the first enum value, until OnClick_SlotOption changes it.
    /// </summary>
    SLOTOPTION optSlot;
    public void OnClick_LuckSlotTest()
    {
        LobbyWindowController.OPEN(LOBBY_WINDOW.LuckySlot);
    }

    public void OnClick_OpenSlotOption()
    {
        panelSlotOption.SetActive(true);
    }

    public void OnClick_CloseSlotOption()
    {
        panelSlotOption.SetActive(false);
    }

    /// <summary>
    /// Runs from toggle events and reads the sender through UIToggle.current. Checking a toggle
    /// copies its label to labelSlotOption and chooses the option by the toggle's object name. The
    /// panel closes 0.1 s later only if the option actually changed. Unchecking turns the label's
    /// gradient back on.
    /// </summary>
    public void OnClick_SlotOption()
    {
        SLOTOPTION option = optSlot;

        UILabel label = UIToggle.current.transform.FindChild("Unlock/Label").GetComponent<UILabel>();
        if (UIToggle.current.value == true)
        {
            label.applyGradient = false;
            labelSlotOption.text = label.text;
            string tsrName = UIToggle.current.gameObject.name;
            if (tsrName == "ToggleInvite")
            {
                optSlot = SLOTOPTION.INVITE;
            }
            else if (tsrName == "ToggleFriend")
            {
                optSlot = SLOTOPTION.FRIEND;
            }
            else
            {
                optSlot = SLOTOPTION.PUBLIC;
            }

            if (optSlot != option)
            {
                Util.DelayAction(this, 0.1f, () =>
                {
                    panelSlotOption.SetActive(false);
                });
            }
        }
        else
        {
            label.applyGradient = true;
        }
    }

    // 이벤트 추가
    public override void OnUpdatedUserInfo(Param param)
    {
        // User info changes can alter the VIP tier, so the toggle locks are worked out again.
        SetSlotOption();
    }
}
