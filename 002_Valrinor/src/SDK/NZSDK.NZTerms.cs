/*
 * Wraps the terms requests to InterfaceBroker: blocking getters for whether new terms exist and
 * for the current version, showing a terms view, and saving agreements either blocking or through
 * a callback.
 */
namespace Valrinor.SDK
{
	using System;
	using System.Collections.Generic;
	using Valrinor.Internal;
	using Valrinor.SDK.Internal;

	public sealed class NZTerms
	{
		/// <summary>
		/// Fixed term codes that can be passed to ShowTermsView as termsCode.
		/// </summary>
		public static readonly string TermsCodeService = "E001";
		public static readonly string TermsCodePrivacy = "E002";
		public static readonly string TermsCodePushPlayer = "N002";
		public static readonly string TermsCodePushNight = "N003";

		public static bool hasNewTerms
		{
			get {
				// Sends an empty dictionary, not null, as parameters; the reply's "hasNewTerms" is
				// cast to bool.
				return InterfaceBroker.Request<bool>("Valrinor://Terms.hasNewTerms",
					() => new Dictionary<string, object>(),
					(code, description, contents) => (bool)contents["hasNewTerms"]
				).Acquire().content;
			}
		}

		public static string termsVersion
		{
			get {
				return InterfaceBroker.Request<string>("Valrinor://Terms.getTermsVersion",
					() => new Dictionary<string, object>(),
					(code, description, contents) => (string)contents["termsVersion"]
				).Acquire().content;
			}

		}

		public static void ShowTermsView(string termsCode)
		{
			// The request is not acquired, so this returns without a result, inside the Logger
			// scope.
			using (new Logger()) {
				InterfaceBroker.Request("Valrinor://Terms.showTermsView",
					() => new Dictionary<string, object> {
						{ "termsCode", termsCode }
					});
			}
		}

		public static NZResult SaveAgreement(string termsVersion, Dictionary<string, bool> agreements)
		{
			using (new Logger()) {
				// The Logger is disposed only after Acquire returns the result.
				return InterfaceBroker.Request("Valrinor://Terms.saveAgreement",
					() => new Dictionary<string, object> {
						{ "agreements", agreements },
						{ "termsVersion", termsVersion }
					}
				).Acquire();
			}
		}

		public static void SaveAgreement(string termsVersion, Dictionary<string, bool> agreements, Action<NZResult> callback)
		{
			// Runs the blocking overload through Async.RunAsync and passes its result to callback.
			Async.RunAsync(() => {
				return SaveAgreement(termsVersion, agreements);
			}, callback);
		}
	}
}
