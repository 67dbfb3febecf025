using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;



namespace Valrinor.SDK
{
    /**
     * {@ko 인포디스크}
     * {@en Infodesk}
     *
     * @internal
     *
     * @since
     *   0.1.0-256
     **/
    [Serializable]
    public sealed class NZInfodesk : NZObject<string, object>
    {
        internal NZInfodesk(){}

        /// <summary>
        /// Subitems are built once, at construction. The parameterless constructor skips this, so
        /// notices and appOption stay null on such an instance.
        /// </summary>
        internal NZInfodesk(Dictionary<string, object> dic) 
            : base(dic)
        {
            BuildSubitems();
        }

        // 프로퍼티
        // Properties
        static readonly string keyAppUpdateStatus = "appVerStatus";
        /// <summary>
        /// These strings are the payload field names and must match them exactly. The property
        /// names differ, for example appLatestVersion reads "verRecent".
        /// </summary>
        static readonly string keyAppLatestVersion = "verRecent";
        static readonly string keyAppServiceStatus = "svcStatus";

        static readonly string keyMarketUrl = "marketUrl";

        static readonly string keyNotices = "notices";
        static readonly string keyAppOption = "appOption";


        /**
         * {@ko 앱 업데이트 상태}
         * {@en App update status }
         **/
        public enum NZInfodeskAppUpdateStatus
        {
            /// <summary>
            /// None is 0, the default value of the enum. The appUpdateStatus getter never returns
            /// it.
            /// </summary>
            None = 0,
            Latest = 1,
            UpdateRecommended = 2,
            UpdateRequired = 3,
        }

        /**
         * {@ko 앱 서비스 상태}
         * {@en App service status }
         **/
        public enum NZInfodeskAppServiceStatus
        {
            /// <summary>
            /// None is 0, the default value of the enum. appServiceStatus falls back to Open, not
            /// None, when the key is absent.
            /// </summary>
            None = 0,
            Ready = 1,
            Open = 2,
            Close = 3
        }


        /**
         * @internal
         * 
         * {@ko 현재 인포디스크}
         * {@en Current Infodesk}
         * 
         * @return
         *   {@ko 수행 결과와 현재 인포디스크. }
         *   {@en Result and Infodesk.}
         *
         **/
        public static NZInfodesk currentInfodesk
        {
            get
            {
                // The request has no parameters, because the payload factory returns null. Only a
                // success code reads contents["infodesk"]. Any other code gives null, and the
                // property then returns null instead of an empty infodesk.
                var dic = InterfaceBroker.Request<Dictionary<string, object>>("Valrinor://Infodesk.getCurrentInfodesk",
                                                                              () => null,
                                                                              (code, description, contents) => {
                                                                                  if (code == NZResult.NZResultCode.Success)
                                                                                      return (Dictionary<string, object>)contents["infodesk"];
                                                                                  return null;
                                                                              }).Acquire().content;
                
                // Each get sends a new request and builds a new instance. Callers that read this
                // repeatedly should keep one.
                return dic != null ? new NZInfodesk(dic) : null;
            }
        }

        /**
         * {@ko 현재 앱의 업데이트 상태를 반환.}
         * {@en The update status of the current app.}
         *
         * @since
         *   0.7.9-7
         **/
        public NZInfodeskAppUpdateStatus appUpdateStatus
        {
            get
            {
                // A missing key reads as an empty string, which falls through to the default case.
                string appUpdateStatus = this.GetValueOrDefault(keyAppUpdateStatus, string.Empty);

                switch (appUpdateStatus)
                {
                    case "noNeedToUpdate":
                        return NZInfodeskAppUpdateStatus.Latest;
                    case "updateRecommended":
                        return NZInfodeskAppUpdateStatus.UpdateRecommended;
                    case "updateRequired":
                        return NZInfodeskAppUpdateStatus.UpdateRequired;

                    // Unknown and missing statuses both map to Latest, so a new status string from
                    // the server is treated as needing no update.
                    default:
                        return NZInfodeskAppUpdateStatus.Latest;
                }
            }
        }

        /**
         * {@ko 현재 앱의 서비스 상태를 반환.}
         * {@en The service status of the current app.}
         *
         * @since
         *   0.7.9-7
         **/
        public NZInfodeskAppServiceStatus appServiceStatus
        {
            get
            {
                // A missing key means the service is treated as Open.
                return this.GetValueOrDefault(keyAppServiceStatus, NZInfodeskAppServiceStatus.Open);
            }
        }

        /**
         * {@ko 최신 버전을 반환}
         * {@en The latest version.}
         *
         * @discussion iOS
         *   {@ko iOS 빌드 상에서는 기기별 지원 버전을 함께 반환한다.
         *    키는 "deviceSpecificVersions", 값은 {0}(string) 이고,
         *    {0}은 {@link NZUtility.DeviceInfo.platform} 키와 {1}(string)의 프로퍼티를 가지는
         *    Diction 인스턴스다. {1}의 값은 최신 버전 정보인 xcode 번들 버전을 갖는다. }
         *   {@en For iOS, it additionally returns device-specific version values with the key  "deviceSpecificVersions", 
         *    whose value is a map instance for {0} (string), 
         *    where {0} is determined by {@link NZUtility.DeviceInfo.platform} and {1} for {0} is the xcode build version.}
         *
         * @since
         *   0.1.7-707
         **/
        public string appLatestVersion
        {
            get
            {
                // A missing key yields "0.0.0" rather than null.
                return this.GetValueOrDefault(keyAppLatestVersion, "0.0.0");
            }
        }


        /**
         * {@ko 마켓 URL을 반환}
         * {@en The market URL.}
         *
         * @since
         *   0.7.9-7
         **/
        public string marketUrl
        {
            get
            {
                // Returns null when the payload has no market URL.
                return this.GetValueOrDefault(keyMarketUrl, default(string));
            }
        }

        /**
         * {@ko  공지 사항의 목록}
         * {@en The List of notices.}
         *
         * @since
         *   0.1.0-256
         **/
        public List<NZInfodeskNotice> notices { get; internal set; }
        /**
         * {@ko  앱 옵션}
         * {@en The App option.}
         *
         * @since
         *   0.7.9-7
         **/
        public NZInfodeskAppOption appOption { get; internal set; }

        void BuildSubitems()
        {
            // A missing appOption becomes an option object over an empty dictionary. After
            // construction appOption is never null, and Get returns null for every key.
            appOption = new NZInfodeskAppOption(GetValueOrDefault(keyAppOption,
                                                                  new Dictionary<string, object>()));

            // 공지사항 목록
            notices = new List<NZInfodeskNotice>();
            // A missing notices key gives an empty array, so notices is an empty list rather than
            // null. Payload order is kept.
            Dictionary<string, object>[] noticesArr = GetValueOrDefault(keyNotices,
                                                                         new Dictionary<string, object>[] { });
            foreach (Dictionary<string, object> elm in noticesArr) {
                notices.Add(new NZInfodeskNotice(elm));
            }
        }


        /**
         * {@ko 어드민 화이트리스트에 등록}
         * {@en Register to whitelist}
         *
         * @param deviceNickname
         *   {@ko 기기 별칭}
         *   {@en Device nickname}
         *
         * @discussion
         *   {@ko 현재 콘솔에서 디바이스 정보는 HashMap으로 전달하나 값이 없는 경우 null이 넘어옴}
         *	 {@en The device information is passed as a HashMap, but if the value does not exist it is passed as null}
         *
         * @return
         *   {@ko 수행 결과와 별칭 정보 }
         *   {@en The result and the aliases}
         * 
         * @since
         *   0.9.0-17
         **/
        public static NZResult RegisterWhitelist(string deviceNickname)
        {
            // Blocks on Acquire() and returns the result directly. The callback is null on
            // purpose, because the async overload wraps this call.
            using(var logger = new Valrinor.Internal.Logger()) {
                return InterfaceBroker.RequestAsync("Valrinor://Infodesk.registerWhitelist",
                                                    () => new Dictionary<string, object> {
                                                        {"deviceNickname", deviceNickname}	//디바이스 별칭
                                                    },
                                                    callback: null
                                                   ).Acquire();
            }
        }
        
        /**
         * {@ko 어드민 화이트리스트에 등록}
         * {@en Register to whitelist}
         *
         * @param deviceNickname
         *   {@ko 기기 별칭}
         *   {@en Device nickname}
         * 
         * @param callback
         *   {@ko 클라이언트가 제공하는 콜백 함수의 이벤트 핸들러.}
         *   {@en Client-supplied callback method which is invoked when this method is finished.}
         *
         * @discussion
         *   {@ko 현재 콘솔에서 디바이스 정보는 HashMap으로 전달하나 값이 없는 경우 null이 넘어옴}
         *	 {@en The device information is passed as a HashMap, but if the value does not exist it is passed as null}
         *
         * @return
         *   {@ko 수행 결과와 별칭 정보 }
         *   {@en The result and the aliases}
         * 
         * @since
         *   0.9.0-17
         **/

        public static void RegisterWhitelist(string deviceNickname, System.Action<NZResult> callback) 
        {
            // Runs the blocking overload through Async.RunAsync and passes its NZResult unchanged
            // to callback.
            Async.RunAsync(() => RegisterWhitelist(deviceNickname), callback);
        }
            

        /**
         * {@ko 앱 옵션 정보}
         * {@en App option information.}
         *
         * @since
         *   0.1.8-931
         **/
        [Serializable]
        public sealed class NZInfodeskAppOption : NZObject<string, object>
        {
            internal NZInfodeskAppOption(Dictionary<string, object> dic)
                : base(dic){}

            static readonly string keyAgreementUrl = "termsOfServiceUrl";
            static readonly string keyAgreementVersion = "termsOfServiceVersion";

            /**
             * {@ko 키 정보를 문자열로 받는다}
             * {@en Get key information as a string.}
             *
             * @param key
             *   {@ko 키 값}
             *   {@en Key value}
             *
             * @return
             *   {@ko 결과 값}
             *   {@en Result value}
             *
             * @since
             *   0.7.1-1959
             **/
            public string Get(string key) 
            {
                // Returns null for any key absent from the app options.
                return this.GetValueOrDefault(key, default(string));
            }
        }


        /**
         * {@ko 공지사항 정보}
         * {@en Notice information.}
         *
         * @since
         *   0.7.9-7
         **/
        [Serializable]
        public sealed class NZInfodeskNotice : NZObject<string, object>
        {
            internal NZInfodeskNotice(Dictionary<string, object> dic)
                : base(dic){}

            static readonly string keyNoticeId = "noticeId";
            static readonly string keyMessage = "msg";
            static readonly string keyLink = "link";
            static readonly string keyDisplayRule = "displayRule";
            static readonly string keyActionOnClose = "actionOnClose";

            /**
             * {@ko 닫기 동작}
             * {@en Action when the close button is pressed.}
             *
             * @since
             *   0.7.9-7
             **/
            public enum NZActionOnClose
            {
                None = 0,
                Terminate = 1
            }

            /**
             * {@ko 다이얼로그 보여주는 규칙}
             * {@en Rule for showing a dialog.}
             *
             * @since
             *   0.7.9-7
             **/
            public enum NZDisplayRule
            {
                None = 0,
                Once = 1,
                Daily = 2,
                Always = 3
            }

            /**
             * {@ko 공지사항 아이디를 반환}
             * {@en The ID of the notice.}
             *
             * @since
             *   0.7.9-7
             **/
            public string noticeId
            {
                get
                {
                    return this.GetValueOrDefault(keyNoticeId, default(string));
                }
            }

            /**
             * {@ko 메시지를 반환}
             * {@en The message of the notice.}
             *
             * @since
             *   0.7.9-7
             **/
            public string message
            {
                get
                {
                    return this.GetValueOrDefault(keyMessage, default(string));
                }
            }

            /**
             * {@ko 링크를 반환.}
             * {@en The link for the notice.}
             *
             * @since
             *   0.7.9-7
             **/
            public string link
            {
                get
                {
                    return this.GetValueOrDefault(keyLink, default(string));
                }
            }

            /**
             * {@ko 닫기 액션을 반환}
             * {@en The action to be taken when the close button is pressed.}
             *
             * @since
             *   0.7.9-7
             **/
            public NZActionOnClose actionOnClose
            {
                get
                {
                    // A notice without actionOnClose closes without further action (None).
                    return this.GetValueOrDefault(keyActionOnClose, NZActionOnClose.None);
                }
            }

            /**
             * {@ko 표시 규칙을 반환}
             * {@en The rule to show the notice.}
             *
             * @since
             *   0.7.9-7
             **/
            public NZDisplayRule displayRule
            {
                get
                {
                    // A notice without displayRule defaults to Always, not None.
                    return this.GetValueOrDefault(keyDisplayRule, NZDisplayRule.Always);
                }
            }

        }
    }
}
