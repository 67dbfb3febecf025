/*
 * Carries one typed request's uri, arguments and its consumers: an optional callback and two
 * optional futures. Produce delivers a finished result to whichever of them are set, on the Unity
 * main thread.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    class NZRequestContext<T>
    {
        public string uri
        {
            get;
            set;
        }

        public Dictionary<string, object> args
        {
            get;
            set;
        }

        public Action<NZResult<T>> callback
        {
            get;
            set;
        }

        public Future<NZResult<T>> futureWithContent
        {
            get;
            set;
        }

        public Future<NZResult> futureWithoutContent
        {
            get;
            set;
        }

        /// <summary>
        /// The null checks run inside the queued action, so the consumers set when it runs are the
        /// ones that get the result, in the order callback, content future, content-less future.
        /// </summary>
        public void Produce(NZResult<T> result)
        {
            NZDebug.Verbose("NZRequestContext<" + typeof(T).Name + ">::Produce : " + result);
            NZApplication.asyncManager.QueueOnMainThread(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
                if (futureWithContent != null)
                {
                    futureWithContent.Produce(result);
                }
                if (futureWithoutContent != null)
                {
                    futureWithoutContent.Produce(result);
                }
            });
        }
    }
}
