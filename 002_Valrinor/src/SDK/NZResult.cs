/*
 * Carries the outcome of a bridge call as a dictionary with "code" and "description" entries. code
 * falls back to Failure (9999) when its entry is missing, and isSuccess is true only for 200, so a
 * result built from an empty dictionary counts as failed. NZResultCode gives the codes as int
 * fields, and _NZResultCode repeats many of them as an enum.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valrinor.SDK {
	[System.Serializable]
	public class NZResult : NZObject<string, object> {
		/// <summary>
		/// These are static readonly fields, not constants, so they can't serve as switch case
		/// labels; compare with == instead. NotExistData and AlreadyUsedIDPAccount share the value
		/// 406.
		/// </summary>
		public class NZResultCode
		{
			public static readonly int Success = 200;
			public static readonly int BadRequest = 400;
			public static readonly int AuthFailure = 401;
			public static readonly int Forbidden = 403;
			public static readonly int NotFound = 404;
			public static readonly int NotExistData = 406;
			public static readonly int AlreadyUsedIDPAccount = 406;
			public static readonly int ConflictData = 409;
			public static readonly int InternalError = 500;
			public static readonly int ServiceUnavailable = 503;
			public static readonly int NetworkFailure = 1001;
			public static readonly int ServerTimeout = 2001;
			public static readonly int ServerException = 2002;
			public static readonly int ServerInvalidResponse = 2003;
			public static readonly int ServerConnectionFailed = 2004;
			public static readonly int InitializationFailed = 3000;
			public static readonly int NotInitialized = 3001;
			public static readonly int NotAuthorized = 3002;
			public static readonly int InvalidParameter = 4000;
			public static readonly int ClientException = 4001;
			public static readonly int InvalidState = 4002;
			public static readonly int IdpAuthFailure = 4010;
			public static readonly int UserCanceled = 9001;
			public static readonly int AppTerminate = 9900;
			public static readonly int Failure = 9999;
		}

		/// <summary>
		/// Several names share a value, such as 406 for NotExistData and PromotionNotExist, or 461
		/// for PlayerPunishment and CouponSoldout, so a numeric code alone can't tell which meaning
		/// applies.
		/// </summary>
		public enum _NZResultCode
		{
			Success = 200,
			BadRequest = 400,
			AuthFailure = 401,
			Forbidden = 403,
			NotFound = 404,
			NotExistData = 406,
			ConflictData = 409,
			InternalError = 500,
			UnderMainternance = 503,
			NetworkFailure = 1001,
			ServerTimeout = 2001,
			ServerConnectionFailed = 2004,
			InitializationFailed = 3000,
			NotInitialized = 3001,
			NotAuthorized = 3002,
			InvalidParameter = 4000,
			ClientException = 4001,
			IdpAuthFailure = 4010,
			UserCanceled = 9001,
			AppTerminate = 9900,
			Failure = 9999,
			PlayerPunishment = 461,
			// 프로모션 관련
			PromotionNotExist = 406,
			// 쿠폰 관련
			CouponInvalid = 403,
			CouponUsed = 460,
			CouponSoldout = 461,
			CouponExpired = 462,
			CouponExceed = 463,
			CouponNotOwner = 464,
			CouponServerError = 503,
			MessageBoxIdNotFound = 463
		}

		private static readonly string keyCode = "code";
		private static readonly string keyDescription = "description";

		public int code {
			get {
				// Reads the literal "code" key. A missing entry gives Failure (9999), and a stored
				// long such as 404L converts to 404.
				return this.GetValueOrDefault("code", NZResult.NZResultCode.Failure);
			}
			internal set {
				this["code"] = value;
			}
		}

		public string description {
			get {
				return this.GetValueOrDefault("description", (string)null);
			}
			internal set {
				this["description"] = value;
			}
		}

		public bool isSuccess {
			get {
				if ( code == NZResultCode.Success ) return true;
				return false;
			}
		}

		internal static NZResult Create(int code) {
			// Uses the number as its own description, so Create(4002) gives code 4002 and
			// description "4002".
			return new NZResult() { code = code, description = code.ToString() };
		}
		
		public override string ToString() {
			// A success result with description "Success" prints "code : 200" and "description :
			// Success" on two lines.
			return string.Format("code : {0} \r\ndescription : {1}",code.ToString(),description);
		}

		internal NZResult() {}

		internal NZResult(int code, string description) {
			this.code = code;
			this.description = description;
		}

		internal NZResult(Dictionary<string,object> dic) : base(dic) {}
	}
}
