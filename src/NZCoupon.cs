using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
	/**
	 * {@ko 쿠폰}
	 * {@en Coupon Service}
	 **/
	public sealed class NZCoupon
	{
		/**
		 * {@ko 쿠폰 관련 오류 정보.}
		 * {@en Coupon error codes.}
		 **/
		public class NZCouponResultCode {
			/// <summary>
			/// These public codes match _NZCouponResultCode below, except CouponInProgressing
			/// (465), which exists only here. Read them against NZResult codes from coupon calls.
			/// </summary>
			public static readonly int CouponInvalid        = 403;    // 쿠폰 번호가 유효하지 않다.
			public static readonly int CouponUsed           = 460;    // 쿠폰이 이미 사용되었다.
			public static readonly int CouponSoldout        = 461;    // 쿠폰이 모두 소진되었다.
			public static readonly int CouponExpired        = 462;    // 사용기간이 지났다.
			public static readonly int CouponExceed         = 463;    // 최대 사용한도를 초과했다.
			public static readonly int CouponNotOwner       = 464;    // 지정된 사용자가 아니다.
			public static readonly int CouponInProgressing  = 465;    // 등록 중 etag 충돌.
			public static readonly int CouponServerError    = 503;    // 서버 내부 에러.
		}
		
		/**
		 * @private
		 * 
		 * {@ko 쿠폰 결과 코드 내부 정의.}
		 * {@en Coupon error codes.}
		 **/
		public enum _NZCouponResultCode
		{
			CouponInvalid        = 403,    // 쿠폰 번호가 유효하지 않다.
			CouponUsed           = 460,    // 쿠폰이 이미 사용되었다.
			CouponSoldout        = 461,    // 쿠폰이 모두 소진되었다.
			CouponExpired        = 462,    // 사용기간이 지났다.
			CouponExceed         = 463,    // 최대 사용한도를 초과했다.
			CouponNotOwner       = 464,    // 지정된 사용자가 아니다.
			CouponServerError    = 503,    // 서버 내부 에러.
		}
		
		/// <summary>
		/// The payload is empty. Both public overloads drop the returned Future, so the result
		/// reaches the game only through callback.
		/// </summary>
		static Future<NZResult> _ShowCouponPopup(System.Action<NZResult> callback)
		{
			using(var logger = new Valrinor.Internal.Logger()) {
				return InterfaceBroker.RequestAsync("Valrinor://Coupon.showCouponPopup",
													() => new Dictionary<string, object>(),
													callback: callback); 
			}
		}
		
		/**
		 * {@ko 쿠폰 입력 팝업}
		 * {@en Show coupon popup}
		 *
		 * @param callback
		 *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
		 *   {@en Client-supplied callback method which is invoked when this method is finished.}
		 *
		 * @return
		 *   {@ko 수행 결과 값.}
		 *   {@en Result code.}
		 *
		 * @since
		 *   0.7.6-3
		 **/
		public static void ShowCouponPopup(System.Action<NZResult> callback) 
		{
			_ShowCouponPopup(callback);
		}
		
		/// <summary>
		/// couponCode is sent as given, with no check here for null or empty values.
		/// </summary>
		static Future<NZResult> _UseCoupon(string couponCode, System.Action<NZResult> callback)
		{
			using(var logger = new Valrinor.Internal.Logger()) {
				return InterfaceBroker.RequestAsync("Valrinor://Coupon.useCoupon",
				                                   	() => new Dictionary<string, object> {
					                            		{ "couponCode", couponCode }	//입력된 쿠폰
				                            		},
				                                   	callback: callback); 
			}
		}
		
		/**
		 * {@ko 쿠폰 사용}
		 * {@en Use Coupon}
		 *
		 * @param	 
		 * {@ko couponCode 사용할 쿠폰 값. }
		 * {@en Coupon value to use.}
		 *
		 * @return
		 *   {@ko 수행 결과 값.}
		 *   {@en Result code.}
		 *
		 * @since
		 *   0.7.6-3
		 **/
		public static NZResult UseCoupon(string couponCode)
		{
			// A null callback means the result is taken from the Future with Acquire() and
			// returned here instead.
			return _UseCoupon(couponCode, null).Acquire();
		}
		
		/**
		 * {@ko 쿠폰 사용}
		 * {@en Use Coupon}
		 *
		 * @param	 
		 * {@ko couponCode 사용할 쿠폰 값. }
		 * {@en Coupon value to use.}
		 *
		 * @param callback
		 *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
		 *   {@en Client-supplied callback method which is invoked when this method is finished.}
		 *
		 * @return
		 *   {@ko 수행 결과 값.}
		 *   {@en Result code.}
		 *
		 * @since
		 *   0.7.6-3
		 **/
		
		public static void UseCoupon(string couponCode, System.Action<NZResult> callback) 
		{
			// The Future is dropped, so callback is the only way to get the result.
			_UseCoupon(couponCode, callback);
		}
	}

}
