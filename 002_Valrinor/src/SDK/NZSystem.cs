/*
 * Exposes device and locale details fetched through the platform bridge. Each bridge-backed
 * property sends a synchronous Request with no payload and picks one named entry from the reply.
 * Every read therefore makes a fresh request instead of using a stored value. Only osName is
 * computed locally, from Unity's Application.platform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {

	public sealed class NZSystem {

		private static Future<NZResult> _UpdateLanguageCode(string code, Action<NZResult> callback) {
			// The language code is sent as "languageCode". No converter is passed, so the result
			// holds only code and description.
			return InterfaceBroker.RequestAsync("Valrinor://System.updateLanguageCode", () => {
				
				Dictionary<string,object> request = new Dictionary<string, object>();
				request.Add("languageCode", code);
				return request;
			}, null, callback);
		}

		public static NZResult UpdateLanguageCode(string code) {
			return _UpdateLanguageCode(code, null).Acquire();
		}

		public static void UpdateLanguageCode(string code, Action<NZResult> callback) {
			// Calls the private method directly, not inside Async.RunAsync, and discards the
			// returned future.
			_UpdateLanguageCode(code, callback);
		}

		public static string deviceId {
			get {
				return InterfaceBroker.Request("Valrinor://System.getDeviceId", () => {
					return null;
					}, (code, description, contents) => {
						// The converter reads "deviceId" from the reply's contents. Each getter
						// below does the same with its own key, such as "networkConnected", which
						// is cast to bool.
						return (string)contents["deviceId"];
				}).Acquire(false).content;
			}
		}

		public static string networkType {
			get {
				return InterfaceBroker.Request("Valrinor://System.getNetworkType", () => {
					return null;
					}, (code, description, contents) => {
						return (string)contents["networkType"];
				}).Acquire(false).content;
			}
		}

		public static string countryCode {
			get {
				return InterfaceBroker.Request("Valrinor://System.getCountryCode", () => {
					return null;
					}, (code, description, contents) => {
						return (string)contents["countryCode"];
				}).Acquire(false).content;
			}
		}

		public static string languageCode {
			get {
				return InterfaceBroker.Request("Valrinor://System.getLanguageCode", () => {
					return null;
					}, (code, description, contents) => {
						return (string)contents["languageCode"];
				}).Acquire(false).content;
			}
		}

		public static string deviceModel {
			get {
				return InterfaceBroker.Request("Valrinor://System.getDeviceModel", () => {
					return null;
					}, (code, description, contents) => {
						return (string)contents["deviceModel"];
				}).Acquire(false).content;
			}
		}

		public static bool isNetworkConnected {
			get {
				return InterfaceBroker.Request("Valrinor://System.isNetworkConnected", () => {
					return null;
					}, (code, description, contents) => {
						return (bool)contents["networkConnected"];
				}).Acquire(false).content;
			}
		}

		public static string advertisingId {
			get {
				return InterfaceBroker.Request("Valrinor://System.getAdvertisingId", () => {
						return null;
						}, (code, description, contents) => {
						return (string)contents["advertisingId"];
				}).Acquire(false).content;
			}
		}

		public static string osName
		{
			get
			{
				// Android and iOS get fixed short names. Any other platform uses its lowercased
				// enum name, so RuntimePlatform.WindowsEditor gives "windowseditor".
				if (Application.platform == RuntimePlatform.Android)
					return "android";
				if (Application.platform == RuntimePlatform.IPhonePlayer)
					return "ios";
				return Application.platform.ToString().ToLower();
			}
		}
	}
}
