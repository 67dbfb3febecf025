namespace Valrinor.SDK {
	using Valrinor.Base;
	using Valrinor.Internal;
	using Valrinor.SDK.Internal;
	using Valrinor.SDK.Editor;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using UnityEngine;

	[RequireComponent(typeof(NZRetain))]
	[DisallowMultipleComponent]
	public sealed class NZApplication : MonoBehaviour {
		internal static NZAsyncManager asyncManager;

		private static NZApplication instance;
		private static bool initialized {
			get;
			set;
		}

		public static string sdkVersion {
			get {
				var future = InterfaceBroker.Request<string>(
					"Valrinor://Application.getSdkVersion",
						() => null,
						(result_code, description, contents) => {
							return (string) contents["sdkVersion"];
						}
				);
				return future.Acquire().content;
			}
		}

		public static NZConfiguration configuration {
			get {
				var future = InterfaceBroker.Request<NZConfiguration>(
					"Valrinor://Application.getConfiguration",
					() => null,
					(result_code, description, contents) => {
						Dictionary<string, object> dic = (Dictionary<string, object>) contents["configuration"];
						return new NZConfiguration(dic);
					}
				);

				return future.Acquire().content;
			}
		}
			
		private void LoadPresets() {
			if (NZSharedData.instance == null || !NZSharedData.instance.useSimulation) {
				return;
			}

			NZDebug.Verbose("[Claim Lock]");

			string preset_file = File.ReadAllText("Assets/Valrinor/Editor/ValrinorPresets.json");
			Dictionary<string, string>[] presets = NZJson.JsonToObject<Dictionary<string, string>[]>(preset_file);

			NZDebug.Verbose(preset_file);

			foreach (var preset in presets) {
				#if !UNITY_IOS
				TestEnv.defineResponse(preset["uri"], preset["response"]);
				#endif
			}

			NZDebug.Verbose("[Unclaim Lock]");
		}

		private void Awake() {
			NZDebug.Verbose("NZApplication::Awake");
			if (!initialized) {
				initialized = true;
				instance = this;
				NZSharedData.LoadSharedData(true);
				if (NZSharedData.instance == null) {
					NZDebug.Error("NZSharedData -> null");
				}

				switch (NZSharedData.instance?.configuration.debugLevel) {
				case NZConfiguration.NZDebugLevel.Verbose:
					NZDebug.logLevel = NZDebug.LogLevel.VERBOSE;
					break;
				case NZConfiguration.NZDebugLevel.Debug:
					NZDebug.logLevel = NZDebug.LogLevel.DEBUG;
					break;
				case NZConfiguration.NZDebugLevel.Error:
					NZDebug.logLevel = NZDebug.LogLevel.ERROR;
					break;
				case NZConfiguration.NZDebugLevel.None:
					NZDebug.logLevel = NZDebug.LogLevel.NONE;
					break;
				}

				InterfaceBroker.Initialize();
				NZDebug.Verbose("Start SDK");

                if (Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor) {
                    NZDebug.Verbose("Simulation mode");
					LoadPresets();
				}
			}
		}

		private void OnEnable() {
			if (asyncManager == null) {
				asyncManager = new NZAsyncManager();
				asyncManager.mainThreadId = Thread.CurrentThread.ManagedThreadId;
			}

			StartCoroutine(asyncManager.MainThreadActionCoroutine());

			NZDebug.Verbose("NZSdk::OnEnable");
		}

		private void OnDisable() {
			NZDebug.Error("Error - NZSdk object disabled.");
		}

		private void OnApplicationQuit() {
			NZDebug.Verbose("OnApplicationQuit");
			asyncManager.OnDisable();
		}

		internal static void CreateNZSdkObject() {
			NZApplication instance = FindObjectOfType<NZApplication>();
			if (instance != null) {
				return;
			}

			GameObject gameObj = new GameObject("NZSdk");
			NZApplication component = gameObj.AddComponent<NZApplication>();
			component.Awake();
		}

		/// <summary>
		/// Initialize NZ SDK
		/// </summary>
		public static void Initialize() {
			CreateNZSdkObject();

			InterfaceBroker.Request(
					"Valrinor://Application.initialize",
						() => null
				).Acquire();
		}

		private static NZResult<bool> Start() {
			var future = InterfaceBroker.Request<bool>(
				"Valrinor://Application.start",
				() => null,
				(result_code, result_description, contents) => {
					if (result_code == NZResult.NZResultCode.Success) {
						return (bool) contents["isAuthorized"];
					}
					return false;
				}
			);

			return future.Acquire();
		}

		public static NZResult Start(out bool isAuthorized) {
			NZResult<bool> result = Start();
			isAuthorized = result.content;
			return result;
		}

		public static void Start(Action<NZResult<bool>> callback) {
			CreateNZSdkObject();
			Async.RunAsync<bool>(() => Start(), callback);
		}

		public static void Start(Action<NZResult, bool> callback) {
			CreateNZSdkObject();
			Async.RunAsync<bool>(() => Start(), callback);
		}

		private static Future<NZResult> _Resume( Action<NZResult> callback) {
			return InterfaceBroker.RequestAsync("Valrinor://Application.resume",
				() => null,
				null,
				callback
			);
		}

		private static Future<NZResult> _Resume(NZIdpAccount account, Action<NZResult> callback) {
			return InterfaceBroker.RequestAsync("Valrinor://Application.resume",
				() => new Dictionary<string, object>() { 
					{ "account", account.AsDictionary() }
				},
				null,
				callback
			);
		}

		public static NZResult Resume() {
			return _Resume(null).Acquire();
		}

		public static NZResult Resume(NZIdpAccount account) {
			return _Resume(account, null).Acquire();
		}

		public static void Resume(Action<NZResult> callback) {
			_Resume(callback);
		}

		public static void Resume(NZIdpAccount account, Action<NZResult> callback) {
			_Resume(account, callback);
		}

		private static Future<NZResult> _Pause(Action<NZResult> callback) {
			return InterfaceBroker.RequestAsync("Valrinor://Application.pause", 
				() => null,
				null,
				callback
			);
		}

		public static NZResult Pause() {
			return _Pause(null).Acquire();
		}

		public static void Pause(Action<NZResult> callback) {
			_Pause(callback);
		}
	}
}
