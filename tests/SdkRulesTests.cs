// Rules of the SDK parts: GalraLin's login-token expiry, persisted sign-in, configuration, and the two JSON conventions.
using System;
using System.Collections.Generic;
using System.IO;
using GalraLin;
using GalraLin.Internal;
using GalraLin.SDK;
using Xunit;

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
}
