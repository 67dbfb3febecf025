namespace Valrinor.SDK {
	using System;
	using System.Collections.Generic;
	using Valrinor.Base;
	using Valrinor.Internal;
	using Valrinor.SDK.Internal;

	public sealed class NZAuth {
		public static NZIdpAccount idpAccount {
			get {
				var future = InterfaceBroker.Request<NZIdpAccount>(
					"Valrinor://Auth.getIdpAccount",
						() => null,
						(result_code, description, contents) => {
							// Any exception while reading or converting the entry is caught here,
							// including the explicit throw for a null value, so the parser returns
							// a null account instead of letting the exception escape.
							NZIdpAccount idpAccount;
							try {
								if (contents["idpAccount"] == null) {
									throw new Exception();
								}

								idpAccount = new NZIdpAccount((Dictionary<string, object>)contents["idpAccount"]);
							}
							catch (Exception) {
								idpAccount = null;
							}
							return idpAccount;
						}
				);

				return future.Acquire().content;
			}
		}

		/// <summary>
		/// Sends the same URI and parses the response the same way as idpAccount.
		/// </summary>
		[Obsolete]
		public static NZIdpAccount account {
			get {
				var future = InterfaceBroker.Request<NZIdpAccount>(
					"Valrinor://Auth.getIdpAccount",
					() => null,
					(result_code, description, contents) => {
						NZIdpAccount idpAccount;
						try {
							if (contents["idpAccount"] == null) {
								throw new Exception();
							}

							idpAccount = new NZIdpAccount((Dictionary<string, object>) contents["idpAccount"]);
						}
						catch (Exception) {
							idpAccount = null;
						}
						return idpAccount;
					}
				);

				return future.Acquire().content;
			}
		}

		public static bool isAuthorized {
			get {
				var future = InterfaceBroker.Request<bool>(
					"Valrinor://Auth.isAuthorized",
						() => null,
						(result_code, description, contents) => {
							// Unlike idpAccount, this parser ignores result_code and has no try
							// block, so it relies on the key being present and holding a bool.
							return (bool)contents["isAuthorized"];
						}
				);

				return future.Acquire().content;
			}
		}

        /// <summary>
        /// Uses the same URI as valrinorAccessToken but reads the "accessToken" key, while that
        /// property reads "valrinorAccessToken" from the response.
        /// </summary>
        [Obsolete("This API is deprecated since 2.8.0, use NZAuth::valrinorAccessToken instead.")]
		public static string accessToken {
			get {
				var future = InterfaceBroker.Request<string>(
					"Valrinor://Auth.getValrinorAccessToken",
						() => null,
						(result_code, description, contents) => {
							return (string)contents["accessToken"];
						}
				);

				return future.Acquire().content;
			}
		}

		public static string valrinorAccessToken {
			get {
				var future = InterfaceBroker.Request<string>(
					"Valrinor://Auth.getValrinorAccessToken",
						() => null,
						(result_code, description, contents) => {
							return (string)contents["valrinorAccessToken"];
						}
				);

				return future.Acquire().content;
			}
		}

		/// <summary>
		/// (비동기, 동기) 로그인.
		/// </summary>
		/// <returns>The login.</returns>
		/// <param name="idpCode">Idp code.</param>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Login(string idpCode, Action<NZResult> callback) {
			// The Logger is disposed as soon as RequestAsync hands back the future, not when the
			// login completes.
			using (new Logger()) {
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.login",
						() => new Dictionary<string, object>() {
							{ "idpCode", idpCode }
						},
						null,
						callback
				);
			}
		}

		/// <summary>
		/// A null callback means completion is seen only through the result that Acquire returns.
		/// </summary>
		public static NZResult Login(string idpCode) {
			return _Login(idpCode, null).Acquire();
		}

		public static void Login(string idpCode, Action<NZResult> callback) {
			_Login(idpCode, callback);
		}

		/// <summary>
		/// (비동기, 동기) 인가.
		/// </summary>
		/// <returns>The authorize.</returns>
		/// <param name="account">Account.</param>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Authorize(NZIdpAccount account, Action<NZResult> callback) {
			using (new Logger()) {
				// The account is read only when the parameter lambda runs, so it must be non-null
				// by then. Two fields are renamed on the way (idpUserId is sent as userId and
				// idpAccessToken as accessToken), while the others keep their property names.
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.authorize",
						() => new Dictionary<string, object>() {
							{ "account", new Dictionary<string, object>() {
									{ "idpCode", 			account.idpCode },
									{ "userId", 			account.idpUserId },
									{ "accessToken", 	    account.idpAccessToken },
									{ "uuid",				account.uuid },
									{ "serviceUserId",		account.serviceUserId },
									{ "sdkVer",				account.sdkVer },
											{ "clientId",		account.clientId },	
								}
							}
						},
						null,
						callback
				);
			}
		}

		public static NZResult Authorize(NZIdpAccount account) {
			return _Authorize(account, null).Acquire();
		}

		public static void Authorize(NZIdpAccount account, Action<NZResult> callback) {
			_Authorize(account, callback);
		}

		/// <summary>
		/// (비동기, 동기) 계정 연동(자동 로그인).
		/// </summary>
		/// <returns>The connect.</returns>
		/// <param name="idpCode">Idp code.</param>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Connect(string idpCode, Action<NZResult> callback) {
			// Sends the same idpCode payload as _Login and differs only in the URI.
			using (new Logger()) {
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.connect",
						() => new Dictionary<string, object>() {
							{ "idpCode", idpCode }
						},
						null,
						callback
				);
			}
		}

		public static NZResult Connect(string idpCode) {
			return _Connect(idpCode, null).Acquire();
		}

		public static void Connect(string idpCode, Action<NZResult> callback) {
			_Connect(idpCode, callback);
		}

		/// <summary>
		/// (비동기, 동기) 세션 정보 삭제.
		/// </summary>
		/// <returns>The unauthorize.</returns>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Unauthorize(Action<NZResult> callback) {
			using (new Logger()) {
				// Unauthorize, Logout and Unregister all send an empty dictionary rather than
				// null, and differ only in their URI.
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.unauthorize",
						() => new Dictionary<string, object>(),
						null,
						callback
				);
			}
		}

		public static NZResult Unauthorize() {
			return _Unauthorize(null).Acquire();
		}

		public static void Unauthorize(Action<NZResult> callback) {
			_Unauthorize(callback);
		}

		/// <summary>
		/// (비동기, 동기) 로그아웃.
		/// </summary>
		/// <returns>The logout.</returns>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Logout(Action<NZResult> callback) {
			using (new Logger()) {
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.logout",
						() => new Dictionary<string, object>(),
						null,
						callback
				);
			}
		}

		public static NZResult Logout() {
			return _Logout(null).Acquire();
		}

		public static void Logout(Action<NZResult> callback) {
			_Logout(callback);
		}

		/// <summary>
		/// (비동기, 동기) 유저 계정 삭제.
		/// </summary>
		/// <returns>The unregister.</returns>
		/// <param name="callback">Callback.</param>
		private static Future<NZResult> _Unregister(Action<NZResult> callback) {
			using (new Logger()) {
				return InterfaceBroker.RequestAsync(
					"Valrinor://Auth.unregister",
						() => new Dictionary<string, object>(),
						null,
						callback
				);
			}
		}

		public static NZResult Unregister() {
			return _Unregister(null).Acquire();
		}

		public static void Unregister(Action<NZResult> callback) {
			_Unregister(callback);
		}
	}
}
