using UnityEngine;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Base.WebSocketSharp;
using Valrinor.Base.WebSocketSharp.Server;

namespace Valrinor.SDK.Internal
{
    class InterfaceBrokerWebsocket : IRequestable
    {
        /// <summary>
        /// Counts failed Start attempts across every SetupServer call in the process, since it is
        /// static and not reset here; SetupServer stops retrying once it reaches 3.
        /// </summary>
        private static int retryCount = 0;
        /// <summary>
        /// Chosen by SetupServer and read back by Initialize to build the URL handed to the plugin.
        /// </summary>
        private static int websocketPort;
        // A random path told only to the plugin; the server refuses a connection to any other path.
        private static readonly string servicePath = "/" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Java class handles and the current Android activity, all obtained in Initialize; the
        /// activity is passed to the plugin's initialize call.
        /// </summary>
        private static DynamicAndroidJavaClass unity;
        private static DynamicAndroidJavaClass plugin;
        private static System.Object activity;

        private bool initialized = false;
        private static readonly string targetKlassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";

        /// <summary>
        /// Always true, and SynchronousRequest throws, so callers must go through
        /// AsynchronousRequest.
        /// </summary>
        public bool isAsyncSupported
        {
            get { return true; }
        }

        public string protocolVersion
        {
            // Reports the enum member's name, so the value is the string "V2", matching the JSON
            // shape used by SendRequest and CreateFromProtocolV2.
            get { return NZRawResult.ProtocolVersion.V2.ToString(); }
        }

        /// <summary>
        /// Returns a ready broker, or null when any Initialize step fails or times out, so a
        /// returned broker already has its maps and client set.
        /// </summary>
        public static InterfaceBrokerWebsocket Create()
        {
            InterfaceBrokerWebsocket broker = new InterfaceBrokerWebsocket();
            if (broker.Initialize())
            {
                return broker;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Callbacks keyed by request txNo; AsynchronousRequest fills it and OnResponseMessage
        /// removes each entry as its reply arrives.
        /// </summary>
        private Dictionary<int, Action<NZRawResult>> pendingRequests { get; set; }

        /// <summary>
        /// One handler per notification scheme; OnNotiMessage looks results up here by their
        /// scheme.
        /// </summary>
        private Dictionary<string, Action<NZRawResult>> notiHandlers { get; set; }

        /// <summary>
        /// The connected session, assigned in NZNativeSession.OnOpen; with several connections, the
        /// most recently opened one is used for sending.
        /// </summary>
        private NZNativeSession client { get; set; }

        /// <summary>
        /// Signalled by OnOpen and awaited by Initialize; being auto-reset, a Set that happens
        /// before WaitOne stays pending until WaitOne consumes it.
        /// </summary>
        private AutoResetEvent initializedEvent { get; set; }

        // 웹 소켓 서버 생성 함수
        private bool SetupServer()
        {
            // Each pass builds a fresh server on a random port from 10000 to 41999 (the int
            // overload of Random.Range excludes its upper bound) and tries to start it; a
            // SocketException, such as a port already in use, loops to another port. Example: two
            // failures then a success returns true with retryCount at 2, while a third failure
            // returns false.
            while (true)
            {
                websocketPort = UnityEngine.Random.Range(10000, 42000);
                NZDebug.Verbose("InterfaceBrokerWebSocket::SetupServer - PORT " + websocketPort + ", RETRY " + retryCount);

                WebSocketServer ws = new WebSocketServer(websocketPort);

                // Routes the server's own log output, at its most verbose level, into
                // NZDebug.Verbose.
                ws.Log.SetOutput((ld, msg) => { NZDebug.Verbose(ld.Message); });
                ws.Log.Level = LogLevel.Trace;

                // Every session the server creates gets a back-reference to this broker, which is
                // how OnOpen and OnMessage reach client, initializedEvent and the dispatch
                // methods.
                ws.AddWebSocketService<NZNativeSession>(servicePath, () => new NZNativeSession(this));

                try
                {
                    ws.Start();
                }
                catch (SocketException e)
                {
                    NZDebug.Warning("SocketException " + e.Message);
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        NZDebug.Warning("InterfaceBrokerWebSocket::SetupServer - Setup failed");
                        return false;
                    }
                    else
                    {
                        continue;
                    }
                }
                NZDebug.Verbose("InterfaceBrokerWebSocket::SetupServer - PORT " + ws.Port + ", LISTENEING " + ws.IsListening);
                return true;
            }
        }

        /// <summary>
        /// Meant to run once on Android; the asserts act only in debug builds. Any exception from
        /// the Java bridge or server setup is logged and turned into false.
        /// </summary>
        private bool Initialize()
        {
            System.Diagnostics.Debug.Assert(!initialized);
            System.Diagnostics.Debug.Assert(Application.platform == RuntimePlatform.Android);
            NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize");
            try
            {
                // Created before the plugin learns the URL, so a connection that arrives before
                // WaitOne still finds the event and leaves it set.
                initializedEvent = new AutoResetEvent(false);

                unity = new DynamicAndroidJavaClass("com.unity3d.player.UnityPlayer");
                plugin = new DynamicAndroidJavaClass(targetKlassName);
                activity = unity.GetStatic("currentActivity", DynamicAndroidJavaClass.GetAndroidJavaObjectType());

                SetupServer();
                if (!plugin.CallStatic<bool>("initialize", activity, "ws://localhost:" + websocketPort + servicePath))
                {
                    return false;
                }

                // 웹소켓 초기화 대기(3초)
                if (!initializedEvent.WaitOne(3000))
                {
                    // OnOpen did not fire within 3000 ms, so the plugin never connected; the maps
                    // stay null and Create returns null.
                    NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize - Wait timeout");
                    return false;
                }

                // The maps are created only after the handshake, but before Create hands the
                // broker to any code that could send requests.
                pendingRequests = new Dictionary<int, Action<NZRawResult>>();
                notiHandlers = new Dictionary<string, Action<NZRawResult>>();

                initialized = true;
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
                return false;
            }

            return true;
        }

        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback)
        {
            // The callback is stored before the frame goes out so that a fast reply on a server
            // thread already finds its txNo; an equal txNo replaces an earlier entry.
            pendingRequests.Lock("InterfaceBrokerWebSocket::AsynchronousRequest", () => { pendingRequests[req.txNo] = callback; });
            client.SendRequest(req);
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req)
        {
            // Not available over this transport; see isAsyncSupported.
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Replaces any existing handler for the same uri after logging a warning, so at most one
        /// handler per scheme receives notifications.
        /// </summary>
        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            notiHandlers.Lock("InterfaceBrokerWebSocket::RegisterNotiHandler", () =>
            {
                if (notiHandlers.ContainsKey(uri))
                {
                    NZDebug.Warning("InterfaceBrokerWebSocket::RegisterNotiHandler - uri(" + uri + ") already registered.");
                }
                notiHandlers[uri] = callback;
            });
        }

        /// <summary>
        /// Removing an unknown uri only logs a warning; Dictionary.Remove simply returns false.
        /// </summary>
        public void UnregisterNotiHandler(string uri)
        {
            notiHandlers.Lock("InterfaceBrokerWebSocket::UnregisterNotiHandler", () =>
            {
                if (!notiHandlers.ContainsKey(uri))
                {
                    NZDebug.Warning("InterfaceBrokerWebSocket::RegisterNotiHandler - uri(" + uri + ") not registered.");
                }
                notiHandlers.Remove(uri);
            });
        }

        /// <summary>
        /// Called on a server thread; the handler lookup is deferred to the main thread, so
        /// whatever is registered when the queued action runs decides delivery. The handler runs
        /// while the notiHandlers lock is held.
        /// </summary>
        internal void OnNotiMessage(NZRawResult result)
        {
            NZApplication.asyncManager.QueueOnMainThread(() =>
            {
                notiHandlers.Lock("InterfaceBrokerWebSocket::OnNotiMessage", () =>
                {
                    if (notiHandlers.ContainsKey(result.scheme))
                    {
                        notiHandlers[result.scheme](result);
                    }
                    else
                    {
                        NZDebug.Warning("InterfaceBrokerWebSocket::OnNotiMessage - Unregistered uri " + result.scheme);
                    }
                });
            });
        }

        /// <summary>
        /// Takes and removes the callback under the lock, so each txNo's callback is found at most
        /// once, then invokes it on the main thread outside the lock. An unknown txNo logs an error
        /// and leaves callback null, which also triggers the second error below, and the result is
        /// dropped.
        /// </summary>
        internal void OnResponseMessage(NZRawResult result)
        {
            Action<NZRawResult> callback = null;

            pendingRequests.Lock("InterfaceBrokerWebSocket::OnResponseMessage", () =>
            {
                if (!pendingRequests.ContainsKey(result.txNo))
                {
                    NZDebug.Error("InterfaceBrokerWebSocket::OnResponseMessage - invalid txNo");
                    return;
                }
                else
                {
                    callback = pendingRequests[result.txNo];
                    pendingRequests.Remove(result.txNo);
                }
            });

            if (callback == null)
            {
                NZDebug.Error("InterfaceBrokerWebSocket::OnResponseMessage - callback -> null!");
                return;
            }

            NZApplication.asyncManager.QueueOnMainThread(() => callback(result));
        }

        /// <summary>
        /// One instance per WebSocket connection, created by the factory in SetupServer; it
        /// forwards incoming frames to the broker and sends requests for it.
        /// </summary>
        public class NZNativeSession : WebSocketService
        {
            public NZNativeSession(InterfaceBrokerWebsocket parent)
            {
                this.parent = parent;
            }
            private InterfaceBrokerWebsocket parent { get; set; }

            private bool isAuthorized { get; set; }

            public void SendRequest(NZRawRequest request)
            {
                // Text frame of the form [scheme, {"txNo": n}, content].
                var json = request.BuildForProtocolV2();
                NZDebug.Verbose(json);
                Send(json);
            }

            protected override void OnOpen()
            {
                NZDebug.Verbose("InterfaceBrokerWebsocket::OnOpen");
                // Set before signalling the event, so Initialize, once woken, returns with a
                // client already available to AsynchronousRequest.
                parent.client = this;
                parent.initializedEvent.Set();
                isAuthorized = false;
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                NZDebug.Verbose("InterfaceBrokerWebsocket::OnMessage - " + e.Data);
                try
                {
                    // If parsing fails, CreateFromProtocolV2 returns a result without a scheme, so
                    // the isNotiMessage check throws and the catch below logs the raw frame.
                    var response = NZRawResult.CreateFromProtocolV2(e.Data);

                    if (response.isNotiMessage)
                    {
                        parent.OnNotiMessage(response);
                    }
                    else
                    {
                        parent.OnResponseMessage(response);
                    }
                }
                catch (Exception exception)
                {
                    NZDebug.Error("Failed to create NZRawResult from response");
                    NZDebug.Error(e.Data);
                    NZDebug.Exception(exception);
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
            }
        }
    }
}
