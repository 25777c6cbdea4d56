/*
 * Represents an operation outcome as a string-keyed dictionary that holds a numeric code and a
 * description, so results parsed from received data and results built locally have the same shape.
 * NZResultCode groups the code constants. The int-only constructor fills the description from
 * GetDefaultDescription, while the other constructors take it from the caller or from the
 * dictionary. isSuccess is true only for code 200, and ToString renders both values inside braces.
 */
using System;
using System.Collections.Generic;

using GalraLin.SDK;

namespace GalraLin.SDK
{
	[Serializable]
	public class NZResult : NZObject<string, object>
	{
		/// <summary>
		/// Several groups reuse the same numbers, so a code alone cannot tell these cases apart.
		/// UnderMainternance, ServiceUnavailable and CouponServerError are all 503.
		/// PromotionNotExist equals NotExistData (406), and CouponInvalid equals Forbidden (403).
		/// 461 and 463 each carry two policy meanings.
		/// </summary>
		public class NZResultCode
		{
			// General result codes
			public const int Success			= 200;			// Success operation
			public const int BadRequest			= 400;			// Invalid request; usually means invalid parameters
			public const int AuthFailure		= 401;			// Failed to authenticate
			public const int Forbidden			= 403;			// Request is forbidden; permission deny
			public const int NotFound			= 404;			// Not found URI
			public const int NotExistData		= 406;			// Data is not exist
			public const int ConflictData		= 409;			// Conflicted data; usually means there is a identical data in database
			public const int InternalError		= 500;			// Some error has been occurred in Valrinor server
			public const int UnderMainternance  = 503;		// Reserved code; usually means Valrinor server is under maintenance for some reason
			public const int ServiceUnavailable = 503;		// Service system is unavailable; under maintainance or etc
			
			// Network result codes
			public const int NetworkFailure		= 1001;			// Network error
			public const int ServerTimeout		= 2001;			// Network operation is timeout
			public const int ServerException	= 2002;			// Some exception has been raised in network operation
			public const int ServerInvalidResponse	= 2003;			// Connected server is invalid

			// SDK SPECIFIC CODES
			// Technical code
			public const int InitializationFailed	= 3000;		// Initialization failed
			public const int NotInitialized			= 3001;		// Not initialized Valrinor SDK
			public const int NotAuthorized			= 3002;		// User is not authorized to use the service
            public const int InvalidParameter       = 4000;     // Parameters provided by user were invalid.
            public const int ClientException		= 4001;		// Some exception has been raised in client operation

            // IDP authentication failure
            public const int IdpAuthFailure = 4010;             // Authentication by IDP failed.

			// User cancel code
			public const int UserCanceled			= 9001;			// User canceled the operation

			public const int AppTerminate			= 9900;			// Application is about to terminate

			// Not classified error
			public const int Failure				= 9999;			// Operation failed with reason;

            // Policy specific result codes
            /// <summary>
            /// Player punishment is not over yet.
            /// </summary>
            public const int PlayerPunishment = 461;

            /// <summary>
            /// Promotion doesn't exist on the Valrinor server.
            /// </summary>
            public const int PromotionNotExist = 406;

            /// <summary>
            /// Coupon is not exits on the Valrinor server.
            /// </summary>
            public const int CouponInvalid = 403;

            /// <summary>
            /// Coupon has been already used.
            /// </summary>
            public const int CouponUsed = 460;

            /// <summary>
            /// Coupon is already soldout.
            /// </summary>
            public const int CouponSoldout = 461;

            /// <summary>
            /// Coupon is expired.
            /// </summary>
            public const int CouponExpired = 462;

            /// <summary>
            /// Coupon usage limit is exceeded.
            /// </summary>
            public const int CouponExceed = 463;

            /// <summary>
            /// Coupon is reserved for another player.
            /// </summary>
            public const int CouponNotOwner = 464;

            /// <summary>
            /// Coupon service is unavailable because Valrinor service server is unavailable.
            /// </summary>
            public const int CouponServerError = 503;

            /// <summary>
            ///  Messagebox is not exits on the Valrinor server.
            /// </summary>
            public const int MessageBoxIdNotFound = 463;
		}

		public static class Code
		{
			public const int Success = NZResultCode.Success;
			public const int Unauthorized = NZResultCode.NotAuthorized;
			public const int IllegalArgument = NZResultCode.InvalidParameter;
			public const int MalformedResponse = NZResultCode.ServerInvalidResponse;
		}

		public int code
		{
			get
			{
				// Failure (9999) is the fallback when no code is stored, so a result made by the
				// parameterless constructor reports failure rather than success.
				return this.GetValueOrDefault<string, int>(keyCode, NZResultCode.Failure);
			}
			internal set
			{
				this[keyCode] = value;
			}
		}

		public string description
		{
			get
			{
				// Null is the fallback here, and string.Format prints null as empty text, so
				// ToString shows an empty description for results without one.
				return this.GetValueOrDefault<string, string>(keyDescription, null);
			}

			internal set
			{
				this[keyDescription] = value;
			}
		}

		public bool isSuccess
		{
			get
			{
				// Only an exact 200 counts; every other code, including the 9999 fallback for a
				// missing code, gives false.
				if (code == NZResultCode.Success)
					return true;
				else
					return false;
			}
		}

		public override string ToString()
		{
			return "{" + string.Format("\"code\":{0},description:\"{1}\"", code, description) + "}";
		}

		#region Private
		/// <summary>
		/// These key names must match the fields in dictionaries passed to the internal
		/// constructor, because code and description read them directly.
		/// </summary>
		private static readonly string keyCode = "code";
		private static readonly string keyDescription = "description";

		private string GetDefaultDescription(int code)
		{
			string desc = null;
			// Traced example: new NZResult(406) lands on NotExistData and gets "Data is not exist"
			// even when PromotionNotExist is meant, since both are 406. Only ServiceUnavailable
			// stands for 503 here, because a second case with the same constant value would not
			// compile.
			switch (code)
			{
				case NZResultCode.Success:			desc = "Success"; break;
				case NZResultCode.BadRequest:		desc = "Invalid request"; break;
				case NZResultCode.AuthFailure:		desc = "Failed to authenticate"; break;
				case NZResultCode.Forbidden:		desc = "Request is forbidden"; break;
				case NZResultCode.NotFound:			desc = "Not found"; break;
				case NZResultCode.NotExistData:		desc = "Data is not exist"; break;
				case NZResultCode.ConflictData:		desc = "Data has conflicted"; break;
				case NZResultCode.InternalError:	desc = "System fault"; break;
				case NZResultCode.ServiceUnavailable : desc = "Service unavailable"; break;

				case NZResultCode.NetworkFailure:	desc = "Network connection fault"; break;
				case NZResultCode.ServerTimeout:	desc = "Time out"; break;
				case NZResultCode.ServerException:	desc = "An exception has raised in network operation"; break;
				case NZResultCode.ServerInvalidResponse: desc = "Invalid network protocol"; break;
				
				case NZResultCode.InitializationFailed:	desc = "Initialization failed"; break;
				case NZResultCode.NotInitialized:	desc = "Not initialized"; break;
				case NZResultCode.NotAuthorized:	desc = "Not authorized"; break;
				case NZResultCode.ClientException:	desc = "An exception has raised in client operation"; break;
				case NZResultCode.IdpAuthFailure:	desc = "IDP Authorization failed"; break;
				case NZResultCode.UserCanceled:		desc = "User canceled operation"; break;
				case NZResultCode.AppTerminate:		desc = "App terminated"; break;
				
				// Codes with no case end here with "Unknown error", for example InvalidParameter
				// (4000), Failure (9999) and the policy codes 460 to 464.
				default:
					desc = "Unknown error";
					break;
			}
			return desc;
		}

		public NZResult()
		{

		}

		/// <summary>
		/// Wraps a dictionary that already holds "code" and "description", for results built from
		/// received data; no default description is filled in.
		/// </summary>
		internal NZResult(Dictionary<string, object> dic) : base(dic)
		{
		}

		/// <summary>
		/// Stores the description exactly as given, even null; no default is substituted.
		/// </summary>
		public NZResult(int code, string description)
		{
			this.code = code;
			this.description = description;
		}

		public NZResult(int code)
		{
			this.code = code;
			// Example: NZResult(401) carries "Failed to authenticate" as its description.
			this.description = GetDefaultDescription(code);
		}
		#endregion
	}
}
