// Store, options and the rest, through the host's scene table against the stand-in server started in the test.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StoreOptionsTests : GameTest
	{
		readonly List<string> log = new List<string>();

		public StoreOptionsTests()
		{
			Application.logMessageReceived += Collect;
		}

		public override void Dispose()
		{
			Application.logMessageReceived -= Collect;
			base.Dispose();
		}

		void Collect(string condition, string stackTrace, LogType type) { lock (log) log.Add(condition); }

		bool Logged(string part) { lock (log) return log.Any(l => l.Contains(part)); }

		// The client sent this command to the game server.
		bool Sent(string key) { return Logged("Network Publish: " + sdk.Server.BaseUrl + "/game/" + key + "?"); }

		// The program ends and starts again on the same device, back to the login buttons.
		void Restart()
		{
			EngineHost.Reset();
			Application.logMessageReceived += Collect;
			sdk.Restart();
			StartToLogin();
		}

		// A player who took today's daily spin already comes back to the lobby, and the lobby finishes opening (the
		// daily spin's roulette still stops at a placeholder here, and its window would keep the lobby waiting).
		void ReturningPlayerInLobby()
		{
			GuestLoginToLobby();
			Extra.DailySpinDay = Server.GameServer.Now() / 86400;
			Restart();
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
			SdkServer.Until(() => Find<GamePauseController>() != null);
		}

		// Login loads again: its buttons hide until the platform has started again, then show.
		static void BackToLogin()
		{
			SdkServer.Until(() => Scene == "Login" && LoginButtons() == false);
			SdkServer.Until(() => LoginButtons() == true);
		}

		// Answers the question popup once it shows (its Start has run).
		static void Answer(string button)
		{
			SdkServer.Until(() => Find<PopupSelect>() != null);
			EngineHost.Frame();
			Click("PopupSelect." + button);
		}

		static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

		[Fact]
		public void LobbyStoreListsTheServersProductsAndAnUnpaidPurchaseIsCancelled()
		{
			GuestLoginToLobby();

			Click("COM_LobbyBottom.OnClick_GetChips");
			SdkServer.Until(() => Find<SellItemController>() != null);
			// the chips tab shows the server's chip products (type 1)
			var shown = Object.FindObjectsOfType<SellItemController>().Select(i => i.id).OrderBy(i => i);
			var chipRows = sdk.Server.Game.TableRows("store").Where(r => r["type"] == "1").Select(r => int.Parse(r["id"]));
			Assert.Equal(chipRows, shown);

			// billing answers unpaid: the client cancels the server's transaction and nothing is granted
			Click("SellItemController.OnClickBtn");
			SdkServer.Until(() => Sent("googlepurchasecancel"));
			SdkServer.Until(() => Extra.Transactions.Count == 0 && Find<Helper.LoadingAttacher>() == null);
			Assert.True(Sent("googlepurchaseprepare"));
			Assert.False(Sent("googlepurchase"));
			Assert.Equal(Account.Chips, User.chip);
		}

		Server.LobbyExtra Extra { get { return Server.GameLobbyJobs.Of(sdk.Server.Game, Account); } }

		static string SavedReceipt { get { return EncryptedPlayerPrefs.GetString("saved_recept"); } }

		// Receipts: a paid store result is saved before it is sent; the server's answer (give false here, the stand-in
		// cannot verify a receipt) drops it without granting; a receipt left unconfirmed is resent on lobby entry.
		[Fact]
		public void PaidReceiptIsSavedSentAndDroppedOnTheServersRefusal()
		{
			GuestLoginToLobby();
			Click("COM_LobbyBottom.OnClick_GetChips");
			UM_InAppPurchaseManager.testPaid = true;
			try
			{
				Click("SellItemController.OnClickBtn");
				SdkServer.Until(() => SavedReceipt != "");
				Assert.Contains("\"productId\":\"chip_1\"", SavedReceipt);
				SdkServer.Until(() => Sent("googlepurchase") && SavedReceipt == "" && Extra.Transactions.Count == 0);
				Assert.False(Sent("googlepurchasecancel"));
				Assert.Equal(Account.Chips, User.chip);
			}
			finally { UM_InAppPurchaseManager.testPaid = false; }
		}

		[Fact]
		public void UnconfirmedReceiptIsResentOnLobbyEntryAndBeforeAPurchase()
		{
			// the program ended before the server answered a paid receipt; the player comes back
			GuestLoginToLobby();
			var receipt = new PurchaseAndroidController.GoogleRecept { orderId = "TEST.9", productId = "chip_1", transactionId = "T9", developerPayload = "T9" };
			EncryptedPlayerPrefs.SetString("saved_recept", JsonFx.Json.JsonWriter.Serialize(receipt));
			Restart();
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
			SdkServer.Until(() => Sent("googlepurchasebackground") && SavedReceipt == "");

			// a receipt still saved when the next purchase starts goes first
			EncryptedPlayerPrefs.SetString("saved_recept", JsonFx.Json.JsonWriter.Serialize(receipt));
			lock (log) log.Clear();
			Click("COM_LobbyBottom.OnClick_GetChips");
			Click("SellItemController.OnClickBtn");
			SdkServer.Until(() => Sent("googlepurchasecancel"));
			lock (log) Assert.True(log.FindIndex(l => l.Contains("/game/googlepurchasebackground?")) < log.FindIndex(l => l.Contains("/game/googlepurchaseprepare?")));
			Assert.Equal("", SavedReceipt);
		}

		static UISlider Slider(string sound) { return Find<PopupOption>().transform.Find("Window/Sounds/" + sound + "/Control - Colored Slider").GetComponent<UISlider>(); }

		static PopupOption OpenOptions()
		{
			Click("LobbyMainAllSlotController.OnClick_Setting");
			SdkServer.Until(() => Find<PopupOption>() != null && Slider("Music").onChange.Count > 0);
			return Find<PopupOption>();
		}

		[Fact]
		public void OptionsKeepTheVolumesRedeemACouponAndOpenSupportAndTerms()
		{
			ReturningPlayerInLobby();
			OpenOptions();
			Assert.Equal(0.5f, Slider("Music").value);

			Slider("Music").value = 0.2f;
			Slider("SFX").value = 0.8f;
			Assert.Equal(0.2f, Find<COM_LobbyAudio>().GetComponent<AudioSource>().volume);
			Click("PopupOption.OnClick_Exit");
			SdkServer.Until(() => Find<PopupOption>() == null);
			Assert.Equal(0.2f, EncryptedPlayerPrefs.GetFloat("MusicVol", 0.5f));
			Assert.Equal(0.8f, EncryptedPlayerPrefs.GetFloat("SFXVol", 0.5f));
			OpenOptions();
			Assert.Equal(0.8f, Slider("SFX").value);

			// the platform's coupon: the good code puts a reward in the inbox (the mailbox count is asked again)
			lock (log) log.Clear();
			Find<PopupOption>().GetComponentInChildren<UIInput>(true).value = Server.Platform.CouponCode;
			Click("PopupOption.OnClickCoupon");
			SdkServer.Until(() => Logged("Success Coupon") && Sent("getmessagecount") && Find<Helper.LoadingAttacher>() == null);
			// the game server takes the reward that the client forwards (postBox) into its own mailbox, once: the
			// mailbox's list forwards it again
			SdkServer.Until(() => Account.Messages.Any(m => m.MsgType == "platform"));
			ValrinorPlatformController.Inst.RequestMailboxItems();
			SdkServer.Until(() => Logged("\"msgType\":\"platform\""));
			Assert.Single(Account.Messages, m => m.MsgType == "platform" && m.RewardItemType == "item");
			Find<PopupOption>().GetComponentInChildren<UIInput>(true).value = "NO-SUCH-COUPON";
			Click("PopupOption.OnClickCoupon");
			SdkServer.Until(() => Logged("Fail Coupon") && Find<Helper.LoadingAttacher>() == null);

			// support goes to the infodesk's support address with the player; the terms open in the in-app web view
			Click("PopupOption.OnClickSupport");
			Assert.True(Logged("Application.OpenURL: " + sdk.Server.BaseUrl + "/support?subject=" + Valrinor.SDK.NZLocalPlayer.currentPlayer.playerId));
			Click("PopupOption.OnClickTermsOfService");
			Assert.True(Logged("Application.OpenURL: http://game.publisher.example/en/policy/terms"));
		}

		[Fact]
		public void ChangingTheLanguageRestartsLoginInTheNewLanguage()
		{
			ReturningPlayerInLobby();
			OpenOptions();
			Click("PopupOption.OnClickLangauges");
			// the language table's entries, each with its name
			System.Func<Lobby.UpperMenuBar.Option.LanguageItem, string> name = i => i.transform.Find("Label").GetComponent<UILabel>().text;
			SdkServer.Until(() => Object.FindObjectsOfType<Lobby.UpperMenuBar.Option.LanguageItem>().Select(name).OrderBy(n => n).SequenceEqual(new[] { "English", "한국어" }));
			var korean = Object.FindObjectsOfType<Lobby.UpperMenuBar.Option.LanguageItem>().Single(i => name(i) == "한국어");
			korean.SendMessage("OnClick");
			Answer("OnClickConfirm");
			BackToLogin();

			Assert.Equal("korean", LanguageTable.Inst.GetLanguageCode());
			Assert.Equal("게스트로 시작", Find<SceneLogin>().labelGuestLogin.text);
		}

		[Fact]
		public void FacebookDisconnectGoesBackToLoginAndTheNextStartIsFresh()
		{
			StartToLogin();
			Click("SceneLogin.OnClick_FacebookLogin");
			WaitLobby();
			Assert.True(ValrinorPlatformController.Inst.IsFacebookLogin());

			// disconnect: asked first, then logged out and back to Login with the login buttons
			Click("PopupOption.OPEN");
			Click("PopupOption.OnClick_Facebook");
			Answer("OnClickConfirm");
			BackToLogin();
			Assert.Single(Object.FindObjectsOfType<ValrinorPlatformController>());   // the first scene's, kept across scenes
			Assert.False(ValrinorPlatformController.Inst.IsFacebookLogin());
			Assert.Equal("", EncryptedPlayerPrefs.GetString("AccessId"));

			// the next start is a fresh one: no automatic login
			lock (log) log.Clear();
			Restart();
			Assert.False(Logged("AutoLogin"));
		}

		// The program starts on another device, with nothing saved, to the login buttons.
		void AnotherDevice()
		{
			NewDevice();
			StartToLogin();
		}

		[Fact]
		public void AGuestLinksFacebookFromTheOptionsAndAFacebookLoginBringsBackTheCharacter()
		{
			GuestLoginToLobby();
			string id = User.characterId;
			long chips = User.chip;

			// the link goes back to Login, which signs in as Facebook on its own
			Click("PopupOption.OPEN");
			Click("PopupOption.OnClick_Facebook");
			SdkServer.Until(() => Scene == "Login");
			WaitLobby();
			Assert.True(ValrinorPlatformController.Inst.IsFacebookLogin());
			Assert.Equal(id, User.characterId);

			AnotherDevice();
			Click("SceneLogin.OnClick_FacebookLogin");
			WaitLobby();
			Assert.Equal(id, User.characterId);
			Assert.Equal(chips, User.chip);
		}

		[Fact]
		public void LinkingAFacebookUserWhoHasAPlayerAsksToOverwrite()
		{
			StartToLogin();
			Click("SceneLogin.OnClick_FacebookLogin");
			WaitLobby();

			// a guest on another device links the same Facebook user: the overwrite question, and yes goes back to Login
			AnotherDevice();
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
			Click("PopupOption.OPEN");
			Click("PopupOption.OnClick_Facebook");
			SdkServer.Until(() => Find<PopupSelect>() != null);
			EngineHost.Frame();
			Assert.Equal(LanguageTable.Inst.Get("login:overwrite_title"), Find<PopupSelect>().transform.Find("Window/Frame/TitleBg/Title").GetComponent<UILabel>().text);
			Answer("OnClickConfirm");
			BackToLogin();
			Assert.True(ValrinorPlatformController.Inst.IsDeviceLogin());
		}

		// Pause and resume: the SDK pauses and resumes its session; a short time away keeps the lobby, a day away starts again at Login.
		[Fact]
		public void AShortBackgroundKeepsTheLobbyAndADayAwayRestartsAtLogin()
		{
			ReturningPlayerInLobby();
			// the purchase lock is static: a purchase flow of an earlier test ended by the engine reset leaves it set
			GamePauseController.Unlock();
			EngineHost.Background(600);
			Assert.True(Logged("NZApplication.Pause: Success") && Logged("### Resume"));
			SdkServer.Until(() => Logged("NZCore::Resume result : {\"code\":200"));
			for (int i = 0; i < 5; i++) EngineHost.Frame();
			Assert.Equal("Lobby", Scene);

			EngineHost.Background(86400 + 60);
			BackToLogin();
		}

		[Fact]
		public void TheLobbysBackButtonShowsTheEndingPromotionAndItsOkQuits()
		{
			ReturningPlayerInLobby();
			// cancel: the lobby stays and takes the back button again
			Click("SceneLobbyV2.CallbackBackButton");
			SdkServer.Until(() => Logged("NZPromotion::LoadEndingPromotion result"));
			EngineHost.PressGuiButton("Cancel");
			Assert.False(EngineHost.QuitRequested);
			Assert.Equal("Lobby", Scene);

			lock (log) log.Clear();
			Click("SceneLobbyV2.CallbackBackButton");
			SdkServer.Until(() => Logged("NZPromotion::LoadEndingPromotion result"));
			EngineHost.PressGuiButton("OK");
			Assert.True(EngineHost.QuitRequested);
			// the program has ended: the SDK's thread helper stopped with it, and the next program gets a new one
			EngineHost.Reset();
			Valrinor.SDK.NZApplication.asyncManager = null;
		}

		// The server is gone: the request is retried, then the network error popup takes the player back to Login.
		[Fact]
		public void WhenTheServerIsGoneANetworkErrorPopupLeadsBackToLogin()
		{
			ReturningPlayerInLobby();
			sdk.Server.Stop();
			Click("COM_LobbyBottom.OnClick_GetChips");
			SdkServer.Until(() => Logged("### PopupSelect.OPEN : Connection to the server has failed."));
			lock (log) Assert.Equal(7, log.Count(l => l.StartsWith("Retry: ") && l.Contains("/game/getstore?")));
			Answer("OnClickConfirm");
			SdkServer.Until(() => Scene == "Login");
		}

		// The server's error codes: the popup each shows, and where its confirm leads (ER0054 stays; ER0031 goes at once).
		[Fact]
		public void ServerErrorCodesShowTheirPopupAndLeadBackToLoginOrStay()
		{
			ReturningPlayerInLobby();
			Click("ServerErrorController.SHOW", "ER0054", "");
			SdkServer.Until(() => Logged("### PopupSelect.OPEN : The table is full."));
			Answer("OnClickConfirm");
			for (int i = 0; i < 5; i++) EngineHost.Frame();
			Assert.Equal("Lobby", Scene);

			foreach (var code in new[] { "ER0052", "ER0055", "ER0056", "ER0031", "ER0030" })
			{
				ServerErrorController.INIT();
				lock (log) log.Clear();
				Click("ServerErrorController.SHOW", code, "");
				if (code != "ER0031")
				{
					SdkServer.Until(() => Logged("### PopupSelect.OPEN : "));
					Answer("OnClickConfirm");
				}
				BackToLogin();
				Assert.Equal(code == "ER0030", Logged("### Platform Logout"));
				Click("SceneLogin.OnClick_GuestLogin");
				WaitLobby();
			}
		}
	}
}
