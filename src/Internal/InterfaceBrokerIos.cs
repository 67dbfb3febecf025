/*
 * Sends each request to the iOS native side as protocol V1 text through a function linked into the
 * app binary, and parses the text reply into an NZRawResult. Requests go through
 * SynchronousRequest here, and the calling thread waits for the native reply.
 */
using System;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    sealed class InterfaceBrokerIos : IRequestable
    {
        public InterfaceBrokerIos()
        {
        }

        /// <summary>
        /// "__Internal" binds the function to a symbol statically linked into the app itself, as
        /// iOS requires, instead of a separate library.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("__Internal")]
        private static extern string NZSynchronousRequest(string request);

        public bool isAsyncSupported
        {
            get
            {
                return false;
            }
        }

        public string protocolVersion
        {
            get
            {
                // Reports V1 because both directions of SynchronousRequest use the V1 text form.
                return NZRawResult.ProtocolVersion.V1.ToString();
            }
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request)
        {
            NZDebug.Verbose("REQ : " + request.BuildForProtocolV1());

            // Blocks until the native function returns its reply string.
            var resp = NZSynchronousRequest(request.BuildForProtocolV1());
            NZDebug.Verbose("RESP : " + resp);
            return NZRawResult.CreateFromProtocolV1(resp);
        }

        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback)
        {
            Valrinor.Base.NZDebug.Error("InterfaceBroker::AsynchronousRequest not implemented");
            callback(null);
        }

        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        public void UnregisterNotiHandler(string uri)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }
    }
}
