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

		// frames for `seconds` of game time (the lobby opens its daily spin after a second)
		static void Wait(float seconds)
		{
			float end = Time.time + seconds;
			SdkServer.Until(() => Time.time >= end);
		}

		// answers the yes/no popup once it shows (its buttons are wired in its Start)
		static void Answer(bool yes)
		{
			SdkServer.Until(() => Find<PopupSelect>() != null);
			EngineHost.Frame();
			Click(yes ? "PopupSelect.OnClickConfirm" : "PopupSelect.OnClickCancle");
		}

		static int DailyBonus(string column) { return ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(1, column); }

		[Fact]
		public void FreeChipsPayTheTiersBonusAndTheButtonCountsDownAfterTheNextLogin()
		{
			GuestLoginToLobby();
			long chips = Account.Chips;
			Click("COM_LobbyContents.OnClick_FreeChips");
			SdkServer.Until(() => Account.FreeChipsAt > 0);
			Assert.Equal(chips + 1000, Account.Chips);   // vip_tier 0: freechip_bonus 1000, cool time 4 h

			Main.Inst.LoadScene("Login");
			SdkServer.Until(() => LoginButtons() == false);
			SdkServer.Until(() => LoginButtons() == true);
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
			Assert.Equal(Account.FreeChipsAt, User.tsFreechip);
			var button = Find<COM_LobbyFreechipsEffect>();
			SdkServer.Until(() => button.labelCountdown.text.StartsWith("03:59"));
		}

		[Fact]
		public void DailySpinStopsOnTheServersSlotThenATicketBuysAnotherSpin()
		{
			GuestLoginToLobby();
			long chips = User.chip, tickets = User.ticket;
			Wait(1.5f);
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
	}
}
