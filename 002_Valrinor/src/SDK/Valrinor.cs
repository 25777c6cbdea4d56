using System;
using System.Collections.Generic;
using System.Linq;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public sealed class NZGameServer
    {
        // @types
        //

        public enum NZGameServerState
        {
            Connected,
            Disconnected,
            ConnectionFailed
        }

        // @impl
        //

        private static Future<NZResult<Dictionary<string, object>>> _Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout, Action<NZResult<Dictionary<string, object>>> callback)
        {
            using (new Logger())
            {
                return InterfaceBroker.RequestAsync("Valrinor://GameServer.request", () => new Dictionary<string, object>
                {
                    { "uri", uri },
                    { "header", header },
                    { "body", body },
                    { "timeout", timeout }
                }, (code, description, contents) =>
                {
                    if (code == NZResult.NZResultCode.Success)
                    {
                        Dictionary<string, object> ret = (Dictionary<string, object>)contents["response"];
                        if (contents.ContainsKey("txNo"))
                            ret.Add("txNo", contents["txNo"]);
                        return ret;
                    }
                    return null;
                }, null, callback);
            }
        }

        public static NZResult<Dictionary<string, object>> Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout)
        {
            return _Request(uri, header, body, timeout, null).Acquire(false);
        }

        public static void Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout, Action<NZResult<Dictionary<string, object>>> callback)
        {
            _Request( uri, header, body, timeout, callback );
        }

        // @impl(Message)
        //

        static List<Action<string, Dictionary<string, object>>> messageListeners = new List<Action<string, Dictionary<string, object>>>();
        static bool messageRegistered = false;
        public static void RegisterGameServerMessageListener(Action<string, Dictionary<string, object>> listener)
        {
            NZLockGuard.Lock(messageListeners, () =>
            {
                messageListeners.Add(listener);
                if (messageRegistered == false)
                {
                    messageRegistered = true;
                }
            });

            InterfaceBroker.RegisterNotiHandler(
                "Noti://GameServer.notifyGameServerMessage",
                (int code, string description, Dictionary<string, object> contents) =>
            {
                Dictionary<string, object> message = (Dictionary<string, object>)contents["message"];
                string uri = (string)contents["uri"];

                if (contents.ContainsKey("txNo"))
                    message.Add("txNo", contents["txNo"]);

                NZLockGuard.Lock(messageListeners, () =>
                {
                    foreach (Action<string, Dictionary<string, object>> _listener in messageListeners)
                    {
                        _listener(uri, message);
                    }
                });
            });
        }

        public static void UnregisterGameServerMessageListener(Action<string, Dictionary<string, object>> listener)
        {
            NZLockGuard.Lock(messageListeners, () =>
            {
                messageListeners.Remove(listener);
            });
        }

        internal static void UnregisterGameServerMessageListeners()
        {
            NZDebug.Verbose("NZGameServer::UnregisterGameServerMessageListeners");
            NZLockGuard.Lock(messageListeners, () => 
            {
                messageListeners.Clear();
            });
        }

        // @impl(Connection)
        //

        static List<Action<NZGameServer.NZGameServerState, NZResult>> connectionListeners = new List<Action<NZGameServer.NZGameServerState, NZResult>>();
        static bool connectionRegistered = false;
        public static void RegisterGameServerConnectionListener(Action<NZGameServer.NZGameServerState, NZResult> listener)
        {
            NZLockGuard.Lock(connectionListeners, () =>
            {
                connectionListeners.Add(listener);
                if (connectionRegistered == false)
                {
                    connectionRegistered = true;
                }
            });

            InterfaceBroker.RegisterNotiHandler(
                "Noti://GameServer.notifyConnectionState",
                (int code, string description, Dictionary<string, object> contents) =>
            {
                NZGameServer.NZGameServerState state = (NZGameServer.NZGameServerState)Enum.Parse(typeof(NZGameServer.NZGameServerState), (string)contents["connectionState"], true);
                NZResult result = new NZResult((Dictionary<string, object>)contents["connectionResult"]);

                NZLockGuard.Lock(connectionListeners, () =>
                {
                    foreach (Action<NZGameServer.NZGameServerState, NZResult> _listener in connectionListeners)
                    {
                        _listener(state, result);
                    }
                });
            });
        }

        public static void UnregisterGameServerConnectionListener(Action<NZGameServer.NZGameServerState, NZResult> listener)
        {
            NZLockGuard.Lock(connectionListeners, () =>
            {
                connectionListeners.Remove(listener);
            });
        }

        internal static void UnregisterConnectionListeners()
        {
            NZDebug.Verbose("NZGameServer::UnregisterConnectionListeners");
            NZLockGuard.Lock(connectionListeners, () =>
            {
                connectionListeners.Clear();
            });
        }
    }

    public class NZInvitation
    {
        // @impl
        //

        private static NZResult ShowShareCouponPopup()
        {
            using (new Logger())
            {
                return InterfaceBroker.Request("Valrinor://Invitation.showShareCouponPopup", () => new Dictionary<string, object>
                {

                }, null).Acquire(false);
            }
        }

        /// <summary>
        /// 초대자/피초대자의 쿠폰 지급 API.
        /// 
        /// 초대자 쿠폰이 설정되어 있으면, 초대자/피초대자 각각의 버튼, 컨텐츠 등 정보를 담은 팝업을 성공적으로 노출 시 초대자는 초대자 쿠폰, 
        /// 피초대자는 피초대자 쿠폰을 각각 지급 받습니다.
        /// 
        /// 초대자/피초대자가 "쿠폰 받기" 버튼 클릭 시 팝업이 닫히고 콜백이 호출됩니다.
        /// 단, 초대자가 초대링크를 공유하지 않은 상태로 링크가 만료된 경우에는 콜백이 호출되지 않습니다.
        /// </summary>
        public static void ShowShareCouponPopup(Action<NZResult> callback)
        {
            Async.RunAsync(() =>
            {
                return ShowShareCouponPopup();
            }, callback);
        }

        // @impl
        //

        public static NZResult<string> ShowInvitationWebView()
        {
            using (new Logger())
            {
                return InterfaceBroker.Request("Valrinor://Invitation.showInvitationWebView", () => new Dictionary<string, object>
                {

                }, (code, description, content) =>
                {
                    if (code == NZResult.NZResultCode.Success)
                    {
                        string str = (string)content["deepLinkUrl"];
                        return str;
                    }
                    return null;
                }, null).Acquire(false);
            }
        }

        public static void ShowInvitationWebView(Action<NZResult<string>> callback)
        {
            Async.RunAsync(() =>
            {
                return ShowInvitationWebView();
            }, callback);
        }
    }

    public class NZLeaderboard
    {
        // @impl
        //

        public class NZMyRankingResponse
        {
            public int totalPlayerCount { get; internal set; }
            public int seasonSeq { get; internal set; }
            public NZRankingInfo rankingInfo { get; internal set; }
        }

        public class NZRankingInfo : NZObject<string, object>
        {
            private static readonly string keyPlayer = "player";
            private static readonly string keyPlayerId = "playerId";
            private static readonly string keyRanking = "rank";
            private static readonly string keyScore = "score";
            private static readonly string keyLastSeasonRanking = "lastSeasonRank";
            private static readonly string keyLastSeasonScore = "lastSeasonScore";
            private static readonly string keyRankingProperties = "customProperty";

            private NZObject<string, object> player
            {
                get
                {
                    Dictionary<string, object> internalPlayer = this.GetValueOrDefault<string, Dictionary<string, object>>(keyPlayer, null);
                    if (internalPlayer == null)
                        return null;
                    return new NZObject<string, object>(internalPlayer);
                }
            }

            public string playerId
            {
                get
                {
                    if (player != null)
                        return player.GetValueOrDefault<string, string>(keyPlayerId, null);
                    return null;
                }
            }

            public Dictionary<string, object> rankingProperties
            {
                get
                {
                    if (player != null)
                    {
                        Dictionary<string, object> rankingProperties = player.GetValueOrDefault<string, Dictionary<string, object>>(keyRankingProperties, new Dictionary<string, object>());
                        if (rankingProperties == null)
                            return new Dictionary<string, object>();
                        return rankingProperties;
                    }
                    return new Dictionary<string, object>();
                }
            }

            public int ranking
            {
                get { return this.GetValueOrDefault<string, int>(keyRanking, -1); }
            }
            
            public long score
            {
                get { return this.GetValueOrDefault<string, long>(keyScore, -1L); }
            }
            
            public int lastSeasonRanking
            {
                get { return this.GetValueOrDefault<string, int>(keyLastSeasonRanking, -1); }
            }
            
            public long lastSeasonScore
            {
                get { return this.GetValueOrDefault<string, long>(keyLastSeasonScore, -1L); }
            }

            internal NZRankingInfo(Dictionary<string, object> dic) : base(dic)
            {
            }
        }

        public class NZRankingResponse
        {
            public int totalPlayerCount { get; internal set; }
            public int seasonSeq { get; internal set; }
            public List<NZRankingInfo> rankingInfos { get; internal set; }
            public NZRankingResponse()
            {
                rankingInfos = new List<NZRankingInfo>();
            }
        }

        /// <summary>
        /// 서버에 스코어를 보낸다.
        /// 
        /// ReportScore 에서 에러가 날 경우
        /// 현재 시즌 랭킹에 집계중이 아닌 경우(리더보드 등록 실패 또는 시즌 종료 등)에 해당. 이 상태에서 가진 스코어는 current season ranking 에 등록되지 않는다.
        /// </summary>
        public static NZResult ReportScore(string leaderboardId, long score)
        {
            return InterfaceBroker.Request("Valrinor://Leaderboard.reportScore", () => new Dictionary<string, object>
            {
                { "leaderboardId", leaderboardId },
                { "score", score },
            }, null).Acquire(true);
        }

        /// <summary>
        /// 서버에 스코어를 보낸다.
        /// 
        /// ReportScore 에서 에러가 날 경우
        /// 현재 시즌 랭킹에 집계중이 아닌 경우(리더보드 등록 실패 또는 시즌 종료 등)에 해당. 이 상태에서 가진 스코어는 current season ranking 에 등록되지 않는다.
        /// </summary>
        public static void ReportScore(string leaderboardId, long score, Action<NZResult> callback)
        {
            Async.RunAsync(() =>
            {
                return ReportScore(leaderboardId, score);
            }, callback);
        }

        /// <summary>
        /// key, value 로 랭킹 프로퍼티를 하나 저장한다.
        /// </summary>
        public static NZResult SaveRankingProperty(string key, string value)
        {
            return InterfaceBroker.Request("Valrinor://Leaderboard.saveRankingProperty", () => new Dictionary<string, object>
            {
                { "key", key },
                { "value", value },
            }, null).Acquire(true);
        }

        /// <summary>
        /// key, value 로 랭킹 프로퍼티를 하나 저장한다.
        /// </summary>
        public static void SaveRankingProperty(string key, string value, Action<NZResult> callback)
        {
            Async.RunAsync(() =>
            {
                return SaveRankingProperty(key, value);
            }, callback);
        }

        /// <summary>
        /// key, value 로 랭킹 프로퍼티를 여러개 저장한다.
        /// </summary>
        public static NZResult SaveRankingProperties(Dictionary<string, string> properties)
        {
            return InterfaceBroker.Request("Valrinor://Leaderboard.saveRankingProperties", () => new Dictionary<string, object>
            {
                { "properties", properties.ToDictionary(x => x.Key, x => (object)x.Value) }, // the implementation takes string-to-object properties
            }, null).Acquire(true);
        }

        /// <summary>
        /// key, value 로 랭킹 프로퍼티를 여러개 저장한다.
        /// </summary>
        public static void SaveRankingProperties(Dictionary<string, string> properties, Action<NZResult> callback)
        {
            Async.RunAsync(() =>
            {
                return SaveRankingProperties(properties);
            }, callback);
        }

        /// <summary>
        /// 내 랭킹을 불러온다.
        /// </summary>
        public static NZResult<NZMyRankingResponse> LoadMyRanking(string leaderboardId)
        {
            return InterfaceBroker.Request("Valrinor://Leaderboard.loadMyRanking", () => new Dictionary<string, object>
            {
                { "leaderboardId", leaderboardId },
            }, (code, description, content) =>
            {
                NZMyRankingResponse res = new NZMyRankingResponse();
                if (code == NZResult.NZResultCode.Success)
                {
                    res.seasonSeq = (int)content["seasonSeq"];
                    res.totalPlayerCount = (int)content["totalPlayerCount"];
                    res.rankingInfo = new NZRankingInfo((Dictionary<string, object>)content["rankingInfo"]);
                }
                return res;
            }, null).Acquire(true);
        }

        /// <summary>
        /// 내 랭킹을 불러온다.
        /// </summary>
        public static void LoadMyRanking(string scoreCode, Action<NZResult<NZMyRankingResponse>> callback)
        {
            Async.RunAsync(() =>
            {
                return LoadMyRanking(scoreCode);
            }, callback);
        }

        /// <summary>
        /// 서버에 beginRanking ~ endRanking 의 범위 내에 존재하는 랭킹을 불러오도록 요청한다.
        /// </summary>
        public static NZResult<NZRankingResponse> LoadRankings(string leaderboardId, int beginRanking, int endRanking)
        {
            return InterfaceBroker.Request("Valrinor://Leaderboard.loadRankings", () => new Dictionary<string, object>
            {
                { "leaderboardId", leaderboardId },
                { "beginRanking", beginRanking },
                { "endRanking", endRanking },
            }, (code, description, content) =>
            {
                NZRankingResponse res = new NZRankingResponse();
                if (code == NZResult.NZResultCode.Success)
                {
                    res.seasonSeq = (int)content["seasonSeq"];
                    res.totalPlayerCount = (int)content["totalPlayerCount"];
                    if(((object[])content["rankingInfos"]).Length>0)
                    {
                        foreach (object value in ((object[])content["rankingInfos"]))
                        {
                            res.rankingInfos.Add(new NZRankingInfo((Dictionary<string, object>)value));
                        }
                    }
                }
                return res;
            }, null).Acquire(true);
        }

        /// <summary>
        /// 서버에 beginRanking ~ endRanking 의 범위 내에 존재하는 랭킹을 불러오도록 요청한다.
        /// </summary>
        public static void LoadRankings(string leaderboardId, int beginRanking, int endRanking, Action<NZResult<NZRankingResponse>> callback)
        {
            Async.RunAsync(() =>
            {
                return LoadRankings(leaderboardId, beginRanking, endRanking);
            }, callback);
        }
    }
}
