// Rules of the game's own classes that its jobs rest on, reached without the server: tables, request bodies,
// encrypted prefs, number and time text, version parsing and which slots are locked.
using System;
using System.IO;
using System.Text;
using Define.InfoRule;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GameRulesTests : IDisposable
	{
		readonly string savedPath = Application.persistentDataPath;
		readonly string dir = Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N"));

		public GameRulesTests()
		{
			EngineHost.Reset();
			Application.persistentDataPath = dir;
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Application.persistentDataPath = savedPath;
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		public class Row { public int id; public string name; public long chips; public float rate; }

		[Fact]
		public void ATableIsReadFromTheDataFolderByIdOrPositionAndMapsOntoFields()
		{
			Directory.CreateDirectory(Path.Combine(dir, "_data/table"));
			File.WriteAllText(Path.Combine(dir, "_data/table/t_rules.xml"), "<root>"
				+ "<group><id>7</id><name>seven</name><chips>9007199254740993</chips><rate>1.5</rate></group>"
				+ "<group><id>8</id><name>eight</name><chips></chips></group>"
				+ "<group><id>7</id><name>second seven</name></group></root>");

			var table = new DBTable();
			Assert.True(table.Load("t_rules"));
			Assert.Equal(3, table.Count);
			Assert.Equal(9007199254740993L, table.Get<long>(7, "chips"));   // the first row with an id wins
			Assert.Equal(0L, table.Get<long>(8, "chips"));                  // an empty cell reads as 0
			Assert.Equal("second seven", table.GetFromIdx<string>(2, "name"));
			Assert.Null(table.Get<string>(9, "name"));
			Assert.False(table.ContainKey(8, "rate"));

			var row = table.Mapping<Row>(7);
			Assert.Equal(("seven", 1.5f), (row.name, row.rate));
			Assert.Null(table.Mapping<Row>(9));
			Assert.Equal(new[] { 7, 8, 7 }, Array.ConvertAll(table.MappingArray<Row>(), r => r.id));

			Assert.False(new DBTable().Load("t_missing"));
		}

		[Fact]
		public void ARequestBodyIsOneJsonObjectWhoseValuesKeepTheirKinds()
		{
			var packet = new NetPacket_Json();
			packet.Add("accessUser", "100001");
			packet.Add("slotId", 6);
			packet.Add("bet", 9007199254740993L);
			packet.Add("auto", true);
			packet.Add("ids", new long[] { 1, 2 });
			packet.Add("postBox", new[] { new Define.PostBox("Inbox", "7") });
			packet.Add("none", null);
			packet.Add("slotId", 7);   // a key added again takes the last value

			const string json = "{\"accessUser\":\"100001\",\"slotId\":7,\"bet\":9007199254740993,\"auto\":true,\"ids\":[1,2],"
				+ "\"postBox\":[{\"msgTitle\":\"Inbox\",\"ItemId\":\"7\"}],\"none\":null}";
			Assert.Equal(json, packet.toString());
			Assert.Equal(json, Encoding.UTF8.GetString(packet.GetNetworkData()));
		}

		[Fact]
		public void EncryptedPrefsRoundTripUnreadableOrMissingValuesGiveTheDefaultAndDeleteAllKeepsOtherPrefs()
		{
			EncryptedPlayerPrefs.SetString("AccessToken", "secret-token");
			EncryptedPlayerPrefs.SetInt("UseDebugConsole", 1);
			EncryptedPlayerPrefs.SetFloat("Volume", 0.25f);
			PlayerPrefs.SetString("NZ_LastIdpCode", "device");

			Assert.Equal("secret-token", EncryptedPlayerPrefs.GetString("AccessToken"));
			Assert.Equal(1, EncryptedPlayerPrefs.GetInt("UseDebugConsole", -1));
			Assert.Equal(0.25f, EncryptedPlayerPrefs.GetFloat("Volume"));
			Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("Missing", -1));
			PlayerPrefs.Save();
			var stored = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"));
			Assert.DoesNotContain("secret-token", stored);
			Assert.DoesNotContain("AccessToken", stored);

			// the first stored key is the first value set; a value that cannot be read gives the default
			PlayerPrefs.SetString(PlayerPrefs.GetString("EPP_Keys").Split(' ')[0], "not base64!");
			Assert.Equal("fallback", EncryptedPlayerPrefs.GetString("AccessToken", "fallback"));

			EncryptedPlayerPrefs.DeleteAllKey();
			Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("UseDebugConsole", -1));
			Assert.Equal("device", PlayerPrefs.GetString("NZ_LastIdpCode"));
		}

		[Fact]
		public void NumbersFromTheServerAndTimeTextFollowTheGamesFormats()
		{
			Assert.Equal(9007199254740993L, "9007199254740993".toLong());
			Assert.Equal(0L, "".toLong());
			Assert.Equal(0L, Util.toLong("12a"));

			Assert.Equal("1d 02:03:04", Util.SecToString_24H(93784));
			Assert.Equal("00:00:00", Util.SecToString_24H(-5));
			Assert.Equal("26:03", Util.SecToString_Hour(93784, Define.Common.TimeDisplayType.AutoHourMin));
			Assert.Equal("03:04", Util.SecToString_Hour(184, Define.Common.TimeDisplayType.AutoHourMin));
			Assert.Equal(new DateTime(2026, 12, 18, 0, 0, 0, DateTimeKind.Utc), Util.TimeStampToDateTime(1797552000));
		}

		[Fact]
		public void VersionsSplitIntoReleaseMajorAndMinorAndATextPartReadsAsZero()
		{
			var versions = new AppVersionManager();
			versions.Init("1.12.3", "2.x.7");

			var app = versions.appVersion;
			Assert.Equal(("1.12.3", 1, 12, 3), (app.version, app.releaseNumber, app.majorNumber, app.minorNumber));
			Assert.Equal((2, 0, 7), (versions.serverVersion.releaseNumber, versions.serverVersion.majorNumber, versions.serverVersion.minorNumber));
		}

		[Fact]
		public void ASlotIsLockedBelowItsLevelThenBelowItsVipTierWhenItIsAVipSlot()
		{
			var slots = new LobbyAllSlotManager();
			var slot = new LobbyAllSlot { id = 6, limitLevel = 5, isVip = true, limitVip = 2 };
			LobbyAllSlotManager.LOCK_REASON reason;
			Assert.False(slots.IsLock(slot, out reason));   // before the game's Main is up nothing is locked

			Main.Attach();
			Main.Inst.gameManager.UserMgr.User = new UserInfo { level = 4, vip = 3 };
			Assert.True(slots.IsLock(slot, out reason));
			Assert.Equal(LobbyAllSlotManager.LOCK_REASON.LEVEL, reason);

			Main.Inst.gameManager.UserMgr.User = new UserInfo { level = 5, vip = 1 };
			Assert.True(slots.IsLock(slot, out reason));
			Assert.Equal(LobbyAllSlotManager.LOCK_REASON.VIP, reason);

			slot.isVip = false;
			Assert.False(slots.IsLock(slot, out reason));
		}
	}
}
