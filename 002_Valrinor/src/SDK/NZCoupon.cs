using System;
using System.Collections.Generic;

namespace Valrinor.SDK
{
    public sealed class NZCoupon
    {
        /// <summary>
        /// The codes are static readonly ints so they can be compared directly with an int result
        /// code. They hold the same numbers as the enum below, plus CouponInProgressing (465).
        /// </summary>
        public class NZCouponResultCode
        {
            public static readonly int CouponInvalid = 403;
            public static readonly int CouponUsed = 460;
            public static readonly int CouponSoldout = 461;
            public static readonly int CouponExpired = 462;
            public static readonly int CouponExceed = 463;
            public static readonly int CouponNotOwner = 464;
            public static readonly int CouponInProgressing = 465;
            public static readonly int CouponServerError = 503;
        }

        public enum _NZCouponResultCode : int
        {
            CouponInvalid = 403,
            CouponUsed = 460,
            CouponSoldout = 461,
            CouponExpired = 462,
            CouponExceed = 463,
            CouponNotOwner = 464,
            CouponServerError = 503,
        }


        /// <summary>
        /// Public constructor on a class whose operations are all static.
        /// </summary>
        public NZCoupon() { }
        

        static Valrinor.SDK.Internal.Future<NZResult> _ShowCouponPopup(System.Action<NZResult> callback)
        {
            using (new Valrinor.Internal.Logger())
            {
                return Valrinor.SDK.Internal.InterfaceBroker.RequestAsync("Valrinor://Coupon.showCouponPopup", delegate ()
                {
                    // The popup request takes no parameters.
                    return new Dictionary<string, object>();
                }, null, callback);
            }            
        }

        public static void ShowCouponPopup(System.Action<NZResult> callback)
        {
            _ShowCouponPopup(callback);
        }


        static Valrinor.SDK.Internal.Future<NZResult> _UseCoupon(string couponCode, System.Action<NZResult> callback)
        {
            using (new Valrinor.Internal.Logger())
            {
                return Valrinor.SDK.Internal.InterfaceBroker.RequestAsync("Valrinor://Coupon.useCoupon", delegate ()
                {
                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    // The coupon code is passed through as given; it is not checked here for null
                    // or empty values.
                    _params.Add("couponCode", couponCode);
                    return _params;
                }, null, callback);
            }            
        }

        /// <summary>
        /// Use Coupon
        /// </summary>
        /// <param name="couponCode">Coupon code</param>
        /// <returns>Coupon use result</returns>
        public static NZResult UseCoupon(string couponCode)
        {
            // The synchronous form passes no callback and calls Acquire with false.
            return _UseCoupon(couponCode, null).Acquire(false);
        }

        public static void UseCoupon(string couponCode, System.Action<NZResult> callback)
        {
            _UseCoupon(couponCode, callback);
        }

    }

    
}
