using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Valrinor.SDK.Internal;
using Xunit;

namespace Valrinor.SDK.Tests
{
    /// <summary>
    /// The SDK on platform Android, reaching the device stand-in over a websocket on this machine.
    /// </summary>
    public class AndroidTests
    {
        static void OnAndroid(Action body) => Sdk.Run(() =>
        {
            Application.platform = RuntimePlatform.Android;
            try
            {
                InterfaceBroker.Initialize();
                Assert.IsType<InterfaceBrokerWebsocket>(InterfaceBroker.impl);
                body();
            }
            finally
            {
                // Application.platform and InterfaceBroker.impl are static, so both are reset for
                // later tests in the same process.
                Application.platform = RuntimePlatform.WindowsEditor;
                InterfaceBroker.impl = Sdk.recorder;
            }
        });

        [Fact]
        public void RequestsAreAnsweredOverTheWebsocket() => OnAndroid(() =>
        {
            // The port lives in a private static field, so it is read by reflection; a second
            // client on it is expected to fail with WebSocketException.
            var port = typeof(InterfaceBrokerWebsocket).GetField("websocketPort", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (var other = new ClientWebSocket())
                Assert.ThrowsAny<WebSocketException>(() => other.ConnectAsync(new Uri("ws://localhost:" + port + "/"), CancellationToken.None).GetAwaiter().GetResult());

            Assert.NotNull(new DynamicAndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<object>("currentActivity"));

            var result = NZAuth.Login("guest");
            Assert.Equal((200, "Success"), (result.code, result.description));
            Assert.Equal(200, Sdk.Await<NZResult>(done => NZAuth.Logout(done)).code);
        });

        [Fact]
        public void PushedGameServerMessagesReachTheListeners() => OnAndroid(() =>
        {
            const string uri = "Noti://GameServer.notifyGameServerMessage";
            (string uri, Dictionary<string, object> message) first = default, second = default;
            Action<string, Dictionary<string, object>> firstListener = (u, m) => first = (u, m);
            Action<string, Dictionary<string, object>> secondListener = (u, m) => second = (u, m);

            int onceCalls = 0;
            Action<string, Dictionary<string, object>> once = null;
            // This listener unregisters itself while being called. onceCalls staying 1 after the
            // second push shows the removal holds, and that firstListener still got the first
            // message.
            once = (u, m) => { onceCalls++; NZGameServer.UnregisterGameServerMessageListener(once); };
            NZGameServer.RegisterGameServerMessageListener(once);
            NZGameServer.RegisterGameServerMessageListener(firstListener);
            // The message carries "round" as 2. Assert.Equal(2, ...) passes only if the value
            // arrives as int, which is what NZJson gives for whole numbers that fit.
            AndroidDevice.Notify(uri, new Dictionary<string, object> { { "uri", "/match" }, { "message", new Dictionary<string, object> { { "round", 2 } } } });
            Sdk.Until(() => first.uri != null);
            Assert.Equal("/match", first.uri);
            Assert.Equal(2, first.message["round"]);

            NZGameServer.UnregisterGameServerMessageListener(firstListener);
            NZGameServer.RegisterGameServerMessageListener(secondListener);
            AndroidDevice.Notify(uri, new Dictionary<string, object> { { "uri", "/chat" }, { "message", new Dictionary<string, object>() } });
            Sdk.Until(() => second.uri != null);
            Assert.Equal("/chat", second.uri);
            // first.uri still being "/match" shows that the unregistered firstListener missed the
            // "/chat" push.
            Assert.Equal("/match", first.uri);
            Assert.Equal(1, onceCalls);
            NZGameServer.UnregisterGameServerMessageListener(secondListener);
        });
    }
}
