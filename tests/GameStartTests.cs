// Start jobs through the host's scene table, against the stand-in server started in the test.
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GameStartTests : IDisposable
	{
		readonly SdkServer sdk = new SdkServer();

		public GameStartTests()
		{
			EngineHost.Reset();
			Scenes.Register();
			sdk.FreshDevice();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			sdk.Dispose();
		}

		static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		static bool? LoginButtons()
		{
			var login = UnityEngine.Object.FindObjectOfType<SceneLogin>();
			return login == null ? (bool?)null : login.containerButtons.gameObject.activeSelf;
		}

		static void Click(string handler)
		{
			SdkServer.Until(() => Scenes.Click(handler));
		}

		[Fact]
		public void GuestLoginReachesTheLobbyWithTheAccountsChips()
		{
			EngineHost.LoadScene(Scenes.First);
			// the login buttons are hidden at start and show once the platform has started
			SdkServer.Until(() => Scene == "Login" && LoginButtons() == false);
			SdkServer.Until(() => LoginButtons() == true);
			Click("SceneLogin.OnClick_GuestLogin");
			SdkServer.Until(() => Scene == "Lobby" && SceneLobbyV2.Inst != null);

			var user = Main.Inst.gameManager.UserMgr.Get();
			var account = sdk.Server.Game.Accounts[long.Parse(user.characterId)];
			Assert.Equal(account.Chips, user.chip);
			Assert.True(user.chip > 0);
		}
	}
}
