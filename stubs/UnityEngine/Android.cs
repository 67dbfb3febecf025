// Stand-in for an Android device under Unity, which this machine lacks: the JNI classes the SDK
// reaches by reflection (AndroidJavaObject, AndroidJavaClass, AndroidJNI) and, behind them, the
// platform's native plugin com.drararen.valrinor.broker.InterfaceBrokerManager. The plugin joins the
// SDK's websocket on this machine and answers every request with success; AndroidDevice.Notify sends
// a message as the device would. No JVM runs here.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        internal string className { get; private set; }

        /// <summary>
        /// Only UnityPlayer.currentActivity is known here, and any other field throws
        /// MissingFieldException; Unity reads the static Java field through JNI.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (FieldType)(object)AndroidDevice.activity;
            }
            throw new MissingFieldException(className, fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        /// <summary>
        /// Only the plugin class answers, through AndroidDevice.CallPlugin, and any other class
        /// throws MissingMethodException; Unity calls the static Java method through JNI.
        /// </summary>
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (className == AndroidDevice.pluginClassName)
            {
                return (ReturnType)AndroidDevice.CallPlugin(methodName, args);
            }
            throw new MissingMethodException(className, methodName);
        }
    }

    /// <summary>
    /// Both calls do nothing and return 0, whereas Unity attaches or detaches the calling thread to
    /// or from the Java VM.
    /// </summary>
    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }

    public static class AndroidDevice
    {
        internal const string pluginClassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";
        internal static readonly AndroidJavaObject activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");

        static ClientWebSocket socket;

        internal static object CallPlugin(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "initialize":
                    return Connect((string)args[1]);
                case "request":
                    return "[200, \"Success\", {}]";
                default:
                    throw new MissingMethodException(pluginClassName, methodName);
            }
        }

        static bool Connect(string url)
        {
            socket = new ClientWebSocket();
            socket.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
            Task.Run(() => Answer(socket));
            return true;
        }

        // Answers each request [scheme, {txNo}, content] with [scheme, {txNo}, {status, desc, content}].
        static async Task Answer(ClientWebSocket connection)
        {
            var buffer = new byte[8192];
            while (connection.State == WebSocketState.Open)
            {
                var text = new StringBuilder();
                WebSocketReceiveResult received;
                do
                {
                    received = await connection.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                } while (!received.EndOfMessage);

                if (received.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }

                var request = JArray.Parse(text.ToString());
                Send(connection, (string)request[0], (int)request[1]["txNo"], 200, "Success", new JObject());
            }
        }

        /// <summary>
        /// Sends a message as the device would: [uri, {"txNo": 0}, {"status": 200, "desc": "", "content": content}].
        /// </summary>
        public static void Notify(string uri, Dictionary<string, object> content)
        {
            Send(socket, uri, 0, 200, "", JObject.FromObject(content));
        }

        static void Send(ClientWebSocket connection, string scheme, int txNo, int status, string desc, JObject content)
        {
            var message = new JArray(scheme, new JObject { { "txNo", txNo } },
                new JObject { { "status", status }, { "desc", desc }, { "content", content } });
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            lock (connection)
            {
                connection.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
        }
    }
}
