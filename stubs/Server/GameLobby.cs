/*
 * Stand-in game server, lobby area: what the lobby asks for on entry (recent data, friend requests, friends,
 * message count with the platform's forwarded items, profiles, store list). Profiles name the table the player sits at now (GameSocial.ProfileOf).
 */
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
	public static class GameLobby
	{
		[GameCommand("recentdata")]
		static JsonObject RecentData(GameRequest r)
		{
			var invites = new JsonArray();
			foreach (var invite in r.Account.TableInvites)
			{
				Account friend;
				if (!r.Server.Accounts.TryGetValue(invite.FriendCharacterId, out friend) || !GameSlot.TableExists(r.Server, invite.TableId))
					continue;
				invites.Add(new JsonObject
				{
					["friendCharacterID"] = friend.CharacterId.ToString(), ["slotId"] = invite.SlotId, ["tableId"] = invite.TableId,
					["characterInfo"] = new JsonObject
					{
						["characterID"] = friend.CharacterId.ToString(), ["characterName"] = friend.Name, ["characterLevel"] = friend.Level,
						["characterThumb"] = friend.Thumb, ["characterVipTier"] = friend.VipTier,
					},
				});
			}
			r.Account.TableInvites.Clear();   // each invitation reaches the player once
			return new JsonObject { ["tableInvite"] = invites };
		}

		static JsonArray Profiles(GameRequest r, System.Collections.Generic.IEnumerable<long> ids)
		{
			var list = new JsonArray();
			foreach (var id in ids)
			{
				Account other;
				if (r.Server.Accounts.TryGetValue(id, out other))
					list.Add(GameSocial.ProfileOf(r.Server, other, r.Account));
			}
			return list;
		}

		[GameCommand("getinvitelist")]
		static JsonObject InviteList(GameRequest r)
		{
			return new JsonObject { ["characterInviteList"] = Profiles(r, r.Account.InviteRequests) };
		}

		[GameCommand("getfriends")]
		static JsonObject Friends(GameRequest r)
		{
			return new JsonObject { ["characterFriends"] = Profiles(r, r.Account.Friends) };
		}

		[GameCommand("getmessagecount")]
		static JsonObject MessageCount(GameRequest r)
		{
			GameSocial.TakePostBox(r);
			return new JsonObject { ["characterMessageBoxCount"] = r.Account.Messages.Count };
		}

		[GameCommand("userprofile")]
		static JsonObject UserProfile(GameRequest r)
		{
			long id;
			Account target;
			if (!long.TryParse(r.Str("characterID"), out id) || !r.Server.Accounts.TryGetValue(id, out target))
				return new JsonObject { ["characterID"] = "null" };
			return new JsonObject { ["characterID"] = target.CharacterId.ToString(), ["characterInfo"] = GameSocial.ProfileOf(r.Server, target, r.Account) };
		}

		[GameCommand("getstore")]
		static JsonObject Store(GameRequest r)
		{
			var result = new JsonObject();
			AddStore(r.Server, result);
			return result;
		}

		// the store fields (StoreManager.InitFromNetwork): one product per row of the `store` table
		public static void AddStore(GameServer server, JsonObject result)
		{
			var store = new JsonArray();
			foreach (var row in server.TableRows("store"))
			{
				string code, cash;
				row.TryGetValue("code", out code);
				row.TryGetValue("cash_usd", out cash);
				store.Add(new JsonObject
				{
					["id"] = GameServer.Int(row, "id"), ["type"] = GameServer.Int(row, "type"), ["cashUSD"] = cash ?? "0",
					["chip"] = GameServer.Int(row, "chip_purchase"), ["ticket"] = GameServer.Int(row, "ticket_purchase"),
					["vipPoint"] = GameServer.Int(row, "vip_point"), ["vipPointByVipExperience"] = GameServer.Int(row, "vip_point"),
					["isSale"] = 0, ["isEvent"] = 0, ["isMostPopular"] = 0, ["isBestValue"] = 0,
					["eventStart"] = "0", ["eventEnd"] = "0", ["eventAmount"] = 0, ["code"] = code ?? "",
				});
			}
			result["store"] = store;
			result["storeTopText"] = new JsonArray();
			result["storeTopTextRate"] = 0;
		}
	}
}
