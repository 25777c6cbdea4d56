// Test support for the game's jobs: the stand-in server on a free port, the host's scene table, a fresh device,
// and the guest login that most jobs start from.
using System;
using UnityEngine;

namespace Tests
{
	public class GameTest : IDisposable
	{
		protected readonly SdkServer sdk = new SdkServer();

		public GameTest()
		{
			NewDevice();
		}

		// The engine anew with the host's scene table, on a fresh device.
		protected void NewDevice()
		{
			EngineHost.Reset();
			Scenes.Register();
			sdk.FreshDevice();
		}

		public virtual void Dispose()
		{
			AssetBundleManager.CancelDownload();   // the game's own list of running downloads outlives the engine's reset
			EngineHost.Reset();
			sdk.Dispose();
		}

		protected static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		protected static bool? LoginButtons()
		{
			var login = UnityEngine.Object.FindObjectOfType<SceneLogin>();
			return login == null ? (bool?)null : login.containerButtons.gameObject.activeSelf;
		}

		// Clicks as the host does, once something active holds the handler.
		protected static void Click(string handler, params object[] args)
		{
			SdkServer.Until(() => Scenes.Click(handler, args));
		}

		// Starts the program and waits on Login until the platform has started and the login buttons show.
		protected static void StartToLogin()
		{
			EngineHost.LoadScene(Scenes.First);
			SdkServer.Until(() => Scene == "Login" && LoginButtons() == false);
			SdkServer.Until(() => LoginButtons() == true);
		}

		// frames for `seconds` of game time
		protected static void Wait(float seconds)
		{
			float end = Time.time + seconds;
			SdkServer.Until(() => Time.time >= end);
		}

		protected static void WaitLobby()
		{
			SdkServer.Until(() => Scene == "Lobby" && SceneLobbyV2.Inst != null);
		}

		protected void GuestLoginToLobby()
		{
			StartToLogin();
			Click("SceneLogin.OnClick_GuestLogin");
			WaitLobby();
		}

		// Waits until the lobby is ready, closing its daily spin window (a new day's) each time the lobby opens it, as its
		// result popup would: the contents panel opens it on the lobby's entrance, the scene again a second later.
		protected static void CloseDailySpinUntilLobbyReady()
		{
			SdkServer.Until(() =>
			{
				if (UnityEngine.Object.FindObjectOfType<LobbyDailySpinController>() != null)
					LobbyWindowController.CLOSE();
				return SceneLobbyV2.Inst.LoadingPanel == null;
			});
		}

		protected static Define.InfoRule.UserInfo User { get { return Main.Inst.gameManager.UserMgr.Get(); } }

		// A field that the game's object keeps to itself (an inspector part or its own state), as the test reads it.
		protected static T Private<T>(object holder, string field)
		{
			for (var t = holder.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null)
					return (T)f.GetValue(holder);
			}
			throw new MissingFieldException(holder.GetType().Name, field);
		}

		// The server's account of the player signed in on the client.
		protected Server.Account Account { get { return sdk.Server.Game.Accounts[long.Parse(User.characterId)]; } }

		// A second account on the stand-in server (the friend, the table mate, the gift's receiver).
		protected Server.Account Other(string name = "Friend")
		{
			lock (sdk.Server.Game.Sync)
			{
				var other = sdk.Server.Game.CreateAccount("guest", "other-" + name);
				other.Name = name;
				return other;
			}
		}

		protected void MakeFriends(Server.Account a, Server.Account b)
		{
			lock (sdk.Server.Game.Sync)
			{
				a.Friends.Add(b.CharacterId);
				b.Friends.Add(a.CharacterId);
			}
		}

		// a command of the stand-in server sent as `who` (the other player's client)
		protected string Send(Server.Account who, string key, string body)
		{
			using (var http = new System.Net.Http.HttpClient())
				return http.PostAsync(sdk.Server.BaseUrl + "/game/" + key + "?cid=" + who.CharacterId, new System.Net.Http.StringContent(body)).Result.Content.ReadAsStringAsync().Result;
		}
	}
}
