/*
 * Wraps leaderboard calls to the core session: reporting scores, saving ranking properties on the
 * player, and loading one player's ranking or a range of rankings. Each call stops early when the
 * player is not authorized and, where a leaderboard id is taken, when it is empty; then it sends a
 * session request whose result is logged and handed to the callback. Loading calls turn response
 * dictionaries into NZRankingInfo views that read their fields from the stored data on access,
 * with -1 for absent numbers.
 */
using System;
using System.Collections.Generic;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{
	public sealed class NZLeaderboard
	{
		/// <summary>
		/// Read-only view over one ranking entry; rank and score sit at the top level, while the
		/// player id and custom properties sit in a nested "player" object.
		/// </summary>
		public class NZRankingInfo : NZObject<string,object>
		{

			private static readonly string keyPlayer = "player";
			private static readonly string keyPlayerId = "playerId";
			private static readonly string keyRanking = "rank";
			private static readonly string keyScore = "score";
			private static readonly string keyLastSeasonRanking = "lastSeasonRank";
			private static readonly string keyLastSeasonScore = "lastSeasonScore";
			private static readonly string keyRankingProperties = "customProperty";

			/// <summary>
			/// Wraps the nested player dictionary in a fresh NZObject on every access, or gives
			/// null when there is none.
			/// </summary>
			private NZObject<string,object> player {
				get {
					var playerDict = this.GetValueOrDefault<string,Dictionary<string,object>>(NZLeaderboard.NZRankingInfo.keyPlayer,default(Dictionary<string,object>));
					if (playerDict == null)
						return null;
					return new NZObject<string,object>(playerDict);
				}
			}

			public string playerId {
				get {

					if (player != null)
						return player.GetValueOrDefault<string,string>(NZLeaderboard.NZRankingInfo.keyPlayerId,default(string));
					else return null;
				}
			}

			/// <summary>
			/// Never null: an absent player, an absent property map or a stored null all give an
			/// empty dictionary, a new one on each such call.
			/// </summary>
			public Dictionary<string,object> rankingProperties {
				get {
					if (player != null) {
						var properties = player.GetValueOrDefault<string,Dictionary<string,object>>(NZRankingInfo.keyRankingProperties, new Dictionary<string,object>());
						if (properties == null)
							return new Dictionary<string,object>();
						else
							return properties;
					}
					return new Dictionary<string,object>();
				}
			}

			/// <summary>
			/// -1 when the entry has no rank; score and the last-season values below use the same
			/// sentinel.
			/// </summary>
			public int ranking {
				get { return this.GetValueOrDefault<string,int> (NZRankingInfo.keyRanking, -1); }
			}

			public long score {
				get
				{
					return this.GetValueOrDefault<string,long>(NZRankingInfo.keyScore,-1);
				}

			}

			public int lastSeasonRanking {
				get { return this.GetValueOrDefault<string,int> (NZRankingInfo.keyLastSeasonRanking, -1); }
			}

			public long lastSeasonScore {
				get
				{
					return this.GetValueOrDefault<string,long>(NZRankingInfo.keyLastSeasonScore,-1);
				}

			}

			internal NZRankingInfo(Dictionary<string,object> dic) : base(dic) {}
		}


		/// <summary>
		/// Adds the last season number and reads the last-season figures under its own keys; these
		/// properties hide rather than override the base ones, so a variable typed NZRankingInfo
		/// still reads "lastSeasonRank" while this type reads "lastSeasonRanking".
		/// </summary>
		public class NZExtendedRankingInfo : NZRankingInfo
		{
			private static readonly string keyLastSeasonRanking = "lastSeasonRanking";
			private static readonly string keyLastSeasonScore = "lastSeasonScore";
			private static readonly string keyLastSeasonNo = "lastSeasonNo";

			public int lastSeasonRanking { get { return this.GetEnumValueOrDefault<string,int>(keyLastSeasonRanking,-1); } }
			public long lastSeasonScore { get { return this.GetEnumValueOrDefault<string,long>(keyLastSeasonScore,-1); } }
			public int lastSeasonNo { get { return this.GetEnumValueOrDefault<string,int>(keyLastSeasonNo,-1); } }

			internal NZExtendedRankingInfo(Dictionary<string,object> dic) : base(dic) {}
		}

		/// <summary>
		/// Result of LoadMyRanking; totalPlayerCount comes from "leaderboardSize" and seasonSeq
		/// from the "seq" of "seasonInfo".
		/// </summary>
		public class NZMyRankingResponse
		{
			public int totalPlayerCount  { get; internal set; }

			public int seasonSeq { get; internal set; }

			public NZRankingInfo rankingInfo { get; internal set; }
		}

		public class NZRankingResponse
		{
			public int totalPlayerCount { get; internal set; }

			public int seasonSeq {get; internal set; }
			public List<NZRankingInfo> rankingInfos { get; internal set; }

			/// <summary>
			/// Starts with an empty list so a failed load still hands the callback an empty
			/// rankingInfos rather than null.
			/// </summary>
			public NZRankingResponse() {
				rankingInfos = new List<NZRankingInfo>();
			}

		}

		/// <summary>
		/// Reports a score with the stored auth data; the callback gets the session result, or a
		/// 4001 result if logging it throws.
		/// </summary>
		public static void ReportScore (string leaderboardId, long score, Action<NZResult> callback)
		{
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), callback))
				return;
			if (NZCore.instance.AssertCallback (!string.IsNullOrEmpty (leaderboardId), new NZResult (4000, "leaderboardId is invalid"), callback))
				return;
			var request = NZSessionRequest.ReportScoreRequest (NZCore.instance.authData, leaderboardId, score);
			NZCore.instance.SendRequest (request,
			(NZResult result, Dictionary<string, object> content) => {
				try {
					if (result.isSuccess)
						NZDebug.Debug ("NZLeaderBoard::ReportScore result : " + result.ToString ());
					else
						NZDebug.Error ("NZLeaderBoard::ReportScore result : " + result.ToString ());
				} catch (Exception error) {
					NZDebug.Exception (error);
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result);
			}
			);
		}

		/// <summary>
		/// Saves one key and value as a player property through a set-player request; a null key
		/// makes the Dictionary initializer throw before any request is sent.
		/// </summary>
		public static void SaveRankingProperty (string key, string value, Action<NZResult> callback)
		{
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), callback))
				return;
			NZSessionRequest request = NZSessionRequest.SetPlayerRequest (NZCore.instance.authData, new Dictionary<string,object>{ { key, value } });
			NZCore.instance.SendRequest (request,
			(NZResult result, Dictionary<string, object> content) => {
				try {
					if (result.isSuccess)
						NZDebug.Debug ("NZLeaderBoard::SaveRankingProperty result : " + result.ToString ());
					else
						NZDebug.Error ("NZLeaderBoard::SaveRankingProperty result : " + result.ToString ());
				} catch (Exception error) {
					NZDebug.Exception (error);
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result);
			}
			);
		}

		/// <summary>
		/// Same as SaveRankingProperty but sends the caller's dictionary as is.
		/// </summary>
		public static void SaveRankingProperties (Dictionary<string,object> properties, Action<NZResult> callback)
		{
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), callback))
				return;
			NZSessionRequest request = NZSessionRequest.SetPlayerRequest (NZCore.instance.authData, properties);
			NZCore.instance.SendRequest (request,
			(NZResult result, Dictionary<string, object> content) => {
				try {
					if (result.isSuccess)
						NZDebug.Debug ("NZLeaderBoard::SaveRankingProperties result : " + result.ToString ());
					else
						NZDebug.Error ("NZLeaderBoard::SaveRankingProperties result : " + result.ToString ());
				} catch (Exception error) {
					NZDebug.Exception (error);
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result);
			}
			);
		}

		/// <summary>
		/// Looks up the rank of the signed-in player, whose id comes from the stored auth data, in
		/// the given leaderboard.
		/// </summary>
		[ResponseId ("")]
		public static void LoadMyRanking (string leaderboardId, Action<NZResult, NZMyRankingResponse> callback)
		{
			// The typed null picks the AssertCallback overload matching this two-argument
			// callback; the method stops here when it returns true.
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), null as NZMyRankingResponse, callback))
				return;
			if (NZCore.instance.AssertCallback (!string.IsNullOrEmpty (leaderboardId), new NZResult (4000, "leaderboardId is invalid"), null as NZMyRankingResponse, callback))
				return;
			NZSessionRequest request = NZSessionRequest.GetRankRequest (NZCore.instance.authData.playerId, leaderboardId);
			NZCore.instance.SendRequest (request,
			(NZResult result, Dictionary<string, object> content) => {
				// Created before parsing so the callback always gets a non-null response; on
				// failure its counts stay 0 and rankingInfo stays null.
				var rankingInfo = new NZMyRankingResponse ();
				try {
					if (result.isSuccess) {
						NZDebug.Debug ("NZLeaderBoard::LoadMyRanking result : " + result.ToString ());
						var seasonInfo = (Dictionary<string,object>)content ["seasonInfo"];
						rankingInfo.seasonSeq = Convert.ToInt32 (seasonInfo ["seq"]);
						rankingInfo.totalPlayerCount = Convert.ToInt32 (content ["leaderboardSize"]);
						// The whole content becomes the ranking entry, so rank, score and player
						// are read from the response's top level.
						rankingInfo.rankingInfo = new NZRankingInfo (content);
					} else {
						NZDebug.Error ("NZLeaderBoard::LoadMyRanking result : " + result.ToString ());
					}
				} catch (Exception error) {
					NZDebug.Exception (error);
					// A missing key or wrong type while parsing turns the result into 4001 with
					// the exception text, and the response may be partly filled, e.g. seasonSeq
					// set but rankingInfo null.
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result, rankingInfo);
			}
			);
		}

		[ResponseId ("")]
		public static void LoadRankings (string leaderboardId, int beginRanking, int endRanking, Action<NZResult, NZRankingResponse> callback)
		{
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), null as NZRankingResponse, callback))
				return;
			if (NZCore.instance.AssertCallback (!string.IsNullOrEmpty (leaderboardId), new NZResult (4000, "leaderboardId is invalid"), null as NZRankingResponse, callback))
				return;
			// beginRanking and endRanking are passed to the request without checks here.
			NZSessionRequest request = NZSessionRequest.GetRankedScoresRequest (leaderboardId, beginRanking, endRanking);
			NZCore.instance.SendRequest (request,
			(NZResult result, Dictionary<string, object> content) => {
				var rankingInfoResponse = new NZRankingResponse ();
				try {
					if (result.isSuccess) {
						NZDebug.Debug ("NZLeaderBoard::LoadRankings result : " + result.ToString ());
						var seasonInfo = (Dictionary<string,object>)content ["seasonInfo"];
						rankingInfoResponse.seasonSeq = Convert.ToInt32 (seasonInfo ["seq"]);
						rankingInfoResponse.totalPlayerCount = Convert.ToInt32 (content ["leaderboardSize"]);
						// Each element of "scores" must be a dictionary; one bad element ends the
						// loop in the catch, keeping the entries added before it.
						foreach (var scoreObject in (List<object>)content["scores"]) {
							rankingInfoResponse.rankingInfos.Add (new NZRankingInfo ((Dictionary<string,object>)scoreObject));
						}

					} else {
						NZDebug.Error ("NZLeaderBoard::LoadRankings result : " + result.ToString ());
					}
				} catch (Exception error) {
					NZDebug.Exception (error);
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result, rankingInfoResponse);
			}
			);
		}
	}
}
