/*
 * Stand-in for the game server (the game part of the stand-in server), which can't be had. Paths it serves:
 *   POST /version/v_0_0_1                   the client's one fixed command URL (`version`, NetComponent.Awake)
 *   POST /game/<key>?cid={characterID}      every other command; the `version` answer hands these URLs out (urls[])
 *   GET  /tables/table.zip                  the XML files of the data folder, zipped on the fly (clientXMLInfo.path)
 *   GET  /bundles/<gpu prefix><name>.unity3d  the (empty) asset bundles named in clientPatchJson
 * Every answer is {"success":"true","result":{...,"serverTs":"<unix s>"}} or
 * {"success":"false","result":{"errorCode":"...","serverTs":"..."}}; booleans and longs go out as strings.
 * Commands are static methods marked [GameCommand("key")] in the Game*.cs files (one file per area), found by
 * reflection; a key with no method yet gets HTTP 404 with an empty body (the client logs it and goes on).
 * State is a plain in-memory account per platform login (Account) plus slot jackpots; tables come from the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Server
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class GameCommandAttribute : Attribute
	{
		public readonly string Key;
		// false only for commands sent before `authlogin` has handed out the characterID
		public bool NeedsAccount = true;

		public GameCommandAttribute(string key) { Key = key; }
	}

	// Thrown by a command to answer {"success":"false","result":{"errorCode":...}}.
	public sealed class GameFailure : Exception
	{
		public readonly string ErrorCode;

		public GameFailure(string errorCode) : base(errorCode) { ErrorCode = errorCode; }
	}

	public sealed class GameRequest
	{
		public GameServer Server;
		public string Key;
		public Account Account;        // null only for NeedsAccount = false commands
		public JsonObject Body;        // the JSON body, {} when empty or not JSON
		public byte[] RawBody;         // e.g. the multipart form of setuserprofileimage
		public string ContentType;

		public string Str(string name) { return Js.Str(Body[name]); }
		public long Long(string name) { return Js.Long(Body[name]); }
	}

	public sealed class CharacterItem { public int Id, Type; public long Expire; }
	public sealed class RecentGift { public int ItemId; public long FromCharacterId; public string FromName, FromThumb; }
	public sealed class TableInvite { public long FriendCharacterId; public int SlotId; public string TableId; }
	public sealed class GameMessage
	{
		public long MsgId, ExpireTime, FromCharacterId;
		public string MsgType = "gift", MsgTitle = "", RewardItemType = "chip";
		public int RewardItemId, RewardItemCnt;
	}

	// One game account (a character), keyed by the platform login the client sends in `authlogin`.
	public sealed class Account
	{
		public long CharacterId;
		public string AccessType, AccessUser, AccessToken;
		public string Name, Message = "", InviteCode, Thumb = "", Location = "", Sex = "Male";
		public int Age, Level = 1, VipTier, VipPoint, IsDailyChips, RemainFreeSpinCount, LuckyBoxTicketPrice;
		public long Chips, Ticket = 10, Exp, Like, FreeChipsAt;
		public float ExpBar;
		public bool IsNew = true;
		public int VipExperience, VipExperienceLevel, VipExperienceExpirePopup, EnableVipExperiencePopup;
		public long VipExperienceExpire;
		public long CurrentAccess, LastAccess, LastActivity;
		// the table the character sits at (0/"" in the lobby) and the last one played
		public int SlotId, LastSlotId;
		public string TableId = "", TableType = "", LastTableId = "", LastTableType = "";
		public List<CharacterItem> Items = new List<CharacterItem>();
		public List<RecentGift> RecentGifts = new List<RecentGift>();
		public SortedDictionary<int, int> Inventory = new SortedDictionary<int, int>();
		public SortedDictionary<int, int> LuckyBox = new SortedDictionary<int, int>();
		public List<long> Friends = new List<long>();
		public List<long> InviteRequests = new List<long>();      // characters asking to become friends
		public Dictionary<long, long> LikeAgainAt = new Dictionary<long, long>();   // liked character -> unix s
		public List<GameMessage> Messages = new List<GameMessage>();
		public List<TableInvite> TableInvites = new List<TableInvite>();
		public List<string> ErrorLogs = new List<string>();             // the reports of saveerrorlog, oldest first

		static JsonArray Pairs(SortedDictionary<int, int> items)
		{
			return new JsonArray(items.Select(x => (JsonNode)new JsonObject { ["itemId"] = x.Key, ["itemCnt"] = x.Value }).ToArray());
		}

		// The `characterInfo` object (JsonLoader.UserInfo, UserInfo.UpdateInfo/UpdateInventoryAndLuckyBox).
		public JsonObject CharacterInfo()
		{
			return new JsonObject
			{
				["characterID"] = CharacterId.ToString(),
				["characterName"] = Name,
				["characterMessage"] = Message,
				["inviteCode"] = InviteCode,
				["characterThumb"] = Thumb,
				["characterChips"] = Chips.ToString(),
				["characterTicket"] = Ticket.ToString(),
				["characterLevel"] = Level,
				["characterExp"] = Exp,
				["characterExpBar"] = ExpBar,
				["characterVipTier"] = VipTier,
				["characterVipPnt"] = VipPoint,
				["characterLocation"] = Location,
				["characterSex"] = Sex,
				["characterAge"] = Age,
				["characterLike"] = Like,
				["getFreeChips"] = FreeChipsAt.ToString(),
				["isDailyChips"] = IsDailyChips,
				["isNewAccount"] = IsNew ? "true" : "false",
				["isVipExperience"] = VipExperience,
				["characterVipExperienceLevel"] = VipExperienceLevel,
				["characterVipExperienceExpire"] = VipExperienceExpire.ToString(),
				["characterVipExperienceExpirePopup"] = VipExperienceExpirePopup,
				["enableVipExperiencePopup"] = EnableVipExperiencePopup,
				["characterItem"] = new JsonArray(Items.Select(x => (JsonNode)new JsonObject { ["id"] = x.Id, ["type"] = x.Type, ["expire"] = x.Expire.ToString() }).ToArray()),
				["recentGiftList"] = new JsonArray(RecentGifts.Select(x => (JsonNode)new JsonObject { ["itemId"] = x.ItemId, ["characterInfo"] = new JsonObject { ["characterID"] = x.FromCharacterId.ToString(), ["characterName"] = x.FromName, ["characterThumb"] = x.FromThumb } }).ToArray()),
				["characterInventory"] = Pairs(Inventory),
				["characterLuckyBox"] = Pairs(LuckyBox),
				["characterLuckyBoxTicketPrice"] = LuckyBoxTicketPrice,
				["characterAcess"] = new JsonObject { ["current"] = CurrentAccess.ToString(), ["last"] = LastAccess.ToString() },
				["characterMessageBoxCount"] = Messages.Count,
				["characterInviteRequestCount"] = InviteRequests.Count,
				["remainFreeSpinCount"] = RemainFreeSpinCount,
			};
		}

		// The user profile object as `viewer` sees it (JsonLoader.UserProfile).
		public JsonObject Profile(Account viewer)
		{
			var json = CharacterInfo();
			long again;
			viewer.LikeAgainAt.TryGetValue(CharacterId, out again);
			json["remainLikeAgainTime"] = Math.Max(0, again - GameServer.Now()).ToString();
			json["isFriend"] = viewer.Friends.Contains(CharacterId) ? "true" : "false";
			json["inTheRequest"] = InviteRequests.Contains(viewer.CharacterId) ? "true" : "false";
			json["characterActivityTime"] = LastActivity;
			json["lastPlayTableInfo"] = new JsonObject { ["slotId"] = LastSlotId, ["tableId"] = LastTableId, ["tableType"] = LastTableType };
			return json;
		}
	}

	public sealed class GameServer
	{
		public const string VersionPath = "/version/v_0_0_1";
		public const string TableZipPath = "/tables/table.zip";
		static readonly string[] GpuPrefixes = { "etc_", "atitc_", "dxt_", "pvrtc_" };

		sealed class Command
		{
			public GameCommandAttribute Info;
			public Func<GameRequest, JsonObject> Run;
		}

		// the command table: key -> [GameCommand] method of any Game*.cs file
		static readonly Dictionary<string, Command> Commands = typeof(GameServer).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(m => m.GetCustomAttribute<GameCommandAttribute>() != null)
			.ToDictionary(m => m.GetCustomAttribute<GameCommandAttribute>().Key,
				m => new Command { Info = m.GetCustomAttribute<GameCommandAttribute>(), Run = (Func<GameRequest, JsonObject>)m.CreateDelegate(typeof(Func<GameRequest, JsonObject>)) });

		public readonly StandIn StandIn;
		public readonly string DataDir;
		public readonly object Sync = new object();
		public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
		public readonly Dictionary<string, Account> AccountsByAccess = new Dictionary<string, Account>();   // "<accessType>:<accessUser>"
		public readonly Dictionary<int, long> Jackpots = new Dictionary<int, long>();
		public long NewAccountChips = 1000000;   // a setting (--new-account-chips)
		long nextCharacterId = 1001;

		public GameServer(StandIn standIn, string dataDir)
		{
			StandIn = standIn;
			DataDir = Path.GetFullPath(dataDir);
		}

		public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		// <repo>/001_Define/Data/table, the repo being the first folder above the program that holds 001_Define
		public static string DefaultDataDir()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "001_Define")))
						return Path.Combine(dir.FullName, "001_Define", "Data", "table");
			return Path.Combine(Directory.GetCurrentDirectory(), "Data", "table");
		}

		public Account CreateAccount(string accessType, string accessUser)
		{
			long id = nextCharacterId++;
			var account = new Account { CharacterId = id, AccessType = accessType, AccessUser = accessUser, Name = "Guest" + id, InviteCode = "INV" + id, Chips = NewAccountChips };
			Accounts[id] = account;
			AccountsByAccess[accessType + ":" + accessUser] = account;
			return account;
		}

		public Account FindAccount(string accessType, string accessUser)
		{
			Account account;
			AccountsByAccess.TryGetValue(accessType + ":" + accessUser, out account);
			return account;
		}

		public async Task HandleCommand(HttpContext ctx, string key)
		{
			Command command;
			if (!Commands.TryGetValue(key, out command))
			{
				Console.WriteLine("[server]   '" + key + "' is not implemented");
				ctx.Response.StatusCode = 404;
				return;
			}
			var raw = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(raw);
			var request = new GameRequest { Server = this, Key = key, RawBody = raw.ToArray(), ContentType = ctx.Request.ContentType };
			request.Body = Js.ParseObject(Encoding.UTF8.GetString(request.RawBody));
			string answer;
			lock (Sync)
				answer = Run(command, request, ctx.Request.Query["cid"]);
			await StandIn.WriteJson(ctx, answer);
		}

		string Run(Command command, GameRequest request, string cid)
		{
			long id;
			Account account = null;
			if (long.TryParse(cid, out id))
				Accounts.TryGetValue(id, out account);
			request.Account = account;
			JsonObject result;
			string success = "true";
			try
			{
				if (command.Info.NeedsAccount && account == null)
					throw new GameFailure("ER0031");
				if (account != null)
					account.LastActivity = Now();
				result = command.Run(request) ?? new JsonObject();
			}
			catch (GameFailure failure)
			{
				Console.WriteLine("[server]   '" + request.Key + "' failed: " + failure.ErrorCode);
				success = "false";
				result = new JsonObject { ["errorCode"] = failure.ErrorCode };
			}
			result["serverTs"] = Now().ToString();
			return new JsonObject { ["success"] = success, ["result"] = result }.ToJsonString();
		}

		// ---- data folder: XML tables (<root><group><column>value</column>...</group>...</root>)

		public List<Dictionary<string, string>> TableRows(string name)
		{
			string path = Path.Combine(DataDir, name + ".xml");
			if (!File.Exists(path))
				return new List<Dictionary<string, string>>();
			return XDocument.Load(path).Root.Elements()
				.Select(row => row.Elements().GroupBy(c => c.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value.Trim()))
				.ToList();
		}

		public static int Int(Dictionary<string, string> row, string column)
		{
			string value;
			int result;
			return row.TryGetValue(column, out value) && int.TryParse(value, out result) ? result : 0;
		}

		string[] TableFiles()
		{
			return Directory.Exists(DataDir) ? Directory.GetFiles(DataDir, "*.xml").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		}

		// Changes whenever a table file changes, so the client downloads the zip again; 0 (no download) without tables.
		public int TableCrc()
		{
			var files = TableFiles();
			if (files.Length == 0)
				return 0;
			using (var sha = SHA256.Create())
			{
				foreach (var file in files)
				{
					var name = Encoding.UTF8.GetBytes(Path.GetFileName(file));
					sha.TransformBlock(name, 0, name.Length, null, 0);
					var bytes = File.ReadAllBytes(file);
					sha.TransformBlock(bytes, 0, bytes.Length, null, 0);
				}
				sha.TransformFinalBlock(new byte[0], 0, 0);
				int crc = BitConverter.ToInt32(sha.Hash, 0) & 0x7fffffff;
				return crc == 0 ? 1 : crc;
			}
		}

		public Task HandleTableZip(HttpContext ctx)
		{
			var zipped = new MemoryStream();
			using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
				foreach (var file in TableFiles())
					using (var entry = zip.CreateEntry(Path.GetFileName(file)).Open())
					{
						var bytes = File.ReadAllBytes(file);
						entry.Write(bytes, 0, bytes.Length);
					}
			ctx.Response.ContentType = "application/zip";
			return ctx.Response.Body.WriteAsync(zipped.ToArray(), 0, (int)zipped.Length);
		}

		// ---- asset bundles: listed by name in clientPatchJson, served empty

		public List<string> BundleNames()
		{
			var names = new List<string> { "game_common", "lobby_common", "ingame_common", "table" };
			var themes = TableRows("slot").Select(r => Int(r, "theme_id")).Where(t => t > 0).Distinct().OrderBy(t => t).ToList();
			if (themes.Count == 0)
				themes.Add(1);
			names.AddRange(themes.Select(t => string.Format("ingame_slot{0:00}", t)));
			return names;
		}

		public string PatchJson()
		{
			var data = new JsonArray();
			foreach (var name in BundleNames())
				data.Add(new JsonObject { ["name"] = name + ".unity3d", ["crc"] = "0", ["crc_etc"] = "0", ["crc_dxt"] = "0", ["crc_atitc"] = "0", ["crc_pvrtc"] = "0" });
			return new JsonObject
			{
				["header"] = new JsonObject { ["version"] = 1, ["url"] = StandIn.BaseUrl + "/bundles/[BUNDLENAME].unity3d" },
				["data"] = data,
			}.ToJsonString();
		}

		public Task HandleBundle(HttpContext ctx, string file)
		{
			string name = file.EndsWith(".unity3d") ? file.Substring(0, file.Length - ".unity3d".Length) : file;
			string prefix = GpuPrefixes.FirstOrDefault(p => name.StartsWith(p));
			if (prefix != null)
				name = name.Substring(prefix.Length);
			ctx.Response.StatusCode = BundleNames().Contains(name) ? 200 : 404;
			ctx.Response.ContentType = "application/octet-stream";
			return Task.CompletedTask;
		}
	}

	// Small helpers over System.Text.Json nodes, lenient the way the client's SimpleJSON is.
	public static class Js
	{
		public static JsonObject ParseObject(string text)
		{
			try { return JsonNode.Parse(text) as JsonObject ?? new JsonObject(); }
			catch (JsonException) { return new JsonObject(); }
		}

		public static string Str(JsonNode node)
		{
			if (node == null)
				return null;
			string text;
			if (node is JsonValue && node.AsValue().TryGetValue(out text))
				return text;
			return node.ToJsonString();
		}

		public static long Long(JsonNode node)
		{
			double value;
			return double.TryParse(Str(node), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (long)value : 0;
		}

		public static IEnumerable<string> Strings(JsonNode node)
		{
			var array = node as JsonArray;
			return array == null ? Enumerable.Empty<string>() : array.Select(Str).ToList();
		}

		public static void Merge(JsonObject target, JsonObject source)
		{
			if (source == null)
				return;
			foreach (var pair in source)
				target[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
		}
	}
}
