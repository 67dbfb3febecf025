using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// Runs work on worker threads and hands actions back to Unity's main thread, where
    /// MainThreadActionCoroutine runs them once a frame.
    /// </summary>
    internal sealed class NZAsyncManager
    {
        readonly Queue<Action> queuedActions = new Queue<Action>();
        bool disabled = false;

        public int mainThreadId { get; set; }

        public void QueueOnMainThread(Action action)
        {
            lock (queuedActions)
            {
                queuedActions.Enqueue(action);
            }
        }

        /// <summary>
        /// Runs the actions queued so far, on the main thread only; called from any other thread it
        /// does nothing. Actions queued meanwhile wait for the next flush.
        /// </summary>
        public void FlushQueuedActions()
        {
            if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
                return;

            int count;
            lock (queuedActions)
            {
                count = queuedActions.Count;
            }

            for (; count > 0; count--)
            {
                Action action;
                lock (queuedActions)
                {
                    // A nested flush, from an action that waits on a Future, may have run the rest.
                    if (queuedActions.Count == 0)
                        return;
                    action = queuedActions.Dequeue();
                }
                action();
            }
        }

        public IEnumerator MainThreadActionCoroutine()
        {
            while (!disabled)
            {
                FlushQueuedActions();
                yield return null;
            }
        }

        public void OnDisable()
        {
            disabled = true;
        }

        /// <summary>
        /// Runs the action on a worker thread, attached to the JVM on Android. An exception is
        /// logged and ends the worker, as on Unity's threads.
        /// </summary>
        public void RunAsync(Action action)
        {
            var worker = new Thread(() =>
            {
                bool android = Application.platform == RuntimePlatform.Android;
                if (android)
                    DynamicAndroidJavaClass.AttachThread();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                }
                finally
                {
                    if (android)
                        DynamicAndroidJavaClass.DetachThread();
                }
            });
            worker.IsBackground = true;
            worker.Start();
        }
    }
}
