namespace Valrinor.SDK
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	using Valrinor.Base;
	using Valrinor.SDK.Editor;
	using Valrinor.SDK.Internal;
	using Valrinor.SDK.Internal.IDP;
	using Valrinor.SDK.Mock;

	using UnityEngine;
	using UnityEngine.SceneManagement;
	using Valrinor.Internal;

	/// <summary>
	/// Unity allows one copy per GameObject and adds an NZRetain beside it automatically.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(NZRetain))]
	public sealed class NZApplication : MonoBehaviour
	{
		/// <summary>
		/// Set only by the first Awake that passes the initialized check; later components don't
		/// replace it.
		/// </summary>
		private static NZApplication instance;
		/// <summary>
		/// Created by the first OnEnable and shared by every component after that.
		/// </summary>
		internal static NZAsyncManager asyncManager;

		/// <summary>
		/// Static flag, so the setup in Awake runs once even when several components wake or
		/// CreateNZSdkObject calls Awake directly.
		/// </summary>
		private static bool initialized { get; set; }

		// -------------------------------------------------------------------------
		// API

		public static string sdkVersion
		{
			get {
				// Blocks on Acquire; the null parameter lambda sends no arguments, and the reply's
				// "sdkVersion" entry is cast to string.
				return InterfaceBroker.Request(
					"Valrinor://Application.getSdkVersion",
					() => null,
					(code, description, contents) => (string)contents["sdkVersion"]
				).Acquire().content;
			}
		}

		public static NZConfiguration configuration
		{
			get {
				return InterfaceBroker.Request(
					"Valrinor://Application.getConfiguration",
					() => null,
					(code, description, contents) => {
						// The cast throws InvalidCastException if the reply holds anything other
						// than a string-keyed dictionary.
						var spec = (Dictionary<string, object>)contents["configuration"];
						return new NZConfiguration(spec);
					}
				).Acquire().content;
			}
		}

		private void LoadPresets()
		{
			// Returns before touching the file unless shared data enables simulation.
			if (!NZSharedData.instance.useSimulation)
				return;

			NZDebug.Verbose("[Claim Lock]");
			// Relative path, resolved against the process working directory; ReadAllText throws if
			// the file is absent.
			var json = System.IO.File.ReadAllText("Assets/Valrinor/Editor/ValrinorPresets.json");
			// Each entry must have "uri" and "response" keys; a missing key throws
			// KeyNotFoundException in the loop.
			var presets = NZJson.JsonToObject<Dictionary<string, string>[]>(json);
			NZDebug.Verbose(json);
			foreach (var p in presets) {
				TestEnv.defineResponse(p["uri"], p["response"]);
			}
			NZDebug.Verbose("[Unclaim Lock]");
		}

		void Awake()
		{
			NZDebug.Verbose("NZApplication::Awake");
			// The flag is set before any setup step, so a reentrant Awake returns at once.
			if (!initialized) {
				initialized = true;
				instance = this;

				NZMock.Initialize();

				// Registered as a threaded callback, so it may run off the main thread; only
				// LogType.Exception entries are written, with empty zone and game names.
				Application.RegisterLogCallbackThreaded((condition, stackTrace, type) => {
					if (type == LogType.Exception) {
						NZDebug.Debug("UnhandledException : " + condition);
						var eventCode = "unityClientCrash";
						var zonename = "";
						var gamename = "";
						var spec = new Dictionary<string, object> {
							{"exception", condition},
							{"trace", stackTrace}
						};

						NZLogBucket.WriteBasicLog(eventCode, zonename, gamename, spec);
					}
				});

				// Must come before the switch below, which reads the configuration loaded here.
				NZSharedData.LoadSharedData(true);

				if (NZSharedData.instance == null) NZDebug.Error("NZSharedData -> null");

				// A debug level not listed leaves NZDebug.logLevel as it was.
				switch (NZSharedData.instance.configuration.debugLevel) {
				case NZConfiguration.NZDebugLevel.Verbose:
					{
						NZDebug.logLevel = NZDebug.LogLevel.VERBOSE;
						break;
					}
				case NZConfiguration.NZDebugLevel.Debug:
					{
						NZDebug.logLevel = NZDebug.LogLevel.DEBUG;
						break;
					}
				case NZConfiguration.NZDebugLevel.Error:
					{
						NZDebug.logLevel = NZDebug.LogLevel.ERROR;
						break;
					}
				case NZConfiguration.NZDebugLevel.None:
					{
						NZDebug.logLevel = NZDebug.LogLevel.NONE;
						break;
					}
				}
				NZDebug.Debug("ValrinorSDK::DebugLevel -> " + NZDebug.logLevel.ToString());

				// The broker has to be ready before any request, and the ID providers before Start
				// calls IsIntegrated or Create.
				InterfaceBroker.Initialize();
				IntegratedIDProvider.Initialize();
				NZDebug.Verbose("Start SDK");

				// Only in the Windows or macOS editor, and LoadPresets checks useSimulation as
				// well.
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
					NZDebug.Verbose("Simulation mode");

					LoadPresets();
				}
			}
		}

		void OnEnable()
		{
			// Start Coroutine For Callback
			if (asyncManager == null) {
				// OnEnable runs on Unity's main thread, so this records that thread's managed id.
				asyncManager = new NZAsyncManager();
				NZAsyncManager.mainThreadId = Thread.CurrentThread.ManagedThreadId;
			}
			// Each enable starts a coroutine on this component, with the shared manager.
			StartCoroutine(asyncManager.MainThreadActionCoroutine());
			NZDebug.Verbose("NZSdk::OnEnable");
		}

		void OnDisable()
		{
			NZDebug.Error("Error - NZSdk object disabled.");
		}

		void OnApplicationQuit()
		{
			NZDebug.Verbose("OnApplicationQuit");
			// asyncManager is always set here, because OnEnable runs before quit.
			asyncManager.OnDisable();
		}

		// -------------------------------------------------------------------------
		// Publics

		internal static void CreateNZSdkObject()
		{
			// Unregister all callbacks for NZGameServer component.
			NZGameServer.UnregisterGameServerMessageListeners();
			// These listeners are removed on every call, even when the component already exists.
			NZGameServer.UnregisterConnectionListeners();
			NZSession.UnregisterOnlinePushListeners();

			// FindObjectOfType sees only active objects, so an inactive NZSdk leads to a new one
			// being made.
			var needInstance = (FindObjectOfType<NZApplication>() == null);
			if (needInstance == false)
				return;

			var gameObj = new GameObject("NZSdk");
			var nzSdkObj = gameObj.AddComponent<NZApplication>();

			// If Unity has already run Awake during AddComponent, the initialized flag makes this
			// call do nothing.
			nzSdkObj.Awake();
		}

		public static void Initialize()
		{
			// The initialize request is sent without Acquire, so this method doesn't wait for its
			// result.
			CreateNZSdkObject();
			InterfaceBroker.Request(
				"Valrinor://Application.initialize",
				() => null
			);
		}

		static NZResult<bool> Start()
		{
			return InterfaceBroker.Request(
				"Valrinor://Application.start",
				() => null,
				(code, description, contents) => {
					// Test mode forces verbose logging even when the reply code is a failure.
					if (contents.ContainsKey("isTestMode") && (bool)contents["isTestMode"]) {
						NZDebug.logLevel = NZDebug.LogLevel.VERBOSE;
						NZDebug.Warning("isTestMode -> True");
					}

					if (code == NZResult.NZResultCode.Success) {
						var isAuthorized = (bool)contents["isAuthorized"];

						var idpAccount = NZAuth.idpAccount;
						// A null default tells "never stored" (null) apart from "stored empty"
						// ("").
						var lastIdpCode = PlayerPrefs.GetString("NZ_LastIdpCode", null);

						NZDebug.Verbose("isAuthorized : " + isAuthorized + " / idpAccountIsNull : " + (idpAccount == null));
						if (lastIdpCode == null)
							NZDebug.Verbose("NZLastIdpCode -> null.");
						else
							NZDebug.Verbose("NZLastIdpCode -> |" + lastIdpCode + "|");

						// Trace: lastIdpCode "" and no idpAccount give false, whatever
						// isAuthorized the reply holds.
						if (lastIdpCode == "" && idpAccount == null) {

							// AutoAuthorization after pressing the home button (android)
							// Even if the information is recorded,
							// NZSDK says the user is not logged in.
							// HomeButton -> UnAuthorized(unregister ...) -> KillProcess -> relaunch case
							// In this case, do not count as login.

							return false;

						} else if (lastIdpCode != null && IntegratedIDProvider.IsIntegrated(lastIdpCode)) {
							// Rebuilds the integrated account from the stored code and, if it is
							// authorized, authorizes the SDK with its idpCode, token and userId.
							NZAuth.unityAccount = IntegratedIDProvider.Create(lastIdpCode);
							if (NZAuth.unityAccount != null && NZAuth.unityAccount.isAuthorized) {
								var idpAccountDict = new Dictionary<string, object> {
									{"idpCode", NZAuth.unityAccount.idpCode},
									{"accessToken", NZAuth.unityAccount.accessToken},
									{"userId", NZAuth.unityAccount.userId}
								};
								var idpAccount2 = new NZIdpAccount(idpAccountDict);
								var result = NZAuth.Authorize(idpAccount2);
								if (result.isSuccess) {
									return true;
								} else {
									NZDebug.Verbose("NZApplication::Start - Authorize failed (" + result.code + ")");
									// A NotAuthorized reply clears the stored integrated account;
									// other failures keep it.
									if (result.code == NZResult.NZResultCode.NotAuthorized)
										NZAuth.ResetUnityAccount();
									return false;
								}
							} else {
								NZDebug.Verbose("NZApplication::Start - unityAccount not authorized");
								return false;
							}
						} else {
							// Trace: lastIdpCode null, or a code that isn't integrated, returns
							// the reply's isAuthorized unchanged.
							return isAuthorized;
						}

					} else {
						return false;
					}
				}
			).Acquire();
		}

		public static NZResult Start(out bool isAuthorized)
		{
			CreateNZSdkObject();
			var result = NZApplication.Start();
			// false on every failure path, because the response lambda returns false there.
			isAuthorized = result.content;
			return result;
		}

		public static void Start(Action<NZResult<bool>> callback)
		{
			CreateNZSdkObject();
			// Wraps the blocking Start in Async.RunAsync; the next overload gets the result and
			// the flag as separate arguments.
			Async.RunAsync(() => NZApplication.Start(), callback);
		}

		public static void Start(Action<NZResult, bool> callback)
		{
			CreateNZSdkObject();
			Async.RunAsync(() => NZApplication.Start(), callback);
		}

		static Future<NZResult> _Resume(Action<NZResult> callback)
		{
			// With an integrated account, it refreshes first and then either resumes with the
			// refreshed token or unauthorizes, and the future is produced in each branch.
			if (NZAuth.unityAccount != null) {
				var ft = new Future<NZResult>();
				// reconstruct account
				NZAuth.unityAccount.Refresh((isAuthorized) => {
					if (isAuthorized) {
						var idpAccountDict = new Dictionary<string, object> {
							{"idpCode", NZAuth.unityAccount.idpCode },
							{"accessToken", NZAuth.unityAccount.accessToken },
							{"userId", NZAuth.unityAccount.userId }
						};
						var idpAccount = new NZIdpAccount(idpAccountDict);
						_Resume(idpAccount, (result) => {
							// NotAuthorized clears the integrated account, then the future is
							// produced and the callback runs, in that order.
							if (result.code == NZResult.NZResultCode.NotAuthorized)
								NZAuth.ResetUnityAccount();
							ft.Produce(result);
							if (callback != null)
								callback(result);
						});
					} else {
						NZAuth.Unauthorize((result) => {
							if (callback != null)
								callback(result);
							ft.Produce(result);
						});
					}
				});
				// Returned before Refresh finishes; Resume() blocks on it with Acquire.
				return ft;
			} else {
				return InterfaceBroker.RequestAsync(
					"Valrinor://Application.resume",
					() => null,
					null,
					callback
				);
			}
		}

		public static NZResult Resume()
		{
			return _Resume(null).Acquire();
		}

		public static void Resume(Action<NZResult> callback)
		{
			_Resume(callback);
		}

		static Future<NZResult> _Resume(NZIdpAccount account, Action<NZResult> callback)
		{
			// account.AsDictionary() runs inside the parameter lambda, only when the request is
			// built.
			return InterfaceBroker.RequestAsync(
				"Valrinor://Application.resume",
				() => new Dictionary<string, object> {
					{ "account", account.AsDictionary() }
				},
				null,
				callback
			);
		}

		public static NZResult Resume(NZIdpAccount account)
		{
			return _Resume(account, null).Acquire(true);
		}

		public static void Resume(NZIdpAccount account, Action<NZResult> callback)
		{
			_Resume(account, callback);
		}

		static Future<NZResult> _Pause(Action<NZResult> callback)
		{
			return InterfaceBroker.RequestAsync(
				"Valrinor://Application.pause",
				() => null,
				null,
				callback
			);
		}

		public static NZResult Pause()
		{
			return _Pause(null).Acquire(true);
		}

		public static void Pause(Action<NZResult> callback)
		{
			// The pause result is dropped, and the callback gets Success straight away, whatever
			// the request returns.
			_Pause(_ => {
			});

			callback(NZResult.Create(NZResult.NZResultCode.Success));
		}

		public static NZResult<bool> RequestPermission(string permission)
		{
			return InterfaceBroker.Request(
				"Valrinor://Application.requestPermission",
				() => new Dictionary<string, object> {
					{"permission", permission}
				},
				(code, description, content) => {
					// "granted" is read only on Success; every other code gives false.
					if (code == NZResult.NZResultCode.Success) return (bool)content["granted"];
					return false;
				}
			).Acquire();
		}

		public static void RequestPermission(string permission, Action<NZResult<bool>> callback)
		{
			Async.RunAsync(() => RequestPermission(permission), callback);
		}

		// -------------------------------------------------------------------------
		// Messages

		public void OnResponse(string message)
		{
			// Both handlers pass the raw message to the broker unchanged; they differ only in the
			// log text.
			NZDebug.Verbose("NZSdk::OnResponse : " + message);
			InterfaceBroker.NotifyResponse(message);
		}

		public void OnResponseV1(string message)
		{
			NZDebug.Verbose("NZSdk::OnResponseV1 : " + message);
			InterfaceBroker.NotifyResponse(message);
		}
	}
}
