/*
 * Loads SDK settings from a JSON text asset into one shared instance and mirrors each setting into
 * a public static field. The static constructor calls LoadSharedData, so the load runs before any
 * static member of the type is first used. Each instance property setter writes both its
 * serialized private field and the matching static field. The two stay in step only when values go
 * through those setters. LoadSharedData deserializes the whole object, then rebuilds the two
 * configuration objects field by field from a second, dictionary-shaped parse of the same JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valrinor.Base;
using UnityEngine;

namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Every setting is stored twice. One copy is a private field marked SerializeField and
    /// HideInInspector, so Unity serializes it without showing it in the Inspector. The other is a
    /// public static field of the same type that other code can read without holding an instance.
    /// </summary>
    [Serializable]
    public class NZSharedData
    {
        /// <summary>
        /// Backing store for instance; being public, outside code can read or replace it without
        /// passing through the private setter. LoadSharedData treats any non-null value here as
        /// already loaded.
        /// </summary>
        public static NZSharedData _instance;

        [SerializeField]
        [HideInInspector]
        private KakaoInjectionData _kakao;
        /// <summary>
        /// Static mirror of _kakao; it holds null until the kakao setter runs or outside code
        /// assigns it.
        /// </summary>
        public static KakaoInjectionData Kakao;

        [HideInInspector]
        [SerializeField]
        private ForKakaoInjectionData _forKakao;
        public static ForKakaoInjectionData ForKakao;

        [SerializeField]
        [HideInInspector]
        private ForKakao2InjectionData _forKakao2;
        public static ForKakao2InjectionData ForKakao2;

        [SerializeField]
        [HideInInspector]
        private ReachKakaoInjectionData _reachKakao;
        public static ReachKakaoInjectionData ReachKakao;

        [SerializeField]
        [HideInInspector]
        private NaverInjectionData _naver;
        public static NaverInjectionData Naver;

        [SerializeField]
        [HideInInspector]
        private GoogleInjectionData _google;
        public static GoogleInjectionData Google;

        [HideInInspector]
        [SerializeField]
        private FacebookInjectionData _facebook;
        public static FacebookInjectionData Facebook;

        [HideInInspector]
        [SerializeField]
        private bool _usePush = false;
        /// <summary>
        /// Bool mirrors like this one start false and change only when their property setter runs
        /// or outside code assigns them, whatever the serialized field holds.
        /// </summary>
        public static bool UsePush;

        [SerializeField]
        [HideInInspector]
        private bool _useDevice = false;
        public static bool UseDevice;

        [SerializeField]
        [HideInInspector]
        private bool _useKakao = false;
        public static bool UseKakao;

        [HideInInspector]
        [SerializeField]
        private bool _useForKakao = false;
        public static bool UseForKakao;

        [HideInInspector]
        [SerializeField]
        private bool _useForKakaoNative = false;
        public static bool UseForKakaoNative;

        [SerializeField]
        [HideInInspector]
        private bool _useForKakao2 = false;
        public static bool UseForKakao2;

        [SerializeField]
        [HideInInspector]
        private bool _useForKakao2Native = false;
        public static bool UseForKakao2Native;

        [SerializeField]
        [HideInInspector]
        private bool _useFacebook = false;
        public static bool UseFacebook;

        [SerializeField]
        [HideInInspector]
        private bool _useFacebookNative = false;
        public static bool UseFacebookNative;

        [HideInInspector]
        [SerializeField]
        private bool _useGoogle = false;
        public static bool UseGoogle;

        [HideInInspector]
        [SerializeField]
        private bool _useGoogleNative = false;
        public static bool UseGoogleNative;

        /// <summary>
        /// Unlike the other flags this field has no initializer, but a bool field still defaults to
        /// false.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private bool _useGoogleManifest;
        /// <summary>
        /// Written by both the useGoogle and useGoogleManifest setters, so whichever of them ran
        /// last decides its value.
        /// </summary>
        public static bool UseGoogleManifest;

        [SerializeField]
        [HideInInspector]
        private bool _useNaver = false;
        public static bool UseNaver;

        [HideInInspector]
        [SerializeField]
        private bool _useReachKakao = false;
        public static bool UseReachKakao;

        [HideInInspector]
        [SerializeField]
        private NZMutableConfiguration _configuration;
        /// <summary>
        /// Assigned during LoadSharedData through the configuration setter, so after that step it
        /// refers to the same object as instance.configuration.
        /// </summary>
        public static NZMutableConfiguration Configuration;

        [SerializeField]
        [HideInInspector]
        private NZEditorSDKConfiguration _editorSDKConfiguration;
        /// <summary>
        /// Assigned the same way as Configuration, but later in the load, so it can stay null when
        /// an earlier configuration key fails.
        /// </summary>
        public static NZEditorSDKConfiguration EditorSDKConfiguration;

        [HideInInspector]
        [SerializeField]
        private bool _useSimulation = false;
        public static bool UseSimulation;

        [HideInInspector]
        [SerializeField]
        private bool _useTermsUI = false;
        public static bool UseTermsUI;

        [SerializeField]
        [HideInInspector]
        private string _simPath;
        /// <summary>
        /// Mirror of _simPath; it is null until simPath is set.
        /// </summary>
        public static string SimPath;

        private bool initialized;

        /// <summary>
        /// Runs for each new object: it logs outside the editor and then marks the object
        /// initialized.
        /// </summary>
        public NZSharedData()
        {
            if (initialized)
            {
                NZDebug.Verbose("AlreadyInitialized");
                return;
            }


            // Application.isEditor is true while running inside the Unity Editor, so this trace
            // appears only in player builds.
            if (!Application.isEditor)
                NZDebug.Verbose("Initialize NZSharedData");

            initialized = true;
        }

        /// <summary>
        /// C# runs a static constructor once, before the first access to any static member or the
        /// first instance created by code, so reading a mirror such as UsePush triggers the
        /// resource load.
        /// </summary>
        static NZSharedData()
        {
            LoadSharedData(true);
        }

        /// <summary>
        /// Returns null until LoadSharedData has stored an object; the private setter limits
        /// assignment through the property to members of this class.
        /// </summary>
        public static NZSharedData instance
        {
            get
            {
                if (_instance == null)
                    return null;

                return _instance;
            }

            private set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Each property below follows this pattern: the getter reads the serialized field, and the
        /// setter writes that field and then the static mirror, so a value set here is visible both
        /// on the instance and through the static name.
        /// </summary>
        public KakaoInjectionData kakao
        {
            get
            {
                return _kakao;
            }

            set
            {
                _kakao = value;
                Kakao = value;
            }
        }

        public ForKakaoInjectionData forKakao
        {
            get
            {
                return _forKakao;
            }

            set
            {
                _forKakao = value;
                ForKakao = value;
            }
        }

        public ForKakao2InjectionData forKakao2
        {
            get
            {
                return _forKakao2;
            }

            set
            {
                _forKakao2 = value;
                ForKakao2 = value;
            }
        }

        public ReachKakaoInjectionData reachKakao
        {
            get
            {
                return _reachKakao;
            }

            set
            {
                _reachKakao = value;
                ReachKakao = value;
            }
        }

        public NaverInjectionData naver
        {
            get
            {
                return _naver;
            }

            set
            {
                _naver = value;
                Naver = value;
            }
        }

        public GoogleInjectionData google
        {
            get
            {
                return _google;
            }

            set
            {
                _google = value;
                Google = value;
            }
        }

        public FacebookInjectionData facebook
        {
            get
            {
                return _facebook;
            }

            set
            {
                _facebook = value;
                Facebook = value;
            }
        }

        public bool usePush
        {
            get
            {
                return _usePush;
            }

            set
            {
                _usePush = value;
                UsePush = value;
            }
        }

        public bool useDevice
        {
            get
            {
                return _useDevice;
            }

            set
            {
                _useDevice = value;
                UseDevice = value;
            }
        }

        public bool useKakao
        {
            get
            {
                return _useKakao;
            }

            set
            {
                _useKakao = value;
                UseKakao = value;
            }
        }

        public bool useForKakao
        {
            get
            {
                return _useForKakao;
            }

            set
            {
                _useForKakao = value;
                UseForKakao = value;
            }
        }

        public bool useForKakaoNative
        {
            get
            {
                return _useForKakaoNative;
            }

            set
            {
                _useForKakaoNative = value;
                UseForKakaoNative = value;
            }
        }


        public bool useForKakao2
        {
            get
            {
                return _useForKakao2;
            }

            set
            {
                _useForKakao2 = value;
                UseForKakao2 = value;
            }
        }

        public bool useForKakao2Native
        {
            get
            {
                return _useForKakao2Native;
            }

            set
            {
                _useForKakao2Native = value;
                UseForKakao2Native = value;
            }
        }

        public bool useFacebook
        {
            get
            {
                return _useFacebook;
            }

            set
            {
                _useFacebook = value;
                UseFacebook = value;
            }
        }

        public bool useFacebookNative
        {
            get
            {
                return _useFacebookNative;
            }

            set
            {
                _useFacebookNative = value;
                UseFacebookNative = value;
            }
        }

        public bool useGoogle
        {
            get
            {
                return _useGoogle;
            }

            // Besides UseGoogle, this setter also writes the UseGoogleManifest static but not the
            // _useGoogleManifest field. After useGoogle = true, the static reads true while
            // useGoogleManifest still returns the old field value.
            set
            {
                _useGoogle = value;
                UseGoogle = value;
				UseGoogleManifest = value;
            }
        }

        public bool useGoogleNative
        {
            get
            {
                return _useGoogleNative;
            }
            set
            {
                _useGoogleNative = value;
                UseGoogleNative = value;
            }
        }

        public bool useGoogleManifest
        {
            get
            {
                return _useGoogleManifest;
            }
            // Writes both the manifest field and its static, so setting it after useGoogle brings
            // the instance and static values back to the same value.
            set
            {
                _useGoogleManifest = value;
                UseGoogleManifest = value;
            }
        }

        public bool useNaver
        {
            get
            {
                return _useNaver;
            }

            set
            {
                _useNaver = value;
                UseNaver = value;
            }
        }

        public bool useReachKakao
        {
            get
            {
                return _useReachKakao;
            }

            set
            {
                _useReachKakao = value;
                UseReachKakao = value;
            }
        }

        /// <summary>
        /// LoadSharedData assigns a fresh object through this setter before filling it, so
        /// Configuration and instance.configuration share one object and a later write to its
        /// fields shows through both.
        /// </summary>
        public NZMutableConfiguration configuration
        {
            get
            {
                return _configuration;
            }

            set
            {
                _configuration = value;
                Configuration = value;
            }
        }

        public NZEditorSDKConfiguration editorSDKConfiguration
        {
            get
            {
                return _editorSDKConfiguration;
            }

            set
            {
                _editorSDKConfiguration = value;
                EditorSDKConfiguration = value;
            }
        }

        /// <summary>
        /// Instance flag and UseSimulation static are set together here; LoadSharedData itself
        /// never calls this setter.
        /// </summary>
        public bool useSimulation
        {
            get
            {
                return _useSimulation;
            }

            set
            {
                _useSimulation = value;
                UseSimulation = value;
            }
        }

        public bool useTermsUI
        {
            get
            {
                return _useTermsUI;
            }

            set
            {
                _useTermsUI = value;
                UseTermsUI = value;
            }
        }

        public string simPath
        {
            get
            {
                return _simPath;
            }

            set
            {
                _simPath = value;
                SimPath = value;
            }
        }

        /// <summary>
        /// Does nothing when an instance already exists. With loadByResource true it reads the text
        /// asset through Resources.Load. With false it reads the JSON file with File.ReadAllText,
        /// whose relative path resolves against the process's current working directory.
        /// </summary>
        public static void LoadSharedData(bool loadByResource = true)
        {
            if (!Application.isEditor)
                NZDebug.Verbose("LoadSharedData : " + loadByResource.ToString());

            try
            {
                // A second call after a successful load returns here, so edits to the JSON are not
                // picked up until instance is cleared.
                if (instance != null)
                    return;
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }

            try
            {
                string data = "";
                if (loadByResource)
                {
                    // Resources.Load takes a path under a Resources folder without the file
                    // extension and returns null when nothing is found. Reading .text then throws,
                    // and the catch below logs it, leaving instance null.
                    data = Resources.Load<TextAsset>("Valrinor/ValrinorSharedData").text;

                }
                else
                {
                    // Throws FileNotFoundException or DirectoryNotFoundException when the file or
                    // folder is absent, which also ends in the catch below with instance
                    // unchanged.
                    data = File.ReadAllText("Assets/Resources/Valrinor/ValrinorSharedData.json");
                }

                // instance is set from this point on. A failure in any later step leaves a loaded
                // object behind, and later calls return early instead of retrying.
                instance = NZJson.JsonToObject<NZSharedData>(data);

                // The same text is parsed again as a plain dictionary so the nested configuration
                // sections can be read key by key.
                var dict = NZJson.JsonToObject<Dictionary<string, object>>(data);
                // Every listed key must exist with the exact type, or the cast throws and the rest
                // of the load stops; httpTimeOutSec is optional and stays 0 when absent.
                instance.configuration = new NZMutableConfiguration();
                // If this section is missing or not a Dictionary<string, object>, the exception
                // leaves configuration as the empty object just created, with null strings and
                // false flags.
                var subData = (Dictionary<string, object>)dict["configuration"];
                instance.configuration.appId = (string)subData["appId"];
                instance.configuration.appSecret = (string)subData["appSecret"];
                instance.configuration.market = (string)subData["market"];
                instance.configuration.appVersion = (string)subData["appVersion"];
                // Enum.Parse without an ignoreCase flag matches member names case-sensitively, so
                // the stored string must match a NZDebugLevel name exactly; an unknown name throws
                // ArgumentException.
                instance.configuration.debugLevel = (NZConfiguration.NZDebugLevel)Enum.Parse(typeof(NZConfiguration.NZDebugLevel), (string)subData["debugLevel"]);
                instance.configuration.serverZone = (string)subData["serverZone"];
                instance.configuration.serverType = (string)subData["serverType"];
                // This flag belongs to the configuration object. It is separate from the top-level
                // useTermsUI property and its UseTermsUI static, which this method does not set.
                instance.configuration.useTermsUI = (bool)subData["useTermsUI"];
                instance.configuration.useGameFramework = (bool)subData["useGameFramework"];
                instance.configuration.isCustomMarket = (bool)subData["isCustomMarket"];
                // An unboxing cast to int succeeds only when the boxed value is exactly an int. A
                // number the parser stored as long or double throws here and skips the editor
                // settings below.
                if (subData.ContainsKey("httpTimeOutSec"))
                    instance.configuration.httpTimeOutSec = (int)subData["httpTimeOutSec"];

                // Rebuilt after configuration, so this section is reached only when every
                // configuration key above was read without error.
                instance.editorSDKConfiguration = new NZEditorSDKConfiguration();
                subData = (Dictionary<string, object>)dict["editorSDKConfiguration"];
                instance.editorSDKConfiguration.deviceKey = (string)subData["deviceKey"];
                instance.editorSDKConfiguration.useCustomDeviceKey = (bool)subData["useCustomDeviceKey"];

                // The whole JSON text goes to the verbose log, and only outside the editor.
                if (!Application.isEditor)
                    NZDebug.Verbose(data);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so callers cannot tell from this method
                // whether the load worked; they must check instance and its fields.
                NZDebug.Error("Failed to load NZSharedData");
                NZDebug.Exception(e);
            }
        }

        /// <summary>
        /// Plain serializable holders, one per injection section, reached through the matching
        /// property and static mirror; they hold fields only.
        /// </summary>
        [Serializable]
        public class KakaoInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appSecret;
        }

        [Serializable]
        public class ForKakaoInjectionData
        {
            public string clientId;
            public string clientSecret;
            public string urlScheme;
        }

        [Serializable]
        public class ReachKakaoInjectionData
        {
            public string urlScheme;
            public string appKey;
        }

        [Serializable]
        public class ForKakao2InjectionData
        {
            public string urlScheme;
            public string appKey;
        }

        [Serializable]
        public class NaverInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appSecret;
            public string appTitle;
        }

        [Serializable]
        public class GoogleInjectionData
        {
            public string urlScheme;
            public string clientID;
            public List<string> permissions;

            /// <summary>
            /// Creating the list here gives each new object an empty, non-null permissions list.
            /// </summary>
            public GoogleInjectionData()
            {
                permissions = new List<string>();
            }
        }

        [Serializable]
        public class FacebookInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appTitle;
            public List<string> permissions;

            public FacebookInjectionData()
            {
                permissions = new List<string>();
            }
        }

        /// <summary>
        /// Filled by LoadSharedData from the configuration section, where every field except
        /// httpTimeOutSec is read without a presence check.
        /// </summary>
        [Serializable]
        public class NZMutableConfiguration
        {
            public string appId;
            public string appSecret;
            public string appVersion;
            public string market;
            /// <summary>
            /// Held as the enum value; the JSON holds its member name, which Enum.Parse converts
            /// during the load.
            /// </summary>
            public NZConfiguration.NZDebugLevel debugLevel;
            public bool isCustomMarket;
            public bool useTermsUI;
            public bool useGameFramework;
            public int httpTimeOutSec;
            public string serverZone;
            public string serverType;
        }

        /// <summary>
        /// Filled from the editorSDKConfiguration section, where useCustomDeviceKey and deviceKey
        /// are both required keys.
        /// </summary>
        [Serializable]
        public class NZEditorSDKConfiguration
        {
            public bool useCustomDeviceKey;
            public string deviceKey;
        }
    }
}
