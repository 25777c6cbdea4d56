// Lobby jobs through the host's scene table, against the stand-in server started in the test: free chips, the daily
// spin, the lucky slot and care rewards, the lucky box, notices, VIP, missions and the leaderboard.
using System.Linq;
using Lobby.LuckyBox;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LobbyTests : GameTest
	{
		static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

		// the game's own way back to the login, then the guest login again
		static void LoginAgain()
		{
			Main.Inst.LoadScene("Login");
			SdkServer.Until(() => LoginButtons() == false);
			SdkServer.Until(() => LoginButtons() == true);
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
		}

		// a new player's lobby opens the daily spin a second after it has set up its touch effect
		static void WaitDailySpin()
		{
			SdkServer.Until(() => Object.FindObjectsOfType<Transform>().Any(t => t.name == "Effect_TouchPoint(Clone)"));
			Wait(1.5f);
		}

		// answers the yes/no popup once it shows (its buttons are wired in its Start)
		static void Answer(bool yes)
		{
			SdkServer.Until(() => Find<PopupSelect>() != null);
			EngineHost.Frame();
			Click(yes ? "PopupSelect.OnClickConfirm" : "PopupSelect.OnClickCancle");
		}

		// a new player's lobby opens the daily spin first and holds its other popups until the player is back
		static void SpinAndBackToLobby()
		{
			WaitDailySpin();
			Click("LobbyDailySpinController.OnClick_Spin");
			var wheel = Find<RouletteRotator>();
			SdkServer.Until(() => wheel.status == RouletteRotator.Status.STOP);
			Click("LobbyDailySpinResultV2Controller.OnClick_Lobby");
			// the lobby is ready once it has set up its pause handler and billing (whose connection closes open popups)
			SdkServer.Until(() => Find<GamePauseController>() != null);
			Wait(1f);
		}

		static string MyRank(string panel)
		{
			var rank = Object.FindObjectsOfType<Lobby.UpperMenuBar.LeaderBoard.RankPanel>().Single(p => p.name == panel);
			return Private<UILabel>(rank, "lblRank").text;
		}

		// the players a rank chart lists, in its order
		static System.Collections.Generic.IEnumerable<string> Listed(Lobby.UpperMenuBar.LeaderBoard.RankChart chart)
		{
			return Private<System.Collections.Generic.List<Lobby.UpperMenuBar.LeaderBoard.LeaderboardItem>>(chart, "items").Select(item => item.characterId);
		}

		// whether a rank chart's tab (an inspector class of its own) is the selected one
		static bool Tab(Lobby.UpperMenuBar.LeaderBoard.RankChart chart, string tab)
		{
			var info = Private<object>(chart, tab);
			return ((TabController)info.GetType().GetField("button").GetValue(info)).selected;
		}

		static int Lines(VipDetailController detail)
		{
			return detail.transform.Find("DescRight").GetComponent<UILabel>().text.Count(c => c == '\n');
		}

		static int DailyBonus(string column) { return ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(1, column); }

		[Fact]
		public void FreeChipsPayTheTiersBonusAndTheButtonCountsDown()
		{
			GuestLoginToLobby();
			long chips = Account.Chips;
			Click("COM_LobbyContents.OnClick_FreeChips");
			SdkServer.Until(() => Account.FreeChipsAt > 0);
			Assert.Equal(chips + 1000, Account.Chips);   // vip_tier 0: freechip_bonus 1000, cool time 4 h
			// the lobby takes the answer: the new chips, the button off with its countdown, the loading cover off
			SdkServer.Until(() => User.chip == chips + 1000 && User.tsFreechip == Account.FreeChipsAt);
			var button = Find<COM_LobbyFreechipsEffect>();
			SdkServer.Until(() => button.labelCountdown.text.StartsWith("03:59"));
			Assert.False(button.GetComponent<UIButton>().isEnabled);
			GameBehaviour.Trigger("OnUpdatedFreeChip");   // the time told again (the lobby's return likewise): still off
			Assert.False(button.GetComponent<UIButton>().isEnabled);
			Assert.False(Private<bool>(BackButtonController.Inst, "paused"));
			SdkServer.Until(() => Object.FindObjectsOfType<NoticePopup>().Any(notice => notice.IsShowing));   // the day's free chips mission is done

			LoginAgain();
			Assert.Equal(Account.FreeChipsAt, User.tsFreechip);
			SdkServer.Until(() => Find<COM_LobbyFreechipsEffect>().labelCountdown.text.StartsWith("03:59"));
		}

		[Fact]
		public void DailySpinStopsOnTheServersSlotThenATicketBuysAnotherSpin()
		{
			GuestLoginToLobby();
			long chips = User.chip, tickets = User.ticket;
			WaitDailySpin();
			Click("LobbyDailySpinController.OnClick_Spin");
			var wheel = Find<RouletteRotator>();
			SdkServer.Until(() => wheel.status == RouletteRotator.Status.STOP);
			// slot N pays chipN plus the return bonus of one day in a row
			Assert.Equal(chips + DailyBonus("chip" + (wheel.WinIdx + 1)) + DailyBonus("return_bonus"), User.chip);
			Assert.Equal(Account.Chips, User.chip);
			Assert.Equal(0, User.isDailyChips);

			Click("LobbyDailySpinResultV2Controller.OnClick_Collect");
			SdkServer.Until(() => wheel.status == RouletteRotator.Status.IDLE);
			chips = User.chip;
			Click("LobbyDailySpinController.OnClick_Spin");
			Answer(true);
			SdkServer.Until(() => wheel.status == RouletteRotator.Status.STOP);
			Assert.Equal(tickets - DailyBonus("req_ticket"), User.ticket);
			Assert.Equal(chips + DailyBonus("chip" + (wheel.WinIdx + 1)), User.chip);
		}
	
		[Fact]
		public void LuckyBoxOpensFreeThenForTicketsThenSendsThePlayerWithoutThemToTheStore()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			CloseNotices();
			lock (sdk.Server.Game.Sync)
			{
				Account.VipExperienceExpire = 1;   // a player whose VIP trial ran out long ago and who was asked about it
				Account.VipExperienceExpirePopup = 1;
			}
			LoginAgain();   // a returning player: no popups of a new one
			Wait(2f);
			long chips = User.chip;
			Click("COM_LobbyContents.OnClick_LuckyBox");
			SdkServer.Until(() => User.luckyBoxTicketPrice > 0);   // the free box opens by itself
			Assert.Equal(chips + 2000, User.chip);
			Assert.Equal(Account.Chips, User.chip);

			for (int open = 1; open <= 3; open++)
			{
				Click("Lobby.LuckyBox.LuckyBoxPopupData.OnFinishAnimation");   // the box's "open" animation ends
				Click("Lobby.LuckyBox.LuckyBoxPopupData.OnClickOpen");         // closes it
				SdkServer.Until(() => Find<LuckyBoxPopupData>() == null);
				long tickets = User.ticket;
				Click("COM_LobbyContents.OnClick_LuckyBox");
				SdkServer.Until(() => Find<LuckyBoxPopupData>() != null);
				EngineHost.Frame();
				Click("Lobby.LuckyBox.LuckyBoxPopupData.OnClickOpen");
				Answer(true);
				if (open < 3)
					SdkServer.Until(() => User.ticket == tickets - 5);
			}
			// 10 tickets buy two boxes; the third asks to go to the ticket store
			SdkServer.Until(() => Find<PopupStoreVip>() != null);
			Assert.Equal(0, Account.Ticket);
		}

		[Fact]
		public void VipPageListsTheTenTiersOfTheTable()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			Click("COM_LobbyBottom.OnClick_Vip");
			SdkServer.Until(() => Find<VipPanel>() != null);
			EngineHost.Frame();
			var details = Find<VipPanel>().GetComponentsInChildren<VipDetailController>(true);
			Assert.Equal(10, details.Length);
			// one line per benefit the tier has: tier 1 has no free spins, tier 10 has all nine
			Assert.Equal(8, Lines(details.Single(d => d.name == "vip01")));
			Assert.Equal(9, Lines(details.Single(d => d.name == "vip10")));
		}

		[Fact]
		public void MissionsShowTheServersProgress()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			Click("COM_LobbyTop.OnClick_Mission");
			SdkServer.Until(() => Find<Lobby.UpperMenuBar.Mission.MissionPanel>() != null);
			// the general missions are those of the player's level and tier that the server counts (mission.xml: ids 1-4)
			Assert.Equal(new[] { 1, 2, 3, 4 }, Main.Inst.gameManager.missionAchieveMgr.GetMissionList(true).Select(m => m.id).OrderBy(id => id));
			var panel = Find<Lobby.UpperMenuBar.Mission.MissionPanel>();
			SdkServer.Until(() => panel.GetComponentsInChildren<Lobby.UpperMenuBar.Mission.MissionItem>().Length == 4);   // one list item each
			// an item says what its type counts (mission 1 is of type 1, a like)
			var like = panel.GetComponentsInChildren<Lobby.UpperMenuBar.Mission.MissionItem>().Single(item => item.Id == 1);
			Assert.Equal("Like another player", Private<UILabel>(like, "explain").text);
			// the achievements tab lists one item per achievement type (achivement.xml: types 3 and 4)
			Click("COM_PopupMission.OnClickAchievement");
			SdkServer.Until(() => panel.GetComponentsInChildren<Lobby.UpperMenuBar.Mission.MissionItem>().Select(item => item.Id).OrderBy(id => id).SequenceEqual(new[] { 301, 401 }));
		}

		[Fact]
		public void LeaderboardShowsThePlayersRank()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			// another player wins a spin (lemons on the top row of reels 1-3), and has more chips
			var richer = Other("Richer");
			Send(richer, "slotjoin", "{\"slotId\":6}");
			Server.GameSlot.SetNextGrid(sdk.Server.Game, new[] { 8, 8, 8, 2, 3, 2, 3, 4, 5, 6, 2, 3, 4, 5, 6 });
			Send(richer, "slotaddreel", "{\"slotId\":6,\"bet\":100,\"line\":25}");
			lock (sdk.Server.Game.Sync)
				richer.Chips = User.chip * 2;
			Click("COM_LobbyTop.OnClick_LeaderBoard");
			// the chip leaders' panel names the player's place among everybody's chips, the friends' panel first place
			SdkServer.Until(() => COM_Leaderboard.Instance != null && MyRank("rankPanels1") != "");
			Assert.Equal("My rank: 2nd", MyRank("rankPanels1"));
			Assert.Equal("My rank: 1st", MyRank("rankPanels0"));

			// the chip leaders' detail page lists everybody, the richer player first
			Click("COM_Leaderboard.OnClickCasinoDetail");
			var casino = Private<Lobby.UpperMenuBar.LeaderBoard.RankChart>(COM_Leaderboard.Instance, "listWithoutTabPage");
			SdkServer.Until(() => Listed(casino).SequenceEqual(new[] { richer.CharacterId.ToString(), User.characterId }));
			// back on the main page, the winning page opens on its today tab, and its tabs switch the day
			Click("COM_Leaderboard.OnClose");
			Click("COM_Leaderboard.OnClickWinning");
			var winning = Private<Lobby.UpperMenuBar.LeaderBoard.RankChart>(COM_Leaderboard.Instance, "listWithTabPage");
			SdkServer.Until(() => winning.IsOpened && Tab(winning, "todayTab"));
			// the day's win page lists the winner
			SdkServer.Until(() => Listed(winning).SequenceEqual(new[] { richer.CharacterId.ToString() }));
			// a touch on a tab switches the day: nobody won yesterday, the week's page lists the winner
			Click("ColliderCheckerForNGUI.OnClick", "@yesterdayTab");
			Assert.True(Tab(winning, "yesterdayTab") && !Tab(winning, "todayTab"));
			SdkServer.Until(() => !Listed(winning).Any());
			Click("ColliderCheckerForNGUI.OnClick", "@thisWeekTab");
			SdkServer.Until(() => Listed(winning).SequenceEqual(new[] { richer.CharacterId.ToString() }));
		}

		[Fact]
		public void VipTrialStartsFromTheInviteAndAsksOnceTheServersExpiryHasPassed()
		{
			Server.GameLobbyJobs.SetVipTrialSeconds(sdk.Server.Game, 8);   // the server grants short trials
			GuestLoginToLobby();
			SpinAndBackToLobby();
			CloseNotices();
			// a new player's greeting; the lucky box asked for meanwhile and the invite follow once it has closed
			SdkServer.Until(() => Find<GameCommon.Npc>() != null);
			Click("COM_LobbyContents.OnClick_LuckyBox");
			Click("GameCommon.Npc.OnClose");
			SdkServer.Until(() => User.luckyBoxTicketPrice > 0);   // the free box opens by itself
			Click("Lobby.LuckyBox.LuckyBoxPopupData.OnFinishAnimation");
			Click("Lobby.LuckyBox.LuckyBoxPopupData.OnClickOpen");
			SdkServer.Until(() => Find<PopupVipExpInvite>() != null);
			Wait(5.5f);   // the invitation answers a touch after five seconds
			Click("PopupVipExpInvite.OnTouch");
			SdkServer.Until(() => Find<SimplePopup>() != null);
			EngineHost.Frame();
			Click("SimplePopup.OnClickConfirmButton");
			SdkServer.Until(() => User.bVipExperience);
			Assert.Equal(99, User.vip);   // the trial plays at the trial tier
			Assert.Equal(Account.VipExperienceExpire, User.vipExperienceTime);

			// the lobby asks once the server's clock has passed the expiry it gave; the answer "yes" opens the store
			Answer(true);
			SdkServer.Until(() => Account.VipExperienceExpirePopup == 1);
			Assert.True(Server.GameServer.Now() >= Account.VipExperienceExpire);
			SdkServer.Until(() => Find<PopupStoreVip>() != null);
			Assert.False(User.bVipExperience);
			Assert.Equal(0, User.vip);
		}

		[Fact]
		public void LuckySlotCostsTicketsAndPaysWhatTheServerDrew_CareGivesChipsToAPlayerWhoCannotBet()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			long tickets = User.ticket, chips = User.chip;
			Click("COM_LobbyTop.OnClick_Logo");
			Wait(1f);   // the slot builds its reels first
			Click("LobbyLuckySlotController.OnClick_Spin");
			Answer(true);
			var slot = Find<LobbyLuckySlotController>();
			SdkServer.Until(() => slot.resultPopup1.activeSelf || slot.resultPopup2.activeSelf || slot.resultPopup3.activeSelf);
			Assert.Equal(tickets - 3, User.ticket);   // config careslot_ticket
			if (slot.resultPopup2.activeSelf)
				Assert.Equal(chips + 5000, User.chip);   // care.xml chip1
			else if (slot.resultPopup3.activeSelf)
				Assert.Equal(5, Account.RemainFreeSpinCount);   // config careslot_freespin
			else
				Assert.Equal(5, User.inventory.Values.Sum());
			Assert.Equal(Account.Chips, User.chip);

			// the lobby offers care to a player with fewer chips than the smallest bet, once a day
			lock (sdk.Server.Game.Sync)
				Account.Chips = 50;
			LoginAgain();
			SdkServer.Until(() => Account.Chips == 50 + 5000);   // care.xml chip1, shown by the NPC after the lobby's other popups
			CloseNotices();
			Click("GameCommon.Npc.OnClose");   // the NPC hands it over in a reward popup
			SdkServer.Until(() => Find<RewardPopupData>() != null);
			Assert.Equal("A Gift for You", Private<UILabel>(Find<SimplePopup>(), "lblTitle").text);
			EngineHost.Frame();   // its Start readies its close
			Click("SimplePopup.OnClickClose");
			SdkServer.Until(() => Find<RewardPopupData>() == null);
			lock (sdk.Server.Game.Sync)
				Account.Chips = 50;
			LoginAgain();
			Wait(2f);
			Assert.Equal(50, Account.Chips);
		}

		// the notice first, then the lucky box event (for a player who has not opened one)
		static void CloseNotices()
		{
			foreach (var id in new[] { "1", "2" })
			{
				SdkServer.Until(() => ShownNotice() == id);
				EngineHost.Frame();
				Click("Popup.NoticeAndEventWnd.OnClick_Close");
			}
			SdkServer.Until(() => ShownNotice() == null);
		}

		static string ShownNotice()
		{
			var window = Find<Popup.NoticeAndEventWnd>();
			var data = window == null ? null : Private<Lobby.NoticeAndEventController.PopupData>(window, "data");
			return data == null ? null : data.id;
		}

		[Fact]
		public void NoticesShowTheNoticeThenTheEventOnceADay()
		{
			GuestLoginToLobby();
			SpinAndBackToLobby();
			CloseNotices();

			LoginAgain();   // seen today: not shown again
			Wait(3f);
			Assert.Null(ShownNotice());
		}
	}
}
