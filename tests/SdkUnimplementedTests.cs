// Facade calls that no SDK part implements here (a phone's native SDK serves them): on this machine the Native
// broker answers that nothing implements them; their facade code runs on the SDK's own simulation backend; NZMock.
using System.Collections.Generic;
using System.Linq;
using Valrinor.SDK;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Mock;
using Xunit;
using static Tests.SdkServer;

namespace Tests
{
	public class SdkUnimplementedTests : IClassFixture<SdkServer>
	{
		readonly SdkServer sdk;
		public SdkUnimplementedTests(SdkServer sdk) { this.sdk = sdk; }

		[Fact]
		public void OnThisMachineTheCallersErrorPathRuns()
		{
			sdk.FreshDevice();
			Assert.Equal(NZResult.NZResultCode.ClientException, Wait<NZResult>(cb => NZSystem.UpdateLanguageCode("ko", cb)).code);
			// a desktop player has no advertising id
			Assert.Equal("", NZSystem.advertisingId);
		}

		[Fact]
		public void TheSimulationBackendAnswersTheFacadeWithItsPresets()
		{
			sdk.FreshDevice();
			var native = InterfaceBroker.impl;
			try {
				InterfaceBroker.impl = new InterfaceBrokerDummy();
				TestEnv.defineResponse("Valrinor://Terms.hasNewTerms", "[200,\"Success\",{\"hasNewTerms\":true}]");
				TestEnv.defineResponse("Valrinor://Terms.getTermsVersion", "[200,\"Success\",{\"termsVersion\":\"2\"}]");
				TestEnv.defineResponse("Valrinor://System.getAdvertisingId", "[200,\"Success\",{\"advertisingId\":\"sim-ad\"}]");
				TestEnv.defineResponse("Valrinor://Application.requestPermission", "[200,\"Success\",{\"granted\":true}]");
				TestEnv.defineResponse("Valrinor://Auth.connect", "[406,\"already used\",{}]");
				TestEnv.defineResponse("Valrinor://SocialLeaderboard.loadSocialRankings",
					"[200,\"Success\",{\"seasonSeq\":3,\"socialRankingInfos\":[{\"playerId\":\"p1\",\"rank\":1,\"score\":900},{\"playerId\":\"p2\",\"rank\":2,\"score\":500}]}]");

				Assert.True(NZTerms.hasNewTerms);
				Assert.Equal("2", NZTerms.termsVersion);
				Assert.True(Wait<NZResult>(cb => NZTerms.SaveAgreement("2", new Dictionary<string, bool> { { NZTerms.TermsCodeService, true } }, cb)).isSuccess);
				Assert.Equal("sim-ad", NZSystem.advertisingId);
				Assert.True(Wait<NZResult<bool>>(cb => NZApplication.RequestPermission("android.permission.CAMERA", cb)).content);
				Assert.Equal(NZResult.NZResultCode.AlreadyUsedIDPAccount, Wait<NZResult>(cb => NZAuth.Connect(NZIdpAccount.NZIdpCode.Google, cb)).code);
				var social = Wait<NZResult<NZSocialLeaderboard.NZSocialRankingResponse>>(cb => NZSocialLeaderboard.LoadSocialRankings("weekly", new List<string> { "p1", "p2" }, cb)).content;
				Assert.Equal(3, social.seasonSeq);
				Assert.Equal(new long[] { 900, 500 }, social.socialRankingInfos.Select(x => x.score));
			} finally {
				InterfaceBroker.impl = native;
				InterfaceBrokerDummy.predefinedResponses.Clear();
				TestEnv.restoreDefault();
			}
		}

		[Fact]
		public void RegisteredMocksAnswerThroughTheNativeBroker()
		{
			sdk.FreshDevice();
			try {
				NZMock.Method(() => NZApplication.RequestPermission("android.permission.CAMERA")).Code(200).Description("refused").Should(false);
				var permission = Wait<NZResult<bool>>(cb => NZApplication.RequestPermission("android.permission.CAMERA", cb));
				Assert.True(permission.isSuccess && !permission.content);   // the desktop SDK itself grants it
				NZMock.Method(() => NZApplication.RequestPermission("android.permission.CAMERA")).Should(true);   // no code given: a success
				Assert.True(Wait<NZResult<bool>>(cb => NZApplication.RequestPermission("android.permission.CAMERA", cb)).isSuccess);

				NZMock.Select<NZLocalPlayer>().Property(x => NZLocalPlayer.currentPlayer).Should(new NZLocalPlayer(new Dictionary<string, object> { { "playerId", "mock-1" } }));
				Assert.Equal("mock-1", NZLocalPlayer.currentPlayer.playerId);
			} finally {
				NZMock.Initialize();
			}
		}
	}
}
