using System;
using System.Collections.Generic;

using UnityEngine;
using Valrinor.Internal;

using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
	public sealed class NZLogBucket
	{
		public class NZPlayerGameData
		{
			public int level {
				get {
					return InterfaceBroker.Request<int> (
						"Valrinor://PlayerGameData.getLevel",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return Convert.ToInt32(content["level"]);	
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setLevel",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("level", value);
							return body;
						});
				}
			}

			public int grade {
				get {
					return InterfaceBroker.Request<int> (
						"Valrinor://PlayerGameData.getGrade",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return Convert.ToInt32(content["grade"]);
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setGrade",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("grade", value);
							return body;
						});
				}
			}

			public string cohort1 {				
				get {
					return InterfaceBroker.Request<string> (
						"Valrinor://PlayerGameData.getCohort1",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return (string) content["cohort"];
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setCohort1",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("cohort", value);
							return body;
						});
				}
			}
			public string cohort2 {
				
				get {
					return InterfaceBroker.Request<string> (
						"Valrinor://PlayerGameData.getCohort2",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return (string) content["cohort"];
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setCohort2",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("cohort", value);
							return body;
						});
				}
			}
			public string cohort3 {
				
				get {
					return InterfaceBroker.Request<string> (
						"Valrinor://PlayerGameData.getCohort3",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return (string) content["cohort"];
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setCohort3",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("cohort", value);
							return body;
						});
				}
			}
			public string cohort4 {
				
				get {
					return InterfaceBroker.Request<string> (
						"Valrinor://PlayerGameData.getCohort4",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return (string) content["cohort"];
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setCohort4",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("cohort", value);
							return body;
						});
				}
			}
			public string cohort5 {
				
				get {
					return InterfaceBroker.Request<string> (
						"Valrinor://PlayerGameData.getCohort5",
						delegate() {
							return null;
						},
						delegate(int code, string description, Dictionary<string, object> content) {
							return (string) content["cohort"];
						}).Acquire().content;
				}
				set {
					InterfaceBroker.Request(
						"Valrinor://PlayerGameData.setCohort5",
						delegate() {
							var body = new Dictionary<string, object>(); 
							body.Add("cohort", value);
							return body;
						});
				}
			}
		}

		public static NZPlayerGameData playerGameData {
			get {
				return new NZPlayerGameData ();
			}
		}

		#region LogBucket sendLog
		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static NZResult SendLog(string code)
		{
			return SendLog(code, "", "", new Dictionary<string, object>());
		}
		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static NZResult SendLog(string code, Dictionary<string, object> body)
		{
			return SendLog(code, "", "", body);
		}
		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static NZResult SendLog(string code, string tag1, Dictionary<string, object> body)
		{
			return SendLog(code, tag1, "", body);				
		}

		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static NZResult SendLog(string code, string tag1, string tag2, Dictionary<string, object> body)
		{							
			using (new Logger ()) {
				return InterfaceBroker.Request(						
					"Valrinor://LogBucket.sendLog",
					delegate() {
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("code", code);
						kv.Add("tag1", tag1);
						kv.Add("tag2", tag2);
						kv.Add("logBody", body);
						return kv;
					
					}
				).Acquire();
			}
		}

		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static void SendLog(string code, Action<NZResult> callback)
		{
			SendLog (code, "", "", new Dictionary<string, object>(), callback);
		}
		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static void SendLog(string code, Dictionary<string, object> body, Action<NZResult> callback)
		{
			SendLog (code, "", "", body, callback);
		}
		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static void SendLog(string code, string tag1, Dictionary<string, object> body, Action<NZResult> callback)
		{
			SendLog (code, tag1, "", body, callback);				
		}

		[Obsolete("NZLogBucket.SendLog is deprecated deprecated. use NZLogBucket.sendActionLog, NZLogBucket.sendNetworkLog instead.")]
		public static void SendLog(string code, string tag1, string tag2, Dictionary<string, object> body, Action<NZResult> callback)
		{
			Async.RunAsync (
				() => SendLog(code, tag1, tag2, body),
				callback);
		}

		#endregion

		#region Action, NetworkLog

		[Obsolete("_SendActionLog is deprecated deprecated. use WriteRoundLog, WriteItemLog, WriteResourceLog instead.")]
		static Future<NZResult> _SendActionLog(string category, string action, string grade, string label, string valueStr, long? valueNo, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.sendActionLog",
					delegate() 
					{
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("category", category);
						kv.Add("action", action);
						kv.Add("grade", grade);
						kv.Add("label", label);
						kv.Add("valueStr", valueStr);
						kv.Add("valueNo", valueNo);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		[Obsolete("SendActionLog is deprecated deprecated. use WriteRoundLog, WriteItemLog, WriteResourceLog instead.")]
		public static void SendActionLog(string category, string action, string grade = null, string label = null, string valueStr = null, long? valueNo = null, Action<NZResult> callback = null)
		{
			_SendActionLog (category, action, grade, label, valueStr, valueNo, callback);
		}

		[Obsolete("SendActionLog is deprecated deprecated. use WriteRoundLog, WriteItemLog, WriteResourceLog instead.")]
		public static NZResult SendActionLog(string category, string action, string grade = null, string label = null, string valueStr = null, long? valueNo = null)
		{
			return _SendActionLog (category, action, grade, label, valueStr, valueNo, null).Acquire ();
		}

		[Obsolete("_SendNetworkLog is deprecated deprecated. use WriteNetworkLog instead.")]
		static Future<NZResult> _SendNetworkLog(string category, string grade, string label, string valueStr, long? valueNo, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.sendNetworkLog",
					delegate() 
					{
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("category", category);
						kv.Add("grade", grade);
						kv.Add("label", label);
						kv.Add("valueStr", valueStr);
						kv.Add("valueNo", valueNo);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		[Obsolete("SendNetworkLog is deprecated deprecated. use WriteNetworkLog instead.")]
		public static void SendNetworkLog (string category, string grade = null, string label = null, string valueStr = null, long? valueNo = null, Action<NZResult> callback = null)
		{
			_SendNetworkLog (category, grade, label, valueStr, valueNo, callback);
		}

		[Obsolete("SendNetworkLog is deprecated deprecated. use WriteNetworkLog instead.")]
		public static NZResult SendNetworkLog (string category, string grade = null, string label = null, string valueStr = null, long? valueNo = null)
		{
			return _SendNetworkLog (category, grade, label, valueStr, valueNo, null).Acquire ();
		}

		static Future<NZResult> _WriteActionLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.writeActionLog",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("logBody", logBody);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		public static void WriteActionLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			_WriteActionLog (logBody, callback);
		}

		public static void WriteActionLog (Dictionary<string, object> logBody)
		{
			_WriteActionLog (logBody, null).Acquire ();
		}

		static Future<NZResult> _WriteNetworkLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.writeNetworkLog",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("logBody", logBody);
						return kv;
					}, 
					null,
					callback
				);
			}	
		}

		public static void WriteNetworkLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			_WriteNetworkLog (logBody, callback);
		}

		public static void WriteNetworkLog (Dictionary<string, object> logBody)
		{
			_WriteNetworkLog (logBody, null).Acquire ();
		}

		static Future<NZResult> _WriteRoundLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.writeRoundLog",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("logBody", logBody);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		public static void WriteRoundLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			_WriteRoundLog (logBody, callback);
		}

		public static void WriteRoundLog (Dictionary<string, object> logBody)
		{
			_WriteRoundLog (logBody, null).Acquire ();
		}

		static Future<NZResult> _WriteItemLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.writeItemLog",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("logBody", logBody);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		public static void WriteItemLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			_WriteItemLog (logBody, callback);
		}

		public static void WriteItemLog (Dictionary<string, object> logBody)
		{
			_WriteItemLog (logBody, null).Acquire ();
		}

		static Future<NZResult> _WriteResourceLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.writeResourceLog",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("logBody", logBody);
						return kv;
					}, 
					null,
					callback
				);
			}
		}

		public static void WriteResourceLog (Dictionary<string, object> logBody, Action<NZResult> callback)
		{
			_WriteResourceLog (logBody, callback);
		}

		public static void WriteResourceLog (Dictionary<string, object> logBody)
		{
			_WriteResourceLog (logBody, null).Acquire ();
		}
		#endregion

        #region Experimental Method

        #region Latency Check
        static Future<NZResult> _StartLatencyCheck(string category, string action, string label, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.startLatencyCheck",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("category", category);
						kv.Add("action", action);
						kv.Add("label", label);
						return kv;
					}, 
					null,
					callback
				);
			}	
		}

		public static void StartLatencyCheck(string category, string action, string label, Action<NZResult> callback)
		{
			_StartLatencyCheck (category, action, label, callback);
		}

		public static void StartLatencyCheck(string category, string action, string label)
		{
			_StartLatencyCheck (category, action, label, null).Acquire ();
		}

		static Future<NZResult> _StopLatencyCheck(string category, string action, string label, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.stopLatencyCheck",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("category", category);
						kv.Add("action", action);
						kv.Add("label", label);
						return kv;
					}, 
					null,
					callback
				);
			}	
		}			
			
		public static void StopLatencyCheck(string category, string action, string label, Action<NZResult> callback)
		{
			_StopLatencyCheck (category, action, label, callback);
		}

		public static void StopLatencyCheck(string category, string action, string label)
		{
			_StopLatencyCheck (category, action, label, null).Acquire ();
		}

		static Future<NZResult> _AccumulateValue(string category, string action, string label, long value, Action<NZResult> callback)
		{
			using (new Logger ())
			{
				return InterfaceBroker.RequestAsync (
					"Valrinor://LogBucket.accumulateValue",
					delegate() 
					{						
						Dictionary<string, object> kv = new Dictionary<string, object>();
						kv.Add("category", category);
						kv.Add("action", action);
						kv.Add("label", label);
						kv.Add("value", value);
						return kv;
					}, 
					null,
					callback
				);
			}	
		}

		public static void AccumulateValue(string category, string action, string label, long value, Action<NZResult> callback)
		{
			_AccumulateValue (category, action, label, value, callback);
		}

		public static void AccumulateValue(string category, string action, string label, long value)
		{
			_AccumulateValue (category, action, label, value, null).Acquire ();
		}
		#endregion

		// Sends an SDK event (crash, failed API call) as an event log; skipped until the broker and its main-thread queue are up.
		internal static void WriteBasicLog(string eventCode, string zone, string game, Dictionary<string, object> spec)
		{
			if (InterfaceBroker.impl == null || NZApplication.asyncManager == null)
				return;

			InterfaceBroker.RequestAsync(
				"Valrinor://LogBucket.sendEventLog",
				() => new Dictionary<string, object> {
					{ "eventId", eventCode },
					{ "eventData", new Dictionary<string, object> { { "zone", zone }, { "game", game }, { "spec", spec } } }
				},
				null,
				null
			);
		}

        #endregion

    }

    public class NZReview
	{
		public static string reviewServerAddress {
			get {
				return InterfaceBroker.Request<string> (
					"Valrinor://Review.getReviewServerAddress",
					delegate() {
					return null;
				},
					delegate(int code, string description, Dictionary<string, object> contents) {
						if(code == NZResult.NZResultCode.Success && contents!=null && contents.ContainsKey("reviewServerAddress")) {
							return (string)contents["reviewServerAddress"];
						} else 	return null;
				}).Acquire().content;
			}
		}
	}

	#region SocialLeaderbord
	public class NZSocialLeaderboard
	{
		public class NZSocialRankingInfo : NZObject<string, object>
		{
			private static readonly string keyPlayerId = "playerId";
			private static readonly string keyRanking = "rank";
			private static readonly string keyScore = "score";

			public string playerId {
				get {
					return this.GetValueOrDefault<string, string>(keyPlayerId, null);
				}
			}

			public int ranking {
				get {
					return this.GetValueOrDefault<string, int>(keyRanking, -1);
				}
			}

			public long score {
				get {
					return this.GetValueOrDefault<string, long>(keyScore, -1);
				}
			}

			internal NZSocialRankingInfo(Dictionary<string, object> dic) : base(dic)
			{
			}
		}

		public class NZSocialRankingResponse
		{
			public List<NZSocialRankingInfo> socialRankingInfos { get; internal set; }
			public int seasonSeq { get; internal set; }
			public NZSocialRankingResponse()
			{
				socialRankingInfos = new List<NZSocialRankingInfo>();
			}

		}

		public static NZResult<NZSocialRankingResponse> LoadSocialRankings(string leaderboardId, List<string> playerIds)
		{
			return InterfaceBroker.Request<NZSocialRankingResponse>(
				"Valrinor://SocialLeaderboard.loadSocialRankings",
				delegate() 
				{
					var body = new Dictionary<string, object>();
					body.Add("leaderboardId", leaderboardId);
					body.Add("playerIds", playerIds);
					return body;
				}, 
				delegate(int code, string description, Dictionary<string, object> content) 
				{
					var response = new NZSocialRankingResponse();
					if(code == NZResult.NZResultCode.Success)
					{
						if(((object[])content["socialRankingInfos"]).Length > 0)
						{
							foreach(object v in (object[]) content["socialRankingInfos"])
							{
								response.socialRankingInfos.Add(new NZSocialRankingInfo((Dictionary<string, object>) v));
							}
						}
						response.seasonSeq = (int) content["seasonSeq"];
					}
					return response;
				}
			).Acquire(true);
		}

		public static void LoadSocialRankings(string leaderboardId, List<string> playerIds, Action<NZResult<NZSocialRankingResponse>> callback)
		{
			Async.RunAsync (
				() => LoadSocialRankings(leaderboardId, playerIds),
				callback);
		}

		public static NZResult<NZSocialRankingResponse> LoadSocialLastSeasonRankings(string leaderboardId, List<string> playerIds)
		{
			return InterfaceBroker.Request<NZSocialRankingResponse>(
				"Valrinor://SocialLeaderboard.loadSocialLastSeasonRankings",
				delegate() 
				{
					var body = new Dictionary<string, object>();
					body.Add("leaderboardId", leaderboardId);
					body.Add("playerIds", playerIds);
					return body;
				}, 
				delegate(int code, string description, Dictionary<string, object> content) 
				{
					var response = new NZSocialRankingResponse();
					if(code == NZResult.NZResultCode.Success)
					{
						if(((object[])content["socialRankingInfos"]).Length > 0)
						{
							foreach(object v in (object[]) content["socialRankingInfos"])
							{
								response.socialRankingInfos.Add(new NZSocialRankingInfo((Dictionary<string, object>) v));
							}
						}
						response.seasonSeq = (int) content["seasonSeq"];
					}
					return response;
				}
			).Acquire(true);
		}

		public static void LoadSocialLastSeasonRankings(string leaderboardId, List<string> playerIds, Action<NZResult<NZSocialRankingResponse>> callback)
		{
			Async.RunAsync (
				() => LoadSocialLastSeasonRankings(leaderboardId, playerIds),
				callback);
		}
	}
	#endregion

	#if UNITY_EDITOR &&!(UNITY_ANDROID || UNITY_IOS)
	public sealed class NZSupport
	{
		public static void ShowCSView()
		{
			using (new Logger ()) {
				InterfaceBroker.Request (
					"Valrinor://Support.showCSView",
					delegate() {
						return new Dictionary<string, object> ();
					});
			}
		}

		[Obsolete("ShowNoticeView is deprecated. Use ShowNoticeView() or addListenerOnClosingEventView instead.")]
		public static void ShowNoticeView()
		{
			using (new Logger ()) 
			{
				InterfaceBroker.Request (
					"Valrinor://Support.showNoticeView",
					delegate() 
					{
						return new Dictionary<string, object> ();
					});
			}
		}

		public static void ShowNoticeView(string noticeKey)
		{
			using (new Logger ()) 
			{
				InterfaceBroker.Request (
					"Valrinor://Support.showNoticeView",
					delegate() 
					{
						var body = new Dictionary<string, object>();
						body.Add("noticeKey", noticeKey);
						return body;
					});
			}
		}

		static void _ShowNoticeView(Action<NZResult<string>> callback)
		{
			using (new Logger ()) 
			{
				InterfaceBroker.RequestAsync<string> (
					"Valrinor://Support.showNoticeView",
					delegate() 
					{
						return new Dictionary<string, object> ();
					}, 
					delegate(int code, string description, Dictionary<string, object> content) 
					{
						if(code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl"))
							return (string)content["deepLinkUrl"];
						else return null;
					},
					null,
					callback
				);
			}
		}

		public static void ShowNoticeView(Action<NZResult<string>> callback)
		{
			_ShowNoticeView (callback);
		}

		public static void ShowEventView(string eventKey)
		{
			using (new Logger ()) 
			{
				InterfaceBroker.Request (
					"Valrinor://Support.showEventView",
					delegate() 
					{
						var body = new Dictionary<string, object>();
						body.Add("eventKey", eventKey);
						return body;
					});
			}
		}
	}
	#endif
}
