/*
 * Stand-in game server, start area: `version` (command URLs, table zip, bundle list), the logins and the lobby entrance.
 */
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
	public static class GameStart
	{
		// every command key the client sends (NetSender), each given a URL by the `version` answer
		public static readonly string[] ClientKeys =
		{
			"authguestkey", "authexists", "authchangeplayer", "authlogin", "lobbyentrance", "lobbyfreechips",
			"lobbydailyspin", "lobbydailyspinretry", "recentdata", "confirmachievementpopup", "confirmmissionpopup",
			"slotjoin", "slotjointo", "createallslottable", "slotaddreel", "slottableinfo", "slotleave", "setchatmessage",
			"invitetable", "invitetableacceptdecline", "userprofile", "setuserprofile", "setuserprofileimage", "setlike",
			"getluckyspinresult", "inviterequest", "getinvitelist", "inviteacceptignore", "getfriends", "removefriend",
			"getmissionlist", "getachivementlist", "getmessagecount", "getmessage", "receivemessages", "getstore",
			"buygiftshop", "googlepurchaseprepare", "googlepurchase", "googlepurchasebackground", "googlepurchasecancel",
			"applepurchase", "setdailyfreespin", "leaderboards", "openluckybox", "openluckyboxbyticket", "recivedcare",
			"confirmuservipexperiencepopup", "startuservipexperience", "saveerrorlog",
		};

		[GameCommand("version", NeedsAccount = false)]
		static JsonObject Version(GameRequest r)
		{
			var server = r.Server;
			return new JsonObject
			{
				["urls"] = new JsonArray(ClientKeys.Select(k => (JsonNode)new JsonObject { ["key"] = k, ["method"] = "post", ["act"] = "/game/" + k + "?cid={characterID}" }).ToArray()),
				["appVersion"] = "1.0.0",
				["serverVersion"] = "1.0.0",
				["clientXMLInfo"] = new JsonObject { ["crc"] = server.TableCrc(), ["path"] = server.StandIn.BaseUrl + GameServer.TableZipPath },
				["clientPatchJson"] = new JsonObject { ["jsonBody"] = server.PatchJson() },
			};
		}

		[GameCommand("authguestkey", NeedsAccount = false)]
		static JsonObject GuestKey(GameRequest r)
		{
			return new JsonObject { ["guestKey"] = "guest-" + System.Guid.NewGuid().ToString("N"), ["accessToken"] = System.Guid.NewGuid().ToString("N") };
		}

		// the platform login (accessType + accessUser = platform player id) names the account; a new one is made on first login
		[GameCommand("authlogin", NeedsAccount = false)]
		static JsonObject Login(GameRequest r)
		{
			string type = r.Str("accessType"), user = r.Str("accessUser");
			if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(user))
				throw new GameFailure("ER0031");
			var server = r.Server;
			// a platform player keeps its character when it signs in through a service it linked later (guest -> facebook)
			var account = server.FindAccount(type, user) ?? server.Accounts.Values.FirstOrDefault(a => a.AccessUser == user);
			if (account == null)
				account = server.CreateAccount(type, user);
			account.AccessToken = r.Str("accessToken");
			account.LastAccess = account.CurrentAccess;
			account.CurrentAccess = GameServer.Now();
			account.LastActivity = account.CurrentAccess;
			GameLobbyJobs.OnLogin(server, account);
			var result = new JsonObject { ["characterInfo"] = account.CharacterInfo(), ["characterMission"] = new JsonArray(), ["characterArchivement"] = new JsonArray() };
			account.IsNew = false;
			return result;
		}

		[GameCommand("authexists", NeedsAccount = false)]
		static JsonObject Exists(GameRequest r)
		{
			var account = r.Server.FindAccount(r.Str("accessType"), r.Str("accessUser"));
			return new JsonObject { ["exists"] = account == null ? "none" : account.CharacterId.ToString() };
		}

		// binds the account of one login to another login (e.g. guest -> facebook)
		[GameCommand("authchangeplayer", NeedsAccount = false)]
		static JsonObject ChangePlayer(GameRequest r)
		{
			var server = r.Server;
			var account = server.FindAccount(r.Str("accessType"), r.Str("accessUser"));
			string newType = r.Str("changeAccessType"), newUser = r.Str("changeAccessUser");
			if (account == null || string.IsNullOrEmpty(newType) || string.IsNullOrEmpty(newUser))
				throw new GameFailure("ER0031");
			server.AccountsByAccess.Remove(account.AccessType + ":" + account.AccessUser);
			account.AccessType = newType;
			account.AccessUser = newUser;
			server.AccountsByAccess[newType + ":" + newUser] = account;
			return new JsonObject { ["AccessUser"] = newUser, ["accessType"] = newType };
		}

		[GameCommand("lobbyentrance")]
		static JsonObject LobbyEntrance(GameRequest r)
		{
			var account = r.Account;
			account.SlotId = 0;
			account.TableId = "";
			var others = r.Server.Accounts.Values.Where(a => a != account).OrderByDescending(a => a.LastActivity).Take(10);
			var result = new JsonObject
			{
				["characterInfo"] = account.CharacterInfo(),
				["care"] = new JsonObject { ["display"] = "N", ["type"] = "" },
				["dailyFreespin"] = GameSlot.DailyFreeSpinOffer(r.Server, account),
				["lobbyPlayers"] = new JsonArray(others.Select(a => (JsonNode)new JsonObject
				{
					["characterID"] = a.CharacterId.ToString(), ["inviteCode"] = a.InviteCode, ["characterName"] = a.Name,
					["characterThumb"] = a.Thumb, ["characterLevel"] = a.Level, ["characterVipTier"] = a.VipTier,
					["viewEffect"] = new JsonObject { ["effect"] = 0 }, ["characterVipExperienceLevel"] = a.VipExperienceLevel,
				}).ToArray()),
				["lobbyLayout"] = LobbyLayout(r.Server),
				["notices"] = new JsonArray(),
				["characterMission"] = new JsonArray(),
				["characterArchivement"] = new JsonArray(),
			};
			GameLobby.AddStore(r.Server, result);
			GameLobbyJobs.OnLobbyEntrance(r, result);
			return result;
		}

		// one lobby entry per row of the `slot` table
		public static JsonArray LobbyLayout(GameServer server)
		{
			var layout = new JsonArray();
			int order = 1;
			foreach (var row in server.TableRows("slot"))
			{
				int id = GameServer.Int(row, "id");
				string name, payout;
				row.TryGetValue("name", out name);
				row.TryGetValue("payout_id", out payout);
				layout.Add(new JsonObject
				{
					["id"] = id, ["name"] = name ?? "", ["isEvent"] = GameServer.Int(row, "event_type"),
					["limitLevel"] = GameServer.Int(row, "limit_level"), ["isVip"] = GameServer.Int(row, "vip_is"),
					["limitVip"] = GameServer.Int(row, "limit_vip"), ["minBet"] = GameServer.Int(row, "min_bet"),
					["lineType"] = GameServer.Int(row, "line_type"), ["symbolGroup"] = GameServer.Int(row, "symbol_group"),
					["isWild"] = GameServer.Int(row, "wild_type") > 0 ? 1 : 0, ["socialMaxScore"] = GameServer.Int(row, "social_max_score"),
					["socialRewardChip"] = GameServer.Int(row, "social_reward_chip"), ["socialRewardChipPerScore"] = GameServer.Int(row, "social_re_score"),
					["payoutId"] = payout ?? "", ["themeId"] = GameServer.Int(row, "theme_id"), ["image"] = "", ["image_2x2"] = "",
					["orderby"] = order++, ["jackpot"] = new JsonArray(Jackpot(server, id, GameServer.Int(row, "min_bet")).ToString()),
					["allSlotDisplay"] = 1, ["bannerSize"] = "1x1", ["isBanner"] = 0,
					["bannerEvent"] = new JsonObject
					{
						["bannerBand"] = "", ["bannerEventPeriodType"] = "", ["bannerEventStart"] = "0", ["bannerEventEnd"] = "0",
						["bannerEventType"] = "none", ["bannerEventAmount"] = 1,
					},
				});
			}
			return layout;
		}

		// a slot's jackpot starts at 10000 minimum bets
		public static long Jackpot(GameServer server, int slotId, int minBet)
		{
			long jackpot;
			if (!server.Jackpots.TryGetValue(slotId, out jackpot))
				server.Jackpots[slotId] = jackpot = 10000L * minBet;
			return jackpot;
		}
	}
}
