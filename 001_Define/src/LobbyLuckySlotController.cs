/*
 * Runs the lucky slot window, a ticket-paid spin whose outcome comes from the server and is shown
 * in one of three result popups. OnClick_Spin takes the spin lock and asks for confirmation.
 * PlaySpin then animates the lever, starts the reels and sends the care request "S".
 * OnReceiveNetwork passes the matching reply to DoReward, which updates user info and stops the
 * reels with a callback that opens the item, chip or free spin popup. Each popup first plays the
 * main window's scale tween in reverse and swaps windows 0.3 s later. The free spin popup stores
 * slotId for OnClick_GoToSpin.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using SimpleJSON;
using UnityEngine;

public class LobbyLuckySlotController : ILobbyWindowController
{
    public GameObject mainWindow;
    public GameObject resultPopup1;
    public GameObject resultPopup2;
    public GameObject resultPopup3;

    public UILabel labelTicket;

    public UISprite[] result1_SpriteItem;
    public UILabel[] result1_LabelItem;

    public UILabel result2_LabelChips;

    public UILabel result3_LabelFreeCount;
    public UILabel result3_LabelSlotTitle;
    public LobbyMainAllSlotBannerController result3_Banner;

    public GameObject stickBar;
    public GameObject btnExit;

    private LobbyLuckySlotPlayController lobbyLuckSlotPlayerController;

    /// <summary>
    /// The slot chosen by a free spin reward; it stays -1 until Open_ResultPopup3 stores one.
    /// </summary>
    private int slotId = -1;

    protected override void Awake()
    {
        base.Awake();
        // The reel controller must sit on the same GameObject, because PlaySpin and DoReward call
        // it.
        lobbyLuckSlotPlayerController = GetComponent<LobbyLuckySlotPlayController>();
    }

    void Start ()
    {
        // Back runs ClosePopup, which tweens the window out before closing it.
        BackButtonController.Inst.Register(this, this.ClosePopup, true);

        ValrinorPlatformController.Inst.SendLogBucket(Define.InfoRule.ZINNYLOG_MODECODE.careslot_mode);
	}

    public override void Load()
    {
        // Releases the spin lock so a reopened window can spin again; the cancel path also
        // releases it.
        Helper.LockExecute.UNLOCK("luckslot_spin");
        mainWindow.SetActive(true);
        resultPopup1.SetActive(false);
        resultPopup2.SetActive(false);
        resultPopup3.SetActive(false);
        btnExit.SetActive(true);

        // Shows the ticket cost from the config table, the same value quoted in the spin
        // confirmation.
        labelTicket.text = ISingleton<ConfigTable>.Inst.Get("careslot_ticket").ToString();
    }

    public override void Close()
    {
        Debug.Log("Close LobbyLuckySlotController");
        gameObject.SetActive(false);
        // After hiding, lets the popup scheduler show its next queued popup.
        Main.Inst.popupScheduler.ShowNext();
        BackButtonController.Inst.Unregister(this);
    }

    void Open_ResultPopup1(int[] item, int[] itemCnt)
    {
        // Fills at most five reward slots, and an id of 0 or less hides its slot. With item {7,
        // 0}, slot one is shown, slot two is hidden and slots three to five keep their previous
        // state; itemCnt and both UI arrays must be at least as long as this count.
        for (int i = 0, max = Mathf.Min(5, item.Length); i < max; ++i)
        {
            int itemId = item[i];
            int cnt = itemCnt[i];

            if(itemId > 0)
            {
                result1_SpriteItem[i].spriteName = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(itemId).resource;
                result1_SpriteItem[i].enabled = true;
                result1_LabelItem[i].text = "X" + cnt.ToString();
                result1_LabelItem[i].enabled = true;
                result1_SpriteItem[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                result1_SpriteItem[i].enabled = false;
                result1_LabelItem[i].enabled = false;
                result1_SpriteItem[i].transform.parent.gameObject.SetActive(false);
            }
        }

        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_WIN, false, false);

        // The 0.3 s delay lets the reverse tween play before the main window is deactivated and
        // the popup shown.
        mainWindow.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            mainWindow.SetActive(false);
            resultPopup1.SetActive(true);

            // Only the item result raises OnUpdateLuckbox.
            GameBehaviour.Trigger("OnUpdateLuckbox");
        });
    }

    void Open_ResultPopup2(int chip)
    {
        result2_LabelChips.text = string.Format(ISingleton<LanguageTable>.Inst.Get("luckyslot:reward_chips", null), Define.UIRule.TransValueToString.ToMoney(chip));

        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_WIN, false, false);

        mainWindow.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            mainWindow.SetActive(false);
            resultPopup2.SetActive(true);
        });
    }

    void Open_ResultPopup3(int slotId, int freeCount)
    {
        // slotId is stored before the lookup, so a missing slot still leaves it set while no popup
        // opens.
        this.slotId = slotId;
        Define.InfoRule.LobbyAllSlot slot = ISingleton<LobbyAllSlotManager>.Inst.Get(slotId);
        if(slot == null)
        {
            Debug.LogError("cannot find slot id : " + slotId);
            return;
        }

        result3_Banner.Load(slot, true);
        result3_LabelFreeCount.text = freeCount.ToString();
        result3_LabelSlotTitle.text = ISingleton<LobbyAllSlotManager>.Inst.GetSlotName(slotId);

        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_WIN, false, false);

        mainWindow.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            mainWindow.SetActive(false);
            resultPopup3.SetActive(true);
        });
    }

    private void ClosePopup()
    {
        mainWindow.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            LobbyWindowController.CLOSE();
        });
    }

    public void OnClick_Exit()
    {
        LobbyWindowController.CLOSE();
    }

    public void OnClick_Spin()
    {
        if(Helper.LockExecute.LOCK("luckslot_spin") == false)
        {
            return;
        }

        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm", null),
            strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("luckyslot:ticket_use", null), ISingleton<ConfigTable>.Inst.Get("careslot_ticket")),
            callbackConfirm = PlaySpin,
            callbackCancel = _CancelSpin,
        });
    }

    void _CancelSpin()
    {
        Helper.LockExecute.UNLOCK("luckslot_spin");
    }

    void PlaySpin()
    {
        btnExit.SetActive(false);

        // The lever swings to 60 degrees on x and back as two yoyo loops of 0.3 s, while its
        // StickBall child turns to -60 degrees over the same time.
        TweenParms parmsarm = new TweenParms().Prop("localRotation", new Vector3(60f, 0f, 0), false).Loops(2, LoopType.Yoyo);

        HOTween.To(stickBar.transform, 0.3f, parmsarm);

        TweenParms parmsball = new TweenParms().Prop("localRotation", new Vector3(-60f, 0f, 0f), false).Loops(2, LoopType.Yoyo);

        HOTween.To(stickBar.transform.FindChild("StickBall"), 0.3f, parmsball);

        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_SPIN, false, false);

        // After the first 0.3 s swing the reels start and the spin request goes out; the result
        // arrives later through OnReceiveNetwork.
        Util.DelayAction(this, 0.3f, delegate()
        {
            lobbyLuckSlotPlayerController.PlaySpin();
            NetSender.Inst.Request_Care("S");
        });
    }

    public void OnClick_MyInventory()
    {
        resultPopup1.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            resultPopup1.SetActive(false);
            // Close also lets the popup scheduler show its next popup before the profile opens.
            Close();
            ProfileController.SHOW(ProfileController.Type.MyInfo);
        });
    }

    public void OnClick_GoToSpin()
    {
        // Uses its own lock key, so repeated taps cannot send more than one join request.
        if(Helper.LockExecute.LOCK("gotospin") == false)
        {
            return;
        }
        
        resultPopup1.GetComponent<TweenScale>().PlayReverse();

        Util.DelayAction(this, 0.3f, delegate ()
        {
            resultPopup1.SetActive(false);
            Close();

            // Joins the slot stored by the free spin result.
            NetSender.Inst.Request_SlotJoin(slotId);
        });
    }

    void DoReward(JSONNode N)
    {
        // User info from characterInfo is applied before the reels stop, so balances change ahead
        // of the popup.
        Main.Inst.gameManager.UserMgr.UpdateUserInfo(N["characterInfo"]);

        JSONNode rewards = N["rewards"];

        // Dispatches on the reward type string; a type other than Items, chip or freespin stops no
        // reels and opens no popup.
        switch (rewards["type"].Value)
        {
            case "Items":
                {
                    Debug.Log(rewards["Items"].ToString());
                    JSONArray iteminfo = rewards["Items"].AsArray;

                    // Exactly five entries, indexes 0 to 4, are read from Items.
                    int[] item = { iteminfo[0]["itemId"].AsInt, iteminfo[1]["itemId"].AsInt, iteminfo[2]["itemId"].AsInt, iteminfo[3]["itemId"].AsInt, iteminfo[4]["itemId"].AsInt };
                    int[] itemCnt = { iteminfo[0]["itemCnt"].AsInt, iteminfo[1]["itemCnt"].AsInt, iteminfo[2]["itemCnt"].AsInt, iteminfo[3]["itemCnt"].AsInt, iteminfo[4]["itemCnt"].AsInt };
                    lobbyLuckSlotPlayerController.StopSpin(LobbyLuckySlotPlayController.Type.Item, delegate () {
                        Open_ResultPopup1(item, itemCnt);
                    });
                }
                break;
            case "chip":
                {
                    int chip = rewards["number"].AsInt;

                    lobbyLuckSlotPlayerController.StopSpin(LobbyLuckySlotPlayController.Type.Chip, delegate () {
                        Open_ResultPopup2(chip);
                    });
                }
                break;
            case "freespin":
                {
                    int count = rewards["number"].AsInt;
                    int id = rewards["slotId"].AsInt;

                    lobbyLuckSlotPlayerController.StopSpin(LobbyLuckySlotPlayController.Type.FreeSpin, delegate () {
                        Open_ResultPopup3(id, count);
                    });
                }
                break;
        }
    }

    public override void OnReceiveNetwork(GameBehaviour.Param param)
    {
        // Only care replies of type S, the type PlaySpin sends, are handled here.
        if (param.netData.key == "recivedcare" && param.netData.N["careType"].Value == "S")
        {
            Debug.Log("DoReward");
            DoReward(param.netData.N);
        }
    }
}
