/*
 * Sends requests to a Java plugin class through DynamicAndroidJavaClass. It resolves the
 * UnityPlayer class, the plugin class and the current activity into static fields shared by every
 * instance. Each request calls the plugin's static request method with the activity and the
 * protocol-V1 string, then parses the returned string back into an NZRawResult. It reports no
 * async support, so InterfaceBroker always calls SynchronousRequest on a worker.
 */
using System;
using Valrinor.Base;
using Valrinor.SDK.Editor;
using UnityEngine;
using System.Diagnostics;
using Valrinor.Internal;


namespace Valrinor.SDK.Internal {
    internal sealed class InterfaceBrokerAndroid: IRequestable {

        static bool initialized = false;
        static string targetKlassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";

        static DynamicAndroidJavaClass unity;
        static DynamicAndroidJavaClass plugin;
        static object activity;

        public static InterfaceBrokerAndroid Create () {
            var instance = new InterfaceBrokerAndroid();
            instance.Initialize();
            return instance;
        }

        void Initialize () {
            System.Diagnostics.Debug.Assert(initialized == false);
            System.Diagnostics.Debug.Assert(Application.platform == RuntimePlatform.Android);
            
            NZDebug.Verbose("InterfaceBrokerAndroid::Initialize");

            // Any failure is logged and initialized stays false, so the next SynchronousRequest
            // repeats this step.
            try {
                unity = new DynamicAndroidJavaClass("com.unity3d.player.UnityPlayer");
                plugin = new DynamicAndroidJavaClass(targetKlassName);
                activity = unity.GetStatic("currentActivity", DynamicAndroidJavaClass.GetAndroidJavaObjectType());
                initialized = true;
            } catch (Exception e) {
                NZDebug.Exception(e);
            }
        }

        public bool isAsyncSupported {
            get {
                return false;
            }
        }

        public string protocolVersion {
            get {
                return NZRawResult.ProtocolVersion.V1.ToString();
            }
        }

        public NZRawResult SynchronousRequest<T> (NZRequestContext<T> ctx, NZRawRequest request) {
            if (initialized == false) {
                // The repeat runs Initialize through Async.RunAsync and blocks on Acquire until it
                // finishes; if it fails again, activity may still be null and the check below
                // returns null.
                var f = Async.RunAsync(()=>{
                    Initialize();
                });
                f.Acquire();
            }

            if (activity == null) {
                NZDebug.Error("Cannot find current android activity.");
                return null;
            }

            string resultString = plugin.CallStatic<string>("request", activity, request.BuildForProtocolV1());
            return NZRawResult.CreateFromProtocolV1(resultString);
        }

        public void AsynchronousRequest<T> (NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback) {
            if (activity == null) {
                NZDebug.Error("Cannot find current android activity.");
                callback(null);
                return;
            }

            // The callback gets null even when an activity exists; InterfaceBroker does not take
            // this path because isAsyncSupported is false.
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
