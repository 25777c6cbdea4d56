/*
 * Wraps an identity-provider implementation that is found by reflection and forwards calls to it
 * by member name. Create scans loaded assemblies whose full name contains Assembly-CSharp for a
 * public type in the Valrinor.SDK.IDP namespace whose name matches the code, and instantiates it.
 * Each instance method then invokes the member of the same name with the caller's callback. Login
 * stores the code in PlayerPrefs, and Logout and Unregister clear it, so lastIdpCode persists
 * across restarts.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using Valrinor.Base;

namespace Valrinor.SDK.Internal.IDP
{
#pragma warning disable CS0414, CS0429, CS1998

	internal class IntegratedIDProvider
	{
		public string idpCode { get; private set; }

		private object impl { get; set; }

		private Type type { get; set; }

		/// <summary>
		/// Sets up only the Facebook provider, and only when the shared editor data enables it.
		/// When no implementation exists, Create logs a warning and this step is skipped.
		/// </summary>
		public static void Initialize()
		{
			NZDebug.Verbose("IntegratedIDProvider::Initialize");

			if (Editor.NZSharedData.instance.useFacebook)
			{
				var fb = Create(NZIdpAccount.NZIdpCode.Facebook);

				if (fb != null)
				{
					fb.Initialize((success) => {
						NZDebug.Verbose("FB Initialized");
					});
				}
			}
		}

		public static bool IsIntegrated(string idpCode)
		{
			if (idpCode == NZIdpAccount.NZIdpCode.Facebook) return true;

			return false;
		}

		public static string lastIdpCode
		{
			get {
				// GetString with a null default yields null when nothing has been stored yet, for
				// example before the first login.
				var lastIdp = UnityEngine.PlayerPrefs.GetString("NZ_LastIdpCode", null);
				return lastIdp;
			}
			private set {
				UnityEngine.PlayerPrefs.SetString("NZ_LastIdpCode", value);
			}
		}

		public string accessToken {
			get {
				// With no implementation instance, the getters return null or false instead of
				// reflecting.
				if (impl == null) return null;
				return (string)type.GetProperty("accessToken").GetValue(impl, new object[] { });
			}
		}

		public string userId {
			get {
				if (impl == null) return null;
				return (string)type.GetProperty("userId").GetValue(impl, new object[] { });
			}
		}

		public bool isAuthorized {
			get {
				if (impl == null) return false;
				return (bool)type.GetProperty("isAuthorized").GetValue(impl, new object[] { });
			}
		}

		public static IntegratedIDProvider Create(string idpCode)
		{
			var inst = new IntegratedIDProvider();

			foreach (var assem in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assem.FullName.Contains("Assembly-CSharp"))
				{
					var assemTypes = assem.GetTypes().Where(x => x.IsPublic).Where(x => x.Namespace == "Valrinor.SDK.IDP");
					foreach(var t in assemTypes)
					{
						// Compares names ignoring case, so code "facebook" matches a type named
						// Facebook. The first match in assembly order wins.
						if (String.Compare(t.Name, idpCode, true) == 0)
						{
							inst.idpCode = idpCode;
							inst.type = t;
							// Activator.CreateInstance requires the implementation to have a
							// public parameterless constructor.
							inst.impl = Activator.CreateInstance(t);

							return inst;
						}
					}
				}
			}

			NZDebug.Warning("IntegratedIDProvider::Create : impl not found / " + idpCode);
			return null;
		}

		public void Initialize(Action<bool> callback)
		{
			NZDebug.Verbose("IntegratedIDProvider::Initialize" + idpCode);
			// Only Initialize catches reflection failures. Login, Logout, Unregister and Refresh
			// let them propagate to the caller.
			try
			{
				var cbParams = new object[] { callback };
				type.InvokeMember("Initialize", BindingFlags.InvokeMethod, null, impl, cbParams);
			}
			catch(Exception e)
			{
				NZDebug.Error("IntegratedIDProvider::Initialize()");
				NZDebug.Exception(e);
			}
		}

		public void Login(Action<bool> callback)
		{
			NZDebug.Verbose("IntegratedIDProvider::Login" + idpCode);
			var cbParams = new object[] { callback };
			type.InvokeMember("Login", BindingFlags.InvokeMethod, null, impl, cbParams);

			// The code is recorded as soon as the call is dispatched, before the callback reports
			// whether login succeeded.
			lastIdpCode = idpCode;
		}

		public void Logout(Action<bool> callback)
		{
			NZDebug.Verbose("IntegratedIDProvider::Logout : " + idpCode);
			var cbParams = new object[] { callback };
			type.InvokeMember("Logout", BindingFlags.InvokeMethod, null, impl, cbParams);

			lastIdpCode = null;
		}

		public void Unregister(Action<bool> callback)
		{
			NZDebug.Verbose("IntegratedIDProvider::Unregister" + idpCode);
			var cbParams = new object[] { callback };
			type.InvokeMember("Unregister", BindingFlags.InvokeMethod, null, impl, cbParams);

			lastIdpCode = null;
		}

		public void Refresh(Action<bool> callback)
		{
			NZDebug.Verbose("IntegratedIDProvider::Refresh" + idpCode);
			var cbParams = new object[] { callback };
			type.InvokeMember("Refresh", BindingFlags.InvokeMethod, null, impl, cbParams);
		}
	}
}
