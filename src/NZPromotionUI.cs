/*
 * Opens the promotion popups through InterfaceBroker and reports any deep link through a callback.
 * The public methods discard the Future returned by the private helpers, so results arrive only
 * through the callback, and the parameterless overload passes null and gets no result. The
 * obsolete overloads wrap an Action<NZResult> in an Action<NZResult<string>>, which works because
 * NZResult<string> derives from NZResult.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Editor;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {
    public sealed class NZPromotionUI {
        /// <summary>
        /// 프로모션 std 팝업 오픈.
        /// </summary>
        [Obsolete("use ShowStartingPromotionPopups(Action<NZResult<string>> callback)")]
        public static void ShowStartingPromotionPopups () { _ShowStartingPromotionPopups(null); }
        [Obsolete("use ShowStartingPromotionPopups(Action<NZResult<string>> callback)")]
        public static void ShowStartingPromotionPopups (Action<NZResult> callback) {
            _ShowStartingPromotionPopups((NZResult<string> x) => callback(x));
        }
        public static void ShowStartingPromotionPopups (Action<NZResult<string>> callback) { _ShowStartingPromotionPopups(callback); }
        static Future<NZResult<string>> _ShowStartingPromotionPopups (Action<NZResult<string>> callback) {
            using (new Logger()) {
                
                return InterfaceBroker.RequestAsync(
                    uri : "Valrinor://PromotionUI.showStartingPromotionPopups",
                    initializer : () => new Dictionary<string, object> {},
                    responseHandler : (code, description, content) => {
                        // Content is the deepLinkUrl string only when the call succeeded and the
                        // key is present; otherwise it is null, so a null content with code 200
                        // means there is no deep link. A non-string value makes the cast throw,
                        // and RequestAsync turns that into ClientException.
                        if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl")) {
                            return (string)content["deepLinkUrl"];
                        }
                        return null;
                    },
                    exceptionHandler : null,
                    callback : callback
                );
            }
        }

        /// <summary>
        /// 프로모션 끝났을때 std 팝업 오픈.
        /// </summary>
        [Obsolete("use ShowEndingPromotionPopups(Action<NZResult<string>> callback)")]
        public static void ShowEndingPromotionPopup (Action<NZResult> callback) {
            _ShowEndingPromotionPopup((NZResult<string> x) => callback(x));
        }
        public static void ShowEndingPromotionPopups (Action<NZResult<string>> callback) { _ShowEndingPromotionPopup(callback); }
        static Future<NZResult<string>> _ShowEndingPromotionPopup (Action<NZResult<string>> callback) {
            using (new Logger()) {
                
                return InterfaceBroker.RequestAsync(
                    uri : "Valrinor://PromotionUI.showEndingPromotionPopup",
                    initializer : () => new Dictionary<string, object> {},
                    responseHandler : (code, description, content) => {
                        // Same deep-link extraction as for the starting popups.
                        if (code == NZResult.NZResultCode.Success && content.ContainsKey("deepLinkUrl")) {
                            return (string)content["deepLinkUrl"];
                        }
                        return null;
                    },
                    exceptionHandler : null,
                    callback : callback
                );
            }
        }
    }
}
