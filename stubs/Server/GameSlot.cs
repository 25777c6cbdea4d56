/*
 * Stand-in game server, slot area: joining a slot table, the spin, the table poll, table chat, the daily free-spin
 * answer and leaving. Rules (plain, from the shipped tables):
 *   - a spin draws 15 symbols (3 rows x 5 reels, row-major) at random from the slot's symbol group, a scatter in one
 *     cell of ScatterOdds (so that about one spin in thirty starts free spins, and free spins end);
 *   - line N is the N-th `payline` row of the slot's line_type (as GameManager.SetPayLine orders them); only the
 *     played lines 1..`line` count; a line pays from reel 1 rightwards: its symbol is the first non-wild one, the
 *     run is the cells equal to it or wild, and 3/4/5 of a kind pay payout score x line bet;
 *   - five wilds on a played line win the slot's jackpot (winType "jackpot"); on a slot whose event_type is the
 *     free-spin event (1, as the client reads it), three or more of its scatter symbols anywhere on the grid start
 *     FreeSpinsPerEvent free spins (winType "event", eventType "freespins"), which the client then sends with
 *     freespin:1 and which take no bet;
 *   - the win grade (`effect`) is the highest score_compare row (type = max_line) whose score the win reaches in line
 *     bets, a jackpot is MEGA_JACKPOT (10) with the share button;
 *   - a paid spin adds user_exp per minimum bet wagered to the xp and 1% of the bet to the jackpot; the level rises
 *     while the xp reaches the next user_level row's exp, paying that row's reward_ticket plus one collection item;
 *   - the join and each spin answer the missions and achievements; a spin counts towards them (GameLobbyJobs.OnSpin).
 * Tables live in memory; the players of a table are the accounts seated at it that were active in the last minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace Server
{
	public static class GameSlot
	{
		const int WildType = 3;             // symbol_type of the 1x1 wild
		const int ScatterType = 2, ScatterOdds = 20;   // symbol_type of the free-spin event's scatter, drawn in one cell of 20
		const int TableSize = 6;            // the player plus the five OtherPlayers places
		const int FreeSpinsPerEvent = 10, FreeSpinEvent = 1;
		const int MaxBetTimes = 10;         // the bet list's top, in minimum bets (SlotMachineManager.maxBetTime)
		const int MegaJackpot = 10;         // NEW_WINGRADE.MEGA_JACKPOT
		const int LevelUpEffect = 99;       // OTHEREFFECT_TYPE.LEVEL_UP
		const long ActiveSeconds = 60, EffectSeconds = 4;

		static readonly Random random = new Random();

		sealed class TableNote { public long Seq; public JsonObject Json; }

		sealed class Table
		{
			public string Id, Type;
			public int SlotId;
			public List<TableNote> Chat = new List<TableNote>(), Gifts = new List<TableNote>();
		}

		sealed class State
		{
			public readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>();
			public readonly Dictionary<long, long> Seen = new Dictionary<long, long>();          // character -> last note seq delivered
			public readonly Dictionary<long, long[]> Effects = new Dictionary<long, long[]>();   // character -> {effect, unix s}
			public readonly Dictionary<long, long> DailyFreeSpinDay = new Dictionary<long, long>();
			public long Seq;
			public int NextTableId = 1;
			public readonly List<JsonObject[]> Spins = new List<JsonObject[]>();   // {request body, answer}
			public int[] NextGrid;
		}

		static readonly ConditionalWeakTable<GameServer, State> states = new ConditionalWeakTable<GameServer, State>();

		static State StateOf(GameServer server) { return states.GetValue(server, s => new State()); }

		static Dictionary<string, string> SlotRow(GameServer server, int slotId)
		{
			var row = server.TableRows("slot").FirstOrDefault(r => GameServer.Int(r, "id") == slotId);
			if (row == null)
				throw new GameFailure("ER0052");
			return row;
		}

		static List<Account> Players(GameServer server, Table table)
		{
			long since = GameServer.Now() - ActiveSeconds;
			return server.Accounts.Values.Where(a => a.TableId == table.Id && a.SlotId == table.SlotId && a.LastActivity >= since).ToList();
		}

		// a table with nobody (active) at it is gone
		static Table FindTable(GameServer server, string tableId)
		{
			var state = StateOf(server);
			Table table;
			if (string.IsNullOrEmpty(tableId) || !state.Tables.TryGetValue(tableId, out table))
				return null;
			if (Players(server, table).Count == 0)
			{
				state.Tables.Remove(tableId);
				return null;
			}
			return table;
		}

		static Table NewTable(GameServer server, int slotId, string type)
		{
			var state = StateOf(server);
			var table = new Table { Id = "t" + state.NextTableId++, SlotId = slotId, Type = type };
			state.Tables[table.Id] = table;
			return table;
		}

		// ---- for the other command files

		public static bool TableExists(GameServer server, string tableId) { return FindTable(server, tableId) != null; }

		// for tests: the spins answered ({request body, answer}), and a grid the next spin shows (its 0 cells drawn)
		public static List<JsonObject[]> Spins(GameServer server) { return StateOf(server).Spins; }
		public static void SetNextGrid(GameServer server, int[] grid) { StateOf(server).NextGrid = grid; }

		// one tableInfo.tableGiftInfo entry (itemId -1 = a like), shown once to each player at the table
		public static void AddGift(GameServer server, string tableId, int itemId, long senderId, IEnumerable<long> receiverIds)
		{
			var table = FindTable(server, tableId);
			if (table == null)
				return;
			var state = StateOf(server);
			table.Gifts.Add(new TableNote
			{
				Seq = ++state.Seq,
				Json = new JsonObject
				{
					["itemId"] = itemId, ["sendCharacterID"] = senderId.ToString(), ["ts"] = GameServer.Now().ToString(),
					["receiveCharacterIDs"] = new JsonArray(receiverIds.Select(id => (JsonNode)id.ToString()).ToArray()),
				},
			});
		}

		static void AddChat(GameServer server, Table table, Account from, string type, string message, JsonObject info)
		{
			var state = StateOf(server);
			table.Chat.Add(new TableNote
			{
				Seq = ++state.Seq,
				Json = new JsonObject
				{
					["type"] = type, ["characterID"] = from.CharacterId.ToString(), ["characterName"] = from.Name,
					["message"] = message ?? "", ["characterLocation"] = from.Location, ["info"] = info,
				},
			});
			if (table.Chat.Count > 50)
				table.Chat.RemoveAt(0);
		}

		static void Seat(GameServer server, Account account, Table table)
		{
			account.SlotId = account.LastSlotId = table.SlotId;
			account.TableId = account.LastTableId = table.Id;
			account.TableType = account.LastTableType = table.Type;
			StateOf(server).Seen[account.CharacterId] = StateOf(server).Seq;   // chat from before the join is not shown
		}

		static JsonArray JackpotList(GameServer server, Dictionary<string, string> slot)
		{
			return new JsonArray(GameStart.Jackpot(server, GameServer.Int(slot, "id"), GameServer.Int(slot, "min_bet")).ToString());
		}

		static JsonObject BannerEvent()
		{
			return new JsonObject { ["bannerEvent"] = new JsonObject { ["bannerEventType"] = "none", ["bannerEventAmount"] = 1 } };
		}

		// the tableInfo object (Func_SlotJoin, SceneInGame, IngameChatController, GiftInfoUpdate); chat and gifts
		// that this player has not been sent yet
		static JsonObject TableInfo(GameServer server, Account account, Table table, Dictionary<string, string> slot)
		{
			var state = StateOf(server);
			var players = new JsonArray();
			var effects = new JsonArray();
			var chat = new JsonArray();
			var gifts = new JsonArray();
			long now = GameServer.Now();
			if (table != null)
			{
				foreach (var a in Players(server, table))
				{
					players.Add(new JsonObject
					{
						["characterID"] = a.CharacterId.ToString(), ["characterName"] = a.Name, ["characterLevel"] = a.Level,
						["characterVipTier"] = a.VipTier, ["characterVipExperienceLevel"] = a.VipExperienceLevel,
						["characterThumb"] = a.Thumb, ["characterChips"] = a.Chips.ToString(),
					});
					long[] effect;
					if (a != account && state.Effects.TryGetValue(a.CharacterId, out effect) && now - effect[1] <= EffectSeconds)
						effects.Add(new JsonObject { ["characterID"] = a.CharacterId.ToString(), ["effect"] = effect[0] });
				}
				long seen;
				state.Seen.TryGetValue(account.CharacterId, out seen);
				foreach (var note in table.Chat.Where(n => n.Seq > seen))
					chat.Add(note.Json.DeepClone());
				foreach (var note in table.Gifts.Where(n => n.Seq > seen))
					gifts.Add(note.Json.DeepClone());
				state.Seen[account.CharacterId] = state.Seq;
			}
			return new JsonObject
			{
				["slotId"] = GameServer.Int(slot, "id"), ["tableId"] = table == null ? "" : table.Id,
				["tableType"] = table == null ? "public" : table.Type,
				// social symbols: none in the shipped symbol table, so the gauge stays at 0 of social_max_score
				["tableSocialMaxPoint"] = GameServer.Int(slot, "social_max_score"), ["tableSocialPoint"] = 0,
				["characterSocialChips"] = 0,
				["players"] = players, ["viewEffect"] = effects, ["hint"] = new JsonArray(),
				["chat"] = chat, ["tableGiftInfo"] = gifts,
			};
		}

		static JsonObject JoinAnswer(GameRequest r, Table table, Dictionary<string, string> slot)
		{
			Seat(r.Server, r.Account, table);
			var answer = new JsonObject
			{
				["tableInfo"] = TableInfo(r.Server, r.Account, table, slot),
				["jackpot"] = JackpotList(r.Server, slot),
				["slotInfo"] = new JsonObject
				{
					["id"] = GameServer.Int(slot, "id"), ["themeId"] = GameServer.Int(slot, "theme_id"),
					["isEvent"] = GameServer.Int(slot, "event_type"), ["minBet"] = GameServer.Int(slot, "min_bet"),
					["lineType"] = GameServer.Int(slot, "line_type"), ["freespinNum"] = FreeSpinsPerEvent,
					["socialRewardChip"] = GameServer.Int(slot, "social_reward_chip"),
				},
				["characterInfo"] = r.Account.CharacterInfo(),
			};
			GameLobbyJobs.AddProgress(r.Server, r.Account, answer);
			return answer;
		}

		// the lobby's level / VIP lock (LobbyAllSlotManager.IsLock), answered with the client's ER0055 / ER0056
		static Dictionary<string, string> JoinableSlot(GameRequest r)
		{
			var slot = SlotRow(r.Server, (int)r.Long("slotId"));
			if (r.Account.Level < GameServer.Int(slot, "limit_level"))
				throw new GameFailure("ER0055");
			if (GameServer.Int(slot, "vip_is") != 0 && r.Account.VipTier < GameServer.Int(slot, "limit_vip"))
				throw new GameFailure("ER0056");
			return slot;
		}

		// a public table of the slot with a free place, else a new one
		[GameCommand("slotjoin")]
		static JsonObject Join(GameRequest r)
		{
			var slot = JoinableSlot(r);
			int slotId = GameServer.Int(slot, "id");
			var table = StateOf(r.Server).Tables.Values.ToList()
				.Where(t => t.SlotId == slotId && t.Type == "public" && FindTable(r.Server, t.Id) != null)
				.FirstOrDefault(t => Players(r.Server, t).Count(a => a != r.Account) < TableSize - 1);
			return JoinAnswer(r, table ?? NewTable(r.Server, slotId, "public"), slot);
		}

		[GameCommand("createallslottable")]
		static JsonObject Create(GameRequest r)
		{
			var slot = JoinableSlot(r);
			string type = r.Str("tableType");
			if (type != "inviteOnly" && type != "friendOnly")
				type = "public";
			return JoinAnswer(r, NewTable(r.Server, GameServer.Int(slot, "id"), type), slot);
		}

		// a friend's or an invitation's table: ER0052 when it is gone, ER0054 when it is full
		[GameCommand("slotjointo")]
		static JsonObject JoinTo(GameRequest r)
		{
			var slot = JoinableSlot(r);
			var table = FindTable(r.Server, r.Str("tableId"));
			if (table == null || table.SlotId != GameServer.Int(slot, "id"))
				throw new GameFailure("ER0052");
			if (Players(r.Server, table).Count(a => a != r.Account) >= TableSize - 1)
				throw new GameFailure("ER0054");
			return JoinAnswer(r, table, slot);
		}

		[GameCommand("slotleave")]
		static JsonObject Leave(GameRequest r)
		{
			r.Account.SlotId = 0;
			r.Account.TableId = "";
			r.Account.TableType = "";
			return new JsonObject();
		}

		[GameCommand("slottableinfo")]
		static JsonObject TableInfo(GameRequest r)
		{
			var slot = SlotRow(r.Server, (int)r.Long("slotId"));
			return new JsonObject
			{
				["tableInfo"] = TableInfo(r.Server, r.Account, FindTable(r.Server, r.Str("tableId")), slot),
				["jackpot"] = JackpotList(r.Server, slot),
				["characterInfo"] = r.Account.CharacterInfo(),
				["receivedSocialPoint"] = "false",
				["slotInfo"] = BannerEvent(),
			};
		}

		[GameCommand("setchatmessage")]
		static JsonObject Chat(GameRequest r)
		{
			var table = FindTable(r.Server, r.Str("tableId"));
			if (table != null && r.Account.TableId == table.Id)
				AddChat(r.Server, table, r.Account, "P", r.Str("msg"), new JsonObject { ["type"] = "", ["chips"] = 0, ["slotId"] = table.SlotId });
			return new JsonObject();
		}

		// the daily free spins of the VIP tier (vip_tier.freespin), once a day; lobbyentrance may offer this count
		public static int DailyFreeSpinCount(GameServer server, Account account)
		{
			long day;
			if (StateOf(server).DailyFreeSpinDay.TryGetValue(account.CharacterId, out day) && day == GameServer.Now() / 86400)
				return 0;
			var tier = server.TableRows("vip_tier").FirstOrDefault(row => GameServer.Int(row, "tier") == account.VipTier);
			return tier == null ? 0 : GameServer.Int(tier, "freespin");
		}

		// lobbyentrance's dailyFreespin: the day's free spins offered on the first slot the player may open
		public static JsonObject DailyFreeSpinOffer(GameServer server, Account account)
		{
			int count = DailyFreeSpinCount(server, account);
			var slot = server.TableRows("slot").FirstOrDefault(s => account.Level >= GameServer.Int(s, "limit_level")
				&& (GameServer.Int(s, "vip_is") == 0 || account.VipTier >= GameServer.Int(s, "limit_vip")));
			int slotId = slot == null ? 0 : GameServer.Int(slot, "id");
			return new JsonObject { ["isPopup"] = count > 0 && slotId > 0 ? 1 : 0, ["freespinSlotId"] = slotId, ["freespinCount"] = count };
		}

		[GameCommand("setdailyfreespin")]
		static JsonObject DailyFreeSpin(GameRequest r)
		{
			string flag = r.Str("flag") == "Y" ? "Y" : "N";
			int count = DailyFreeSpinCount(r.Server, r.Account);
			StateOf(r.Server).DailyFreeSpinDay[r.Account.CharacterId] = GameServer.Now() / 86400;
			if (flag == "Y")
				r.Account.RemainFreeSpinCount += count;
			return new JsonObject { ["dailyFreespin"] = new JsonObject { ["flag"] = flag, ["freespinCount"] = count }, ["characterInfo"] = r.Account.CharacterInfo() };
		}

		// ---- the spin

		[GameCommand("slotaddreel")]
		static JsonObject Spin(GameRequest r)
		{
			var server = r.Server;
			var account = r.Account;
			var slot = SlotRow(server, (int)r.Long("slotId"));
			int slotId = GameServer.Int(slot, "id"), minBet = GameServer.Int(slot, "min_bet"), maxLine = GameServer.Int(slot, "max_line");
			long lineBet = r.Long("bet"), lines = r.Long("line");
			if (lines < 1 || lines > maxLine || lineBet < minBet || lineBet % Math.Max(1, minBet) != 0)
				throw new GameFailure("ER0010");

			// a free spin takes no bet; a free spin the account does not have is a paid one
			bool free = r.Long("freespin") == 1 && account.RemainFreeSpinCount > 0;
			long totalBet = lineBet * lines;
			GameStart.Jackpot(server, slotId, minBet);
			if (free)
				account.RemainFreeSpinCount--;
			else
			{
				if (account.Chips < totalBet)
					throw new GameFailure("ER0010");
				account.Chips -= totalBet;
				server.Jackpots[slotId] += Math.Max(1, totalBet / 100);
			}

			// the grid
			var symbols = server.TableRows("symbol").Where(s => GameServer.Int(s, "symbol_group") == GameServer.Int(slot, "symbol_group")).ToList();
			var wilds = new HashSet<int>(symbols.Where(s => GameServer.Int(s, "symbol_type") == WildType).Select(s => GameServer.Int(s, "id")));
			var scatters = symbols.Where(s => GameServer.Int(s, "symbol_type") == ScatterType).Select(s => GameServer.Int(s, "id")).ToList();
			var others = symbols.Select(s => GameServer.Int(s, "id")).Except(scatters).ToList();
			var grid = StateOf(server).NextGrid ?? new int[15];
			StateOf(server).NextGrid = null;
			for (int i = 0; i < grid.Length; i++)
				if (grid[i] == 0)   // 0: drawn
					grid[i] = scatters.Count > 0 && random.Next(ScatterOdds) == 0 ? scatters[random.Next(scatters.Count)] : others[random.Next(others.Count)];

			// the played lines, left to right
			string payoutId;
			slot.TryGetValue("payout_id", out payoutId);
			var payout = server.TableRows(payoutId ?? "");
			var paylines = server.TableRows("payline").Where(p => GameServer.Int(p, "type") == GameServer.Int(slot, "line_type")).ToList();
			var winningLines = new JsonArray();
			long won = 0;
			bool jackpot = false, freeSpinEvent = false;
			for (int n = 0; n < Math.Min(lines, paylines.Count); n++)
			{
				var cells = Enumerable.Range(1, 5).Select(k => grid[GameServer.Int(paylines[n], "slot_" + k)]).ToArray();
				int leadingWilds = cells.TakeWhile(wilds.Contains).Count();
				long winnings = 0;
				int length = 0;
				if (leadingWilds == 5)
				{
					length = 5;
					winnings = jackpot ? 0 : server.Jackpots[slotId];   // one jackpot a spin
					jackpot = true;
				}
				else
				{
					int symbol = cells[leadingWilds];
					length = cells.TakeWhile(c => c == symbol || wilds.Contains(c)).Count();
					var pay = payout.FirstOrDefault(p => GameServer.Int(p, "symbol_id") == symbol && GameServer.Int(p, "match_num") == length);
					if (pay != null)
						winnings = GameServer.Int(pay, "score") * lineBet;
				}
				if (winnings > 0)
				{
					won += winnings;
					winningLines.Add(new JsonObject { ["line"] = n + 1, ["winLength"] = length, ["winnings"] = winnings.ToString() });
				}
			}
			account.Chips += won;
			freeSpinEvent = GameServer.Int(slot, "event_type") == FreeSpinEvent && grid.Count(scatters.Contains) >= 3;

			// the grade and the table's jackpot
			int effect = 0, share = 0;
			long jackpotWon = jackpot ? server.Jackpots[slotId] : 0;
			if (jackpot)
			{
				effect = MegaJackpot;
				share = 1;
				server.Jackpots.Remove(slotId);
				GameStart.Jackpot(server, slotId, minBet);
			}
			else
				foreach (var row in server.TableRows("score_compare").Where(s => GameServer.Int(s, "type") == maxLine).OrderBy(s => GameServer.Int(s, "score")))
					if (won > 0 && won / lineBet >= GameServer.Int(row, "score"))
					{
						effect = GameServer.Int(row, "win_type");
						share = GameServer.Int(row, "share_type");
					}

			var spinEvent = new JsonObject
			{
				["eventType"] = "none", ["eventReward"] = new JsonObject { ["type"] = "chips", ["amount"] = 0 }, ["eventThumb"] = 0,
			};
			string winType = jackpot ? "jackpot" : "normal";
			if (freeSpinEvent && !jackpot)
			{
				winType = "event";
				account.RemainFreeSpinCount += FreeSpinsPerEvent;
				spinEvent["eventType"] = "freespins";
				spinEvent["eventReward"] = new JsonObject { ["type"] = "freespins", ["amount"] = FreeSpinsPerEvent };
			}

			// xp and level (a free spin wagers nothing, so earns no xp)
			var levelUpGift = LevelUp(server, account, free ? 0 : GameServer.Int(slot, "user_exp") * totalBet / Math.Max(1, minBet));

			GameLobbyJobs.OnSpin(server, account, slotId, lines, lineBet >= minBet * MaxBetTimes, free ? 0 : totalBet, won, jackpotWon, effect);

			// what the table sees
			var state = StateOf(server);
			var table = FindTable(server, r.Str("tableId"));
			if (levelUpGift != null)
				state.Effects[account.CharacterId] = new long[] { LevelUpEffect, GameServer.Now() };
			else if (effect > 0)
				state.Effects[account.CharacterId] = new long[] { effect, GameServer.Now() };
			if (table != null && (jackpot || effect >= 2))
				AddChat(server, table, account, "W", "", new JsonObject { ["type"] = jackpot ? "J" : "B", ["chips"] = won, ["slotId"] = slotId });

			var info = account.CharacterInfo();
			info["characterLevelUp"] = levelUpGift != null ? "true" : "false";
			info["characterLevelUpGiftItem"] = levelUpGift ?? new JsonObject { ["type"] = "ticket", ["typeCnt"] = 0, ["itemId"] = 0, ["itemCnt"] = 0 };
			var answer = new JsonObject
			{
				["characterSpinResult"] = new JsonObject
				{
					["spinResult"] = new JsonArray(grid.Select(id => (JsonNode)id).ToArray()),
					["winningLines"] = winningLines,
					["effect"] = effect,
					["share"] = share,
					["winType"] = winType,
					["event"] = spinEvent,
					["wonTotalChips"] = won.ToString(),
				},
				["characterInfo"] = info,
				["tableInfo"] = TableInfo(server, account, table, slot),
				["jackpot"] = JackpotList(server, slot),
				["receivedSocialPoint"] = "false",
				["slotInfo"] = BannerEvent(),
			};
			GameLobbyJobs.AddProgress(server, account, answer);
			state.Spins.Add(new[] { r.Body, answer });
			return answer;
		}

		// adds the xp; on reaching the next user_level row(s) raises the level, pays their reward_ticket and one
		// collection item (item type 99), and returns characterLevelUpGiftItem; null without a level-up
		static JsonObject LevelUp(GameServer server, Account account, long xp)
		{
			var levels = server.TableRows("user_level").OrderBy(l => GameServer.Int(l, "id")).ToList();
			account.Exp += xp;
			int tickets = 0, levelsGained = 0;
			Dictionary<string, string> next;
			while ((next = levels.FirstOrDefault(l => GameServer.Int(l, "id") == account.Level + 1)) != null && account.Exp >= GameServer.Int(next, "exp"))
			{
				account.Level++;
				levelsGained++;
				tickets += GameServer.Int(next, "reward_ticket");
			}
			var current = levels.FirstOrDefault(l => GameServer.Int(l, "id") == account.Level);
			long from = current == null ? 0 : GameServer.Int(current, "exp");
			account.ExpBar = next == null ? 100f : (float)Math.Round((account.Exp - from) * 100.0 / Math.Max(1, GameServer.Int(next, "exp") - from), 1);
			if (levelsGained == 0)
				return null;

			account.Ticket += tickets;
			var collection = server.TableRows("item").Where(i => GameServer.Int(i, "type") == 99).Select(i => GameServer.Int(i, "id")).ToList();
			int itemId = 0, itemCount = 0;
			if (collection.Count > 0)
			{
				itemId = collection[account.Level % collection.Count];
				itemCount = 1;
				int had;
				account.Inventory.TryGetValue(itemId, out had);
				account.Inventory[itemId] = had + itemCount;
			}
			return new JsonObject { ["type"] = "ticket", ["typeCnt"] = tickets, ["itemId"] = itemId, ["itemCnt"] = itemCount };
		}
	}
}
