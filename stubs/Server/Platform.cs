/*
 * Stand-in for the platform servers that GalraLin (003) talks to, which can't be had. Paths it serves, for the
 * three URLs of GalraLin's configuration (NZConfiguration keys infodeskUrl, openApiUrl, sessionUrl):
 *   infodeskUrl = http://127.0.0.1:<port>/infodesk  HTTP GET; NZCore appends "?appId=&appVer=&sdkVer=&os=&market=&lang=&deviceId="
 *                 answer {"status":200,"desc":"OK","content":{infodesk}}
 *   openApiUrl  = http://127.0.0.1:<port>/openapi   NZDeviceAuth POSTs openApiUrl + "/createValrinorDevice3Token"
 *                 (body {appVer,sdkVer,os,market,deviceId,serialNo}) answer {"accessToken":"..."}
 *   sessionUrl  = ws://127.0.0.1:<port>/session     WebSocket, text frames ["<uri>",{"txNo":n},{body}] answered with
 *                 ["<uri>",{"txNo":n},{"status":200,"desc":"OK","content":{...}}] for every URI in the table below.
 * The infodesk appOption.gameServerAddr is this server's own game part (http://127.0.0.1:<port>, GameServer.cs).
 * useGameFramework must stay false: gameServerAddr is the game's HTTP address, not a game-server WebSocket.
 * Plain in-memory state: players by IDP id, device tokens, ZATs, message boxes, used coupons, applied promotions,
 * leaderboard scores. A message put in a box is also pushed (push://v2/online/onMessage) to that player's open sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Server
{
	public sealed class Platform
	{
		public const string InfodeskPath = "/infodesk";
		public const string OpenApiPath = "/openapi";
		public const string SessionPath = "/session";
		// the one coupon code that works (once per player); any other code is refused
		public const string CouponCode = "STANDIN-COUPON";
		const long ZatLifetimeMs = 24L * 3600 * 1000;

		sealed class Player
		{
			public string PlayerId, IdpCode, IdpId;
			public JsonObject CustomProperty = new JsonObject(), Agreement = new JsonObject(), RankProperty = new JsonObject();
			public HashSet<string> UsedCoupons = new HashSet<string>();
			public HashSet<long> AppliedPromotions = new HashSet<long>();
			public List<JsonObject> Messages = new List<JsonObject>();
		}

		struct Reply
		{
			public int Status;
			public string Desc;
			public JsonObject Content;
		}

		readonly StandIn standIn;
		readonly object sync = new object();
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> playersByIdp = new Dictionary<string, Player>();
		readonly Dictionary<string, string> deviceTokens = new Dictionary<string, string>();
		readonly Dictionary<string, KeyValuePair<string, long>> zats = new Dictionary<string, KeyValuePair<string, long>>();
		readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		readonly Dictionary<string, Func<JsonObject, Reply>> handlers;
		// open sessions by the player signed in on them
		readonly Dictionary<WebSocket, string> sessions = new Dictionary<WebSocket, string>();
		readonly Dictionary<WebSocket, SemaphoreSlim> sending = new Dictionary<WebSocket, SemaphoreSlim>();
		// the app's promotions: seq 1 a starting popup (applied on click, reward by message), seq 2 the ending popup
		static readonly JsonObject StartingPromotion = Promotion(1, "Welcome bonus", "CLICK"), EndingPromotion = Promotion(2, "See you soon", "NONE");
		long nextPlayerId = 100001, nextMessageId = 1;

		public Platform(StandIn standIn)
		{
			this.standIn = standIn;
			Func<JsonObject, Reply> accept = b => Ok(null);
			handlers = new Dictionary<string, Func<JsonObject, Reply>>
			{
				["infodesk://v2/getAppClient"] = b => Ok(Infodesk(Js.Str(b["appVer"]))),
				["infodesk://v2/registerWhitelist"] = accept,
				["auth://v2/auth/loginValrinorDevice3"] = LoginDevice,
				["auth://v2/auth/loginFacebook"] = b => LoginIdp("facebook", b),
				["auth://v2/auth/loginOculus"] = b => LoginIdp("oculus", b),
				["auth://v2/auth/loginAppleGameCenter"] = b => LoginIdp("appleGameCenter", b),
				["auth://v2/auth/loginGSP"] = b => LoginIdp("gsp", b),
				["auth://v2/auth/loginSteam"] = b => LoginIdp("steam", b),
				["auth://v2/auth/connectFacebook"] = b => Connect("facebook", b),
				["auth://v2/zat/login"] = LoginZat,
				["auth://v2/zat/refreshToken"] = RefreshZat,
				["auth://v2/zat/logout"] = Logout,
				["profile://v2/player/getLocal"] = GetLocal,
				["profile://v2/player/getList"] = GetList,
				["profile://v2/player/getListWithIdpId"] = GetListWithIdpId,
				["profile://v2/player/update"] = UpdateProfile,
				["profile://v2/player/setAgreement"] = SetAgreement,
				["presence://v2/player/heartbeat"] = accept,
				["coupon://v2/coupon/useForApp"] = UseCoupon,
				["delivery://v2/message/getMessages"] = GetMessages,
				["delivery://v2/message/getUnreadMessageCount"] = GetUnreadCount,
				["delivery://v2/message/markAsRead"] = b => SetMessageState(b, "Read"),
				["delivery://v2/message/deleteMessages"] = b => SetMessageState(b, "Deleted"),
				["promotion://v2/getStartingPopupPromotions"] = b => Ok(new JsonObject { ["promotions"] = new JsonArray(StartingPromotion.DeepClone()) }),
				["promotion://v2/getHiddenPromotions"] = b => Ok(new JsonObject { ["promotions"] = new JsonArray() }),
				["promotion://v2/getEndingPopupPromotion"] = b => Ok(new JsonObject { ["promotion"] = EndingPromotion.DeepClone() }),
				["promotion://v2/applyPromotion"] = ApplyPromotion,
				["log://v2/writePlayerLogForApp"] = accept,
				["log://v3/app/writeEventLog"] = accept,
				["log://v3/app/writeActionLog"] = accept,
				["log://v3/app/writeNetworkLog"] = accept,
				["log://v3/app/writeRoundLog"] = accept,
				["log://v3/app/writeItemLog"] = accept,
				["log://v3/app/writeResourceLog"] = accept,
				["leaderboard://v3/leaderboard/reportScore"] = ReportScore,
				["leaderboard://v3/leaderboard/setPlayer"] = SetRankPlayer,
				["leaderboard://v3/leaderboard/getRank"] = GetRank,
				["leaderboard://v3/leaderboard/getRankedScores"] = GetRankedScores,
			};
		}

		static long NowMs() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		static Reply Ok(JsonObject content) { return new Reply { Status = 200, Desc = "OK", Content = content ?? new JsonObject() }; }
		static Reply Fail(int status, string desc) { return new Reply { Status = status, Desc = desc }; }

		JsonObject Infodesk(string appVer)
		{
			string baseUrl = standIn.BaseUrl;
			return new JsonObject
			{
				["appVerStatus"] = "noNeedToUpdate",
				["verRecent"] = string.IsNullOrEmpty(appVer) ? "1.0.0" : appVer,
				["svcStatus"] = "open",
				["marketUrl"] = "",
				["notices"] = new JsonArray(new JsonObject { ["noticeId"] = "1", ["msg"] = "Welcome to the stand-in server", ["link"] = "", ["displayRule"] = "Once", ["actionOnClose"] = "None" }),
				["appOption"] = new JsonObject
				{
					["gameServerAddr"] = baseUrl,
					["cdnAddr1"] = baseUrl + "/bundles",
					["supportUrl"] = baseUrl + "/support",
					["facebookShareImage"] = baseUrl + "/share.png",
					["useSecondAlbumEngineModel"] = "",
					["termsOfServiceUrl"] = baseUrl + "/terms",
					["termsOfServiceVer"] = "1",
				},
				["sdk"] = new JsonObject { ["sessionTimeout"] = 10000, ["heartbeatInterval"] = 120000 },
			};
		}

		// ---- HTTP parts

		public Task HandleInfodesk(HttpContext ctx)
		{
			var answer = new JsonObject { ["status"] = 200, ["desc"] = "OK", ["content"] = Infodesk(ctx.Request.Query["appVer"]) };
			return StandIn.WriteJson(ctx, answer.ToJsonString());
		}

		public async Task HandleDeviceToken(HttpContext ctx)
		{
			string text = await StandIn.ReadBody(ctx);
			string deviceId = Js.Str(Js.ParseObject(text)["deviceId"]);
			if (deviceId == null)   // a form-encoded body
				deviceId = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(text)["deviceId"];
			if (ctx.Request.Method != "POST" || string.IsNullOrEmpty(deviceId))
			{
				ctx.Response.StatusCode = 400;
				await StandIn.WriteJson(ctx, "{\"error\":\"deviceId is required\"}");
				return;
			}
			string token = "dt-" + Guid.NewGuid().ToString("N");
			lock (sync)
				deviceTokens[token] = deviceId;
			await StandIn.WriteJson(ctx, new JsonObject { ["accessToken"] = token }.ToJsonString());
		}

		// ---- session WebSocket

		public async Task HandleSession(HttpContext ctx)
		{
			if (!ctx.WebSockets.IsWebSocketRequest)
			{
				ctx.Response.StatusCode = 400;
				return;
			}
			Console.WriteLine("[server] session opened");
			using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
			// a stopping server ends its open sessions at once
			var stopping = ctx.RequestServices.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
			var gate = new SemaphoreSlim(1, 1);
			lock (sync)
				sending[ws] = gate;
			var buffer = new byte[16384];
			var message = new List<byte>();
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					var received = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), stopping);
					if (received.MessageType == WebSocketMessageType.Close)
					{
						await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						break;
					}
					message.AddRange(new ArraySegment<byte>(buffer, 0, received.Count));
					if (!received.EndOfMessage)
						continue;
					string reply = HandleFrame(Encoding.UTF8.GetString(message.ToArray()), ws);
					message.Clear();
					if (reply != null)
						await Send(ws, gate, reply);
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is System.IO.IOException)
			{
			}
			lock (sync)
			{
				sessions.Remove(ws);
				sending.Remove(ws);
			}
			Console.WriteLine("[server] session closed");
		}

		static async Task Send(WebSocket ws, SemaphoreSlim gate, string text)
		{
			await gate.WaitAsync();
			try { await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None); }
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException) { }
			finally { gate.Release(); }
		}

		// Sends a push frame to every open session of the player (called under the lock).
		void Push(Player p, JsonObject body)
		{
			string frame = new JsonArray("push://v2/online/onMessage", new JsonObject(), body).ToJsonString();
			foreach (var session in sessions.Where(x => x.Value == p.PlayerId).Select(x => x.Key).ToList())
				_ = Send(session, sending[session], frame);
		}

		// One frame [uri, header, body] in, the answer frame out (null when the frame is not a request).
		internal string HandleFrame(string text, WebSocket ws = null)
		{
			JsonArray frame;
			try { frame = JsonNode.Parse(text) as JsonArray; }
			catch (System.Text.Json.JsonException) { frame = null; }
			if (frame == null || frame.Count < 3)
			{
				Console.WriteLine("[server] WS ignored: " + text);
				return null;
			}
			string uri = Js.Str(frame[0]);
			var header = frame[1] as JsonObject ?? new JsonObject();
			var body = frame[2] as JsonObject ?? new JsonObject();
			Console.WriteLine("[server] WS " + uri);

			Reply reply;
			Func<JsonObject, Reply> handler;
			if (!handlers.TryGetValue(uri, out handler))
				reply = Fail(404, "unknown uri " + uri);
			else
				lock (sync)
				{
					reply = handler(body);
					// a sign-in on this session: pushes for that player come here
					var signedIn = reply.Status == 200 && reply.Content != null ? reply.Content["player"] as JsonObject : null;
					if (ws != null && signedIn != null && uri.StartsWith("auth://"))
						sessions[ws] = Js.Str(signedIn["playerId"]);
				}

			var answerBody = new JsonObject { ["status"] = reply.Status, ["desc"] = reply.Desc };
			if (reply.Content != null)
				answerBody["content"] = reply.Content;
			var answerHeader = new JsonObject();
			if (header["txNo"] != null)
				answerHeader["txNo"] = header["txNo"].DeepClone();
			return new JsonArray(uri, answerHeader, answerBody).ToJsonString();
		}

		// ---- auth

		Reply LoginDevice(JsonObject b)
		{
			string deviceId = Js.Str(b["deviceId"]), token = Js.Str(b["accessToken"]);
			string tokenDevice;
			if (string.IsNullOrEmpty(token) || !deviceTokens.TryGetValue(token, out tokenDevice) || tokenDevice != deviceId)
				return Fail(401, "invalid device token");
			return LoginAnswer(FindOrCreate("device", deviceId));
		}

		// Facebook and the other sign-in services are stand-ins that always sign in, so their token is not checked.
		Reply LoginIdp(string idpCode, JsonObject b)
		{
			string idpId = Js.Str(b["idpId"]);
			if (string.IsNullOrEmpty(idpId) || string.IsNullOrEmpty(Js.Str(b["accessToken"])))
				return Fail(400, "idpId and accessToken are required");
			return LoginAnswer(FindOrCreate(idpCode, idpId));
		}

		// Links a sign-in service's user to the signed-in player, which from then on signs in as that user (its guest
		// device is let go); a user who has a player of its own is refused with 406.
		Reply Connect(string idpCode, JsonObject b)
		{
			Player player = PlayerOfZat(b), owner;
			string idpId = Js.Str(b["idpId"]);
			if (player == null)
				return Fail(401, "invalid or expired zat");
			if (string.IsNullOrEmpty(idpId) || string.IsNullOrEmpty(Js.Str(b["accessToken"])))
				return Fail(400, "idpId and accessToken are required");
			if (playersByIdp.TryGetValue(idpCode + ":" + idpId, out owner) && owner != player)
				return Fail(406, "idp account already used by another player");
			playersByIdp.Remove(player.IdpCode + ":" + player.IdpId);
			player.IdpCode = idpCode;
			player.IdpId = idpId;
			playersByIdp[idpCode + ":" + idpId] = player;
			return Ok(null);
		}

		Reply LoginZat(JsonObject b)
		{
			Player player = PlayerOfZat(b);
			if (player == null)
				return Fail(401, "invalid or expired zat");
			return LoginAnswer(player);
		}

		Reply RefreshZat(JsonObject b)
		{
			Player player = PlayerOfZat(b);
			if (player == null)
				return Fail(401, "invalid or expired zat");
			zats.Remove(Js.Str(b["zat"]));
			var answer = LoginAnswer(player);
			answer.Content.Remove("player");
			return answer;
		}

		Reply Logout(JsonObject b)
		{
			if (PlayerOfZat(b) == null)
				return Fail(401, "invalid or expired zat");
			zats.Remove(Js.Str(b["zat"]));
			return Ok(null);
		}

		Player PlayerOfZat(JsonObject b)
		{
			string zat = Js.Str(b["zat"]) ?? "";
			KeyValuePair<string, long> entry;
			if (!zats.TryGetValue(zat, out entry) || entry.Key != Js.Str(b["playerId"]) || entry.Value <= NowMs())
				return null;
			return players[entry.Key];
		}

		Player FindOrCreate(string idpCode, string idpId)
		{
			Player player;
			if (!playersByIdp.TryGetValue(idpCode + ":" + idpId, out player))
			{
				player = new Player { PlayerId = (nextPlayerId++).ToString(), IdpCode = idpCode, IdpId = idpId };
				players[player.PlayerId] = player;
				playersByIdp[idpCode + ":" + idpId] = player;
			}
			return player;
		}

		Reply LoginAnswer(Player player)
		{
			string zat = "zat-" + Guid.NewGuid().ToString("N");
			long expiry = NowMs() + ZatLifetimeMs;
			zats[zat] = new KeyValuePair<string, long>(player.PlayerId, expiry);
			return Ok(new JsonObject
			{
				["player"] = new JsonObject { ["playerId"] = player.PlayerId, ["idpId"] = player.IdpId, ["idpCode"] = player.IdpCode },
				["zat"] = zat,
				["zatExpiryTime"] = expiry,
			});
		}

		// ---- profile

		JsonObject PlayerJson(Player p, bool withIdp)
		{
			var json = new JsonObject { ["playerId"] = p.PlayerId, ["customProperty"] = p.CustomProperty.DeepClone() };
			if (withIdp)
				json["idpId"] = p.IdpId;
			return json;
		}

		Player PlayerOf(JsonObject b, string key)
		{
			Player player;
			players.TryGetValue(Js.Str(b[key]) ?? "", out player);
			return player;
		}

		Reply GetLocal(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			if (p == null)
				return Fail(404, "no such player");
			var json = PlayerJson(p, false);
			json["pushOption"] = new JsonObject();
			json["secureProperty"] = new JsonObject();
			json["agreement"] = p.Agreement.DeepClone();
			return Ok(new JsonObject { ["player"] = json });
		}

		Reply GetList(JsonObject b)
		{
			var list = new JsonArray();
			foreach (var id in Js.Strings(b["playerIds"]))
			{
				Player p;
				if (players.TryGetValue(id, out p))
					list.Add(PlayerJson(p, false));
			}
			return Ok(new JsonObject { ["players"] = list });
		}

		Reply GetListWithIdpId(JsonObject b)
		{
			string idpCode = Js.Str(b["idpCode"]) ?? "";
			var list = new JsonArray();
			foreach (var idpId in Js.Strings(b["idpIds"]))
			{
				Player p = players.Values.FirstOrDefault(x => x.IdpId == idpId && string.Equals(x.IdpCode, idpCode, StringComparison.OrdinalIgnoreCase));
				if (p != null)
					list.Add(PlayerJson(p, true));
			}
			return Ok(new JsonObject { ["players"] = list });
		}

		Reply UpdateProfile(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			if (p == null)
				return Fail(404, "no such player");
			Js.Merge(p.CustomProperty, b["customProperty"] as JsonObject);
			return Ok(null);
		}

		Reply SetAgreement(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			if (p == null)
				return Fail(404, "no such player");
			Js.Merge(p.Agreement, b["agreement"] as JsonObject);
			return Ok(null);
		}

		// ---- coupons and the message box

		Reply UseCoupon(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			string code = Js.Str(b["couponCode"]) ?? "";
			if (p == null)
				return Fail(404, "no such player");
			if (code != CouponCode)
				return Fail(403, "invalid coupon");
			if (!p.UsedCoupons.Add(code))
				return Fail(460, "coupon already used");
			AddMessage(p, "Coupon " + code, "Coupon reward", "1", 1);
			return Ok(null);
		}

		void AddMessage(Player p, string title, string body, string itemId, int quantity)
		{
			long now = NowMs();
			p.Messages.Add(new JsonObject
			{
				["messageId"] = (nextMessageId++).ToString(),
				["messageBoxId"] = "Inbox",
				["title"] = title,
				["body"] = body,
				["state"] = "Unread",
				["senderId"] = "system",
				["items"] = new JsonArray(new JsonObject { ["itemId"] = itemId, ["itemCode"] = "item_" + itemId, ["quantity"] = quantity, ["expiredTime"] = 0, ["validityTime"] = 0, ["state"] = "Valid" }),
				["confirmedTime"] = 0,
				["expiredTime"] = now + 30L * 24 * 3600 * 1000,
				["resourceMap"] = new JsonObject(),
			});
			Push(p, new JsonObject { ["messageId"] = (nextMessageId - 1).ToString(), ["messageBoxId"] = "Inbox", ["title"] = title });
		}

		static string StateOf(JsonObject m)
		{
			string state = Js.Str(m["state"]);
			if (state != "Deleted" && Js.Long(m["expiredTime"]) <= NowMs())
				return "Expired";
			return state;
		}

		IEnumerable<JsonObject> Box(Player p, JsonObject b)
		{
			string boxId = Js.Str(b["messageBoxId"]);
			return p.Messages.Where(m => string.IsNullOrEmpty(boxId) || Js.Str(m["messageBoxId"]) == boxId);
		}

		Reply GetMessages(JsonObject b)
		{
			Player p = PlayerOf(b, "receiverId");
			if (p == null)
				return Fail(404, "no such player");
			var states = new HashSet<string>(Js.Strings(b["states"]), StringComparer.OrdinalIgnoreCase);
			long pageKey = Js.Long(b["nextPageKey"]);
			int count = (int)Js.Long(b["count"]);
			var matching = Box(p, b).Where(m => states.Count == 0 || states.Contains(StateOf(m))).OrderByDescending(m => Js.Long(m["messageId"])).ToList();
			var page = matching.Where(m => Js.Long(m["messageId"]) < pageKey).Take(count).ToList();
			var list = new JsonArray();
			foreach (var m in page)
			{
				var copy = (JsonObject)m.DeepClone();
				copy["state"] = StateOf(m);
				list.Add(copy);
			}
			long next = page.Count > 0 && matching.Any(m => Js.Long(m["messageId"]) < Js.Long(page[page.Count - 1]["messageId"])) ? Js.Long(page[page.Count - 1]["messageId"]) : -1;
			return Ok(new JsonObject { ["messages"] = list, ["nextPageKey"] = next, ["maxCount"] = 100, ["totalCount"] = matching.Count });
		}

		Reply GetUnreadCount(JsonObject b)
		{
			Player p = PlayerOf(b, "receiverId");
			if (p == null)
				return Fail(404, "no such player");
			return Ok(new JsonObject { ["count"] = Box(p, b).Count(m => StateOf(m) == "Unread") });
		}

		Reply SetMessageState(JsonObject b, string state)
		{
			Player p = PlayerOf(b, "receiverId");
			if (p == null)
				return Fail(404, "no such player");
			var ids = new HashSet<string>(Js.Strings(b["messageIds"]));
			foreach (var m in p.Messages.Where(m => ids.Contains(Js.Str(m["messageId"]))))
			{
				m["state"] = state;
				if (state == "Read")
					m["confirmedTime"] = NowMs();
			}
			return Ok(null);
		}

		// ---- promotions

		static JsonObject Promotion(long seq, string name, string applyType)
		{
			return new JsonObject
			{
				["seq"] = seq, ["name"] = name, ["beginTime"] = 0, ["endTime"] = 4102444800000, ["linkUrl"] = "", ["applyType"] = applyType,
				["horizontalImageUrl"] = "", ["verticalImageUrl"] = "",   // no image: the popup shows the promotion without one
			};
		}

		Reply ApplyPromotion(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			long seq = Js.Long(b["seq"]);
			if (p == null)
				return Fail(404, "no such player");
			if (seq != Js.Long(StartingPromotion["seq"]))
				return Fail(404, "no such promotion");
			if (p.AppliedPromotions.Add(seq))
				AddMessage(p, Js.Str(StartingPromotion["name"]), "Promotion reward", "1", 1);
			return Ok(null);
		}

		// ---- leaderboards (one season, best score kept)

		Dictionary<string, long> Board(JsonObject b)
		{
			string id = Js.Str(b["leaderboardId"]) ?? "";
			Dictionary<string, long> board;
			if (!boards.TryGetValue(id, out board))
				boards[id] = board = new Dictionary<string, long>();
			return board;
		}

		List<KeyValuePair<string, long>> Ranked(Dictionary<string, long> board)
		{
			return board.OrderByDescending(x => x.Value).ThenBy(x => x.Key, StringComparer.Ordinal).ToList();
		}

		JsonObject RankJson(int rank, KeyValuePair<string, long> entry)
		{
			Player p;
			players.TryGetValue(entry.Key, out p);
			return new JsonObject
			{
				["rank"] = rank,
				["score"] = entry.Value,
				["player"] = new JsonObject { ["playerId"] = entry.Key, ["customProperty"] = p == null ? new JsonObject() : p.RankProperty.DeepClone() },
			};
		}

		Reply ReportScore(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			if (p == null)
				return Fail(404, "no such player");
			var board = Board(b);
			long score = Js.Long(b["score"]), best;
			if (!board.TryGetValue(p.PlayerId, out best) || score > best)
				board[p.PlayerId] = score;
			return Ok(null);
		}

		Reply SetRankPlayer(JsonObject b)
		{
			Player p = PlayerOf(b, "playerId");
			if (p == null)
				return Fail(404, "no such player");
			Js.Merge(p.RankProperty, b["customProperty"] as JsonObject);
			return Ok(null);
		}

		Reply GetRank(JsonObject b)
		{
			var ranked = Ranked(Board(b));
			string playerId = Js.Str(b["key"]) ?? Js.Str(b["playerId"]);
			int index = ranked.FindIndex(x => x.Key == playerId);
			// a player with no score gets no rank and score (the SDK then reads -1)
			JsonObject content = index < 0 ? new JsonObject { ["player"] = new JsonObject { ["playerId"] = playerId, ["customProperty"] = new JsonObject() } } : RankJson(index + 1, ranked[index]);
			content["seasonInfo"] = new JsonObject { ["seq"] = 1 };
			content["leaderboardSize"] = ranked.Count;
			return Ok(content);
		}

		Reply GetRankedScores(JsonObject b)
		{
			var ranked = Ranked(Board(b));
			int from = Math.Max(1, (int)Js.Long(b["fromRank"])), to = Math.Min(ranked.Count, (int)Js.Long(b["toRank"]));
			var scores = new JsonArray();
			for (int rank = from; rank <= to; rank++)
				scores.Add(RankJson(rank, ranked[rank - 1]));
			return Ok(new JsonObject { ["seasonInfo"] = new JsonObject { ["seq"] = 1 }, ["leaderboardSize"] = ranked.Count, ["scores"] = scores });
		}
	}
}
