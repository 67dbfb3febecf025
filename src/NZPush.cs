/*
 * Reads and sets push notification options through InterfaceBroker, keyed by option strings such
 * as PushOptionPlayer and PushOptionNight. IsEnablePush and the EnablePush overload that returns a
 * result block on Future.Acquire. The callback form of EnablePush returns at once and reports
 * through its callback.
 */
using System;
using System.Collections.Generic;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK {
    public sealed class NZPush {

        public static readonly string PushOptionPlayer = "player";
        public static readonly string PushOptionNight = "night";

        public static bool IsEnablePush (string pushOption) {
            return InterfaceBroker.Request(
                uri : "Valrinor://Push.isEnablePush",
                initializer : () => {
                    Dictionary<string, object> args = new Dictionary<string, object>();
                    args.Add("pushOption", pushOption); 
                    return args;
                },
                responseHandler : (int code, string description, Dictionary<string, object> contents) => {
                    // If enable is missing or not a bool, the exception becomes a ClientException
                    // result whose content was never set. IsEnablePush then returns false, and the
                    // exception is logged.
                    return (bool)contents["enable"];
                },
                exceptionHandler : null)
            .Acquire().content;
        }

        public static NZResult EnablePush (string pushOption, bool enable) { return _EnablePush(pushOption, enable, null).Acquire(); }
        public static void EnablePush (string pushOption, bool enable, Action<NZResult> callback) { _EnablePush(pushOption, enable, callback); }
        private static Future<NZResult> _EnablePush (string pushOption, bool enable, Action<NZResult> callback) {
            using (new Logger()) {

                // With exceptionHandler and callback named and no responseHandler, this call binds
                // to the result-only RequestAsync overload.
                return InterfaceBroker.RequestAsync(
                    uri : "Valrinor://Push.enablePush",
                    initializer : () => {
                        Dictionary<string, object> args = new Dictionary<string, object>();
                        args.Add("pushOption", pushOption);
                        args.Add("enable", enable);
                        return args;
                    },
                    exceptionHandler : null,
                    callback : callback
                );
            }
        }
    }
}
