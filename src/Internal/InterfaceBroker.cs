/*
 * Routes every SDK request to one platform-specific IRequestable, which Initialize chooses and
 * stores in the static impl. The typed Request and RequestAsync overloads build an
 * NZRequestContext from a URI and an argument dictionary and send it through the core Request.
 * They turn the raw reply into an NZResult, pass it to an optional callback and then produce it
 * into a Future, so callers can either wait for the callback or block on Acquire. Initialize must
 * run before any request; until it does, Request only logs a warning.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;
using UnityEngine;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.Internal {
    internal class InterfaceBroker {
    
        internal static IRequestable impl = null;

        public static void Initialize () {
            // Android tries the websocket broker first and falls back to the Android plugin broker
            // when Create returns null; the cast gives both operands of ?? the IRequestable type.
            // The Windows Editor uses the dummy when simulation is on, and every other platform
            // gets the dummy.
            switch (Application.platform) {
                case RuntimePlatform.Android:
                    impl = InterfaceBrokerWebsocket.Create() ?? (IRequestable)InterfaceBrokerAndroid.Create();
                    break;

                case RuntimePlatform.IPhonePlayer:
                    impl = new InterfaceBrokerIos();
                    break;

                case RuntimePlatform.WindowsEditor: {
                    if (NZSharedData.UseSimulation == true) {
                        impl = new InterfaceBrokerDummy();
                    }
                    else {
                        impl = InterfaceBrokerNative.Create();
                    }
                    break;
                }

                default:
                    impl = new InterfaceBrokerDummy();
                    break;
            }
            NZDebug.Verbose("impl : " + impl.GetType().Name);
        }

        public static void Request<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> _callback) {
            if (impl == null) {
                NZDebug.Warning("InterfaceBroker::Request - not initialized, request ignored");
                return;
            }

            // requestId is random and is used only to pair request and response lines in the
            // verbose log.
            int requestId = new System.Random().Next();
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            Action<NZRawResult> callback = delegate (NZRawResult response) {
                NZDebug.Verbose("response[rid" + requestId + "] : " + response.rawstring);
                _callback(response);
            };

            NZDebug.Verbose("request[rid" + requestId + "][tid" + threadId + "] : " + request.BuildForProtocolV1());

            // Brokers without async support are called synchronously on an Async worker, and the
            // response callback is queued back through QueueOnMainThread.
            if (impl.isAsyncSupported == true) {
                impl.AsynchronousRequest<T>(ctx, request, callback);
            } else {
                Async.RunAsync(
                    task : () => impl.SynchronousRequest<T>(ctx, request),
                    callback : callback);
            }
        }

        /// <summary>
        /// Assumes Initialize has already set impl.
        /// </summary>
        public static void RegisterNotiHandler (string uri, Action<NZRawResult> callback) {
            NZDebug.Verbose("InterfaceBroker::RegisterNotiHandler - " + uri);
            impl.RegisterNotiHandler(uri, callback);
        }
        public static void UnregisterNotiHandler (string uri) {
            NZDebug.Verbose("InterfaceBroker::UnregisterNotiHandler - " + uri);
            impl.UnregisterNotiHandler(uri);
        }

        public static void DowngradeProtocol () {
            if (impl is InterfaceBrokerWebsocket) {
            }

        }

        /// <summary>
        /// The context's URI becomes the scheme and the initializer's dictionary becomes the
        /// content of the raw request.
        /// </summary>
        public static void Request <T> (NZRequestContext<T> ctx, Action<NZRawResult> callback) {
            NZRawRequest request = new NZRawRequest {
                scheme = ctx.uri,
                content = ctx.args,
            };


            Request(ctx, request, callback);
        }


        public static Future<NZResult<T>> Request <T> (string uri, Func<Dictionary<string, object>> initializer, Func<int, string, Dictionary<string, object>, T> responseHandler, Action<NZResult> exceptionHandler = null) {
            return RequestAsync(uri, initializer, responseHandler, exceptionHandler, null);
        }

        /// <summary>
        /// initializer runs right away on the calling thread. The one result object is filled
        /// inside the response delegate, where responseHandler turns the raw content dictionary
        /// into T. If responseHandler throws, the code becomes ClientException (4001) and the
        /// description becomes the URI, a CRLF and the exception message.
        /// </summary>
        public static Future<NZResult<T>> RequestAsync <T> (string uri, Func<Dictionary<string, object>> initializer, Func<int, string, Dictionary<string, object>, T> responseHandler, Action<NZResult> exceptionHandler = null, Action<NZResult<T>> callback = null) {
            NZResult<T> result = new NZResult<T>();
            Future<NZResult<T>> ft = new Future<NZResult<T>>();

            var ctx = new NZRequestContext<T>{
                uri                 = uri,
                args                = initializer(),
                callback            = callback,
                futureWithContent   = ft,
            };

            Request(ctx, delegate (NZRawResult rawResult) {
                try {
                    result.code = rawResult.code;
                    result.description = rawResult.description;
                    result.content = responseHandler(result.code, result.description, rawResult.content);
                } catch (Exception e) {
                    result.code = NZResult.NZResultCode.ClientException;
                    result.description = uri + "\r\n" + e.Message;
                    // A caller's own exception handler is given the result instead of the log.
                    if (exceptionHandler == null) {
                        Debug.LogException(e);
                    } else {
                        exceptionHandler(result);
                    }
                }

                // The callback runs before Produce, so it sees the finished result before any
                // Acquire can return it.
                if (callback != null) {
                    callback(result);
                }

                ft.Produce(result);
            });

            return ft;
        }




        /// <summary>
        /// A null responseHandler leaves T unable to be inferred, so overload resolution picks the
        /// non-generic RequestAsync that takes Action&lt;int, string&gt;.
        /// </summary>
        public static Future<NZResult> Request (string uri, Func<Dictionary<string, object>> initializer, Action<NZResult> exceptionHandler = null) {
            return RequestAsync(uri, initializer, null, exceptionHandler, null);
        }

        public static Future<NZResult> RequestAsync (string uri, Func<Dictionary<string, object>> initializer, Action<NZResult> exceptionHandler = null, Action<NZResult> callback = null) {
            return RequestAsync(uri, initializer, null, exceptionHandler, callback);
        }

        public static Future<NZResult> Request (string uri, Func<Dictionary<string, object>> initializer, Action<int, string> responseHandler, Action<NZResult> exceptionHandler = null) {
            return RequestAsync(uri, initializer, responseHandler, exceptionHandler, null);
        }

        /// <summary>
        /// Result-only variant: responseHandler, if given, sees only the code and description, and
        /// no content is stored on the result.
        /// </summary>
        public static Future<NZResult> RequestAsync (string uri, Func<Dictionary<string, object>> initializer, Action<int, string> responseHandler, Action<NZResult> exceptionHandler = null, Action<NZResult> callback = null) {
            NZResult result = new NZResult();
            Future<NZResult> ft = new Future<NZResult>();

            var ctx = new NZRequestContext<object>{
                uri                 = uri,
                args                = initializer(),
                callback            = (x)=>callback(x), // covariance not implemented in NET 3.5
                futureWithoutContent = ft,
            };

            Request(ctx, delegate (NZRawResult rawResult) {
                try {
                    result.code = rawResult.code;
                    result.description = rawResult.description;
                    if (responseHandler != null) {
                        responseHandler(result.code, result.description);
                    }
                } catch (Exception e) {
                    result.code = NZResult.NZResultCode.ClientException;
                    result.description = uri + "\r\n" + e.Message;
                    if (exceptionHandler == null) {
                        Debug.LogException(e);
                    } else {
                        exceptionHandler(result);
                    }
                }

                if (callback != null) {
                    callback(result);
                }

                ft.Produce(result);
            });

            return ft;
        }

        /// <summary>
        /// Adapts a three-argument handler to the raw-result form by unpacking code, description
        /// and content.
        /// </summary>
        public static void RegisterNotiHandler (string uri, Action<int, string, Dictionary<string, object>> responseHandler) {
            RegisterNotiHandler(uri, delegate (NZRawResult result) {
                responseHandler(result.code, result.description, result.content);
            });
        }


    }
}
