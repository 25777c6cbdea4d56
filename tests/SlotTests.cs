// Slot jobs through the host's scene table, against the stand-in server started in the test: join, spin, bet and
// lines, auto-spin, paytable, free spins, jackpot, level up and leaving.
using System.Linq;
using System.Text.Json.Nodes;
using Define.GameRule;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
	// A test that starts from a slot joined from the lobby (SlotTests, InSlotTests).
	public abstract class SlotTest : GameTest
	{
		protected static SlotMachineManager Slot { get { return Main.Inst.slotManager; } }

		// Guest login to the lobby (again, when `relogin`), ready with the day's daily spin window closed; answers the
		// lobby's slot banner.
		protected LobbyMainAllSlotBannerController LobbyBanner(bool relogin = false)
		{
			if (relogin)
			{
				Main.Inst.LoadScene("Login");
				SdkServer.Until(() => LoginButtons() == false);
				SdkServer.Until(() => LoginButtons() == true);
				Click("SceneLogin.OnClick_GuestLogin");
				WaitLobby();
			}
			else
				GuestLoginToLobby();
			CloseDailySpinUntilLobbyReady();
			LobbyMainAllSlotBannerController banner = null;
			SdkServer.Until(() => (banner = Object.FindObjectsOfType<LobbyMainAllSlotBannerController>().FirstOrDefault(b => b.GetSlotData() != null)) != null);
			return banner;
		}

		// Clicks the lobby's slot banner and waits until the slot machine is set up and ready to spin.
		protected void JoinSlotFromLobby(LobbyMainAllSlotBannerController banner = null)
		{
			banner = banner ?? LobbyBanner();
			Click("LobbyMainAllSlotController.OnClick_Slot", banner);
			int maxLine = ISingleton<DBManager>.Inst.GetTable("slot").Get<int>(banner.GetSlotData().id, "max_line");
			SdkServer.Until(() => Slot != null && Object.FindObjectOfType<SlotController>() != null && Slot.GetLineCount() == maxLine);
		}
	}

	public class SlotTests : SlotTest
	{
		[Fact]
		public void JoinASlotFromTheLobbySeatsThePlayerAtAPublicTableOfThatSlot()
		{
			var banner = LobbyBanner();
			JoinSlotFromLobby(banner);

			Assert.Equal("SlotScene", Scene);
			Assert.Equal(banner.GetSlotData().id, Main.Inst.gameManager.currentSlotID);
			Assert.Equal("public", Account.TableType);
			Assert.Equal(Account.TableId, Main.Inst.gameManager.tableID);
		}

		[Fact]
		public void ThePrivateTableOptionCreatesAnInviteOnlyTableAndALockedSlotStaysClosed()
		{
			LobbyBanner();
			Account.VipTier = 1;   // vip_tier 1: room_create 1, invite-only tables
			var banner = LobbyBanner(true);
			Click("LobbyMainAllSlotController.OnClick_OpenSlotOption");
			var invite = SceneLobbyV2.Inst.lobbyMainAllSlotController.toggleSlot[1];
			SdkServer.Until(() => invite.gameObject.activeInHierarchy);
			EngineHost.Frame();
			invite.SendMessage("OnClick");

			banner.GetSlotData().limitLevel = User.level + 1;
			Click("LobbyMainAllSlotController.OnClick_Slot", banner);
			for (int i = 0; i < 30; i++)
				EngineHost.Frame();
			Assert.Equal("Lobby", Scene);
			Assert.Equal("", Account.TableId);

			banner.GetSlotData().limitLevel = User.level;
			JoinSlotFromLobby(banner);
			Assert.Equal("inviteOnly", Account.TableType);
		}
	
		// Spins with the bottom panel's spin button and waits until the reels have stopped on the answer and the slot
		// is ready again; answers the server's spin answer.
		protected JsonObject[] Spin()
		{
			var spins = GameSlot.Spins(sdk.Server.Game);
			int count = spins.Count;
			Click("IngameBottomPanelController.OnClick_Spin");
			SdkServer.Until(() => spins.Count > count);
			SdkServer.Until(() => Slot.slotState == SLOT_STATE.READY);
			return spins.Last();
		}

		static readonly int[] LosingGrid = { 2, 3, 4, 5, 6, 2, 3, 4, 5, 6, 2, 3, 4, 5, 6 };
		static readonly int[] WinningGrid = { 8, 8, 8, 2, 3, 2, 3, 4, 5, 6, 2, 3, 4, 5, 6 };   // lemons on the top row of reels 1-3

		// Spins on `grid` (0 cells drawn) and checks the bet left the chips, the reels stopped on the server's grid,
		// each winning line pays what the server says and the chips are the server's.
		protected JsonObject SpinOn(int[] grid)
		{
			long chips = User.chip, bet = Slot.GetBetValue() * Slot.GetLineCount();
			GameSlot.SetNextGrid(sdk.Server.Game, grid);
			var spin = Spin();
			var result = spin[1]["characterSpinResult"];
			Assert.Equal(Slot.GetBetValueForServer(), (int)spin[0]["bet"]);
			Assert.Equal(Slot.GetLineCount(), (int)spin[0]["line"]);
			var shown = result["spinResult"].AsArray();
			for (int k = 0; k < 15; k++)
				Assert.Equal((int)shown[k], (int)Slot.GetTileIndex(k % 5, k / 5));
			foreach (var line in result["winningLines"].AsArray())
				Assert.Equal(long.Parse((string)line["winnings"]), Slot.GetLinePay((int)line["line"]));
			Assert.Equal(chips - bet + long.Parse((string)result["wonTotalChips"]), User.chip);
			Assert.Equal(Account.Chips, User.chip);
			return result.AsObject();
		}

		[Fact]
		public void SpinsTakeTheBetStopOnTheServersGridAndPayItsWinningLines()
		{
			JoinSlotFromLobby();
			Assert.Empty(SpinOn(LosingGrid)["winningLines"].AsArray());
			var won = SpinOn(WinningGrid)["winningLines"].AsArray();
			Assert.Contains(won, line => (int)line["line"] == 2 && (int)line["winLength"] == 3);   // line 2: the top row
			// lemons on all of reels 1-3: every line pays, a WIN (25 line bets) with its title; the next spin follows
			Assert.Equal(1, (int)SpinOn(new[] { 8, 8, 8, 2, 3, 8, 8, 8, 4, 5, 8, 8, 8, 5, 6 })["effect"]);
			SpinOn(LosingGrid);
			// each spin counts towards the slot-spin mission of this slot (mission.xml id 3: type 4, require_slot_id 6)
			Assert.Equal(4, Main.Inst.gameManager.missionAchieveMgr.GetMissionList(true).Single(m => m.id == 3).progressNum);
		}

		// The client checks the chips itself: no spin goes out, a yes/no popup offers the store.
		[Fact]
		public void ASpinWithTooFewChipsOpensTheNotEnoughChipsPopupInsteadOfSpinning()
		{
			JoinSlotFromLobby();
			Account.Chips = 100;
			SdkServer.Until(() => User.chip == 100);   // the table poll brings the balance
			Click("IngameBottomPanelController.OnClick_Spin");
			SdkServer.Until(() => Object.FindObjectOfType<PopupSelect>() != null);
			Assert.Empty(GameSlot.Spins(sdk.Server.Game));
			Assert.Equal(100, User.chip);
			Assert.Equal(SLOT_STATE.READY, Slot.slotState);
		}

		[Fact]
		public void AutoSpinSpinsUntilStoppedAndTheBetListChangesTheNextSpinsBet()
		{
			JoinSlotFromLobby();
			var spins = GameSlot.Spins(sdk.Server.Game);
			GameSlot.SetNextGrid(sdk.Server.Game, LosingGrid);
			Click("AutoButtonController.OnClick");
			SdkServer.Until(() => spins.Count >= 1);
			GameSlot.SetNextGrid(sdk.Server.Game, LosingGrid);
			SdkServer.Until(() => Slot.slotState == SLOT_STATE.READY);
			Wait(1.5f);   // the next spin waits the auto interval (SlotController.AutoIntervalTime)
			Assert.Single(spins);
			SdkServer.Until(() => spins.Count >= 2);
			Click("AutoButtonController.OnClick");
			SdkServer.Until(() => Slot.slotState == SLOT_STATE.READY);
			int count = spins.Count;
			for (int i = 0; i < 200; i++)
				EngineHost.Frame();
			Assert.Equal(count, spins.Count);

			Click("PopupListController.ClickItem", "3");
			SpinOn(LosingGrid);
			Assert.Equal(300, (int)spins.Last()[0]["bet"]);   // 3 x min_bet
		}
	
		[Fact]
		public void ThePaytableShowsTheSlotsSymbolsWithThePayoutTablesScores()
		{
			JoinSlotFromLobby();
			Click("IngameMenuController.OnPayout");
			var payout = Object.FindObjectOfType<PopupPayout>();
			SdkServer.Until(() => payout.gameObject.activeInHierarchy && payout.transform.Find("Window/Scroll View/UIGrid/Payout/PayoutPage/Bg/Symbol01/Sprite").childCount > 1);
			// Symbol01 is the Seven (symbol_num 1, id 2): 3, 4 and 5 of a kind from payout_006
			var rows = payout.transform.Find("Window/Scroll View/UIGrid/Payout/PayoutPage/Bg/Symbol01/Sprite").GetComponentsInChildren<UILabel>()
				.Where(l => l.name.EndsWith("(Clone)")).Select(l => l.text + ":" + l.transform.Find("Label").GetComponent<UILabel>().text);
			var table = ISingleton<DBManager>.Inst.GetTable("payout_006").MappingArray<DB_PayoutTable>().Where(d => d.symbol_id == 2).Select(d => d.match_num + ":" + d.score);
			Assert.Equal(table, rows);

			// the arrows turn the pages (slot 6 has three: paylines, payouts, its free-spin event); the last page hides the right arrow
			var right = Private<UIButton>(payout, "rightBtn").gameObject;
			Click("PopupPayout.OnClick_MoveRight");
			SdkServer.Until(() => Private<int>(payout, "currentPage") == 1 && right.activeSelf);
			Click("PopupPayout.OnClick_MoveRight");
			SdkServer.Until(() => Private<int>(payout, "currentPage") == 2 && !right.activeSelf);
			Click("PopupPayout.OnClick_MoveLeft");
			SdkServer.Until(() => Private<int>(payout, "currentPage") == 1 && right.activeSelf);
		}

		[Fact]
		public void FiveWildsOnALineWinTheJackpotAndTheTablePollBringsTheNewJackpot()
		{
			JoinSlotFromLobby();
			long jackpot = sdk.Server.Game.Jackpots[6] + Slot.GetBetValue() * Slot.GetLineCount() / 100;   // with the spin's 1%
			var result = SpinOn(new[] { 1, 1, 1, 1, 1, 2, 3, 4, 5, 6, 2, 3, 4, 5, 6 });
			Assert.Equal("jackpot", (string)result["winType"]);
			Assert.Contains(result["winningLines"].AsArray(), line => (int)line["line"] == 2 && long.Parse((string)line["winnings"]) == jackpot);
			SdkServer.Until(() => Main.Inst.gameManager.UpdateJackpot() == sdk.Server.Game.Jackpots[6]);
			Assert.NotEqual(jackpot, Main.Inst.gameManager.UpdateJackpot());
		}

		// A big win's title counts its chips up; a tap during the count skips it, and the title with its share button
		// stays (the count's end closes nothing) until its OK.
		[Fact]
		public void ABigWinsTitleStaysAfterATapUntilItsOk()
		{
			JoinSlotFromLobby();
			GameSlot.SetNextGrid(sdk.Server.Game, new[] { 1, 1, 1, 1, 1, 2, 3, 4, 5, 6, 2, 3, 4, 5, 6 });
			Click("IngameBottomPanelController.OnClick_Spin");
			SdkServer.Until(() => WinTitleController.Inst.IsPlaying());
			Click("WinTitleController.OnClickBg");
			for (int i = 0; i < 10; i++)
				EngineHost.Frame();
			var title = Private<GameObject>(WinTitleController.Inst, "uiWinTitle");
			Assert.True(title.activeSelf && Private<UIButton>(WinTitleController.Inst, "btnShare").gameObject.activeSelf);
			Click("UIButton.OnClick", "@BTN_OK");
			Assert.False(title.activeSelf);
		}

		// a popup's label (an inspector field of its own)
		static string Label(Component popup, string field)
		{
			return Private<UILabel>(popup, field).text;
		}

		[Fact]
		public void ASpinThatReachesTheNextLevelOpensTheLevelUpPopupWithItsReward()
		{
			JoinSlotFromLobby();
			long tickets = Account.Ticket;
			Account.Exp = ISingleton<DBManager>.Inst.GetTable("user_level").Get<int>(2, "exp") - 1;
			GameSlot.SetNextGrid(sdk.Server.Game, LosingGrid);
			Click("IngameBottomPanelController.OnClick_Spin");
			PopupLevelUpController popup = null;
			SdkServer.Until(() => (popup = Object.FindObjectOfType<PopupLevelUpController>()) != null);
			int reward = ISingleton<DBManager>.Inst.GetTable("user_level").Get<int>(2, "reward_ticket");
			Assert.Equal(2, Account.Level);
			Assert.Equal(tickets + reward, Account.Ticket);
			Assert.Equal("2", Label(popup, "lbLevel"));
			Assert.Equal("+" + reward, Label(popup, "lbRewardCnt"));

			// the close takes no click before the popup's close time (5 s from the slot scene)
			float closable = Time.realtimeSinceStartup + 5f;
			Click("PopupLevelUpController.OnClick_Exit");
			EngineHost.Frame();
			EngineHost.Frame();
			Assert.NotNull(Object.FindObjectOfType<PopupLevelUpController>());
			SdkServer.Until(() => Time.realtimeSinceStartup >= closable);
			Click("PopupLevelUpController.OnClick_Exit");
			SdkServer.Until(() => Object.FindObjectOfType<PopupLevelUpController>() == null && Slot.slotState == SLOT_STATE.READY);
		}

		[Fact]
		public void TheBackButtonLeavesTheTableAndReturnsToTheLobby()
		{
			JoinSlotFromLobby();
			Click("SceneInGame.OnClick_Lobby");
			SdkServer.Until(() => Object.FindObjectOfType<PopupSelect>() != null);
			EngineHost.Frame();
			Click("PopupSelect.OnClickConfirm");
			WaitLobby();
			Assert.Equal("", Account.TableId);
			Assert.Equal(0, Account.SlotId);
		}

		// Leaves the slot by its back button and waits for the lobby, closing the day's spin and notices as they come.
		static void BackToLobby(System.Func<bool> until)
		{
			Click("SceneInGame.OnClick_Lobby");
			SdkServer.Until(() => Object.FindObjectOfType<PopupSelect>() != null);
			EngineHost.Frame();
			Click("PopupSelect.OnClickConfirm");
			WaitLobby();
			CloseDailySpinUntilLobbyReady();
			SdkServer.Until(() => { Scenes.Click("Popup.NoticeAndEventWnd.OnClick_Close"); return until(); });
		}

		[Fact]
		public void TheLobbyOffersAPackageAfterTheFirstReturnFromASlotOfTheDayOnly()
		{
			var banner = LobbyBanner();
			JoinSlotFromLobby(banner);
			BackToLobby(() => Object.FindObjectOfType<PackagePopupData>() != null);
			EngineHost.Frame();
			Click("SimplePopup.OnClickClose");   // asks "leave the offer?"; no closes it
			SdkServer.Until(() => Object.FindObjectOfType<PopupSelect>() != null);
			EngineHost.Frame();
			Click("PopupSelect.OnClickCancle");
			SdkServer.Until(() => Object.FindObjectOfType<PackagePopupData>() == null);

			JoinSlotFromLobby(Object.FindObjectsOfType<LobbyMainAllSlotBannerController>().First(b => b.GetSlotData() != null));
			BackToLobby(() => true);   // the notices were seen today
			Wait(3);
			Assert.Null(Object.FindObjectOfType<PackagePopupData>());
		}
	
		[Fact]
		public void ThreeScattersStartFreeSpinsThatSendFreespinAndCountDown()
		{
			JoinSlotFromLobby();
			var spins = GameSlot.Spins(sdk.Server.Game);
			GameSlot.SetNextGrid(sdk.Server.Game, new[] { 9, 3, 4, 5, 6, 2, 9, 4, 5, 6, 2, 3, 9, 5, 6 });
			Click("IngameBottomPanelController.OnClick_Spin");
			PopupEventFreespin popup = null;
			SdkServer.Until(() => (popup = Object.FindObjectOfType<PopupEventFreespin>()) != null);
			var result = spins[0][1]["characterSpinResult"];
			Assert.Equal("freespins", (string)result["event"]["eventType"]);
			int count = (int)result["event"]["eventReward"]["amount"];
			Assert.Equal(count, Main.Inst.gameManager.freeSpinCount);

			GameSlot.SetNextGrid(sdk.Server.Game, WinningGrid);
			Click("PopupEventFreespin.OnClick_Exit");
			SdkServer.Until(() => spins.Count >= 2);
			GameSlot.SetNextGrid(sdk.Server.Game, WinningGrid);
			long chips = Account.Chips;
			SdkServer.Until(() => spins.Count >= 3);
			Assert.All(spins.Skip(1), spin => Assert.Equal(1, (int)spin[0]["freespin"]));
			Assert.Equal(count - 2, Account.RemainFreeSpinCount);
			Assert.Equal(chips + long.Parse((string)spins[2][1]["characterSpinResult"]["wonTotalChips"]), Account.Chips);   // no bet taken
			SdkServer.Until(() => Main.Inst.gameManager.freeSpinCount == count - 2);
		}
	
		// A VIP tier 2 player (vip_tier freespin 1) back in the lobby is offered the day's free spin after the day's notices.
		PopupFreeSpin DailyFreeSpinOffer()
		{
			LobbyBanner();
			Account.VipTier = 2;
			LobbyBanner(true);
			PopupFreeSpin offer = null;
			SdkServer.Until(() =>
			{
				Scenes.Click("Popup.NoticeAndEventWnd.OnClick_Close");   // the lobby's notices come first (PopupScheduler's order)
				return (offer = Object.FindObjectOfType<PopupFreeSpin>()) != null;
			});
			EngineHost.Frame();
			return offer;
		}

		[Fact]
		public void AcceptingTheDailyFreeSpinJoinsTheSlotAndSpinsItFree()
		{
			DailyFreeSpinOffer();
			long chips = Account.Chips;
			GameSlot.SetNextGrid(sdk.Server.Game, LosingGrid);   // a random grid may start a free-spin event
			Click("PopupFreeSpin.OnClickConfirm");
			var spins = GameSlot.Spins(sdk.Server.Game);
			SdkServer.Until(() => spins.Count >= 1);
			Assert.Equal("SlotScene", Scene);
			Assert.Equal(1, (int)spins[0][0]["freespin"]);
			Assert.Equal(0, Account.RemainFreeSpinCount);
			Assert.Equal(chips + long.Parse((string)spins[0][1]["characterSpinResult"]["wonTotalChips"]), Account.Chips);
		}

		[Fact]
		public void DecliningTheDailyFreeSpinStaysInTheLobbyWithoutFreeSpins()
		{
			DailyFreeSpinOffer();
			Click("PopupFreeSpin.OnClick_Exit");
			SdkServer.Until(() => GameSlot.DailyFreeSpinCount(sdk.Server.Game, Account) == 0);   // answered for the day
			for (int i = 0; i < 30; i++)
				EngineHost.Frame();
			Assert.Equal("Lobby", Scene);
			Assert.Equal(0, Account.RemainFreeSpinCount);
			Assert.Null(Object.FindObjectOfType<PopupFreeSpin>());
		}
	
		// The rules the slot jobs rest on, in the game's own code: which row each reel of a winning line animates, how
		// a run of free spins counts, and how score_compare grades a free-spin run's chips.
		[Fact]
		public void SlotRulesPaylineRowsFreeSpinCountAndScoreCompareGrades()
		{
			JoinSlotFromLobby();
			var game = Main.Inst.gameManager;

			// line n, reel k: the row of the payline's cell slot_k in the row-major 3x5 grid
			var lines = ISingleton<DBManager>.Inst.GetTable("payline").MappingArray<DB_PayLineTable>().Where(l => l.type == 2).ToArray();
			Assert.Equal(25, lines.Length);
			for (int n = 0; n < lines.Length; n++)
			{
				int[] cells = { lines[n].slot_1, lines[n].slot_2, lines[n].slot_3, lines[n].slot_4, lines[n].slot_5 };
				for (int k = 0; k < 5; k++)
					Assert.Equal(cells[k] / 5, game.GetPayLinePosition(n, k));
			}

			// a run's count: each spin uses one (the request's freespin:1) until none is left, which ends the run
			game.SetFreespinCount(2);
			Assert.Equal(2, game.freeSpinTotalCount);
			Assert.True(game.UseFreeSpin());
			Assert.True(game.UseFreeSpin());
			Assert.False(game.HasFreeSpin());
			Assert.False(game.UseFreeSpin());
			Assert.Equal(0, game.freeSpinTotalCount);

			// grades in line bets (score_compare type 25): under 25 none, 25 WIN, 250 BIGWIN with share, 5000 and over EPIC_WIN
			var grade = typeof(SlotMachineManager).GetMethod("GetNewGrade", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			long lineBet = Slot.GetBetValue();
			foreach (var c in new[] { new { bets = 24L, got = false, to = NEW_WINGRADE.NONE, share = false }, new { bets = 25L, got = true, to = NEW_WINGRADE.WIN, share = false },
				new { bets = 250L, got = true, to = NEW_WINGRADE.BIGWIN, share = true }, new { bets = 4999L, got = true, to = NEW_WINGRADE.SUPER_MEGAWIN, share = true },
				new { bets = 100000L, got = true, to = NEW_WINGRADE.EPIC_WIN, share = true } })
			{
				var args = new object[] { c.bets * lineBet, null, null };
				Assert.Equal(c.got, (bool)grade.Invoke(Slot, args));
				Assert.Equal(c.to, (NEW_WINGRADE)args[1]);
				Assert.Equal(c.share, (bool)args[2]);
			}
		}
	}
}
