/*
 * Reads and sets push-notification switches through the platform bridge, keyed by an option string
 * such as PushOptionPlayer or PushOptionNight. IsEnablePush calls Acquire on a synchronous Request
 * and returns the reply's "enable" flag. EnablePush sends the option and the flag and returns only
 * a code and description.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {
	public sealed class NZPush {
		public static readonly string PushOptionPlayer = "player";
		public static readonly string PushOptionNight = "night";

		public static bool IsEnablePush(string pushOption) {
			return InterfaceBroker.Request("Valrinor://Push.isEnablePush", () => {
				
				Dictionary<string,object> request = new Dictionary<string, object>();
				request.Add("pushOption", pushOption);
				return request;
			}, (code, description, contents) => {
				return (bool)contents["enable"];
			}).Acquire(false).content;
		}


		private static Future<NZResult> _EnablePush(string pushOption, bool enable, Action<NZResult> callback) {
			using (new Logger()) {
				
				return InterfaceBroker.RequestAsync("Valrinor://Push.enablePush", () => {
					
					Dictionary<string,object> request = new Dictionary<string, object>();
					request.Add("pushOption", pushOption);
					request.Add("enable", enable);
					return request;
				}, null, callback);
			}
		}

		public static NZResult EnablePush(string pushOption, bool enable) {
			// The callback overload below starts the same request inside Async.RunAsync instead of
			// calling Acquire.
			return _EnablePush(pushOption, enable, null).Acquire(false);
		}

		public static void EnablePush(string pushOption, bool enable, Action<NZResult> callback) {
			Async.RunAsync(() => {
				_EnablePush(pushOption, enable, callback);
			});
		}
	}
}
