// Rules of the SDK parts: GalraLin's login-token expiry, persisted sign-in, configuration, and the two JSON conventions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GalraLin;
using GalraLin.Internal;
using GalraLin.SDK;
using Xunit;
using static Tests.SdkServer;

namespace Tests
{
	// GalraLin keeps its configuration in process-wide singletons: these tests run one at a time and put them back.
	[Collection("GalraLin core")]
	public class SdkRulesTests
	{
		static long Now() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds; }

		[Fact]
		public void LoginTokenCountsOnlyBeforeItsExpiry()
		{
			Assert.True(new NZAuthData("p1", "zat", Now() + 60000).IsValid());
			Assert.False(new NZAuthData("p1", "zat", Now() - 1).IsValid());
			Assert.False(new NZAuthData("p1", null, Now() + 60000).IsValid());
		}

		[Fact]
		public void SignInIsKeptInPlayerPrefsUntilRemovedAndAnExpiredTokenIsNotRestored()
		{
			var savedPath = UnityEngine.Application.persistentDataPath;
			var dir = Path.Combine(Path.GetTempPath(), "sdk-rules-" + Guid.NewGuid().ToString("N"));
			try {
				UnityEngine.Application.persistentDataPath = dir;
				NZCore.instance.configuration = new NZConfiguration(new Dictionary<string, object> {
					{ "appId", "app1" }, { "serverZone", "global" }, { "serverType", "beta" } });
				NZEditorSDKConfiguration.instance = new NZEditorSDKConfiguration(new Dictionary<string, object> { { "useCustomDeviceKey", false } });

				Assert.True(NZAccount.CreateDeviceAccount("device-1", "token-1").SaveToPersistentStorage());
				var account = NZAccount.LoadFromPersistentStorage();
				Assert.Equal("device-1", account.userId);
				Assert.Equal(NZAccount.NZIdpCode.Device, account.idpCode);
				Assert.True(File.Exists(Path.Combine(dir, "PlayerPrefs.json")));

				new NZAuthData("p1", "zat-old", Now() - 1).SaveToPersistentStorage();
				Assert.Null(NZAuthData.LoadFromPersistentStorage());
				new NZAuthData("p1", "zat-new", Now() + 60000).SaveToPersistentStorage();
				Assert.Equal("zat-new", NZAuthData.LoadFromPersistentStorage().valrinorAccessToken);

				NZAccount.RemovePersistentStorage();
				Assert.Null(NZAccount.LoadFromPersistentStorage());
			} finally {
				NZCore.instance.configuration = null;
				NZEditorSDKConfiguration.instance = null;
				UnityEngine.Application.persistentDataPath = savedPath;
			}
		}

		[Fact]
		public void ServerUrlsComeFromTheZoneTableUnlessTheSettingsOrAnOverrideGiveThem()
		{
			var saved = NZPlatform.SharedData;
			try {
				const string settings = "{\"configuration\":{\"serverZone\":\"global\",\"serverType\":\"beta\",\"debugLevel\":\"Error\",\"market\":\"Google\"%URL%}}";
				NZPlatform.SharedData = settings.Replace("%URL%", "");
				var fromTable = new NZConfiguration();
				Assert.StartsWith("https://beta-infodesk-us-west-1.", fromTable.infodeskUrl);
				Assert.Equal("google", fromTable.market);

				NZPlatform.SharedData = settings.Replace("%URL%", ",\"infodeskUrl\":\"http://infodesk.test/v2/app\"");
				var local = new NZConfiguration();
				Assert.Equal("http://infodesk.test/v2/app", local.infodeskUrl);
				Assert.StartsWith("wss://beta-session-us-west-1.", local.sessionUrl);

				local.Override(new Dictionary<string, object> { { "sessionUrl", "ws://session.test/session" } });
				Assert.Equal("ws://session.test/session", local.sessionUrl);
			} finally {
				NZPlatform.SharedData = saved;
			}
		}

		[Fact]
		public void FacadeJsonGivesIntsAndTypedArrays()
		{
			var value = Valrinor.Base.NZJson.JsonToObject<Dictionary<string, object>>(
				"{\"status\":200,\"expiry\":5000000000,\"permissions\":[\"a\",\"b\"],\"notices\":[{\"noticeId\":1}],\"none\":[]}");
			Assert.IsType<int>(value["status"]);
			Assert.IsType<long>(value["expiry"]);
			Assert.Equal(new object[] { "a", "b" }, (object[])value["permissions"]);
			Assert.Equal(1, ((Dictionary<string, object>[])value["notices"])[0]["noticeId"]);
			Assert.Empty((object[])value["none"]);
		}

		[Fact]
		public void GalraLinJsonGivesLongsAndLists()
		{
			var value = GalraLin.Common.NZJson.JsonToObject<Dictionary<string, object>>("{\"status\":200,\"promotions\":[{\"seq\":3}]}");
			Assert.Equal(200L, value["status"]);
			Assert.Equal(3L, ((Dictionary<string, object>)((List<object>)value["promotions"])[0])["seq"]);
			Assert.Null(GalraLin.Common.NZJson.JsonToObject<Dictionary<string, object>>("not json"));
		}
	}

	// Rules the facade's calls rest on, run against the stand-in server (or a session that misbehaves on purpose).
	public class SdkSessionRulesTests : IClassFixture<SdkServer>
	{
		readonly SdkServer sdk;
		public SdkSessionRulesTests(SdkServer sdk) { this.sdk = sdk; }

		[Fact]
		public void ARefreshedTokenReplacesTheOldOneAndARefusedRefreshSignsOut()
		{
			sdk.SignIn();
			var core = NZCore.instance;
			var old = core.authData.valrinorAccessToken;
			Assert.True(Wait<NZResult>(cb => core.RefreshZAT(cb)).isSuccess);
			Assert.NotEqual(old, Valrinor.SDK.NZAuth.valrinorAccessToken);

			core.authData.valrinorAccessToken = old;   // the server dropped it at the refresh
			Assert.Equal(401, Wait<NZResult>(cb => core.RefreshZAT(cb)).code);
			Assert.False(Valrinor.SDK.NZAuth.isAuthorized);
			Assert.Null(NZAuthData.LoadFromPersistentStorage());
		}

		[Fact]
		public void AReplyCompletesOnlyTheTransactionOfItsTxNoAndASilentRequestTimesOut()
		{
			sdk.FreshDevice();
			Wait<Valrinor.SDK.NZResult<bool>>(cb => Valrinor.SDK.NZApplication.Start(cb));
			var sdkOptions = NZCore.instance.infodesk["sdk"];
			NZCore.instance.infodesk["sdk"] = new Dictionary<string, object> { { "sessionTimeout", 300L } };   // ms, as the infodesk gives it
			var listener = new HttpListener();
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			_ = Task.Run(() => MisbehavingSession(listener));
			var connection = new NZSessionConnection();
			try {
				Assert.True(Wait<NZResult>(cb => connection.Open("ws://127.0.0.1:" + port + "/", cb)).isSuccess);
				var answers = new List<Dictionary<string, object>>();
				connection.Send(new NZSessionRequest("test://echo", new Dictionary<string, object> { { "n", 7 } }), (result, content) => answers.Add(content));
				Until(() => answers.Count > 0);
				Assert.Equal(7L, answers[0]["n"]);

				var silent = Wait<NZResult>(cb => connection.Send(new NZSessionRequest("test://silent", new Dictionary<string, object>()), (result, content) => cb(result)));
				Assert.Equal((int)GalraLin.SDK.Internal.NZPlatformErrorCode.Timeout, silent.code);
				Assert.Single(answers);
			} finally {
				connection.Close();
				listener.Stop();
				NZCore.instance.infodesk["sdk"] = sdkOptions;
			}
		}

		// Each request is answered first under another txNo, then under its own; "test://silent" gets no answer.
		static async Task MisbehavingSession(HttpListener listener)
		{
			var ws = (await (await listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket;
			var buffer = new byte[4096];
			while (ws.State == WebSocketState.Open) {
				var got = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (got.MessageType == WebSocketMessageType.Close) break;
				var frame = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, got.Count)).AsArray();
				if ((string)frame[0] == "test://silent") continue;
				long txNo = (long)frame[1]["txNo"];
				foreach (var no in new[] { txNo + 1, txNo }) {
					var reply = new JsonArray((string)frame[0], new JsonObject { ["txNo"] = no }, new JsonObject { ["status"] = 200, ["desc"] = "OK", ["content"] = new JsonObject { ["n"] = no == txNo ? frame[2]["n"].DeepClone() : -1 } });
					await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(reply.ToJsonString())), WebSocketMessageType.Text, true, CancellationToken.None);
				}
			}
		}

		[Fact]
		public void TheNativeBrokerBindsArgumentsByParameterNameAndEnumName()
		{
			sdk.SignIn();
			// a key that names no parameter leaves it unset; the name's case does not matter
			Assert.Equal(4000, Raw("Coupon.useCoupon", new Dictionary<string, object> { { "code", Server.Platform.CouponCode } }).code);
			Assert.True(Raw("Coupon.useCoupon", new Dictionary<string, object> { { "COUPONCODE", Server.Platform.CouponCode } }).isSuccess);
			// enum parameters take their value's name
			Assert.True(Raw("Promotion.loadPromotions", new Dictionary<string, object> { { "promotionType", "Hidden" } }).isSuccess);
			Assert.Equal(4000, Raw("Promotion.loadPromotions", new Dictionary<string, object> { { "promotionType", "Ending" } }).code);
			Assert.Equal(Valrinor.SDK.NZResult.NZResultCode.ClientException, Raw("Promotion.loadPromotions", new Dictionary<string, object> { { "promotionType", "Weekly" } }).code);
		}
	}
}
