/*
 * Asks the platform bridge to show the starting or ending promotion popups and reports an optional
 * deep link. Each private method sends an empty request. It returns the "deepLinkUrl" string only
 * when the code is success and the key is present, and null otherwise. The public overloads start
 * that request inside Async.RunAsync, except the obsolete no-argument form, which starts it
 * directly.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {
	public sealed class NZPromotionUI {

		private static Future<NZResult<string>> _ShowStartingPromotionPopups(Action<NZResult<string>> callback) {
			using (new Logger()) {
				
				return InterfaceBroker.RequestAsync("Valrinor://PromotionUI.showStartingPromotionPopups", () => {
					return new Dictionary<string,object>();
				}, (code, description, content) => {
					if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl")) return (string)content["deepLinkUrl"];
					return null;
				}, null, callback);
			}
		}

		[System.Obsolete]
		public static void ShowStartingPromotionPopups() {
			// Fires the request without a callback and drops the returned future, so the caller
			// receives no result.
			_ShowStartingPromotionPopups(null);
		}

		[System.Obsolete]
		public static void ShowStartingPromotionPopups(Action<NZResult> callback) {
			Async.RunAsync(() => {
				// Passes the NZResult<string> as its NZResult base, so this signature exposes code
				// and description but not the typed deep link.
				_ShowStartingPromotionPopups((x) => callback(x));
			});
		}

		public static void ShowStartingPromotionPopups(Action<NZResult<string>> callback) {
			Async.RunAsync(() => {
				_ShowStartingPromotionPopups(callback);
			});
		}


		private static Future<NZResult<string>> _ShowEndingPromotionPopup(Action<NZResult<string>> callback) {
			using (new Logger()) {

				return InterfaceBroker.RequestAsync("Valrinor://PromotionUI.showEndingPromotionPopup", () => {
					return new Dictionary<string,object>();
					}, (code, description, content) => {
					if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl")) return (string)content["deepLinkUrl"];
				return null;
				}, null, callback);
			}
		}

		[System.Obsolete]
		public static void ShowEndingPromotionPopup(Action<NZResult> callback) {
			Async.RunAsync(() => {
				_ShowEndingPromotionPopup((x) => callback(x));
			});
		}

		/// <summary>
		/// The non-obsolete ending variant has a plural name, unlike the obsolete singular overload
		/// above.
		/// </summary>
		public static void ShowEndingPromotionPopups(Action<NZResult<string>> callback) {
			Async.RunAsync(() => {
				_ShowEndingPromotionPopup(callback);
			});
		}

	}
}
