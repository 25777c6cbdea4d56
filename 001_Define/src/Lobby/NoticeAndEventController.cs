/*
 * Turns the notices list in the lobby-entrance response into queued notice and event popups.
 * PopupChecker keeps entries whose condition flags the user meets and, within a day of the last
 * batch, drops those already shown. It records each id with a shown flag as "id:0|id:1" text in
 * EncryptedPlayerPrefs. The entries that remain go to the popup scheduler, all notices first and
 * then events. Show loads the window prefab asynchronously and builds it under the UIRoot. When
 * the window closes, WhenClose marks the id as shown, saves it and asks the scheduler for the next
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJSON;
using Popup;

namespace Lobby
{
    public class NoticeAndEventController : GameBehaviour
    {
        /// <summary>
        /// Only Notice and Event are assigned by PopupData; NoticeAndEvent is not produced here.
        /// </summary>
        public enum PopupType
        {
            Notice,
            Event,

            NoticeAndEvent
        };

        /// <summary>
        /// Records which server-side conditions a popup requested; New-user popups are tagged
        /// Other.
        /// </summary>
        public enum Condition
        {
            None = -1,
            VipExprience = 0,
            LuckyBox,
            Payment,
            VipTier,
            Level,
            Other,
		};

        /// <summary>
        /// The three Condition* keys are read as ints, where 1 means the user already has that
        /// status. NoticeAndEvent holds the server time of the last shown batch, and
        /// PrevNoticeAndEventInfos holds the shown history string.
        /// </summary>
        public static readonly string ConditionVipExpirence = "ConditionVipExprience";
        public static readonly string ConditionLuckyBox = "ConditionLuckyBox";
        public static readonly string ConditionPayment = "ConditionPayment";
        public static readonly string NoticeAndEvent = "NoticeAndEvent";
        public static readonly string PrevNoticeAndEventInfos = "PrevNoticeAndEventIds";

        // fields
        private Queue<JSONNode> noticeAndEventQueue = new Queue<JSONNode>();
        /// <summary>
        /// Public but never set in this class.
        /// </summary>
        public PopupType currentPopupType;
        /// <summary>
        /// Holds the shown history across lobby entrances for the life of this component.
        /// </summary>
        private PopupChecker popupChecker = new PopupChecker();
        
        /// <summary>
        /// Lobbyentrance 응답을 받으면 발생
        /// 발생할 팝업들을 예약함(PopupScheduler)
        /// </summary>
        /// <param name="param"></param>
        public override void OnReceiveNetwork (Param param)
        {
            // Only lobby-entrance responses carry the notices array this class handles.
            if (param.netData.key == NETCMD.LobbyEntrance)
            {
                // Returns only the entries to show now and saves the history as a side effect.
                List<PopupData> arr = popupChecker.GetNewList(param.netData.N["notices"].AsArray);

                if (arr.Count > 0)
                {
                    // 먼저 우선순위로 공지, 그 다음 이벤트의 순으로 걸린다.
                    List<PopupScheduler.InitData> reserveList = new List<PopupScheduler.InitData>();
                    
                    // Notice
                    for (int i = 0; i < arr.Count; i++)
                    {
                        // The notice pass runs before the event pass so notices are queued first,
                        // while each pass keeps server order.
                        if (arr[i].type == PopupType.Notice)
                        {
                            reserveList.Add(new PopupScheduler.InitData(Show, arr[i]));
                        }
                    }
                    
                    // Event
                    for (int i = 0; i < arr.Count; i++)
                    {
                        if (arr[i].type == PopupType.Event)
                        {
                            reserveList.Add(new PopupScheduler.InitData(Show, arr[i]));
                        }
                    }

                    // Each entry is scheduled with Show as its callback and the PopupData as its
                    // argument. The batch timestamp below is written only when something was
                    // reserved.
                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.NoticeAndEvent, reserveList);
					
					// 새로운 팝업들을 보여줬다는 의미로 감지 시간 초기화
                    EncryptedPlayerPrefs.SetString(NoticeAndEvent, Main.Inst.serverTime.GetCurrentServerTime().ToString());
                }
            }
        }

        /// <summary>
        /// 공지 또는 이벤트 창 보여줌
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool Show(object param)
        {
            // The scheduler hands back the PopupData stored in its InitData.
            PopupData data = (PopupData)param;

            // Entries without images are refused with false before any asset load, so no window
            // opens and WhenClose does not run for them.
            if (string.IsNullOrEmpty(data.images))
            {
                return false;
            }

            GameObject obj = null;
            NoticeAndEventWnd popupWnd = null;

            // True is returned once the load is requested, before the window exists. The close
            // callback runs WhenClose, which marks the id shown and advances the scheduler.
            AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, Define.AssetBundle.PopupNoticeNEvent, (GameObject prefab) => 
            {
                obj = Util.Instantiate(prefab, GameObject.FindObjectOfType<UIRoot>().gameObject);
                popupWnd = obj.GetComponent<NoticeAndEventWnd>();
                popupWnd.Show(data, () =>
                {
                    WhenClose(data);
                });
            }, true);            

            return true;
        }

        /// <summary>
        /// 팝업 창 닫을 때 발생
        /// 다음 팝업을 호출
        /// </summary>
        /// <param name="data">닫힌 팝업의 정보</param>
        private void WhenClose(PopupData data)
        {
            // 보여줬다는 정보 저장
			popupChecker.Set(data.id);
			
            // 다음 팝업을 띄우기
			Main.Inst.popupScheduler.ShowNext();
        }

        /// <summary>
        /// Either a full entry parsed from a notices node or a history entry that has only an id
        /// and a shown flag.
        /// </summary>
        public class PopupData
        {
            public string id;
            public PopupType type;
            public string images = string.Empty;
            public string link = string.Empty;
            public List<Condition> conditions;
            public bool isAlreadyShown = false;

            public PopupData(JSONNode node, List<Condition> conditions, bool isAlreadyShown = false)
            {
                id = node["id"].Value;
                // Any type other than "notice", including a missing one, becomes Event.
                type = node["type"].Value == "notice" ? PopupType.Notice : PopupType.Event;
                images = node["images"].Value;
                link = node["link"].Value;
                this.conditions = conditions;
                this.isAlreadyShown = isAlreadyShown;
            }

            /// <summary>
            /// History entries keep default type and empty images until GetNewList replaces them
            /// with a parsed entry.
            /// </summary>
            public PopupData(string id, bool isAlreadyShown = false)
            {
                this.id = id;
                this.isAlreadyShown = isAlreadyShown;
            }
        }

        /// <summary>
        /// 조건 체크 클래스
        /// </summary>
        private class ConditionData
        {
            public bool vipExprience;
            public bool luckyBox;
            public bool payment;

            /// <summary>
            /// Reloads the flags on each GetNewList so changes stored since the last check take
            /// effect.
            /// </summary>
            public void Get()
            {
                vipExprience = EncryptedPlayerPrefs.GetInt(ConditionVipExpirence) == 1;
                luckyBox = EncryptedPlayerPrefs.GetInt(ConditionLuckyBox) == 1;
                payment = EncryptedPlayerPrefs.GetInt(ConditionPayment) == 1;
            }
        }

        /// <summary>
        /// 팝업 체크 클래스
        /// 조건이 만족되는지 체크하고, 팝업 보여줬는지 확인하는 기능을 충족
        /// </summary>
        private class PopupChecker
        {
            /// <summary>
            /// Reset to false on each GetNewList and not set again in the shown code.
            /// </summary>
            private bool _isNewOne = false;
            public bool isNewOne
            {
                get
                {
                    return _isNewOne;
                }
            }

            /// <summary>
            /// Keyed by popup id; it holds every id from the history string plus each id that met
            /// its conditions, and all of them are written back on save.
            /// </summary>
            private Dictionary<string, PopupData> infoDic = new Dictionary<string, PopupData>();
            private ConditionData currentCondition = new ConditionData();

            /// <summary>
            /// New한 팝업 정보 리스트 반환
            /// </summary>
            /// <param name="arr"></param>
            /// <returns></returns>
            public List<PopupData> GetNewList(JSONArray arr)
            {
                // Rebuilds the history from prefs on every call, so ids marked shown earlier
                // through Set are read back from storage.
                List<PopupData> list = new List<PopupData>();
                currentCondition.Get();
                _isNewOne = false;

                // 저장된 이전 정보 불러옴
                ReadPlayerPrefs();

                List<Condition> conditions = new List<Condition>();
                for (int i = 0; i < arr.Count; i++)
                {
                    string id = arr[i]["id"].Value;
                    // One list is reused for every node and cleared before each check.
                    conditions.Clear();

                    bool isMeetCondition = ConditionCheck(arr[i], ref conditions);

                    // 조건 충족 시 보여줄 팝업 등록 / 수정
                    if (isMeetCondition)
                    {
                        PopupData data = null;

                        // An id not yet in the history is added unshown, so a day check that is
                        // not due still lets it through once.
                        if (!infoDic.ContainsKey(id))
                        {
                            data = new PopupData(arr[i], conditions);
                            infoDic.Add(id, data);
                        }

                        // 보여줄 필요가 있으면 추가
                        if (IsShowCondition(id, conditions))
                        {
                            // data is null here only for ids already in the history; they are
                            // replaced by a freshly parsed entry whose shown flag is false, and
                            // that is what gets saved.
                            if (data == null)
                            {
                                data = new PopupData(arr[i], conditions);
                                infoDic[id] = data;
                            }
                            list.Add(data);
                        }
                    }
                }

                // Saved even when nothing is returned, so newly seen ids that met their conditions
                // are kept.
                SaveToPlayerPrefs();

                return list;
            }

            private bool IsShowCondition(string id, List<Condition> conditions)
            {
                // True when at least one day has passed since the NoticeAndEvent timestamp. In
                // that case every entry that met its conditions shows again; otherwise only
                // entries never marked shown do.
                bool isPassedDay = Util.IsPassedDays( NoticeAndEvent, 1 );
                
                if( isPassedDay == false )
                {
                    // 보여준 적 아예 없는 상태이면 보여줌
                    if (infoDic[id].isAlreadyShown == false)
                    {
						// 하루 지났다는 리턴이 false일 때만 넣어줌
                        return true;
                    }
                }
                else if( isPassedDay == true )
                {
                    return true;
                }
                
                return false;
            }

            private void ReadPlayerPrefs()
            {
                // Cleared first so the stored string is the single source of the history.
                infoDic.Clear();

                string prevInfo = EncryptedPlayerPrefs.GetString(PrevNoticeAndEventInfos);
                if (string.IsNullOrEmpty(prevInfo))
                {
                    return;
                }

                List<string> infoList = new List<string>();

                // Splits "a:1|b:0" into "a:1" and "b:0", and then each on ':' into the id and a
                // flag where "1" means shown.
                infoList.AddRange(prevInfo.Split(new char[] { '|' }));

                for (int i = 0; i < infoList.Count; i++)
                {
                    string[] str = infoList[i].Split(new char[] { ':' });
                    string id = str[0];
                    infoDic.Add(id, new PopupData(id, str[1] == "1"));
                }
            }

            /// <summary>
            /// 해당 ID의 팝업을 보여줬다고 설정
            /// </summary>
            /// <param name="id"></param>
            public void Set(string id)
            {
                // Ids not in the history are ignored; known ones are saved right away so a closed
                // popup stays marked.
                if (infoDic.ContainsKey(id))
                {
                    infoDic[id].isAlreadyShown = true;
                    SaveToPlayerPrefs();
                }
            }

            /// <summary>
            /// 이전 정보 저장
            /// </summary>
            private void SaveToPlayerPrefs()
            {
                // Writes each entry as "id:1|" or "id:0|", and then drops the last '|'; for
                // example, a shown and b not shown gives "a:1|b:0".
                StringBuilder sb = new StringBuilder();

                var enumerator = infoDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    sb.Append(string.Format("{0}:{1}|", enumerator.Current.Key, enumerator.Current.Value.isAlreadyShown ? 1 : 0));
                }

                // '|' 마지막 글자 제거
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                EncryptedPlayerPrefs.SetString(PrevNoticeAndEventInfos, sb.ToString());
            }

            /// <summary>
            /// Every enabled condition must pass, and the first failing one returns false. The
            /// conditions list collects the tags of all enabled conditions, which it reaches only
            /// when they all pass.
            /// </summary>
            private bool ConditionCheck(JSONNode node, ref List<Condition> conditions)
            {
                if (node["conditionNewUser"].AsBool)
                {
                    bool isNewUser = Main.Inst.gameManager.UserMgr.Get().isNewAccount;

                    if (!isNewUser)
                    {
                        return false;
                    }

                    conditions.Add(Condition.Other);
                }

                // These three flags only allow popups for users who lack the status; a stored 1 in
                // prefs filters the popup out.
                if (node["conditionVipExperience"].AsBool)
                {
                    if (currentCondition.vipExprience)
                    {
                        return false;
                    }

                    conditions.Add(Condition.VipExprience);
                }

                if (node["conditionLuckBox"].AsBool)
                {
                    if (currentCondition.luckyBox)
                    {
                        return false;
                    }

                    conditions.Add(Condition.LuckyBox);
                }

                if (node["conditionPayment"].AsBool)
                {
                    if (currentCondition.payment)
                    {
                        return false;
                    }

                    conditions.Add(Condition.Payment);
                }

                if (node["conditionVipTier"].AsBool)
                {
                    int currentVip = Main.Inst.gameManager.UserMgr.Get().vip;
                    // Both bounds are inclusive; for example, min 2 and max 5 accept VIP 2 through
                    // 5, so VIP 3 passes and VIP 6 fails.
                    if (node["conditionVipTierMin"].AsInt <= currentVip && currentVip <= node["conditionVipTierMax"].AsInt)
                    {
                        conditions.Add(Condition.VipTier);
                    }
                    else
                    {
                        return false;
                    }
                }

                if (node["conditionLevel"].AsBool)
                {
                    int currentLevel = Main.Inst.gameManager.UserMgr.Get().level;
                    // The level range is checked the same way, with inclusive min and max.
                    if (node["conditionLevelMin"].AsInt <= currentLevel && currentLevel <= node["conditionLevelMax"].AsInt)
                    {
                        conditions.Add(Condition.Level);
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
