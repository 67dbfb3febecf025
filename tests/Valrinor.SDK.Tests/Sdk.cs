using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
using Valrinor.SDK.Internal;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Valrinor.SDK.Tests
{
    /// <summary>
    /// The Unity main thread of the tests: the SDK starts on it once, as a host starts it, every test
    /// body runs on it, and waits for callbacks run frames there. Requests the SDK sends are recorded
    /// on their way to the broker that NZApplication chose.
    /// </summary>
    static class Sdk
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        internal static IRequestable chosenBroker;
        internal static Recorder recorder;

        static bool started;

        public static void Run(Action body)
        {
            lock (work)
            {
                if (!started)
                {
                    started = true;
                    new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
                    OnMainThread(() =>
                    {
                        NZApplication.Initialize();
                        chosenBroker = InterfaceBroker.impl;
                        recorder = new Recorder(chosenBroker);
                        InterfaceBroker.impl = recorder;
                    });
                }
            }
            OnMainThread(() =>
            {
                lock (recorder.requests) recorder.requests.Clear();
                body();
            });
        }

        static void OnMainThread(Action body)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the test body did not end");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
        public static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                    throw new TimeoutException("no callback within ten seconds");
                Application.RunFrame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Starts a call with a callback and runs frames until it is called; returns its argument.</summary>
        public static T Await<T>(Action<Action<T>> call)
        {
            bool called = false;
            T value = default(T);
            call(x => { value = x; called = true; });
            Until(() => called);
            return value;
        }

        public static (T1, T2) Await<T1, T2>(Action<Action<T1, T2>> call)
        {
            return Await<(T1, T2)>(done => call((x, y) => done((x, y))));
        }

        /// <summary>The content of the last request sent to the uri, waiting for it if need be.</summary>
        public static Dictionary<string, object> Sent(string uri)
        {
            NZRawRequest request = null;
            Until(() =>
            {
                lock (recorder.requests) request = recorder.requests.LastOrDefault(x => x.scheme == uri);
                return request != null;
            });
            return request.content;
        }

        internal sealed class Recorder : IRequestable
        {
            readonly IRequestable broker;
            internal readonly List<NZRawRequest> requests = new List<NZRawRequest>();

            public Recorder(IRequestable broker) { this.broker = broker; }

            public bool isAsyncSupported { get { return broker.isAsyncSupported; } }

            public string protocolVersion { get { return broker.protocolVersion; } }

            public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request)
            {
                lock (requests) requests.Add(request);
                return broker.SynchronousRequest(ctx, request);
            }

            public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback)
            {
                lock (requests) requests.Add(request);
                broker.AsynchronousRequest(ctx, request, callback);
            }

            public void RegisterNotiHandler(string uri, Action<NZRawResult> callback) { broker.RegisterNotiHandler(uri, callback); }

            public void UnregisterNotiHandler(string uri) { broker.UnregisterNotiHandler(uri); }
        }
    }
}
