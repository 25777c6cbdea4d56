// Start jobs through the host's scene table, against the stand-in server started in the test.
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GameStartTests : GameTest
	{
		[Fact]
		public void GuestLoginReachesTheLobbyWithTheAccountsChips()
		{
			// the login buttons are hidden at start and show once the platform has started
			GuestLoginToLobby();

			Assert.Equal(Account.Chips, User.chip);
			Assert.True(User.chip > 0);

			// an exception the game logs after login goes to the game server as an error report
			Debug.LogException(new System.InvalidOperationException("a test crash"));
			SdkServer.Until(() => Account.ErrorLogs.Exists(log => log.Contains("a test crash")));
		}

		void FacebookLoginToLobby()
		{
			StartToLogin();
			Click("SceneLogin.OnClick_FacebookLogin");
			WaitLobby();
		}

		[Fact]
		public void FacebookLoginReachesTheLobby()
		{
			FacebookLoginToLobby();

			Assert.Equal("facebook", Account.AccessType);
			Assert.Equal(Account.Chips, User.chip);
		}

		[Fact]
		public void AReturningFacebookPlayerReachesTheLobbyWithoutAClick()
		{
			FacebookLoginToLobby();
			var id = User.characterId;

			Restart();
			EngineHost.LoadScene(Scenes.First);
			WaitLobby();

			Assert.Equal(id, User.characterId);
		}

		[Fact]
		public void AReturningGuestGetsTheButtonsAndOneClickReachesTheSameCharacter()
		{
			GuestLoginToLobby();
			var id = User.characterId;

			// the platform signs the saved device account in again at start, but only a Facebook account goes on to the
			// game login without a click (SceneLogin.StartGame); the click then needs no new platform sign-in
			Restart();
			GuestLoginToLobby();

			Assert.Equal(id, User.characterId);
			Assert.Single(sdk.Server.Game.Accounts);
		}

		// A new start of the program on the same device: only what was saved stays.
		void Restart()
		{
			EngineHost.Reset();
			Scenes.Register();
			sdk.Restart();
		}

		[Fact]
		public void WithNoServerTheNetworkErrorPopupLeadsBackToLogin()
		{
			sdk.Server.Stop();
			EngineHost.LoadScene(Scenes.First);
			SdkServer.Until(() => Object.FindObjectOfType<PopupSelect>() != null);
			EngineHost.Frame();
			var popup = Object.FindObjectOfType<PopupSelect>();
			Assert.EndsWith("(CODE: 1001)", popup.transform.Find("Window/DescLabel").GetComponent<UILabel>().text);
			Assert.False(LoginButtons());

			var login = Object.FindObjectOfType<SceneLogin>();
			Click("PopupSelect.OnClickConfirm");
			SdkServer.Until(() => Scene == "Login" && Object.FindObjectOfType<SceneLogin>() != login);
		}
	}
}
