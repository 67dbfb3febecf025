/*
 * Passes one value between threads a single time. Produce stores the value under the lock and
 * pulses any waiter; a second Produce throws InvalidOperationException.
 */
using System;
using Valrinor.Base;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.Internal {
    internal sealed class Future<T> {

        T storage;
        object m = new object();
        bool hasValue = false;

        public Future () { /* NOTHING HERE */ }

        public void Produce (T value) {
            NZDebug.Verbose("Future<" + typeof(T).Name + ">::Produce : " + value);

            if (hasValue) { throw new InvalidOperationException("already has value"); }

            lock (m) {
                storage = value;
                hasValue = true;
                System.Threading.Monitor.Pulse(m);
            }
        }

        public T Acquire () {
            NZDebug.Verbose("Future<" + typeof(T).Name + ">::BeginAcquire");

            if (!hasValue) {
                lock (m) {
                    while (!hasValue) {
                        // Waits up to 50 ms per slice, then calls asyncManager.FlushQueuedActions
                        // on the same manager whose QueueOnMainThread carries InterfaceBroker's
                        // Produce calls.
                        System.Threading.Monitor.Wait(m, 50);
                        NZApplication.asyncManager.FlushQueuedActions();
                    }
                }
            }

            NZDebug.Verbose("Future<" + typeof(T).Name + ">::EndAcquire");
            return storage;
        }
    }
}
