/*
 * Runs work on NZApplication.asyncManager's background path and returns the result in one of two
 * ways. Callback overloads queue the callback through QueueOnMainThread. Future overloads return a
 * Future that the worker fills with Produce and the caller reads with Acquire. Overloads whose
 * task returns NZResult call TestEnv.safeRelease after the task, even if it throws; the Func<T>
 * and Action overloads skip that call. Every overload checks asyncManager first, and when it is
 * null it logs an error and does nothing, returning null where a Future is expected.
 */
using System;
using Valrinor.Base;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.Internal {
    internal sealed class Async {

        /// <summary>
        /// The try/finally here only guarantees safeRelease. An exception from the task still
        /// leaves the worker lambda, so QueueOnMainThread is not reached and the callback is never
        /// called. A null callback is allowed: the task still runs and its result is dropped.
        /// </summary>
        public static void RunAsync<T>(Func<NZResult<T>> task, Action<NZResult<T>> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result;
                try {
                    result = task();
                } finally {
                    TestEnv.safeRelease();
                }

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) {
                        callback(result);
                    }
                });
            });
        }

        /// <summary>
        /// Works like the overload above, but the callback gets the result and its content as two
        /// arguments; result.content is read inside the queued action, after the task has finished.
        /// </summary>
        public static void RunAsync<T>(Func<NZResult<T>> task, Action<NZResult, T> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result;
                try {
                    result = task();
                } finally {
                    TestEnv.safeRelease();
                }

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) {
                        callback(result, result.content);
                    }
                });
            });
        }

        public static void RunAsync(Func<NZResult> task, Action<NZResult> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                NZResult result;
                try {
                    result = task();
                } finally {
                    TestEnv.safeRelease();
                }

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) {
                        callback(result);
                    }
                });
            });
        }

        /// <summary>
        /// Plain-value variant with no try/finally: safeRelease is not called, and a throwing task
        /// likewise leaves the callback uncalled.
        /// </summary>
        public static void RunAsync<T>(Func<T> task, Action<T> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                T result = task();
                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) { callback(result); }
                });
            });
        }


        public static Future<NZResult<T>> RunAsync<T>(Func<NZResult<T>> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            // The future exists before the work is scheduled, so the caller holds it at once and
            // can Acquire while the task is still running.
            Future<NZResult<T>> ft = new Future<NZResult<T>>();

            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result = null;
                try {
                    result = task();
                } finally {
                    TestEnv.safeRelease();
                    // A task that throws produces null, so Acquire does not wait forever.
                    ft.Produce(result);
                }
            });

            return ft;
        }


        public static Future<NZResult> RunAsync(Func<NZResult> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            Future<NZResult> ft = new Future<NZResult>();

            NZApplication.asyncManager.RunAsync(() => {
                NZResult result = null;
                try {
                    result = task();
                } finally {
                    TestEnv.safeRelease();
                    ft.Produce(result);
                }
            });

            return ft;
        }


        /// <summary>
        /// A throwing task here produces default(T), such as 0 for int or null for a reference
        /// type, so Acquire cannot tell a failure from a real default value.
        /// </summary>
        public static Future<T> RunAsync<T>(Func<T> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            Future<T> ft = new Future<T>();

            NZApplication.asyncManager.RunAsync(() => {
                T result = default(T);
                try {
                    result = task();
                } finally {
                    ft.Produce(result);
                }
            });

            return ft;
        }


        /// <summary>
        /// The future carries only a fresh object as a completion signal, and it is produced even
        /// if the task throws.
        /// </summary>
        public static Future<object> RunAsync(Action task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            Future<object> ft = new Future<object>();

            NZApplication.asyncManager.RunAsync(() => {
                try {
                    task();
                } finally {
                    ft.Produce(new object());
                }
            });

            return ft;
        }
    }
}
