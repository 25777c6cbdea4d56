/*
 * Stand-in game server, lobby jobs: free chips, the daily spin, care rewards, the lucky box, the VIP trial, the
 * leaderboard, missions and achievements. Rules (plain, from the shipped tables; a "day" is a UTC day):
 *   - free chips (lobbyfreechips): freechip_bonus of the player's vip_tier row, then again after freechip_cooltime hours;
 *   - daily spin: isDailyChips is 1 until the day's free spin is taken; the wheel slot N is drawn by the chipN_per
 *     weights of daily_bonus row 1 and pays chipN x (100 + vip_tier.daily_bonus)%; the free spin adds return_bonus per
 *     day in a row logged in (at most max_return_bonus) and friend_chip per friend (at most friend_chip x friends_num);
 *     another spin (lobbydailyspinretry) costs req_ticket tickets and pays the wheel only;
 *   - care: a player with fewer chips than the smallest min_bet is offered care "N" once a day (care.xml chip1 chips);
 *     the lucky slot (care "S") costs config careslot_ticket tickets and pays chip1 chips, config careslot_freespin
 *     free spins on an open slot, or five collection items (item type 99), which also make the next lucky box free;
 *   - lucky box: the collection (item type 99, LuckyBoxRequired of each) is shown in it; it opens free once per
 *     LuckyBoxCooldown, else for LuckyBoxPrice tickets; it pays LuckyBoxChips, plus CollectionBonus when the whole
 *     collection is owned (which uses it up);
 *   - VIP trial: offered to a tier-0 player who never had one; it lasts VipTrialSeconds (a setting) at the tier of vip_tier id 1000
 *     (99); once it has run out the player is asked once (confirmuservipexperiencepopup), whose answer carries the store
 *     with VipTrialStoreRate times the VIP points;
 *   - missions (mission.xml): those of the player's level and VIP tier; daily ones (event_type 1) restart each day,
 *     weekly ones (2) each week; a mission is done at require_x_chip (or DefaultRequire of its type); achievements
 *     (achivement.xml) count per type and are done at require_num; each done one sends its reward as a message;
 *     a spin counts towards the spin, bet and win kinds (OnSpin);
 *   - leaderboard: chips and likes of everybody, and the jackpots and chips won in spins per day and week;
 *   - notices (lobbyentrance notices[]): a welcome notice, and an event about the lucky box that the client shows to
 *     players who have not opened one yet (conditionLuckBox);
 * Refusals (too few tickets, still cooling down, not offered) answer the client's ER0010 (invalid argument).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace Server
{
	// what the lobby, social and store commands keep per character besides the shared Account
	public sealed class LobbyExtra
	{
		public sealed class Progress { public long Num; public bool Get, Popup; }

		public long DailySpinDay = -1, LoginDay = -1, LoginStreak, LuckyBoxFreeAt, CareDay = -1, MissionDay = -1, MissionWeek = -1;
		public bool CarePending;
		public readonly Dictionary<int, Progress> Missions = new Dictionary<int, Progress>();
		public readonly Dictionary<int, long> AchievementNum = new Dictionary<int, long>();     // achievement type -> count
		public readonly HashSet<int> AchievementsGot = new HashSet<int>(), AchievementPopups = new HashSet<int>();
		public readonly Dictionary<string, int> Transactions = new Dictionary<string, int>();   // open purchase -> store id
		public readonly Dictionary<long, long[]> Wins = new Dictionary<long, long[]>();          // day -> {jackpot chips, chips won}
		public readonly Dictionary<string, int> PostBoxTaken = new Dictionary<string, int>();     // platform item id -> items taken
		public byte[] Photo;
		public int PhotoVersion;
	}

	public static class GameLobbyJobs
	{
		public const int VipTrialTierId = 1000;
		const long LuckyBoxCooldown = 4 * 3600;
		const int LuckyBoxRequired = 3, LuckyBoxPrice = 5, LuckyBoxChips = 2000, CollectionBonus = 50000, VipTrialStoreRate = 2;
		const int CollectionItemType = 99, MissionDailyClear = 5;
		public const int MissionLike = 1, MissionGift = 2, MissionFreeChip = 3;
		public const int AchieveDailySpin = 1, AchieveFriend = 2, AchieveLevel = 3, AchieveLuckyBox = 8, AchieveGetLike = 11, AchieveGetGift = 12;
		const int MissionSlotSpin = 4, MissionMaxBet = 6, MissionLine9Bet = 7, MissionLine25Bet = 8, MissionBetChip = 10, MissionWin = 11, MissionBigWin = 12, MissionWinMoney = 13;
		const int AchieveSpin = 4, AchieveBetChip = 5, AchieveWin = 6, AchieveWinMoney = 7, AchieveBigWin = 9, AchieveJackpot = 14, BigWinEffect = 2;
		static readonly Dictionary<int, int> DefaultRequire = new Dictionary<int, int> { { 4, 50 }, { 5, 3 }, { 6, 10 }, { 7, 10 }, { 8, 10 }, { 11, 10 }, { 14, 3 } };

		static readonly Random random = new Random();

		sealed class State
		{
			public readonly Dictionary<long, LobbyExtra> Extras = new Dictionary<long, LobbyExtra>();
			public long NextMessageId = 1, NextTransaction = 1, VipTrialSeconds = 86400;
		}

		static readonly ConditionalWeakTable<GameServer, State> states = new ConditionalWeakTable<GameServer, State>();

		static State StateOf(GameServer server) { return states.GetValue(server, s => new State()); }

		public static LobbyExtra Of(GameServer server, Account account)
		{
			var state = StateOf(server);
			LobbyExtra extra;
			if (!state.Extras.TryGetValue(account.CharacterId, out extra))
				state.Extras[account.CharacterId] = extra = new LobbyExtra();
			return extra;
		}

		public static long NextMessageId(GameServer server) { return StateOf(server).NextMessageId++; }
		public static string NextTransaction(GameServer server) { return "tx" + StateOf(server).NextTransaction++; }

		// how long the trials this server grants last
		public static void SetVipTrialSeconds(GameServer server, long seconds) { StateOf(server).VipTrialSeconds = seconds; }

		static long Today() { return GameServer.Now() / 86400; }

		public static Dictionary<string, string> Row(GameServer server, string table, int id)
		{
			return server.TableRows(table).FirstOrDefault(row => GameServer.Int(row, "id") == id) ?? new Dictionary<string, string>();
		}

		public static int Config(GameServer server, string key)
		{
			var row = server.TableRows("config").FirstOrDefault(c => c.ContainsKey("key") && c["key"] == key);
			return row == null ? 0 : GameServer.Int(row, "value");
		}

		public static bool InVipTrial(Account account) { return account.VipExperience == 1 && account.VipExperienceExpire > GameServer.Now(); }

		// the vip_tier row of the tier the player plays at (the trial's while it runs), as DBTools.VipTier2ID maps it
		public static Dictionary<string, string> VipRow(GameServer server, Account account, bool trial = true)
		{
			int vip = trial && InVipTrial(account) ? account.VipExperienceLevel : account.VipTier;
			return Row(server, "vip_tier", vip == 99 ? VipTrialTierId : vip + 1);
		}

		public static List<int> CollectionItems(GameServer server)
		{
			return server.TableRows("item").Where(i => GameServer.Int(i, "type") == CollectionItemType).Select(i => GameServer.Int(i, "id")).ToList();
		}

		// the time-bound parts of the account, brought up to now before it is shown
		public static void Refresh(GameServer server, Account account)
		{
			var extra = Of(server, account);
			long now = GameServer.Now();
			account.IsDailyChips = extra.DailySpinDay == Today() ? 0 : 1;
			if (account.LuckyBox.Count == 0)
				foreach (int id in CollectionItems(server))
					account.LuckyBox[id] = LuckyBoxRequired;
			account.LuckyBoxTicketPrice = now >= extra.LuckyBoxFreeAt ? 0 : LuckyBoxPrice;
			if (account.VipExperience == 1 && account.VipExperienceExpire <= now)
			{
				account.VipExperience = 0;
				account.VipExperienceLevel = 0;
			}
			account.EnableVipExperiencePopup = account.VipTier == 0 && account.VipExperienceExpire == 0 ? 1 : 0;
			account.Messages.RemoveAll(m => m.ExpireTime <= now);
			CheckAchievements(server, account);
		}

		// authlogin: counts the days in a row the player came
		public static void OnLogin(GameServer server, Account account)
		{
			var extra = Of(server, account);
			if (extra.LoginDay != Today())
			{
				extra.LoginStreak = extra.LoginDay == Today() - 1 ? extra.LoginStreak + 1 : 1;
				extra.LoginDay = Today();
			}
			Refresh(server, account);
		}

		// lobbyentrance: the care offer and the missions / achievements
		public static void OnLobbyEntrance(GameRequest r, JsonObject result)
		{
			var account = r.Account;
			var extra = Of(r.Server, account);
			Refresh(r.Server, account);
			var bets = r.Server.TableRows("slot").Select(s => GameServer.Int(s, "min_bet")).Where(b => b > 0).ToList();
			if (bets.Count > 0 && account.Chips < bets.Min() && extra.CareDay != Today())
			{
				extra.CareDay = Today();
				extra.CarePending = true;
			}
			result["characterInfo"] = account.CharacterInfo();
			result["care"] = new JsonObject { ["display"] = extra.CarePending ? "Y" : "N", ["type"] = extra.CarePending ? "N" : "" };
			string images = r.Server.StandIn.BaseUrl + "/notices/";
			result["notices"] = new JsonArray(
				new JsonObject { ["id"] = "1", ["type"] = "notice", ["images"] = images + "welcome.png", ["link"] = "" },
				new JsonObject { ["id"] = "2", ["type"] = "event", ["images"] = images + "luckybox.png", ["link"] = "", ["conditionLuckBox"] = "true" });
			AddProgress(r.Server, account, result);
		}

		[GameCommand("lobbyfreechips")]
		static JsonObject FreeChips(GameRequest r)
		{
			var account = r.Account;
			if (GameServer.Now() < account.FreeChipsAt)
				throw new GameFailure("ER0010");
			var vip = VipRow(r.Server, account);
			int chips = GameServer.Int(vip, "freechip_bonus");
			account.Chips += chips;
			account.FreeChipsAt = GameServer.Now() + GameServer.Int(vip, "freechip_cooltime") * 3600L;
			Progress(r.Server, account, MissionFreeChip, 0, 1);
			var result = new JsonObject { ["rewardChips"] = chips.ToString(), ["characterInfo"] = account.CharacterInfo() };
			AddProgress(r.Server, account, result);
			return result;
		}

		[GameCommand("lobbydailyspin")]
		static JsonObject DailySpin(GameRequest r)
		{
			Refresh(r.Server, r.Account);
			if (r.Account.IsDailyChips != 1)
				throw new GameFailure("ER0010");
			return Spin(r, true);
		}

		[GameCommand("lobbydailyspinretry")]
		static JsonObject DailySpinRetry(GameRequest r)
		{
			int price = GameServer.Int(Row(r.Server, "daily_bonus", 1), "req_ticket");
			if (r.Account.Ticket < price)
				throw new GameFailure("ER0010");
			r.Account.Ticket -= price;
			return Spin(r, false);
		}

		static JsonObject Spin(GameRequest r, bool free)
		{
			var server = r.Server;
			var account = r.Account;
			var extra = Of(server, account);
			var wheel = Row(server, "daily_bonus", 1);
			var slots = Enumerable.Range(1, 20).Where(n => wheel.ContainsKey("chip" + n)).ToList();
			int total = slots.Sum(n => GameServer.Int(wheel, "chip" + n + "_per"));
			if (slots.Count == 0 || total <= 0)
				throw new GameFailure("ER0010");
			int pick = random.Next(total), slot = slots[0];
			foreach (int n in slots)
			{
				slot = n;
				if ((pick -= GameServer.Int(wheel, "chip" + n + "_per")) < 0)
					break;
			}
			var vip = VipRow(server, account);
			int selected = GameServer.Int(wheel, "chip" + slot), vipPercent = 100 + GameServer.Int(vip, "daily_bonus");
			int withVip = selected * vipPercent / 100;
			int maxReturn = GameServer.Int(wheel, "max_return_bonus"), maxFriends = GameServer.Int(wheel, "friend_chip") * GameServer.Int(vip, "friends_num");
			int returnBonus = free ? (int)Math.Min(maxReturn, GameServer.Int(wheel, "return_bonus") * extra.LoginStreak) : 0;
			int friendBonus = free ? Math.Min(maxFriends, GameServer.Int(wheel, "friend_chip") * account.Friends.Count) : 0;
			int received = withVip + returnBonus + friendBonus;
			account.Chips += received;
			if (free)
			{
				extra.DailySpinDay = Today();
				account.IsDailyChips = 0;
			}
			Progress(server, account, 0, AchieveDailySpin, 1);
			var result = new JsonObject
			{
				["characterInfo"] = account.CharacterInfo(),
				["recivedChips"] = received, ["selectedChips"] = selected, ["multiplyPerDay"] = returnBonus,
				["chipPerFriend"] = friendBonus, ["maxChipPerFriend"] = maxFriends, ["maxBonusChips"] = maxReturn,
				["vipDailyBonusChips"] = withVip, ["vipTierTableDailyBonus"] = vipPercent, ["rewardChipId"] = slot,
			};
			AddProgress(server, account, result);
			return result;
		}

		// the care rewards: "N" (the lobby's offer) and "S" (the lucky slot)
		[GameCommand("recivedcare")]
		static JsonObject Care(GameRequest r)
		{
			var server = r.Server;
			var account = r.Account;
			var extra = Of(server, account);
			string type = r.Str("careType");
			int chips = GameServer.Int(Row(server, "care", 100), "chip1");
			JsonObject rewards;
			if (type == "N")
			{
				if (!extra.CarePending)
					throw new GameFailure("ER0010");
				extra.CarePending = false;
				account.Chips += chips;
				rewards = new JsonObject { ["type"] = "chip", ["number"] = chips.ToString() };
			}
			else if (type == "S")
			{
				int price = Config(server, "careslot_ticket");
				if (account.Ticket < price)
					throw new GameFailure("ER0010");
				account.Ticket -= price;
				var collection = CollectionItems(server);
				var slots = server.TableRows("slot").Where(s => GameServer.Int(s, "limit_level") <= account.Level
					&& (GameServer.Int(s, "vip_is") == 0 || GameServer.Int(s, "limit_vip") <= account.VipTier)).ToList();
				int kind = random.Next(3);
				if (kind == 1 && slots.Count > 0)
				{
					int count = Config(server, "careslot_freespin");
					account.RemainFreeSpinCount += count;
					rewards = new JsonObject { ["type"] = "freespin", ["number"] = count.ToString(), ["slotId"] = GameServer.Int(slots[random.Next(slots.Count)], "id") };
				}
				else if (kind == 2 && collection.Count > 0)
				{
					var items = new JsonArray();
					for (int i = 0; i < 5; i++)
					{
						int id = collection[random.Next(collection.Count)], had;
						account.Inventory.TryGetValue(id, out had);
						account.Inventory[id] = had + 1;
						items.Add(new JsonObject { ["itemId"] = id, ["itemCnt"] = 1 });
					}
					extra.LuckyBoxFreeAt = 0;
					rewards = new JsonObject { ["type"] = "Items", ["Items"] = items };
				}
				else
				{
					account.Chips += chips;
					rewards = new JsonObject { ["type"] = "chip", ["number"] = chips.ToString() };
				}
			}
			else
				throw new GameFailure("ER0010");
			if (!rewards.ContainsKey("Items"))
				rewards["Items"] = new JsonArray();
			Refresh(server, account);
			return new JsonObject { ["careType"] = type, ["rewards"] = rewards, ["characterInfo"] = account.CharacterInfo() };
		}

		[GameCommand("openluckybox")]
		static JsonObject OpenLuckyBox(GameRequest r)
		{
			return LuckyBox(r, false);
		}

		[GameCommand("openluckyboxbyticket")]
		static JsonObject OpenLuckyBoxByTicket(GameRequest r)
		{
			return LuckyBox(r, true);
		}

		static JsonObject LuckyBox(GameRequest r, bool byTicket)
		{
			var server = r.Server;
			var account = r.Account;
			var extra = Of(server, account);
			Refresh(server, account);
			bool free = account.LuckyBoxTicketPrice == 0;
			if (!free && (!byTicket || account.Ticket < account.LuckyBoxTicketPrice))
				throw new GameFailure("ER0010");
			if (free)
				extra.LuckyBoxFreeAt = GameServer.Now() + LuckyBoxCooldown;
			else
				account.Ticket -= account.LuckyBoxTicketPrice;
			long reward = LuckyBoxChips;
			if (account.LuckyBox.Count > 0 && account.LuckyBox.All(need => account.Inventory.ContainsKey(need.Key) && account.Inventory[need.Key] >= need.Value))
			{
				reward += CollectionBonus;
				foreach (var need in account.LuckyBox)
					account.Inventory[need.Key] -= need.Value;
				foreach (var used in account.Inventory.Where(i => i.Value <= 0).Select(i => i.Key).ToList())
					account.Inventory.Remove(used);
			}
			account.Chips += reward;
			Progress(server, account, 0, AchieveLuckyBox, 1);
			Refresh(server, account);
			var result = new JsonObject { ["characterInfo"] = account.CharacterInfo(), ["rewardChips"] = reward.ToString() };
			AddProgress(server, account, result);
			return result;
		}

		[GameCommand("startuservipexperience")]
		static JsonObject StartVipTrial(GameRequest r)
		{
			var account = r.Account;
			Refresh(r.Server, account);
			if (account.EnableVipExperiencePopup != 1)
				throw new GameFailure("ER0010");
			account.VipExperience = 1;
			account.VipExperienceLevel = GameServer.Int(Row(r.Server, "vip_tier", VipTrialTierId), "tier");
			account.VipExperienceExpire = GameServer.Now() + StateOf(r.Server).VipTrialSeconds;
			account.VipExperienceExpirePopup = 0;
			account.EnableVipExperiencePopup = 0;
			return new JsonObject { ["characterInfo"] = account.CharacterInfo() };
		}

		// the "trial is over" question was answered; the answer carries the store (opened when the player said yes)
		[GameCommand("confirmuservipexperiencepopup")]
		static JsonObject ConfirmVipTrial(GameRequest r)
		{
			var account = r.Account;
			Refresh(r.Server, account);
			if (account.VipExperience == 0 && account.VipExperienceExpire > 0)
				account.VipExperienceExpirePopup = 1;
			var result = new JsonObject { ["characterInfo"] = account.CharacterInfo() };
			GameLobby.AddStore(r.Server, result);
			result["storeTopTextRate"] = VipTrialStoreRate;
			foreach (var product in result["store"].AsArray())
				product["vipPointByVipExperience"] = (int)product["vipPoint"] * VipTrialStoreRate;
			return result;
		}

		// ---- leaderboard: chips of everybody / of the player and friends, likes of everybody

		// characterChips: the player's chips, or `chips` of the player (what a jackpot or win page ranks)
		static JsonObject RankEntry(Account a, int rank, Func<Account, long> chips = null)
		{
			return new JsonObject
			{
				["rank"] = rank, ["characterID"] = a.CharacterId.ToString(), ["characterName"] = a.Name, ["characterThumb"] = a.Thumb,
				["characterVipTier"] = a.VipTier, ["characterVipPnt"] = a.VipPoint, ["characterChips"] = (chips == null ? a.Chips : chips(a)).ToString(),
				["characterLike"] = a.Like.ToString(),
			};
		}

		static JsonArray Ranks(List<Account> sorted, Func<Account, long> chips = null)
		{
			return new JsonArray(sorted.Take(100).Select((a, i) => (JsonNode)RankEntry(a, i + 1, chips)).ToArray());
		}

		static JsonObject MyRank(List<Account> sorted, Account me, Func<Account, long> chips = null)
		{
			return RankEntry(me, sorted.IndexOf(me) + 1, chips);
		}

		[GameCommand("leaderboards")]
		static JsonObject Leaderboards(GameRequest r)
		{
			var me = r.Account;
			var all = r.Server.Accounts.Values.ToList();
			var byChips = all.OrderByDescending(a => a.Chips).ThenBy(a => a.CharacterId).ToList();
			var byLikes = all.OrderByDescending(a => a.Like).ThenBy(a => a.CharacterId).ToList();
			var mine = byChips.Where(a => a == me || me.Friends.Contains(a.CharacterId)).ToList();
			var info = new JsonObject
			{
				["characterAndFriends"] = Ranks(mine),
				["chipLeaders"] = Ranks(byChips), ["characterChipLeaders"] = MyRank(byChips, me),
				["popularity"] = Ranks(byLikes), ["characterPopularity"] = MyRank(byLikes, me),
			};
			// jackpot and win pages: the players who won jackpots / chips in spins that day or week, by the sum
			long today = Today();
			var tabs = new Dictionary<string, Func<long, bool>> { ["Today"] = d => d == today, ["Yesterday"] = d => d == today - 1, ["ThisWeek"] = d => (d + 3) / 7 == (today + 3) / 7 };
			string[] pages = { "Jackpot", "Win" };
			for (int kind = 0; kind < pages.Length; kind++)
				foreach (var tab in tabs)
				{
					Func<Account, long> won = a => Of(r.Server, a).Wins.Where(w => tab.Value(w.Key)).Sum(w => w.Value[kind]);
					var ranked = all.Where(a => won(a) > 0).OrderByDescending(won).ThenBy(a => a.CharacterId).ToList();
					info[pages[kind].ToLower() + tab.Key] = Ranks(ranked, won);
					info["character" + pages[kind] + tab.Key] = MyRank(ranked, me, won);
				}
			return new JsonObject { ["rankInfo"] = info };
		}

		// ---- missions and achievements

		static Dictionary<string, string>[] Missions(GameServer server, Account account)
		{
			var extra = Of(server, account);
			long week = (Today() + 3) / 7;   // weeks start on Monday
			foreach (var row in server.TableRows("mission"))
			{
				int type = GameServer.Int(row, "event_type");
				if ((type == 1 && extra.MissionDay != Today()) || (type == 2 && extra.MissionWeek != week))
					extra.Missions.Remove(GameServer.Int(row, "id"));
			}
			extra.MissionDay = Today();
			extra.MissionWeek = week;
			int vip = InVipTrial(account) ? account.VipExperienceLevel : account.VipTier;
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			return server.TableRows("mission").Where(m => GameServer.Int(m, "user_level") <= account.Level && GameServer.Int(m, "vip_tier") <= vip
				&& (string.IsNullOrEmpty(Get(m, "event_start_date")) || string.Compare(Get(m, "event_start_date"), today, StringComparison.Ordinal) <= 0)
				&& (string.IsNullOrEmpty(Get(m, "event_end_date")) || string.Compare(Get(m, "event_end_date"), today, StringComparison.Ordinal) >= 0)).ToArray();
		}

		static string Get(Dictionary<string, string> row, string column)
		{
			string value;
			return row.TryGetValue(column, out value) ? value : "";
		}

		static int Require(Dictionary<string, string> mission)
		{
			int require;
			return GameServer.Int(mission, "require_x_chip") > 0 ? GameServer.Int(mission, "require_x_chip")
				: DefaultRequire.TryGetValue(GameServer.Int(mission, "type"), out require) ? require : 1;
		}

		static LobbyExtra.Progress MissionProgress(LobbyExtra extra, int id)
		{
			LobbyExtra.Progress progress;
			if (!extra.Missions.TryGetValue(id, out progress))
				extra.Missions[id] = progress = new LobbyExtra.Progress();
			return progress;
		}

		// a mission's or achievement's reward, sent as a message (the first reward column that is set, as GetRewardInfo reads it)
		static void Reward(GameServer server, Account account, string msgType, Dictionary<string, string> row)
		{
			string id = GameServer.Int(row, "id").ToString();
			if (GameServer.Int(row, "reward_chip") > 0)
				GameSocial.AddMessage(server, account, msgType, id, "chip", 0, GameServer.Int(row, "reward_chip"), 0);
			else if (GameServer.Int(row, "reward_ticket") > 0)
				GameSocial.AddMessage(server, account, msgType, id, "ticket", 0, GameServer.Int(row, "reward_ticket"), 0);
			else if (GameServer.Int(row, "reward_exp") > 0)
				GameSocial.AddMessage(server, account, msgType, id, "exp", 0, GameServer.Int(row, "reward_exp"), 0);
			else if (GameServer.Int(row, "reward_freespin") > 0)
				GameSocial.AddMessage(server, account, msgType, id, "freespin", GameServer.Int(row, "freespin_slot_id"), GameServer.Int(row, "reward_freespin"), 0);
			else if (GameServer.Int(row, "reward_gift_quantity") > 0)
				GameSocial.AddMessage(server, account, msgType, id, "item", GameServer.Int(row, "reward_gift_id"), GameServer.Int(row, "reward_gift_quantity"), 0);
		}

		// counts `amount` towards the player's missions of `missionType` and achievements of `achievementType` (0 = none);
		// a mission with a require_slot_id counts only what is done on that slot
		public static void Progress(GameServer server, Account account, int missionType, int achievementType, long amount, int slotId = 0)
		{
			var extra = Of(server, account);
			if (missionType > 0)
				foreach (var mission in Missions(server, account).Where(m => GameServer.Int(m, "type") == missionType
					&& (GameServer.Int(m, "require_slot_id") == 0 || GameServer.Int(m, "require_slot_id") == slotId)))
				{
					var progress = MissionProgress(extra, GameServer.Int(mission, "id"));
					if (progress.Get)
						continue;
					progress.Num += amount;
					if (progress.Num < Require(mission))
						continue;
					progress.Get = true;
					Reward(server, account, "mission", mission);
					if (missionType != MissionDailyClear && GameServer.Int(mission, "event_type") == 1)
						Progress(server, account, MissionDailyClear, 0, 1);
				}
			if (achievementType > 0)
			{
				long count;
				extra.AchievementNum.TryGetValue(achievementType, out count);
				extra.AchievementNum[achievementType] = count + amount;
				CheckAchievements(server, account);
			}
		}

		// a spin counts towards the kinds the client checks on a spin and its win (MissionAchievementManager's Spin and
		// WinEffect situations): the spin, its bet (chips, the lines, the bet list's top), its win, big win and jackpot;
		// the jackpot and the chips won are kept for the day's leaderboard
		public static void OnSpin(GameServer server, Account account, int slotId, long lines, bool maxBet, long bet, long won, long jackpot, int effect)
		{
			Progress(server, account, MissionSlotSpin, AchieveSpin, 1, slotId);
			Progress(server, account, MissionBetChip, AchieveBetChip, bet, slotId);
			Progress(server, account, lines == 9 ? MissionLine9Bet : lines == 25 ? MissionLine25Bet : 0, 0, 1, slotId);
			if (maxBet)
				Progress(server, account, MissionMaxBet, 0, 1, slotId);
			if (won > 0)
			{
				Progress(server, account, MissionWin, AchieveWin, 1, slotId);
				Progress(server, account, MissionWinMoney, AchieveWinMoney, won, slotId);
			}
			if (effect >= BigWinEffect)
				Progress(server, account, MissionBigWin, AchieveBigWin, 1, slotId);
			if (jackpot > 0)
				Progress(server, account, 0, AchieveJackpot, 1, slotId);
			var wins = Of(server, account).Wins;
			long[] day;
			if (!wins.TryGetValue(Today(), out day))
				wins[Today()] = day = new long[2];
			day[0] += jackpot;
			day[1] += won;
		}

		static long AchievementCount(LobbyExtra extra, Account account, int type)
		{
			long count;
			extra.AchievementNum.TryGetValue(type, out count);
			return type == AchieveLevel ? account.Level : count;
		}

		static void CheckAchievements(GameServer server, Account account)
		{
			var extra = Of(server, account);
			foreach (var row in server.TableRows("achivement").OrderBy(a => GameServer.Int(a, "id")))
			{
				int id = GameServer.Int(row, "id");
				if (!extra.AchievementsGot.Contains(id) && AchievementCount(extra, account, GameServer.Int(row, "type")) >= GameServer.Int(row, "require_num"))
				{
					extra.AchievementsGot.Add(id);
					Reward(server, account, "achivement", row);
				}
			}
		}

		// characterMission[] / characterArchivement[] (MissionAchievementManager.NetworkPacketProcessing): every mission
		// of the player, and per achievement type the done ones plus the next one
		public static void AddProgress(GameServer server, Account account, JsonObject result)
		{
			var extra = Of(server, account);
			var missions = new JsonArray();
			foreach (var mission in Missions(server, account))
			{
				var progress = MissionProgress(extra, GameServer.Int(mission, "id"));
				missions.Add(new JsonObject
				{
					["id"] = GameServer.Int(mission, "id"), ["progressNum"] = progress.Num, ["requireNum"] = Require(mission).ToString(),
					["get"] = progress.Get ? "Y" : "N", ["popup"] = progress.Popup ? "Y" : "N",
				});
			}
			var achievements = new JsonArray();
			foreach (var type in server.TableRows("achivement").OrderBy(a => GameServer.Int(a, "id")).GroupBy(a => GameServer.Int(a, "type")))
				foreach (var row in type)
				{
					int id = GameServer.Int(row, "id");
					bool got = extra.AchievementsGot.Contains(id);
					achievements.Add(new JsonObject
					{
						["id"] = id, ["progressNum"] = AchievementCount(extra, account, type.Key),
						["get"] = got ? "Y" : "N", ["popup"] = extra.AchievementPopups.Contains(id) ? "Y" : "N",
					});
					if (!got)
						break;
				}
			result["characterMission"] = missions;
			result["characterArchivement"] = achievements;
		}

		[GameCommand("confirmmissionpopup")]
		static JsonObject ConfirmMission(GameRequest r)
		{
			LobbyExtra.Progress progress;
			if (Of(r.Server, r.Account).Missions.TryGetValue((int)r.Long("id"), out progress) && progress.Get)
				progress.Popup = true;
			var result = new JsonObject();
			AddProgress(r.Server, r.Account, result);
			return result;
		}

		[GameCommand("confirmachievementpopup")]
		static JsonObject ConfirmAchievement(GameRequest r)
		{
			var extra = Of(r.Server, r.Account);
			if (extra.AchievementsGot.Contains((int)r.Long("id")))
				extra.AchievementPopups.Add((int)r.Long("id"));
			var result = new JsonObject();
			AddProgress(r.Server, r.Account, result);
			return result;
		}
	}
}
