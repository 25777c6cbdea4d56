/*
 * Shows one inbox message with its countdown and reward, and handles claiming it. Init stores the
 * owner, data and callback, then calls SetData, which starts the timer, parses the id and builds
 * the localized text by message type. OnClickAccept checks the timer first. It then claims chips,
 * tickets and items by a server request after a balance-cap check, or hands free spins to a popup.
 * The owner object is told to refresh or hide through SendMessage.
 */
using UnityEngine;
using SimpleJSON;
using Define;
using System;

namespace Lobby.UpperMenuBar.Message
{
    public class MessageItem : GameBehaviour
    {
        private const string strExpireTime = "expireTime";
        private const string strMessage = "msgTitle";
        private const string strType = "msgType";
        private const string strId = "msgId";
        private const string strRewardId = "rewardItemId";
        private const string strRewardCount = "rewardItemCnt";
        
        #region Variables

        [SerializeField]
        private UILabel messageLabel;

        [SerializeField]
        private UILabel remainTimeLabel;

        [SerializeField]
        private UISprite backgroundSprite;

        public Reward reward;
        private JSONNode data;
        private int spriteType;

        private UnityEngine.GameObject owner;
        private static int index = 0;
        private System.Action<MessageItem> ReportExpired;

        private int slotId = -1;
        /// <summary>
        /// Label colour used while more than an hour remains.
        /// </summary>
        private readonly Color normalColor = Util.Color(147, 113, 213, 255);
        #endregion
        
        public long Id { get; private set; }
        
        #region Functions
        /// <summary>
        /// Expiry is judged by fLabelTimer against realtimeSinceStartup, the same comparison Update
        /// uses for the label colour.
        /// </summary>
        public void OnClickAccept()
        {
            if (fLabelTimer - UnityEngine.Time.realtimeSinceStartup <= 0)
            {
                // 만료시간 되면 에러 팝업 띄우고 끝
                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true) {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get("message:err_expire"),
                    callbackConfirm = () =>
                    {
                        if (owner != null) // 에러팝업에서 확인눌렀을때 호출하기위함.
                        {
                            owner.SendMessage("UpdateList");
                        }
                    }
                });
            }
            else
            {
                // Reward types not listed here do nothing on accept.
                switch (reward.Type)
                {
                    case Define.Common.RewardType.Chip:
                    case Define.Common.RewardType.Ticket:
                    case Define.Common.RewardType.Item:
                        RequestRecieveReward();
                        break;

                    case Define.Common.RewardType.FreeSpin:
                        // For free spins the owner is hidden, and the popup receives the reward
                        // id, the count and this message's id.
                        owner.SendMessage("Hide");
                        slotId = data[strRewardId].AsInt;
                        Main.Inst.popupScheduler.ShowNow(PopupScheduler.PopupType.OtherPopup, PopupFreeSpin.OPEN,
                            new PopupFreeSpin.FreeSpinParam(data[strRewardId].AsInt, data[strRewardCount].AsInt, callback: null, isDaily: false, messageId: Id));
                        break;

                }
                
            }
            
        }

        private void RequestRecieveReward() // 티켓, 칩 선물하기의 경우 넘어오는 양이 기준을 넘어길 경우 받기 불가
        {
            // The cap applies to the balance after receipt. E.g. a player holding 999,999,999,500
            // chips who gets a 600-chip gift would reach 1,000,000,000,100, so the inventory-limit
            // popup is shown instead. Items have no cap check.
            if (reward.Type == Common.RewardType.Chip && ((reward.Value + Main.Inst.gameManager.UserMgr.Get().chip) > 999999999999L))
            {
                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true){
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("popup:err_limit_inven"), ISingleton<LanguageTable>.Inst.Get("common:chip"))
                });
            }
            else if (reward.Type == Common.RewardType.Ticket && ((reward.Value + Main.Inst.gameManager.UserMgr.Get().ticket) > 999999999999L))
            {
                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true){
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("popup:err_limit_inven"), ISingleton<LanguageTable>.Inst.Get("common:ticket"))
                });
            }
            else
            {
                // Claims only this message, passing its id as a single-element array.
                NetSender.Inst.Request_ReceiveMessage(new long[] { Id });
            }
        }
        #endregion
        private void Update()
        {
            // Turns the time label red once fewer than 3600 seconds remain, including after
            // expiry.
            if(fLabelTimer - UnityEngine.Time.realtimeSinceStartup < 3600)
            {
                remainTimeLabel.color = Color.red;
            }
            else
            {
                remainTimeLabel.color = normalColor;
            }
            
        }
        #region MessageItemFunc

        

        public void Init(UnityEngine.GameObject owner, JSONNode data, int backgroundSpriteType, System.Action<MessageItem> reportExpired)
        {
            this.owner = owner;
            this.data = data;
            // Alternates backgrounds 1 and 2 by row number: 0 gives 1, 1 gives 2, 2 gives 1. A
            // negative number gives 0, because the C# remainder keeps the sign.
            spriteType = (backgroundSpriteType % 2) + 1;
            ReportExpired = reportExpired;
            SetData();
        }

        private void SetData()
        {
            // Remaining time is the expiry time minus the current server time; an expiry in the
            // past gives a negative value.
            var remainTime = (float)((data[strExpireTime].AsInt) - Main.Inst.serverTime.GetCurrentServerTime());
            Helper.LabelTimer.ATTACH(this, remainTimeLabel, remainTime, Define.Common.TimeDisplayType.HourMinSec, Define.Common.TimerType.DAY_TYPE);
            // Convert.ToInt64 throws if msgId is not a numeric string.
            Id = Convert.ToInt64(data[strId].Value);
            var type = data[strType].Value;
            // Mission and achievement messages store a table row number in msgTitle, and that
            // row's type selects the localized title that goes into the shared reward text. The
            // local index here hides the static field of the same name.
            if (type == "mission")
            {
                int index = Util.toInt(data[strMessage].Value);
                int missionType = ISingleton<DBManager>.Inst.GetTable("mission").Get<int>(index, "type");
                var titleTextId = Define.Locale.Id.Text.GetMissionText(missionType, false, true);
                var title = ISingleton<LanguageTable>.Inst.Get(titleTextId);

                messageLabel.text = string.Format(ISingleton<LanguageTable>.Inst.Get("message:reward_mission"), title);
            }
            else if (type == "achivement")
            {
                int index = Util.toInt(data[strMessage].Value);
                int achievementType = ISingleton<DBManager>.Inst.GetTable("achivement").Get<int>(index, "type");
                var titleTextId = Define.Locale.Id.Text.GetMissionText(achievementType, true, true);
                var title = ISingleton<LanguageTable>.Inst.Get(titleTextId);

                messageLabel.text = string.Format(ISingleton<LanguageTable>.Inst.Get("message:reward_mission"), title);
            }
            else if (type == "gift")
            {
                // Gift messages use msgTitle as the suffix of a "message:" text key and insert the
                // sender's character name.
                string msg = (string)data[strMessage];
                messageLabel.text = string.Format(ISingleton<LanguageTable>.Inst.Get("message:" + msg), data["characterInfo"]["characterName"].Value);
            }
            else
            {
                // Any other message type shows msgTitle as raw text.
                messageLabel.text = data[strMessage].Value;
            }
            
            backgroundSprite.spriteName = "popup_sroll_contents_list_bg" + spriteType;
            reward.Init(data);
            index++;
        }

        /// <summary>
        /// Overrides the alternating background chosen in SetData.
        /// </summary>
        public void SetBackground(string spriteName)
        {
            backgroundSprite.spriteName = spriteName;
        }
        #endregion
    }
}
