// Replacement for the websocket library the SDK names under Valrinor.Base.WebSocketSharp(.Server):
// only the members InterfaceBrokerWebsocket uses, each handed on to the NuGet package
// WebSocketSharp-netstandard, whose service base is WebSocketBehavior and whose log output is
// Logger.Output.
using System;
using System.Net.Sockets;

namespace Valrinor.Base.WebSocketSharp
{
    public enum LogLevel
    {
        Trace = global::WebSocketSharp.LogLevel.Trace,
    }

    public sealed class Logger
    {
        readonly global::WebSocketSharp.Logger logger;

        internal Logger(global::WebSocketSharp.Logger logger)
        {
            this.logger = logger;
        }

        public LogLevel Level
        {
            set { logger.Level = (global::WebSocketSharp.LogLevel)value; }
        }

        public void SetOutput(Action<global::WebSocketSharp.LogData, string> output)
        {
            logger.Output = output;
        }
    }

    public sealed class MessageEventArgs : EventArgs
    {
        internal MessageEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    public sealed class CloseEventArgs : EventArgs
    {
    }
}

namespace Valrinor.Base.WebSocketSharp.Server
{
    public sealed class WebSocketServer
    {
        readonly global::WebSocketSharp.Server.WebSocketServer server;

        public WebSocketServer(int port)
        {
            server = new global::WebSocketSharp.Server.WebSocketServer(port);
            Log = new Logger(server.Log);
        }

        public Logger Log { get; private set; }

        public int Port
        {
            get { return server.Port; }
        }

        public bool IsListening
        {
            get { return server.IsListening; }
        }

        public void AddWebSocketService<TService>(string path, Func<TService> initializer) where TService : WebSocketService
        {
            server.AddWebSocketService<WebSocketService.Behavior>(path, behavior => behavior.Attach(initializer()));
        }

        /// <summary>
        /// The package wraps a listener that fails to start, such as on a taken port, in an
        /// InvalidOperationException; the caller retries on the SocketException itself.
        /// </summary>
        public void Start()
        {
            try
            {
                server.Start();
            }
            catch (InvalidOperationException e) when (e.InnerException is SocketException)
            {
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// One session of a websocket service; the package's behaviour for the session hands on to it.
    /// </summary>
    public abstract class WebSocketService
    {
        Behavior behavior;

        protected void Send(string data)
        {
            behavior.SendText(data);
        }

        protected virtual void OnOpen()
        {
        }

        protected virtual void OnMessage(MessageEventArgs e)
        {
        }

        protected virtual void OnClose(CloseEventArgs e)
        {
        }

        internal sealed class Behavior : global::WebSocketSharp.Server.WebSocketBehavior
        {
            WebSocketService service;

            internal void Attach(WebSocketService service)
            {
                this.service = service;
                service.behavior = this;
            }

            internal void SendText(string data)
            {
                Send(data);
            }

            protected override void OnOpen()
            {
                service.OnOpen();
            }

            protected override void OnMessage(global::WebSocketSharp.MessageEventArgs e)
            {
                service.OnMessage(new MessageEventArgs(e.Data));
            }

            protected override void OnClose(global::WebSocketSharp.CloseEventArgs e)
            {
                service.OnClose(new CloseEventArgs());
            }
        }
    }
}
