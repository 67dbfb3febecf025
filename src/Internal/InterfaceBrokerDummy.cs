/*
 * Answers requests locally with canned protocol-V1 strings; InterfaceBroker uses it in simulation
 * and on platforms with no dedicated broker. Like the Android broker, it reports no async support.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.Internal {
    internal sealed class InterfaceBrokerDummy : IRequestable {

        /// <summary>
        /// A three-element array of code, description and content, returned for any scheme missing
        /// from predefinedResponses. predefinedResponses is static, so every instance shares it.
        /// </summary>
        public static string dummyResponse = "[200, \"Success\", {}]";
        public static Dictionary<String, string> predefinedResponses = new Dictionary<string, string> {};

        public bool isAsyncSupported {
            get { return false; }
        }

        public string protocolVersion {
            get { return NZRawResult.ProtocolVersion.V1.ToString(); }
        }

        public NZRawResult SynchronousRequest<T> (NZRequestContext<T> ctx, NZRawRequest request) {
            TestEnv.safeRelease();

            // Round-trips the request through its V1 JSON form and takes the first element as the
            // scheme used to look up a predefined response.
            List<object> reqParsed = NZJson.JsonToObject<List<object>>(request.BuildForProtocolV1());
            string scheme = (string)reqParsed[0];
            if (predefinedResponses.ContainsKey(scheme)) {
                NZDebug.Verbose("request : " + request);
                NZDebug.Verbose("response : " + predefinedResponses[scheme]);
                return NZRawResult.CreateFromProtocolV1(predefinedResponses[scheme]);
            } else {
                NZDebug.Verbose(request.BuildForProtocolV1());
                NZDebug.Verbose(dummyResponse);
                return NZRawResult.CreateFromProtocolV1(dummyResponse);
            }
        }

        public void AsynchronousRequest<T> (NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback) {
            callback(null);
        }

        public void RegisterNotiHandler (string uri, Action<NZRawResult> callback) {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        public void UnregisterNotiHandler (string uri) {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }
    }
}
