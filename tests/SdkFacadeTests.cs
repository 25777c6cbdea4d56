// The SDK facade's public calls as the game makes them, through the Native broker into GalraLin/LorraVio,
// against the stand-in platform server.
using System;
using System.Collections.Generic;
using System.Linq;
using Valrinor.SDK;
using Xunit;
using static Tests.SdkServer;

namespace Tests
{
	public class SdkFacadeTests : IClassFixture<SdkServer>
	{
		readonly SdkServer sdk;
		public SdkFacadeTests(SdkServer sdk) { this.sdk = sdk; }

		[Fact]
		public void StartReadsTheInfodeskAndDeviceLoginSignsInUntilLogout()
		{
			sdk.FreshDevice();
			var started = Wait<NZResult<bool>>(cb => NZApplication.Start(cb));
			Assert.True(started.isSuccess);
			Assert.False(started.content);
			Assert.False(NZAuth.isAuthorized);
			Assert.Equal(sdk.Server.BaseUrl, NZInfodesk.currentInfodesk.appOption.Get("gameServerAddr"));

			Assert.True(Wait<NZResult>(cb => NZAuth.Login(NZIdpAccount.NZIdpCode.Device, cb)).isSuccess);
			Assert.True(NZAuth.isAuthorized);
			Assert.Equal(NZIdpAccount.NZIdpCode.Device, NZAuth.idpAccount.idpCode);
			Assert.False(string.IsNullOrEmpty(NZLocalPlayer.currentPlayer.playerId));

			Assert.True(Wait<NZResult>(cb => NZAuth.Logout(cb)).isSuccess);
			Assert.False(NZAuth.isAuthorized);
		}

		[Fact]
		public void ARestartSignsInAgainAndPauseResumeKeepTheSession()
		{
			sdk.SignIn();
			Assert.Equal("1.0.0", NZApplication.sdkVersion);
			Assert.Equal("slotgame", NZApplication.configuration.appId);
			var restarted = Wait<NZResult<bool>>(cb => NZApplication.Start(cb));
			Assert.True(restarted.isSuccess && restarted.content);

			Assert.True(Wait<NZResult>(cb => NZApplication.Pause(cb)).isSuccess);
			var pause = System.Threading.Tasks.Task.Run(() => NZApplication.Pause());   // the blocking form, off the main thread
			Until(() => pause.IsCompleted);
			Assert.True(pause.Result.isSuccess);
			Assert.True(Wait<NZResult>(cb => NZApplication.Resume(cb)).isSuccess);
			Assert.True(NZAuth.isAuthorized);
		}

		[Fact]
		public void AResumeThatCannotReachTheSessionServerAnswersAFailure()
		{
			sdk.SignIn();
			Assert.True(Wait<NZResult>(cb => NZApplication.Pause(cb)).isSuccess);
			GalraLin.Internal.NZCore.instance.configuration.Override(new Dictionary<string, object> { { "sessionUrl", "ws://127.0.0.1:1/session" } });
			Assert.False(Wait<NZResult>(cb => NZApplication.Resume(cb)).isSuccess);
		}

		[Fact]
		public void AnIdpTokenAuthorizesAndUnauthorizeOrUnregisterSignsOut()
		{
			sdk.FreshDevice();
			Wait<NZResult<bool>>(cb => NZApplication.Start(cb));
			var facebook = NZIdpAccount.CreateFacebookAccount("fb-" + Guid.NewGuid().ToString("N"), "fb-token");
			Assert.True(Wait<NZResult>(cb => NZAuth.Authorize(facebook, cb)).isSuccess);
			Assert.Equal(NZIdpAccount.NZIdpCode.Facebook, NZAuth.idpAccount.idpCode);
			Assert.StartsWith("zat-", NZAuth.valrinorAccessToken);
#pragma warning disable 618
			Assert.Equal(NZAuth.valrinorAccessToken, NZAuth.accessToken);
#pragma warning restore 618

			Assert.True(Wait<NZResult>(cb => NZAuth.Unauthorize(cb)).isSuccess);
			Assert.False(NZAuth.isAuthorized);
			Assert.True(Wait<NZResult>(cb => NZAuth.Authorize(facebook, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZAuth.Unregister(cb)).isSuccess);
			Assert.Null(NZAuth.idpAccount);
		}

		[Fact]
		public void TheInfodeskGivesStatusNoticesAndTakesAWhitelistEntry()
		{
			sdk.SignIn();
			var infodesk = NZInfodesk.currentInfodesk;
			Assert.Equal(NZInfodesk.NZInfodeskAppUpdateStatus.Latest, infodesk.appUpdateStatus);
			Assert.Equal(NZInfodesk.NZInfodeskAppServiceStatus.Open, infodesk.appServiceStatus);
			Assert.Equal("1.0.0", infodesk.appLatestVersion);
			Assert.Equal(NZInfodesk.NZInfodeskNotice.NZDisplayRule.Once, infodesk.notices.Single().displayRule);
			Assert.True(Wait<NZResult>(cb => NZInfodesk.RegisterWhitelist("test phone", cb)).isSuccess);
		}

		[Fact]
		public void ACouponWorksOnceAndTheCouponPopupAnswersThePlayersChoice()
		{
			sdk.SignIn();
			Assert.True(Wait<NZResult>(cb => NZCoupon.UseCoupon(Server.Platform.CouponCode, cb)).isSuccess);
			Assert.Equal(NZCoupon.NZCouponResultCode.CouponUsed, Wait<NZResult>(cb => NZCoupon.UseCoupon(Server.Platform.CouponCode, cb)).code);
			Assert.Equal(NZCoupon.NZCouponResultCode.CouponInvalid, Wait<NZResult>(cb => NZCoupon.UseCoupon("NO-SUCH-CODE", cb)).code);

			// the popup waits for the player; its Cancel button answers through the popup's callback
			var cancelled = Wait<NZResult>(cb => { NZCoupon.ShowCouponPopup(cb); Press("CouponUI", false); });
			Assert.Equal(9001, cancelled.code);
		}

		[Fact]
		public void TheMessageBoxLoadsCountsMarksAndDeletes()
		{
			sdk.SignIn();
			Wait<NZResult>(cb => NZCoupon.UseCoupon(Server.Platform.CouponCode, cb));
			var loaded = Wait<NZResult<NZMessage.NZMessageResponse>>(cb => NZMessage.LoadMessages("Inbox", NZMessage.NZMessageState.All, NZMessage.PageKeyInit, 10, cb));
			var message = loaded.content.messages.Single();
			Assert.Equal("Coupon " + Server.Platform.CouponCode, message.title);
			Assert.Single(message.items);

			// the facade has no call for these: the same broker takes their URIs
			Assert.Equal(1, Raw("Message.loadUnreadMessageCount", new Dictionary<string, object> { { "messageBoxId", "Inbox" } }).content["messageCount"]);
			var messages = new Dictionary<string, object> { { "messages", new List<object> { message.AsDictionary() } } };
			Assert.True(Raw("Message.markAsReadMessages", messages).isSuccess);
			Assert.Equal(0, Raw("Message.loadUnreadMessageCount", new Dictionary<string, object> { { "messageBoxId", "Inbox" } }).content["messageCount"]);
			Assert.True(Raw("Message.deleteMessages", messages).isSuccess);
			Assert.Empty(Wait<NZResult<NZMessage.NZMessageResponse>>(cb => NZMessage.LoadMessages("Inbox", NZMessage.NZMessageState.Read, NZMessage.PageKeyInit, 10, cb)).content.messages);
		}

		[Fact]
		public void PromotionsLoadAndApplyAndTheirPopupsCloseOnThePlayersAnswer()
		{
			sdk.SignIn();
			var starting = Wait<NZResult<List<NZPromotion>>>(cb => NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.STARTING, cb));
			var promotion = starting.content.Single();
			Assert.Equal(NZPromotion.NZPromotionApplyType.Click, promotion.applyType);
			// a refused load (ending promotions come through LoadEndingPromotion) answers with its own code
			Assert.Equal(4000, Wait<NZResult<List<NZPromotion>>>(cb => NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.Ending, cb)).code);
			Assert.Equal(2, Wait<NZResult<NZPromotion>>(cb => NZPromotion.LoadEndingPromotion(cb)).content.sequence);
			Assert.True(Wait<NZResult>(cb => promotion.Apply(cb)).isSuccess);

			var shown = Wait<NZResult<string>>(cb => { NZPromotionUI.ShowStartingPromotionPopups(cb); Press("StartingPromotionsUI"); });
			Assert.True(shown.isSuccess);
			Assert.True(Wait<NZResult<string>>(cb => { NZPromotionUI.ShowEndingPromotionPopups(cb); Press("EndingPromotionsUI"); }).isSuccess);
		}

		[Fact]
		public void PushSettingsAreKeptPerOption()
		{
			sdk.SignIn();
			Assert.True(Wait<NZResult>(cb => NZPush.EnablePush(NZPush.PushOptionPlayer, true, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZPush.EnablePush(NZPush.PushOptionNight, false, cb)).isSuccess);
			Assert.True(NZPush.IsEnablePush(NZPush.PushOptionPlayer));
			Assert.False(NZPush.IsEnablePush(NZPush.PushOptionNight));
		}

		[Fact]
		public void TheLeaderboardRanksReportedScoresWithTheirProperties()
		{
			sdk.SignIn();
			Assert.True(Wait<NZResult>(cb => NZLeaderboard.ReportScore("weekly", 500, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLeaderboard.SaveRankingProperty("nick", "Ann", cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLeaderboard.SaveRankingProperties(new Dictionary<string, string> { { "level", "7" } }, cb)).isSuccess);

			var mine = Wait<NZResult<NZLeaderboard.NZMyRankingResponse>>(cb => NZLeaderboard.LoadMyRanking("weekly", cb)).content;
			Assert.Equal(500, mine.rankingInfo.score);
			Assert.Equal("Ann", mine.rankingInfo.rankingProperties["nick"]);
			var top = Wait<NZResult<NZLeaderboard.NZRankingResponse>>(cb => NZLeaderboard.LoadRankings("weekly", 1, 10, cb)).content;
			Assert.Equal(mine.totalPlayerCount, top.rankingInfos.Count);
			Assert.Equal("7", top.rankingInfos.Single(x => x.playerId == NZLocalPlayer.currentPlayer.playerId).rankingProperties["level"]);
		}

		[Fact]
		public void SessionRequestsAnswerAndOnlinePushesReachTheListener()
		{
			sdk.SignIn();
			var pushed = new List<Dictionary<string, object>>();
			NZSession.RegisterOnlinePushListener(pushed.Add);
			var me = NZLocalPlayer.currentPlayer.playerId;
			var players = Wait<NZResult<Dictionary<string, object>>>(cb => NZSession.Request("profile://v2/player/getList", new Dictionary<string, object>(),
				new Dictionary<string, object> { { "playerIds", new List<object> { me } } }, 5000, cb));
			Assert.Equal(me, ((Dictionary<string, object>[])players.content["players"]).Single()["playerId"]);

			Wait<NZResult>(cb => NZCoupon.UseCoupon(Server.Platform.CouponCode, cb));
			Until(() => pushed.Count > 0);
			Assert.Equal("Inbox", pushed.Single()["messageBoxId"]);
		}

		[Fact]
		public void GameServerRequestsNeedTheGameFrameworkWhichTheSettingsLeaveOff()
		{
			sdk.SignIn();
			NZGameServer.RegisterGameServerMessageListener((uri, message) => { });
			NZGameServer.RegisterGameServerConnectionListener((state, result) => { });
			var answer = Wait<NZResult<Dictionary<string, object>>>(cb => NZGameServer.Request("game://v1/ping", new Dictionary<string, object>(), new Dictionary<string, object>(), 5000, cb));
			Assert.Equal(NZResult.NZResultCode.NotInitialized, answer.code);
		}

		[Fact]
		public void LogBucketWritesReachTheServer()
		{
			sdk.SignIn();
			var body = new Dictionary<string, object> { { "category", "mode" }, { "action", "enter" }, { "label", "Lobby" } };
			Assert.True(Wait<NZResult>(cb => NZLogBucket.WriteActionLog(body, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLogBucket.WriteNetworkLog(body, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLogBucket.WriteRoundLog(body, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLogBucket.WriteItemLog(body, cb)).isSuccess);
			Assert.True(Wait<NZResult>(cb => NZLogBucket.WriteResourceLog(body, cb)).isSuccess);
#pragma warning disable 618
			Assert.True(Wait<NZResult>(cb => NZLogBucket.SendLog("enter", "lobby", body, cb)).isSuccess);
#pragma warning restore 618
		}

		[Fact]
		public void DeviceInfoComesFromTheImplementation()
		{
			sdk.FreshDevice();
			Assert.Equal(GalraLin.SDK.NZSystem.deviceId, NZSystem.deviceId);
			Assert.False(string.IsNullOrEmpty(NZSystem.languageCode));
			Assert.False(string.IsNullOrEmpty(NZSystem.countryCode));
			Assert.False(string.IsNullOrEmpty(NZSystem.deviceModel));
			Assert.False(string.IsNullOrEmpty(NZSystem.networkType));
			Assert.True(NZSystem.isNetworkConnected);
		}

		// The player's answer to an SDK popup (the engine stand-in draws no GUI): what its button does.
		static void Press(string popup, params object[] answer)
		{
			var type = typeof(LorraVio.Tag).Assembly.GetTypes().Single(x => x.Name == popup);
			Until(() => UnityEngine.Object.FindObjectOfType(type) != null && type.GetProperty("callback").GetValue(UnityEngine.Object.FindObjectOfType(type)) != null);
			var ui = (UnityEngine.Component)UnityEngine.Object.FindObjectOfType(type);
			((Delegate)type.GetProperty("callback").GetValue(ui)).DynamicInvoke(answer);
			UnityEngine.Object.Destroy(ui.gameObject);
		}
	}
}
