// Plain stand-in for the platform's editor implementation (assembly ValrinorImpl), which this machine
// lacks. It holds only what InterfaceBrokerNative names, and no request class: a request that reaches
// the dispatcher ends in its ClientException "Implementation Not Found".
using System;
using System.Collections.Generic;

namespace ValrinorImpl.Common
{
    public static class NZDebug
    {
    }
}

namespace ValrinorImpl.SDK
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class ResponseIdAttribute : Attribute
    {
        public ResponseIdAttribute(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class NZResult
    {
        public int code { get; set; }

        public string description { get; set; }
    }

    public class NZObject<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public Dictionary<TKey, TValue> GetDictionary()
        {
            return dictionary;
        }
    }

    public static class NZSession
    {
        static Action<string> onlinePushListener;

        public static void RegisterOnlinePushListener(Action<string> listener)
        {
            onlinePushListener = listener;
        }
    }

    public static class NZGameServer
    {
        static Action<string, Dictionary<string, object>> gameServerMessageListener;

        public static void RegisterGameServerMessageListener(Action<string, Dictionary<string, object>> listener)
        {
            gameServerMessageListener = listener;
        }
    }
}
