/*
 * Wraps the terms requests sent through InterfaceBroker. Two getters read a flag and a version
 * string from the response, ShowTermsView sends a terms code, and SaveAgreement sends a version
 * together with a map of agreement flags. Synchronous members call Acquire on the future and
 * return its result. The callback overload of SaveAgreement hands the synchronous one to
 * Async.RunAsync.
 */
namespace Valrinor.SDK {
	using System;
	using System.Collections.Generic;
	using Valrinor.Base;
	using Valrinor.Internal;
	using Valrinor.SDK.Internal;

	public sealed class NZTerms {
		public static readonly string TermsCodeService = "E001";	// 서비스 이용약관
		public static readonly string TermsCodePrivacy = "E002";	// 개인 정보 보호 정책

		public static readonly string TermsCodePushPlayer = "N002";	// 푸쉬 알림 수신 동의(TH)
		public static readonly string TermsCodePushNight = "N003";	// 야간 푸쉬 알림 수신 동의(TH)

		public static bool hasNewTerms {
			get {
				// The parser casts the entry directly and does not look at the result code.
				var future	= InterfaceBroker.Request<bool>(
					"Valrinor://Terms.hasNewTerms",
						() => new Dictionary<string, object>(),
						(code, description, contents) => (bool)contents["hasNewTerms"]
				);

				return future.Acquire().content;
			}
		}

		public static string termsVersion {
			get {
				var future	= InterfaceBroker.Request<string>(
					"Valrinor://Terms.getTermsVersion",
						() => new Dictionary<string, object>(),
						(code, description, contents) => (string)contents["termsVersion"]
				);

				return future.Acquire().content;
			}
		}

        /// <summary>
        /// 플랫폼에 등록된 이용약관을 보여준다.
        /// </summary>
        /// <param name="termsCode">Terms code to view.</param>
        public static NZResult ShowTermsView(string termsCode) {
			using (new Logger()) {
				var future = InterfaceBroker.Request(
					"Valrinor://Terms.showTermsView",
						() => new Dictionary<string, object>() {
							{ "termsCode", termsCode }
						}
				);

				return future.Acquire();
			}
		}

		/// <summary>
		/// 사용자의 이용약관 동의여부를 저장한다.
		/// </summary>
		/// <param name="termsVersion">Terms version.</param>
		/// <param name="agreements">Agreements.</param>
		public static NZResult SaveAgreement(string termsVersion, Dictionary<string, bool> agreements) {
			using (new Logger()) {
				// Inside this method the termsVersion parameter hides the static property, so the
				// value sent is the caller's argument and no getTermsVersion request is made.
				var future = InterfaceBroker.Request(
					"Valrinor://Terms.saveAgreement",
						() => new Dictionary<string, object>() {
							{ "agreements", agreements },
							{ "termsVersion", termsVersion }
						}
				);

				return future.Acquire();
			}
		}

		public static void SaveAgreement(string termsVersion, Dictionary<string, bool> agreements, Action<NZResult> callback) {
			Async.RunAsync(() => SaveAgreement(termsVersion, agreements), callback);
		}
	}
}
