/*
 * Stand-in game server, social area: friends (by invite code, accept / ignore, remove), profiles and the profile photo,
 * likes, the mailbox, the gift shop and table invitations. Rules (plain, shared between the accounts of this server):
 *   - inviterequest asks the owner of the code to become friends; the client's own codes answer a refusal: 2 no such
 *     code (or one's own), 4 already friends, 1 either side has friends_num friends (vip_tier of the real tier),
 *     3 one has friends_num requests waiting elsewhere; accepting makes both friends, within the same limit;
 *   - a like adds one to the other's likes, then the same player can like again after LikeCooldown;
 *   - a gift (item.xml, category 1 or 2) goes to players seated at the giver's table, for chip_purchase or
 *     ticket_purchase each; a timed item (effect_time_sec) is shown for that long, a chip_gift reaches the other
 *     receivers as a mailbox message; everybody at the table sees it (GameSlot.AddGift);
 *   - messages last MessageSeconds; accepting one adds its reward (chip, ticket, freespin, item or exp);
 *   - the platform inbox's items that the client forwards (postBox) come into the mailbox once each (TakePostBox);
 *   - the photo is kept in memory and served at /photos/<characterID>_<n>.png;
 *   - a table invitation goes to friends and reaches them once through recentdata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace Server
{
	public static class GameSocial
	{
		public const string PhotoPath = "/photos/";
		const long LikeCooldown = 86400, MessageSeconds = 7 * 86400;
		const int RecentGifts = 10;

		static Account Find(GameServer server, long id)
		{
			Account account;
			return server.Accounts.TryGetValue(id, out account) ? account : null;
		}

		static int FriendLimit(GameServer server, Account account)
		{
			return GameServer.Int(GameLobbyJobs.VipRow(server, account, false), "friends_num");
		}

		static JsonObject WithProgress(GameServer server, Account account, JsonObject result)
		{
			GameLobbyJobs.AddProgress(server, account, result);
			return result;
		}

		// the user profile of `target` as `viewer` sees it; lastPlayTableInfo names the table the target sits at now
		// (the client shows a player with a slot id there as online and offers to join)
		public static JsonObject ProfileOf(GameServer server, Account target, Account viewer)
		{
			GameLobbyJobs.Refresh(server, target);
			var json = target.Profile(viewer);
			bool seated = target.SlotId > 0 && GameSlot.TableExists(server, target.TableId);
			json["lastPlayTableInfo"] = new JsonObject
			{
				["slotId"] = seated ? target.SlotId : 0, ["tableId"] = seated ? target.TableId : "", ["tableType"] = seated ? target.TableType : "",
			};
			return json;
		}

		// ---- friends

		[GameCommand("inviterequest")]
		static JsonObject InviteRequest(GameRequest r)
		{
			var server = r.Server;
			var me = r.Account;
			string code = (r.Str("inviteCode") ?? "").Trim();
			var target = code.Length == 0 ? null : server.Accounts.Values.FirstOrDefault(a => string.Equals(a.InviteCode, code, StringComparison.OrdinalIgnoreCase));
			int error = 0;
			if (target == null || target == me)
				error = 2;
			else if (me.Friends.Contains(target.CharacterId))
				error = 4;
			else if (me.Friends.Count >= FriendLimit(server, me) || target.Friends.Count >= FriendLimit(server, target))
				error = 1;
			else if (!target.InviteRequests.Contains(me.CharacterId)
				&& server.Accounts.Values.Count(a => a.InviteRequests.Contains(me.CharacterId)) >= FriendLimit(server, me))
				error = 3;
			var result = new JsonObject { ["result"] = error == 0 ? "true" : "false", ["characterID"] = target == null ? "" : target.CharacterId.ToString() };
			if (error != 0)
				result["errorCode"] = error;
			else if (!target.InviteRequests.Contains(me.CharacterId))
				target.InviteRequests.Add(me.CharacterId);
			return result;
		}

		[GameCommand("inviteacceptignore")]
		static JsonObject AcceptIgnore(GameRequest r)
		{
			var server = r.Server;
			var me = r.Account;
			var done = new JsonArray();
			foreach (var entry in (r.Body["acceptIgnore"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				long id = Js.Long(entry["characterID"]);
				string choice = Js.Str(entry["choice"]);
				var other = Find(server, id);
				if (!me.InviteRequests.Contains(id) || (choice != "accept" && choice != "ignore"))
					continue;
				if (choice == "accept" && other != null)
				{
					if (me.Friends.Count >= FriendLimit(server, me) || other.Friends.Count >= FriendLimit(server, other))
						continue;
					me.Friends.Add(id);
					other.Friends.Add(me.CharacterId);
					other.InviteRequests.Remove(me.CharacterId);
					GameLobbyJobs.Progress(server, me, 0, GameLobbyJobs.AchieveFriend, 1);
					GameLobbyJobs.Progress(server, other, 0, GameLobbyJobs.AchieveFriend, 1);
				}
				me.InviteRequests.Remove(id);
				done.Add(new JsonObject { ["characterID"] = id.ToString(), ["choice"] = choice });
			}
			return WithProgress(server, me, new JsonObject { ["acceptIgnore"] = done });
		}

		[GameCommand("removefriend")]
		static JsonObject RemoveFriend(GameRequest r)
		{
			long id = r.Long("friendCharacterID");
			r.Account.Friends.Remove(id);
			var other = Find(r.Server, id);
			if (other != null)
				other.Friends.Remove(r.Account.CharacterId);
			return new JsonObject { ["friendCharacterID"] = id.ToString() };
		}

		// ---- profile

		[GameCommand("setuserprofile")]
		static JsonObject SetProfile(GameRequest r)
		{
			var me = r.Account;
			string name = (r.Str("characterName") ?? "").Trim(), sex = r.Str("characterSex");
			if (name.Length == 0 || !new[] { "Male", "Female", "Other", "None" }.Contains(sex))
				return new JsonObject { ["errorCode"] = "ER0010" };   // the client reads a refusal inside the answer (COM_ProfileEdit)
			me.Name = name;
			me.Message = r.Str("characterMessage") ?? "";
			me.Location = r.Str("characterLocation") ?? "";
			me.Sex = sex;
			me.Age = (int)Math.Max(0, Math.Min(200, r.Long("characterAge")));
			return new JsonObject { ["characterInfo"] = me.CharacterInfo() };
		}

		// multipart form, file field "characterThumb" (NetComponent's WWWForm)
		[GameCommand("setuserprofileimage")]
		static JsonObject SetProfileImage(GameRequest r)
		{
			var photo = FormFile(r, "characterThumb");
			if (photo == null || photo.Length == 0)
				throw new GameFailure("ER0010");
			var extra = GameLobbyJobs.Of(r.Server, r.Account);
			extra.Photo = photo;
			extra.PhotoVersion++;
			r.Account.Thumb = r.Server.StandIn.BaseUrl + PhotoPath + r.Account.CharacterId + "_" + extra.PhotoVersion + ".png";
			return new JsonObject { ["characterInfo"] = r.Account.CharacterInfo() };
		}

		static byte[] FormFile(GameRequest r, string field)
		{
			MediaTypeHeaderValue type;
			if (r.ContentType == null || !MediaTypeHeaderValue.TryParse(r.ContentType, out type) || !type.Boundary.HasValue)
				return null;
			var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(type.Boundary).Value, new MemoryStream(r.RawBody));
			MultipartSection section;
			while ((section = reader.ReadNextSectionAsync().GetAwaiter().GetResult()) != null)
			{
				ContentDispositionHeaderValue disposition;
				if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out disposition) && HeaderUtilities.RemoveQuotes(disposition.Name).Value == field)
				{
					var bytes = new MemoryStream();
					section.Body.CopyTo(bytes);
					return bytes.ToArray();
				}
			}
			return null;
		}

		// GET /photos/<characterID>_<n>.png: the photo the player uploaded last
		public static Task HandlePhoto(GameServer server, HttpContext ctx, string file)
		{
			string[] parts = Path.GetFileNameWithoutExtension(file).Split('_');
			long id;
			byte[] photo = null;
			lock (server.Sync)
			{
				var account = parts.Length == 2 && long.TryParse(parts[0], out id) ? Find(server, id) : null;
				if (account != null)
					photo = GameLobbyJobs.Of(server, account).Photo;
			}
			if (photo == null)
			{
				ctx.Response.StatusCode = 404;
				return Task.CompletedTask;
			}
			ctx.Response.ContentType = "image/png";
			return ctx.Response.Body.WriteAsync(photo, 0, photo.Length);
		}

		[GameCommand("setlike")]
		static JsonObject SetLike(GameRequest r)
		{
			var server = r.Server;
			var me = r.Account;
			var other = Find(server, r.Long("friendCharacterID"));
			if (other == null || other == me)
				throw new GameFailure("ER0010");
			long again;
			me.LikeAgainAt.TryGetValue(other.CharacterId, out again);
			if (again <= GameServer.Now())
			{
				other.Like++;
				me.LikeAgainAt[other.CharacterId] = again = GameServer.Now() + LikeCooldown;
				if (me.SlotId > 0 && me.TableId == other.TableId)
					GameSlot.AddGift(server, me.TableId, -1, me.CharacterId, new[] { other.CharacterId });
				GameLobbyJobs.Progress(server, me, GameLobbyJobs.MissionLike, 0, 1);
				GameLobbyJobs.Progress(server, other, 0, GameLobbyJobs.AchieveGetLike, 1);
			}
			return WithProgress(server, me, new JsonObject
			{
				["friendCharacterID"] = other.CharacterId.ToString(), ["friendCharacterLike"] = other.Like,
				["remainLikeAgainTime"] = Math.Max(0, again - GameServer.Now()).ToString(),
			});
		}

		// ---- mailbox

		public static void AddMessage(GameServer server, Account to, string msgType, string title, string rewardType, int rewardId, int count, long fromId)
		{
			to.Messages.Add(new GameMessage
			{
				MsgId = GameLobbyJobs.NextMessageId(server), ExpireTime = GameServer.Now() + MessageSeconds, FromCharacterId = fromId,
				MsgType = msgType, MsgTitle = title, RewardItemType = rewardType, RewardItemId = rewardId, RewardItemCnt = count,
			});
		}

		// characterInfo with characterMessageBox[] (COM_PopupMessage, MessageItem, COM_LobbyTop)
		static JsonObject MailboxInfo(GameServer server, Account account)
		{
			GameLobbyJobs.Refresh(server, account);
			var info = account.CharacterInfo();
			info["characterMessageBox"] = new JsonArray(account.Messages.Select(m =>
			{
				var from = Find(server, m.FromCharacterId);
				return (JsonNode)new JsonObject
				{
					["msgId"] = m.MsgId.ToString(), ["msgType"] = m.MsgType, ["msgTitle"] = m.MsgTitle, ["expireTime"] = m.ExpireTime.ToString(),
					["rewardItemId"] = m.RewardItemId, ["rewardItemType"] = m.RewardItemType, ["rewardItemCnt"] = m.RewardItemCnt,
					["fromCharacterID"] = m.FromCharacterId.ToString(),
					["characterInfo"] = new JsonObject
					{
						["characterID"] = m.FromCharacterId.ToString(), ["characterName"] = from == null ? "" : from.Name, ["characterThumb"] = from == null ? "" : from.Thumb,
					},
				};
			}).ToArray());
			return info;
		}

		// postBox of getmessagecount / getmessage: {msgTitle, ItemId} for each item of the platform inbox, the whole inbox
		// each time; of the items of one id, those past the count already taken come in, each as one of the item table's
		// item of that id, with the platform message's text
		public static void TakePostBox(GameRequest r)
		{
			var taken = GameLobbyJobs.Of(r.Server, r.Account).PostBoxTaken;
			foreach (var items in (r.Body["postBox"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().GroupBy(p => Js.Str(p["ItemId"]) ?? ""))
			{
				int had, itemId;
				taken.TryGetValue(items.Key, out had);
				int.TryParse(items.Key, out itemId);
				foreach (var item in items.Skip(had))
					AddMessage(r.Server, r.Account, "platform", Js.Str(item["msgTitle"]) ?? "", "item", itemId, 1, 0);
				taken[items.Key] = Math.Max(had, items.Count());
			}
		}

		[GameCommand("getmessage")]
		static JsonObject Messages(GameRequest r)
		{
			TakePostBox(r);
			return new JsonObject { ["characterInfo"] = MailboxInfo(r.Server, r.Account) };
		}

		[GameCommand("receivemessages")]
		static JsonObject Receive(GameRequest r)
		{
			var account = r.Account;
			var ids = new HashSet<string>(Js.Strings(r.Body["msgIds"]));
			foreach (var m in account.Messages.Where(m => ids.Contains(m.MsgId.ToString()) && m.ExpireTime > GameServer.Now()).ToList())
			{
				switch (m.RewardItemType)
				{
					case "chip": account.Chips += m.RewardItemCnt; break;
					case "ticket": account.Ticket += m.RewardItemCnt; break;
					case "freespin": account.RemainFreeSpinCount += m.RewardItemCnt; break;
					case "exp": account.Exp += m.RewardItemCnt; break;
					case "item":
						int had;
						account.Inventory.TryGetValue(m.RewardItemId, out had);
						account.Inventory[m.RewardItemId] = had + m.RewardItemCnt;
						break;
				}
				account.Messages.Remove(m);
			}
			return WithProgress(r.Server, account, new JsonObject { ["characterInfo"] = MailboxInfo(r.Server, account) });
		}

		// ---- gift shop and table invitations

		[GameCommand("buygiftshop")]
		static JsonObject BuyGift(GameRequest r)
		{
			var server = r.Server;
			var me = r.Account;
			var item = GameLobbyJobs.Row(server, "item", (int)r.Long("id"));
			int category = GameServer.Int(item, "category_type");
			int vip = GameLobbyJobs.InVipTrial(me) ? me.VipExperienceLevel : me.VipTier;
			string tableId = r.Str("tableId") ?? "";
			var receivers = Js.Strings(r.Body["characterIds"]).Select(s => { long id; return long.TryParse(s, out id) ? Find(server, id) : null; })
				.Where(a => a != null && a.SlotId > 0 && a.TableId == tableId).Distinct().ToList();
			if ((category != 1 && category != 2) || GameServer.Int(item, "require_vip") > vip || me.TableId != tableId || receivers.Count == 0)
				throw new GameFailure("ER0010");
			long chips = (long)GameServer.Int(item, "chip_purchase") * receivers.Count, tickets = (long)GameServer.Int(item, "ticket_purchase") * receivers.Count;
			if (me.Chips < chips || me.Ticket < tickets)
				throw new GameFailure("ER0010");
			me.Chips -= chips;
			me.Ticket -= tickets;

			int itemId = GameServer.Int(item, "id"), effect = GameServer.Int(item, "effect_time_sec"), chipGift = GameServer.Int(item, "chip_gift");
			long now = GameServer.Now();
			foreach (var to in receivers)
			{
				if (effect > 0)
				{
					to.Items.RemoveAll(i => i.Expire <= now);
					to.Items.Add(new CharacterItem { Id = itemId, Type = GameServer.Int(item, "type"), Expire = now + effect });
				}
				to.RecentGifts.Insert(0, new RecentGift { ItemId = itemId, FromCharacterId = me.CharacterId, FromName = me.Name, FromThumb = me.Thumb });
				if (to.RecentGifts.Count > RecentGifts)
					to.RecentGifts.RemoveAt(RecentGifts);
				if (chipGift > 0 && to != me)
					AddMessage(server, to, "gift", "gift", "chip", 0, chipGift, me.CharacterId);
				GameLobbyJobs.Progress(server, to, 0, GameLobbyJobs.AchieveGetGift, 1);
			}
			GameLobbyJobs.Progress(server, me, GameLobbyJobs.MissionGift, 0, receivers.Count);
			GameSlot.AddGift(server, tableId, itemId, me.CharacterId, receivers.Select(a => a.CharacterId));
			return WithProgress(server, me, new JsonObject { ["characterInfo"] = me.CharacterInfo() });
		}

		[GameCommand("invitetable")]
		static JsonObject InviteTable(GameRequest r)
		{
			var me = r.Account;
			string tableId = r.Str("tableId") ?? "";
			if (me.TableId != tableId || !GameSlot.TableExists(r.Server, tableId))
				throw new GameFailure("ER0010");
			foreach (string s in Js.Strings(r.Body["friendCharacterIDs"]))
			{
				long id;
				var friend = long.TryParse(s, out id) && me.Friends.Contains(id) ? Find(r.Server, id) : null;
				if (friend == null)
					continue;
				friend.TableInvites.RemoveAll(i => i.FriendCharacterId == me.CharacterId);
				friend.TableInvites.Add(new TableInvite { FriendCharacterId = me.CharacterId, SlotId = me.SlotId, TableId = tableId });
			}
			return new JsonObject();
		}

		// isExists: the inviter still sits at that table (Func_InviteTableAcceptNDecline then joins it with slotjointo)
		[GameCommand("invitetableacceptdecline")]
		static JsonObject InviteAnswer(GameRequest r)
		{
			long friendId = r.Long("friendCharacterID");
			string tableId = r.Str("tableId") ?? "", accept = (r.Str("accept") ?? "").ToLowerInvariant();
			r.Account.TableInvites.RemoveAll(i => i.FriendCharacterId == friendId && i.TableId == tableId);
			var friend = Find(r.Server, friendId);
			bool exists = friend != null && friend.TableId == tableId && GameSlot.TableExists(r.Server, tableId);
			return new JsonObject
			{
				["result"] = "true", ["accept"] = accept == "true" || accept == "1" ? "true" : "false", ["isExists"] = exists ? "true" : "false",
				["slotId"] = (int)r.Long("slotId"), ["tableId"] = tableId,
			};
		}
	}
}
