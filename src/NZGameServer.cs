using UnityEngine;
using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public sealed class NZGameServer
    {
        /// <summary>
        /// Guarded by locking the list itself; registered records whether the platform feed has
        /// been hooked and is not reset by unregistering.
        /// </summary>
        static List<Action<string, Dictionary<string, object>>> listeners = new List<Action<string, Dictionary<string, object>>>();
        static bool registered = false;

        /// <summary>
        /// The argument map is built lazily by the lambda; on Success the converter returns
        /// contents["response"] as the result content, otherwise content is null.
        /// </summary>
        static Future<NZResult<Dictionary<string, object>>> _Request(
                string uri,
                Dictionary<string, object> header,
                Dictionary<string, object> body,
                long timeout,
                Action<NZResult<Dictionary<string, object>>> callback)
        {
            using (var logger = new Valrinor.Internal.Logger())
            {
                return InterfaceBroker.RequestAsync(
                    "Valrinor://GameServer.request",
                    () => new Dictionary<string, object>()
                    {
                        { "uri", uri },
                        { "header", header },
                        { "body", body },
                        { "timeout", timeout },
                    },
                    (code, description, contents) =>
                    {
                        NZDebug.Verbose(NZJson.ObjectToJson(contents));
                        if (code == NZResult.NZResultCode.Success)
                        {
                            return (Dictionary<string, object>) contents["response"];
                        }
                        return null;
                    },
                    null,
                    callback);
            }
        }

        /// <summary>
        /// Blocks the calling thread until Acquire yields the result.
        /// </summary>
        public static NZResult<Dictionary<string, object>> Request(
                string uri,
                Dictionary<string, object> header,
                Dictionary<string, object> body,
                long timeout)
        {
            return _Request(uri, header, body, timeout, null).Acquire();
        }

        /// <summary>
        /// Returns at once; the result is delivered to callback.
        /// </summary>
        public static void Request(
                string uri,
                Dictionary<string, object> header,
                Dictionary<string, object> body,
                long timeout,
                Action<NZResult<Dictionary<string, object>>> callback)
        {
            _Request(uri, header, body, timeout, callback);
        }

        /// <summary>
        /// Each call starts one background fetch whose finally block starts the next, whether the
        /// fetch succeeded or threw, so once started the fetch keeps repeating. A null content is
        /// ignored; otherwise content is the [uri, message] list built by the converter.
        /// </summary>
        static void GetOnlinePushMessage()
        {
            Async.RunAsync(
                () =>
                {
                    try
                    {
                        return InterfaceBroker.Request(
                           "Valrinor://GameServer.getGameServerMessage",
                           () => null,
                           (code, description, contents) =>
                           {
                               var arr = new List<object>();
                               arr.Add((string) contents["uri"]);
                               arr.Add((Dictionary<string, object>) contents["message"]);
                               return arr;
                           },
                           null).Acquire();
                    }
                    finally
                    {
                        GetOnlinePushMessage();
                    }
                },
                (result) =>
                {
                    if (result.content == null)
                    {
                        return;
                    }
                    var uri = (string) result.content[0];
                    var message = (Dictionary<string, object>) result.content[1];
                    // Listeners run over a copied array so one can unregister itself mid-loop; the
                    // lock is reentrant on the same thread, so that removal does not block.
                    lock (listeners)
                    {
                        foreach (var listener in listeners.ToArray())
                        {
                            listener(uri, message);
                        }
                    }
                });
        }

        /// <summary>
        /// Adds the listener every time, so adding the same delegate twice delivers each message to
        /// it twice. Only the first call goes on to hook the platform feed, and on platforms other
        /// than Android and iOS nothing is hooked.
        /// </summary>
        public static void RegisterGameServerMessageListener(
                Action<string, Dictionary<string, object>> listener)
        {
            bool alreadyRegistered = false;
            listeners.Lock(() =>
            {
                listeners.Add(listener);
                if (!registered)
                {
                    registered = true;
                }
                else
                {
                    alreadyRegistered = true;
                }
            });

            if (alreadyRegistered)
            {
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                InterfaceBroker.RegisterNotiHandler(
                    "Noti://GameServer.notifyGameServerMessage",
                    (code, description, contents) =>
                    {
                        // The notification content must carry "message" and "uri".
                        var message = (Dictionary<string, object>) contents["message"];
                        var uri = (string) contents["uri"];
                        listeners.Lock(() =>
                        {
                            foreach (var l in listeners.ToArray())
                            {
                                l(uri, message);
                            }
                        });
                    });
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GetOnlinePushMessage();
            }
        }

        /// <summary>
        /// Removes one occurrence; the platform feed stays hooked even when the list becomes empty.
        /// </summary>
        public static void UnregisterGameServerMessageListener(
                Action<string, Dictionary<string, object>> listener)
        {
            listeners.Lock(() =>
            {
                listeners.Remove(listener);
            });
        }
    }
}
