/*
 * Static registry of mock results keyed by URI. Builders from Select and Method register factories
 * here, and GetResult runs the factory for a URI each time it is asked, so content is produced
 * anew per lookup. Registering the same URI again replaces the earlier entry, and Initialize drops
 * them all.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Valrinor;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Mock
{
    public sealed class NZMock
    {
        private static Dictionary<string, Func<NZResult<object>>> mocks { get; set; } = new Dictionary<string, Func<NZResult<object>>>();

        public static NZMockSelector<T> Select<T>() where T : NZObject<string, object>
        {
            return new NZMockSelector<T>();
        }

        /// <summary>
        /// Only the called method's MethodInfo is taken from the expression; the call is never
        /// executed, so its arguments are not evaluated. For example, () =&gt;
        /// NZInvitation.ShowInvitationWebView() yields a builder with TReturn string.
        /// </summary>
        public static NZBoundMethod<TReturn> Method<TReturn>(Expression<Func<NZResult<TReturn>>> methodLambda)
        {
            MethodCallExpression method = methodLambda.Body as MethodCallExpression;
            if (method == null)
            {
                throw new ArgumentException(
                        string.Format(
                                "Expression '{0}' refers to a property, not a method.",
                                methodLambda.ToString()));
            }
            else
            {
                return new NZBoundMethod<TReturn>(method.Method);
            }
        }

        public static void Initialize()
        {
            mocks = new Dictionary<string, Func<NZResult<object>>>();
        }

        /// <summary>
        /// Adapter for plain values: the result sets only content, leaving code and description at
        /// whatever NZResult&lt;object&gt; starts them with.
        /// </summary>
        internal static void Register(string uri, Func<object> value)
        {
            NZDebug.Debug("NZMock::Register : " + uri);
            mocks[uri] = () => new NZResult<object>()
            {
                content = value()
            };
        }

        internal static void Register(string uri, Func<NZResult<object>> value)
        {
            NZDebug.Debug("NZMock::Register : " + uri);
            mocks[uri] = value;
        }

        /// <summary>
        /// Returns null for an unregistered URI; otherwise the stored factory is run on each call.
        /// </summary>
        internal static NZResult<object> GetResult(string uri)
        {
            if (mocks == null)
            {
                NZMock.Initialize();
            }
            NZDebug.Verbose("NZMock::GetResult : " + uri + " / " + mocks.ContainsKey(uri));
            if (!mocks.ContainsKey(uri))
            {
                return null;
            }

            return mocks[uri].Invoke();
        }
    }
}
