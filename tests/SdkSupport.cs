// Test support for the SDK facade tests: the stand-in server on a free port, the SDK started as the game starts it
// (settings copy pointing at that server first in Resources), and a frame pump that waits for a callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Server;
using UnityEngine;
using Valrinor.SDK;
using Valrinor.SDK.Internal;

namespace Tests
{
	public sealed class SdkServer : IDisposable
	{
		public readonly StandIn Server = StandIn.Start(0, null);
		readonly string dir = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));

		public SdkServer()
		{
			var root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "002_Valrinor"))) root = Path.GetDirectoryName(root);
			var json = File.ReadAllText(Path.Combine(root, "002_Valrinor/Resources/Valrinor/ValrinorSharedData.json"));
			Directory.CreateDirectory(Path.Combine(dir, "Valrinor"));
			File.WriteAllText(Path.Combine(dir, "Valrinor/ValrinorSharedData.json"), json.Replace("127.0.0.1:18090", "127.0.0.1:" + Server.Port));
			Application.resourceRoots.Insert(0, dir);
		}

		// A fresh device (empty PlayerPrefs; or the same device started again) whose SDK is up and set to this server;
		// the test thread is the main thread.
		public void FreshDevice(bool sameDevice = false)
		{
			if (!sameDevice)
				Application.persistentDataPath = Path.Combine(dir, Guid.NewGuid().ToString("N"));
			Valrinor.Base.NZAsyncManager.mainThreadId = Thread.CurrentThread.ManagedThreadId;
			if (UnityEngine.Object.FindObjectOfType<NZApplication>() == null)
				NZApplication.Initialize();
			// the broker's frame object is gone after an engine reset by another test: the broker starts again
			var native = typeof(InterfaceBrokerNative).GetNestedType("InterfaceBrokerNativeObject", System.Reflection.BindingFlags.NonPublic);
			if (InterfaceBroker.impl is InterfaceBrokerNative && UnityEngine.Object.FindObjectOfType(native) == null)
				InterfaceBroker.Initialize();
			GalraLin.Internal.NZCore.instance.configuration = null;
			GalraLin.SDK.NZApplication.SetConfiguration(new Dictionary<string, object> {
				{ "infodeskUrl", Server.BaseUrl + "/infodesk" }, { "sessionUrl", "ws" + Server.BaseUrl.Substring(4) + "/session" },
				{ "openApiUrl", Server.BaseUrl + "/openapi" } });
			SignOut();
		}

		// Drops a sign-in that an earlier test left in the SDK, as a new start of the program would.
		static void SignOut()
		{
			var core = GalraLin.Internal.NZCore.instance;
			core.CloseSession();
			typeof(GalraLin.Internal.NZCore).GetMethod("RemoveAuthData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(core, new object[] { false });
		}

		// Starts a call and pumps frames until its callback comes.
		public static T Wait<T>(Action<Action<T>> call)
		{
			var got = default(T);
			var done = new ManualResetEventSlim();
			call(x => { got = x; done.Set(); });
			Until(() => done.IsSet);
			return got;
		}

		public static void Until(Func<bool> ok)
		{
			var until = DateTime.UtcNow.AddSeconds(15);
			while (!ok()) {
				if (DateTime.UtcNow > until) throw new TimeoutException("no callback");
				EngineHost.Frame();
				Thread.Sleep(2);
			}
		}

		// A URI through the same broker, for implementation calls the facade does not offer.
		public static NZResult<Dictionary<string, object>> Raw(string call, Dictionary<string, object> args)
		{
			return Wait<NZResult<Dictionary<string, object>>>(cb => InterfaceBroker.RequestAsync("Valrinor://" + call, () => args, (code, description, content) => content, null, cb));
		}

		// A new player on a fresh device (a sign-in service account of its own).
		public void SignIn()
		{
			FreshDevice();
			Wait<NZResult<bool>>(cb => NZApplication.Start(cb));
			var account = NZIdpAccount.CreateFacebookAccount("fb-" + Guid.NewGuid().ToString("N"), "fb-token");
			if (!Wait<NZResult>(cb => NZAuth.Authorize(account, cb)).isSuccess) throw new InvalidOperationException("sign-in failed");
		}

		public void Dispose()
		{
			SignOut();
			Application.resourceRoots.Remove(dir);
			Server.Stop();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}
}
