/*
 * Contains two SimplePopup content classes. LB_FreeSpinRewardPopupData shows a slot's image, name,
 * minimum bet, line count and free spin count. Its GoToSlot stores the count and slot id on the
 * game manager and then requests to join that slot. LuckyBoxPopupData moves through the states
 * Before, Ing and Opened. ShowLuckyBox queues it with the popup scheduler, Init fills up to ten
 * inventory slots, and opening asks for confirmation when the box has a ticket price. The server
 * reply plays the open animation and logs the reward, and OnFinishAnimation then shows the reward
 * and lets the popup close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Lobby.LuckyBox
{
    public class LB_FreeSpinRewardPopupData : SimplePopupData
    {
        /// <summary>
        /// Set by Init and read by GoToSlot, so Init must run first.
        /// </summary>
        Define.InfoRule.LobbyAllSlot slotInfo = null;
        int freeSpinCount;

        [SerializeField] UITexture slotImage = null;
        [SerializeField] UILabel minBetLabel = null;
        [SerializeField] UILabel maxLineLabel = null;
        [SerializeField] UILabel freeSpinCountLabel = null;
        [SerializeField] UILabel slotNameLabel = null;

        public void Init(int id, int number)
        {
            slotInfo = ISingleton<LobbyAllSlotManager>.Inst.Get(id);
            freeSpinCount = number;

            TextureCacheManager.Inst.Attach(slotImage, slotInfo.image, Define.Constant.SlotImageSmallSize, UnityEngine.FilterMode.Bilinear);
            // The title key pads the slot id to four digits; for example, id 12 gives
            // slot:title_0012.
            slotNameLabel.text = ISingleton<LanguageTable>.Inst.Get(string.Format("slot:title_{0:0000}", slotInfo.id), null);
            minBetLabel.text = slotInfo.minBet.ToString();
            freeSpinCountLabel.text = number.ToString();
            maxLineLabel.text = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(slotInfo.id).max_line.ToString();
        }

        public void GoToSlot()
        {
            // Both values are written to the game manager before the join request is sent.
            Main.Inst.gameManager.freeSpinCount = freeSpinCount;
            Main.Inst.gameManager.freeSpinSlotID = slotInfo.id;

            NetSender.Inst.Request_SlotJoin(slotInfo.id);
        }
    }

    public class LuckyBoxPopupData : SimplePopupData
    {
        private const string localeNotEnoughTicketTitle = "popup:not_enough_ticket_title";
        private const string localeNotEnoughTicket = "luckyBox:not_enough_ticket";
        private const string localeInstantOpenTitle = "luckyBox:instant_open_title";
        private const string localeInstantOpenDesc = "luckyBox:instant_open_desc";

        /// <summary>
        /// Before means nothing has been sent. Ing means the open request was sent and the
        /// animation has not finished. Opened means the reward is shown and the next confirm closes
        /// the popup.
        /// </summary>
        private enum State
        {
            Before,
            Ing,
            Opened
        }

        /// <summary>
        /// Chips from the last open reply, shown by OnFinishAnimation.
        /// </summary>
        int tempRewardChips;
        State state;

        [SerializeField] GameObject items = null;
        [SerializeField] UILabel ticketCountLabel = null;
        [SerializeField] Animator boxAnimator = null;
        [SerializeField] UILabel rewardLabel = null;
        [SerializeField] GameObject completeLayer = null;
        [SerializeField] GameObject invenButton = null;
        [SerializeField] GameObject btnOpen = null;
        [SerializeField] GameObject btnConfirm = null;

        /// <summary>
        /// Resets the buttons, the reward label and the complete layer to their pre-open layout
        /// when the popup closes.
        /// </summary>
        void OnAfterClose()
        {
            completeLayer.SetActive(false);
            rewardLabel.gameObject.SetActive(false);
            invenButton.SetActive(true);
            btnOpen.SetActive(true);
            btnConfirm.SetActive(false);
        }

        public void OnClickMyInventory()
        {
            // Closes this popup first and opens the profile window from the close callback.
            Hide(ShowProfileWindow);
        }

        void ShowProfileWindow()
        {
            ProfileController.SHOW(ProfileController.Type.MyInfo, Main.Inst.gameManager.UserMgr.User.characterId, false, null);
        }

        public static void ShowLuckyBox()
        {
            SimplePopup.InitData initData = new SimplePopup.InitData(Define.AssetBundle.LuckyBoxPopupData, new Action<GameObject, SimplePopup.Option>((obj, option) =>
            {
                LuckyBoxPopupData luckyBoxContent = obj.GetComponent<LuckyBoxPopupData>();
                // Init runs inside the scheduler's creation callback. The confirm, after-show and
                // after-close hooks are bound only when an option object is given.
                luckyBoxContent.Init(Main.Inst.gameManager.UserMgr.User.luckyBox);
                if (option != null)
                {
                    option.onConfirm = luckyBoxContent.OnClickOpen;
                    option.onAfterShow = luckyBoxContent.CheckOpenCondition;
                    option.isManagedByPopupScheduler = true;
                    option.onAfterClose = () => { luckyBoxContent.OnAfterClose(); };
                }
            }), SimplePopup.DefaultOption);

            // Reserve only queues the popup. RequestShow for the OtherPopup type then asks the
            // scheduler to show it.
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup, new PopupScheduler.InitData(new PopupScheduler.ShowMethod(SimplePopup.Show), initData));
            Main.Inst.popupScheduler.RequestShow(new PopupScheduler.PopupType[] { PopupScheduler.PopupType.OtherPopup });

            ValrinorPlatformController.Inst.SendLogBucket(Define.InfoRule.ZINNYLOG_MODECODE.luckybox_mode);
        }

        /// <summary>
        /// Fills slots in the dictionary's enumeration order and stops after ten entries. A slot
        /// counts as owned only when the inventory holds a positive count for its key; a missing
        /// key or a count of 0 shows as not owned. There must be at least as many InventorySlot
        /// children as entries, up to ten.
        /// </summary>
        public void Init(Dictionary<int, int> luckyBoxInfos)
        {
            state = State.Before;

            int index = 0;
            InventorySlot[] slots = items.GetComponentsInChildren<InventorySlot>(true);
            foreach (KeyValuePair<int, int> info in luckyBoxInfos)
            {
                if (index >= 10)
                    break;

                int count = 0;
                if (Main.Inst.gameManager.UserMgr.Get().inventory.ContainsKey(info.Key))
                {
                    count = Main.Inst.gameManager.UserMgr.Get().inventory[info.Key];
                }
                slots[index].Init(info.Key, count > 0, count, info.Value);
                index++;
            }
        }

        public void CheckOpenCondition()
        {
            // Runs after the popup is shown. A positive price is only displayed (a price of 3
            // gives X3). A price of 0 or less opens the box immediately.
            int ticketPrice = Main.Inst.gameManager.UserMgr.User.luckyBoxTicketPrice;
            if (ticketPrice > 0)
            {
                ticketCountLabel.text = "X" + ticketPrice;
            }
            else
            {
                OnClickOpen();
            }
        }

        public void OnClickOpen()
        {
            // Only Before and Opened act. A press during Ing does nothing until OnFinishAnimation
            // sets Opened.
            switch (state)
            {
                case State.Before:
                    {
                        int ticket = Main.Inst.gameManager.UserMgr.User.luckyBoxTicketPrice;
                        if (ticket > 0)
                        {
                            if (Main.Inst.gameManager.UserMgr.User.ticket < ticket)
                            {
                                // When tickets are short, a yes/no prompt appears. Its confirm
                                // closes this popup and then opens the ticket store.
                                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
                                {
                                    strTitle = ISingleton<LanguageTable>.Inst.Get(localeNotEnoughTicketTitle, null),
                                    strDescription = ISingleton<LanguageTable>.Inst.Get(localeNotEnoughTicket, null),
                                    callbackConfirm = new EventDelegate.Callback(() =>
                                    {
                                        Hide(() =>
                                        {
                                            PopupStoreVip.OPEN(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, Define.UIRule.STORE_TYPE.TICKET);
                                        });
                                    })
                                });
                            }
                            else
                            {
                                PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true);
                                param.strTitle = ISingleton<LanguageTable>.Inst.Get(localeInstantOpenTitle, null);
                                param.strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get(localeInstantOpenDesc, null), ticket);
                                param.useScheduler = false;
                                // The price read at click time is captured. OpenLuckyBox uses the
                                // ticket request when that price is positive.
                                param.callbackConfirm = new EventDelegate.Callback(() => { OpenLuckyBox(ticket); });
                                PopupSelect.OPEN(param);
                            }
                        }
                        else
                        {
                            OpenLuckyBox(0);
                        }
                    }
                    break;
                case State.Opened:
                    Hide(null);
                    break;
            }
        }

        void OpenLuckyBox(int ticket)
        {
            // The back button stays paused until one second after OnFinishAnimation, and the close
            // button stays disabled until OnFinishAnimation.
            BackButtonController.Inst.Pause();

            if (ticket > 0)
            {
                NetSender.Inst.Request_OpenLuckyBoxWithTicket();
            }
            else
            {
                NetSender.Inst.Request_OpenLuckyBox();
            }

            invenButton.SetActive(false);
            btnConfirm.SetActive(true);
            btnOpen.SetActive(false);
            owner.closeButtonEnabled = false;
            state = State.Ing;
        }

        /// <summary>
        /// Both open replies are handled the same way. A reply without a parsed body N is ignored.
        /// </summary>
        public override void OnReceiveNetwork(GameBehaviour.Param param)
        {
            switch (param.netData.key)
            {
                case "openluckybox":
                case "openluckyboxbyticket":
                    if (param.netData.N == null)
                        return;

                    Main.Inst.gameManager.UserMgr.UpdateUserInfo(param.netData.N["characterInfo"], true);
                    Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(param.netData.N);

                    completeLayer.SetActive(true);
                    // A normalized time of 0 restarts the open state from its beginning.
                    boxAnimator.Play("open", -1, 0f);
                    AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYBOX_OPEN, false, false);
                    tempRewardChips = param.netData.N["rewardChips"].AsInt;

                    if (param.netData.key == "openluckyboxbyticket")
                    {
                        // Ticket spending is logged only for the ticket variant, using the current
                        // price. The chip gain is logged for both variants.
                        ISingleton<TrackLogManager>.Inst.SpentCredits(Main.Inst.gameManager.UserMgr.User.luckyBoxTicketPrice, 0, 2, -1);
                    }
                    ISingleton<TrackLogManager>.Inst.ChipAcq(tempRewardChips.ToString(), "luckybox", string.Empty);
                    // Records in encrypted player prefs, under ConditionLuckyBox, that a box was
                    // opened.
                    EncryptedPlayerPrefs.SetInt(NoticeAndEventController.ConditionLuckyBox, 1);
                    break;
            }
        }

        /// <summary>
        /// Called when the open animation ends. It sets Opened so the next confirm hides the popup,
        /// and shows the reward chips formatted as money.
        /// </summary>
        public void OnFinishAnimation()
        {
            state = State.Opened;

            rewardLabel.gameObject.SetActive(true);
            rewardLabel.text = string.Format(ISingleton<LanguageTable>.Inst.Get("luckyBox:reward", null), Define.UIRule.TransValueToString.ToMoney((long)tempRewardChips));

            UILabel confirmLabel = btnConfirm.GetComponentInChildren<UILabel>();
            UILabel completeLabel = completeLayer.GetComponentInChildren<UILabel>();
            confirmLabel.text = ISingleton<LanguageTable>.Inst.Get("button:confirm", null);
            completeLabel.text = ISingleton<LanguageTable>.Inst.Get("luckyBox:complete", null);

            owner.closeButtonEnabled = true;
            Util.DelayAction(this, 1f, () => { BackButtonController.Inst.Resume(); });
        }

        void OnDisable()
        {
            // Removes this popup's back-button entry whenever it is disabled.
            BackButtonController.Inst.Unregister(this, null);
        }
    }
}
