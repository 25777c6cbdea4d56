/*
 * Lays out one mission or achievement row: icon, background, gauge, texts, reward and, for
 * achievements, a step-reward panel. Each Init overload sets the owner and type. SetType then
 * fills the icon and sprites before SetValue fills the gauge, texts and reward. Pressing the
 * reward opens the step-reward panel and tells the owner through SendMessage, and releasing it
 * hides the panel after two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lobby.UpperMenuBar.Mission
{
    public class MissionItem : GameBehaviour
    {
        public enum ItemType
        {
            None = 0,
            Daily,
            Weekly,
            Event,

            // Only Achievement
            VIP,
            Achievement,
        }

        public enum State
        {
            Normal = 0,
            Complete,   // 완료
            Lock,       // 선행과제수행 필요
            Disable,    // 비활성화 (N 임무)
        }

        private const string prefixGauge = "popup_mission_graph_bar_";
        private const string prefixBackground = "popup_mission_contents_list_";

        /// <summary>
        /// Highest achievement grade shown; SetValue never indexes past the fifth entry.
        /// </summary>
        private const int maxAchievementGrade = 5;

        private ItemType type;

        [SerializeField] private IconController iconController;
        [SerializeField] private UISprite background;
        [SerializeField] private UILabel title;
        [SerializeField] private UILabel explain;
        [SerializeField] private ProgressBar gauge;
        [SerializeField] private GameObject eventTime;
        [SerializeField] private UILabel eventTimeLabel;
        [SerializeField] private GameObject completeLayer;
        [SerializeField] private GameObject playButton;
        [SerializeField] private GameObject questionIcon;
        [SerializeField] private StepReward stepReward;

        [SerializeField] private Reward reward;

        private UnityEngine.GameObject owner;

        public State CurrentState { get; set; }

        /// <summary>
        /// 미션 or 업적 ID
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// For missions param1 is the VIP tier; for achievements it is the type number and param2
        /// is the claimed count. Both go to IconController before its Start runs. VIP, Achievement
        /// and None fall back to the weekly sprites.
        /// </summary>
        private void SetType(int param1, int param2 = 0)
        {
            iconController.Init(type, param1, param2);

            playButton.SetActive(false);

            string strType = string.Empty;

            switch (type)
            {
                case ItemType.Daily:
                    strType = "daily";
                    break;

                case ItemType.Weekly:
                    strType = "weekly";
                    break;

                case ItemType.Event:
                    strType = "event";
                    break;
                default:
                    strType = "weekly";
                    break;
            }

            gauge.ForegroundSpriteName = prefixGauge + strType;
            background.spriteName = prefixBackground + strType;

            // The question icon is hidden for achievement type 17.
            questionIcon.SetActive(type == ItemType.Achievement && param1 != 17);

            eventTime.SetActive(type == ItemType.Event);
        }

        private void SetValue(DB_Mission mission, int progressNum, int requireNum)
        {
            Id = mission.id;
            gauge.Max = requireNum;
            gauge.Current = Mathf.Clamp(progressNum, 0, requireNum);
            // The row is complete as soon as progress reaches the requirement, while the gauge
            // value itself is clamped to 0..requireNum.
            completeLayer.SetActive(progressNum >= requireNum);

            var titleId = Define.Locale.Id.Text.GetMissionText(mission.type, false, true);
            var explainId = Define.Locale.Id.Text.GetMissionText(mission.type, false, false);
            
            title.text = ISingleton<LanguageTable>.Inst.Get(titleId, titleId);
            explain.text = ISingleton<LanguageTable>.Inst.Get(explainId, explainId);

            reward.Init(mission);

            if (type == ItemType.Event)
            {
                var timePerSec = Util.YMDFormatStringToDateTime(mission.event_end_date);
                var currentTime = Main.Inst.serverTime.GetCurrentServerDateTime();
                // The event countdown runs from the server's current time to the date parsed from
                // event_end_date.
                Helper.LabelTimer.ATTACH(this, eventTimeLabel, (float)(timePerSec - currentTime).TotalSeconds,
                    Define.Common.TimeDisplayType.HourMinSec, Define.Common.TimerType.DAY_TYPE);
            }
        }

        private void SetValue(SortedList<int, MissionAchievementManager.ProgressInfo> list, int index)
        {
            Id = list.Values[0].id;

            // index is the count of leading claimed grades, so it passes the last position only
            // when every grade is claimed; e.g. 5 claimed of 5 gives 5 > 4.
            bool complete = index > list.Count - 1;
			completeLayer.SetActive(complete);
			
            // Clamps to the last grade that exists, and never beyond index 4.
            index = Mathf.Clamp(index, 0, Mathf.Min(maxAchievementGrade - 1, list.Count - 1));
            
			DB_Achievement achievement = ISingleton<DBManager>.Inst.GetTable("achivement").Mapping<DB_Achievement>(list.Values[index].id);

			gauge.Max = list.Values[index].requireNum;
			
            // Except for achievement type 10, a grade with no progress of its own shows the
            // previous grade's progress against its own requirement. E.g. 100 on grade 1 and 0 on
            // grade 2 shows 100 of grade 2's requirement.
            if(achievement.type != 10 && list.Values[index].progressNum == 0 && index > 0)
                gauge.Current = list.Values[index - 1].progressNum;
            else
                gauge.Current  = list.Values[index].progressNum;
            
            var titleTextId = Define.Locale.Id.Text.GetMissionText(achievement.type, true, true);
            var explainTextId = Define.Locale.Id.Text.GetMissionText(achievement.type, true, false);

            title.text = ISingleton<LanguageTable>.Inst.Get(titleTextId, titleTextId);
            explain.text = ISingleton<LanguageTable>.Inst.Get(explainTextId, explainTextId);
            reward.Init(achievement, complete);
            stepReward.Init(list, index);
        }

        public void Init(UnityEngine.GameObject owner, DB_Mission mission, int _type, int progressNum, int requireNum)
        {
            this.owner = owner;
            // type must be set before SetType, which reads it.
            type = (ItemType)_type;
            SetType(mission.vip_tier);
            SetValue(mission, progressNum, requireNum);
        }

        public void Init(UnityEngine.GameObject owner, int typeNum, SortedList<int, MissionAchievementManager.ProgressInfo> achievements)
        {
            this.owner = owner;
            type = ItemType.Achievement;

            // With no achievements the row is left unfilled.
            if (achievements.Count == 0)
                return;

            int index = 0;
            
            using (var it = achievements.GetEnumerator())
            {
                // Counts claimed grades in key order, stopping at the first unclaimed one.
                while (it.MoveNext())
                {
                    if (!it.Current.Value.isGet)
                        break;

                    index++;
                }
            }

            SetType(typeNum, index);
            SetValue(achievements, index);
            
        }

        public void OnPressedReward()
        {
            // Completed rows open no step-reward panel.
            if (completeLayer.activeSelf)
                return;
			
            StopAllCoroutines();
            stepReward.gameObject.SetActive(true);
            owner.SendMessage("OpenStepReward", gameObject.GetInstanceID());
        }

        public void OnReleasedReward()
        {
            Util.DelayAction(this, 2.0f, () => { stepReward.gameObject.SetActive(false); });
        }

        public void HideStepReward(int id)
        {
            // The item whose instance id was sent in OnPressedReward keeps its panel open; every
            // other item that receives this call hides its own.
            if (id == gameObject.GetInstanceID())
                return;

            StopAllCoroutines();
            stepReward.gameObject.SetActive(false);
        }
    }
}
