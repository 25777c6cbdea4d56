/*
 * Wraps one promotion record from the platform bridge, along with the calls that fetch or apply
 * promotions. Each request has a private method that builds the request dictionary for an
 * InterfaceBroker URI and, where needed, converts the reply into content. The public overloads
 * either call Acquire on that future without a callback, or start it inside Async.RunAsync and
 * pass the result to a callback. Getters read fields through GetValueOrDefault, so a missing field
 * comes back as -1, null or None instead of throwing.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {

	[System.Serializable]
	public sealed class NZPromotion : NZObject<string, object>
	{
		private static readonly string keySequence = "seq";
		private static readonly string keyName = "name";
		private static readonly string keyBeginTime = "beginTime";
		private static readonly string keyEndTime = "endTime";
		private static readonly string keyLinkUrl = "linkUrl";
		private static readonly string keyPortraitImageUrl = "verticalImageUrl";
		private static readonly string keyLandscapeImageUrl = "horizontalImageUrl";
		private static readonly string keyApplyType = "applyType";

		public enum NZPromotionType
		{
			Starting,
			Ending,
			Hidden,
			STARTING = Starting // the name the game uses; declared after Starting so the value still prints as Starting
		}

		public enum NZPromotionApplyType
		{
			None,
			Click,
			Show
		}

		private static Future<NZResult<List<NZPromotion>>> _LoadPromotions(NZPromotionType type, Action<NZResult<List<NZPromotion>>> callback) {
			using (new Logger()) {
				
				return InterfaceBroker.RequestAsync("Valrinor://Promotion.loadPromotions", () => {
					
					Dictionary<string,object> request = new Dictionary<string, object>();
					// The enum name is sent as text; for example, Hidden becomes "Hidden", so
					// renaming a member changes the request.
					request.Add("promotionType", type.ToString());
					
					return request;
				}, (code, description, contents) => {
					List<NZPromotion> promotions = new List<NZPromotion>();
					if ( code == NZResult.NZResultCode.Success ) NZDebug.Verbose(contents["promotions"].GetType().Name);
					// A failure code or an empty list yields an empty list, not null. Each element
					// must be a Dictionary<string,object> to become an NZPromotion.
					if ( code == NZResult.NZResultCode.Success && ((System.Collections.IList)contents["promotions"]).Count > 0 ) {
						System.Collections.IList promotionList = (System.Collections.IList)contents["promotions"];
						foreach (Dictionary<string,object> promotionDict in promotionList)
						{
							promotions.Add(new NZPromotion(promotionDict));
						}
					}
					return promotions;
				}, null, callback);
			}
		}

		public static NZResult<List<NZPromotion>> LoadPromotions(NZPromotionType type) {
			return _LoadPromotions(type, null).Acquire();
		}

		public static void LoadPromotions(NZPromotionType type, Action<NZResult<List<NZPromotion>>> callback) {
			Async.RunAsync(() => {
				_LoadPromotions(type, callback);
			});
		}

		public static void LoadPromotions(NZPromotionType type, Action<NZResult,List<NZPromotion>> callback) {
			Async.RunAsync(() => {
				_LoadPromotions(type, (result) => {
					// Splits the typed result into the result itself and its content for the
					// two-argument callback form.
					callback(result, result.content);
				});
			});
		}


		private static Future<NZResult<NZPromotion>> _LoadEndingPromotion(Action<NZResult<NZPromotion>> callback) {
			using (new Logger()) {

				
				return InterfaceBroker.RequestAsync("Valrinor://Promotion.loadEndingPromotion", () => {
					
					Dictionary<string,object> request = new Dictionary<string, object>();
					return request;
				}, (code, description, contents) => {
					if ( code == NZResult.NZResultCode.Success ) {
						// "promotion" is read only on a success reply; any other code gives null
						// content.
						return new NZPromotion((Dictionary<string,object>)contents["promotion"]);
					}
					return null;
				}, null, callback);
			}
		}

		public static NZResult<NZPromotion> LoadEndingPromotion() {
			return _LoadEndingPromotion(null).Acquire();
		}

		public static void LoadEndingPromotion(Action<NZResult<NZPromotion>> callback) {
			Async.RunAsync(() => {
				_LoadEndingPromotion(callback);
			});
		}

		public static void LoadEndingPromotion(Action<NZResult,NZPromotion> callback) {
			// Unlike the other two-argument overload, this runs the synchronous
			// LoadEndingPromotion inside Async.RunAsync<NZPromotion> and passes callback to that
			// helper.
			Async.RunAsync<NZPromotion>(() => {
				return LoadEndingPromotion();
			}, callback);
		}

		
		
		private Future<NZResult> _Apply(Action<NZResult> callback) {
			using (new Logger()) {

				
				return InterfaceBroker.RequestAsync("Valrinor://Promotion.apply", () => {
					
					Dictionary<string,object> request = new Dictionary<string, object>();
					// Sends this promotion's own dictionary as the "promotion" field. No converter
					// is passed, so the result is a plain NZResult with only code and description.
					request.Add("promotion", AsDictionary());
					return request;
				}, null, callback);
			}
		}

		public NZResult Apply() {
			return _Apply(null).Acquire();
		}

		public void Apply(Action<NZResult> callback) {
			Async.RunAsync(() => {
				_Apply(callback);
			});
		}
		
		// 순서 
		public int sequence {
			get {
				// Returns -1 when "seq" is missing. Numbers stored as other widths are converted,
				// so a stored long 3 reads as 3.
				return this.GetValueOrDefault(keySequence, -1);
			}
		}

		public string name {
			get {
				return this.GetValueOrDefault(keyName, (string)null);
			}
		}

		// 프로모션 시작 시간
		public long beginTime {
			get {
				// -1 marks a missing "beginTime", and endTime below uses the same fallback.
				return this.GetValueOrDefault(keyBeginTime, -1L);
			}
		}

		public long endTime {
			get {
				return this.GetValueOrDefault(keyEndTime, -1L);
			}
		}

		public string linkUrl {
			get {
				return this.GetValueOrDefault(keyLinkUrl, (string)null);
			}
		}

		/// <summary>
		/// Portrait reads the "verticalImageUrl" key, and landscape below reads
		/// "horizontalImageUrl".
		/// </summary>
		public string portraitImageUrl {
			get {
				return this.GetValueOrDefault(keyPortraitImageUrl, (string)null);
			}
		}

		public string landscapeImageUrl {
			get {
				return this.GetValueOrDefault(keyLandscapeImageUrl, (string)null);
			}
		}

		public NZPromotionApplyType applyType {
			get {
				// Matched by name ignoring case, so "click" gives Click. An absent or unrecognised
				// value gives None.
				return this.GetValueOrDefault(keyApplyType, NZPromotionApplyType.None);
			}
		}

		internal NZPromotion(Dictionary<string,object> dic) : base(dic) {
		}
	}

}
