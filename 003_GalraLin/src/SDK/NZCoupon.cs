/*
 * Redeems a coupon code through the core session: the call stops early unless the player is
 * authorized and the code is non-empty, otherwise the request is sent and its result is logged and
 * passed to the callback.
 */
using System;
using System.Collections.Generic;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{
	public sealed class NZCoupon
	{
		public static void UseCoupon (string couponCode, Action<NZResult> callback)
		{
			if (NZCore.instance.AssertCallback (NZCore.instance.isAuthorized, new NZResult (3002), callback))
				return;
			if (NZCore.instance.AssertCallback (!string.IsNullOrEmpty (couponCode), new NZResult (4000, "couponCode is invalid"), callback))
				return;
			var sessionRequest = NZSessionRequest.UseCouponRequest (couponCode);
			NZCore.instance.SendRequest (sessionRequest,
			(NZResult result, Dictionary<string, object> content) => {
				try {
					if (result.isSuccess)
						NZDebug.Debug ("NZCoupon::UseCoupon result : " + result.ToString ());
					else
						NZDebug.Error ("NZCoupon::UseCoupon result : " + result.ToString ());
				} catch (Exception error) {
					NZDebug.Exception (error);
					// A failure while logging replaces the result with code 4001 carrying the
					// exception text.
					result = new NZResult (4001, error.ToString ());
				}
				if (callback != null)
					callback (result);
			}
			);
		}
	}
}
