using System;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// A way to reach the platform's native side; InterfaceBroker.Initialize picks one per platform.
    /// </summary>
    internal interface IRequestable
    {
        bool isAsyncSupported { get; }

        string protocolVersion { get; }

        NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request);

        void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback);

        void RegisterNotiHandler(string uri, Action<NZRawResult> callback);

        void UnregisterNotiHandler(string uri);
    }
}
