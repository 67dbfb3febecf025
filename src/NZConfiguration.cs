/*
 * Wraps a string-keyed dictionary of settings and exposes typed, read-only views over fixed keys
 * through GetValueOrDefault, with a default for each property. NZApplication builds one from the
 * configuration entry of a response and reads debugLevel to choose its log level.
 */
namespace Valrinor.SDK {

	using System;
	using System.Collections.Generic;

	[Serializable]
	public sealed class NZConfiguration: NZObject<string, object> {
		public enum NZDebugLevel {
			None,
			Verbose,
			Debug,
			Error
		}

		public enum NZServerType {
			Beta,
			Live
		}

		private static readonly string keyAppId 			= "appId";
		private static readonly string keyAppSecret 		= "appSecret";
		private static readonly string keyAppVersion 		= "appVersion";
		private static readonly string keyMarket				= "market";
		private static readonly string keyDebugLevel 		= "debugLevel";
		private static readonly string keyServerType 		= "serverType";
		private static readonly string keyUseGameFramework	= "useGameFramework";

		public string appId {
			get {
				return this.GetValueOrDefault<string, string>(keyAppId, null);
			}
		}

		public string appSecret {
			get {
				return this.GetValueOrDefault<string, string>(keyAppSecret, null);
			}
		}

		public string appVersion {
			get {
				return this.GetValueOrDefault<string, string>(keyAppVersion, null);
			}
		}

		public string market {
			get {
				return this.GetValueOrDefault<string, string>(keyMarket, null);
			}
		}

		public NZDebugLevel debugLevel {
			get {
				// The default is Verbose, not None, so when this key is missing NZApplication sets
				// its most detailed log level.
				return this.GetValueOrDefault<string, NZDebugLevel>(keyDebugLevel, NZDebugLevel.Verbose);
			}
		}

		public NZServerType serverType {
			get {
				return this.GetValueOrDefault<string, NZServerType>(keyServerType, NZServerType.Beta);
			}
		}

		public bool useGameFramework {
			get {
				return this.GetValueOrDefault<string, bool>(keyUseGameFramework, false);
			}
		}

		/// <summary>
		/// Both constructors are internal, so code outside this assembly only gets instances that
		/// the SDK creates.
		/// </summary>
		internal NZConfiguration() {
		}

		internal NZConfiguration(Dictionary<string, object> dic)
		: base(dic) {
		}
	}
}
