/*
 * Answers SDK requests by calling implementations found through reflection in the assembly that
 * defines ValrinorImpl.Common.NZDebug. AsynchronousRequest hands a request to DispatchedJob on the
 * main thread and turns any exception into a raw result. DispatchedJob reads the scheme's host as
 * class and member parts, finds a type named "nz" plus the class part, then a method or static
 * property of that name. It wraps the answer in a success result under a response key. Create, not
 * the bare constructor, sets the shared assembly field that every dispatch reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Valrinor.Base;
using Valrinor.SDK.Internal;
using ValrinorImpl.SDK;
using Valrinor.SDK.Mock;
using Valrinor.Internal;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// Routes requests by reflection into the assembly holding ValrinorImpl types, after checking
    /// for a mocked result.
    /// </summary>
    sealed class InterfaceBrokerNative : IRequestable
    {
        public InterfaceBrokerNative()
        {
        }

        static InterfaceBrokerDummy mockupImpl = new InterfaceBrokerDummy();
        /// <summary>
        /// Static, so every broker shares the assembly found by the latest Initialize;
        /// DispatchedJob needs it set before it runs.
        /// </summary>
        static Assembly assembly { get; set; }

        public bool isAsyncSupported
        {
            get
            {
                return true;
            }
        }

        public string protocolVersion
        {
            get
            {
                // Reports the V1 protocol as its enum name.
                return NZRawResult.ProtocolVersion.V1.ToString();
            }
        }

        /// <summary>
        /// The constructor does no setup, so this factory is the path that fills the shared
        /// assembly field.
        /// </summary>
        public static InterfaceBrokerNative Create()
        {
            InterfaceBrokerNative ret = new InterfaceBrokerNative();
            ret.Initialize();
            return ret;
        }

        void Initialize()
        {
            // The type serves only to locate its defining assembly; every later type lookup
            // searches that whole assembly.
            assembly = Assembly.GetAssembly(typeof(ValrinorImpl.Common.NZDebug));
            if (assembly == null)
                NZDebug.Error("Failed to load 'ValrinorImpl'");
            else
                NZDebug.Verbose(assembly.ToString());
        }

        /// <summary>
        /// The mock check uses the scheme alone, so a mocked scheme never reaches an
        /// implementation. The mock content is cast to T, and that cast throws InvalidCastException
        /// outside any catch when the types differ.
        /// </summary>
        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback)
        {
            var mockup = NZMock.GetResult(req.scheme);
            if (mockup != null)
            {
                NZDebug.Verbose("MockupResponse : " + ctx.uri);

                var dummyResult = new NZResult<T>()
                {
                    code = mockup.code,
                    description = mockup.description,
                    content = (T)mockup.content
                };
                // A mocked result goes straight to ctx.Produce; callback is not called on this
                // path.
                ctx.Produce(dummyResult);
                return;
            }

            // Dispatch is handed to QueueOnMainThread and this method returns without waiting for
            // it.
            NZApplication.asyncManager.QueueOnMainThread(() =>
            {
                try
                {
                    DispatchedJob(req, callback);
                }
                catch(Exception e)
                {
                    // Lookup errors and exceptions from the invoked code reach the caller as a raw
                    // result. Reflection wraps exceptions from the invoked code in
                    // TargetInvocationException.
                    var dummyResult = NZRawResult.CreateFromException(e);
                    callback.Invoke(dummyResult);
                }
            });
        }

        /// <summary>
        /// For host Session.getToken, klass is "nz" joined to Session and method is getToken. Both
        /// are matched ignoring case, so a type named NZSession qualifies. A host with no dot
        /// throws IndexOutOfRangeException at the second Split.
        /// </summary>
        public void DispatchedJob(NZRawRequest req, Action<NZRawResult> callback)
        {
            var uri = new System.Uri(req.scheme);
            var klass = "nz" + uri.Host.Split('.')[0];
            var method = uri.Host.Split('.')[1];

            NZDebug.Verbose("SCHEME  : " + klass + "::" + method);


            // Only the first case-insensitive name match across all types in the assembly is used,
            // whatever its namespace.
            var t = assembly.GetTypes().Where(x => string.Compare(x.Name, klass, true) == 0)
                .FirstOrDefault();

            if (t == null)
                throw new NotImplementedException("Implementation Not Found : " + klass);

            // Methods are searched before properties, and overloads are not told apart: the first
            // public method with a matching name wins, static or instance.
            var m = t.GetMethods().Where(x => string.Compare(x.Name, method, true) == 0)
                .FirstOrDefault();
            if (m != null)
            {
                if (m.IsStatic)
                {
                    // Arguments are placed by parameter name, ignoring case. Parameters with no
                    // matching content key stay null. Content keys with no parameter are logged
                    // and skipped.
                    object[] paramList = new object[m.GetParameters().Length];
                    if (req.content != null)
                    foreach (var param in req.content)
                    {
                        var parameter = m.GetParameters().Where(x => string.Compare(x.Name, param.Key, true) == 0).FirstOrDefault();
                        if (parameter == null) {
                            NZDebug.Warning("Missing argument : " + param.Key);
                            continue;
                        }

                        paramList[parameter.Position] = param.Value;
                    }

                    // Only a last parameter named exactly callback, compared case-sensitively, is
                    // filled with a delegate that feeds the implementation's answer into this
                    // request's callback.
                    if (m.GetParameters().Length > 0 && m.GetParameters().Last().Name == "callback")
                    {
                        var lastParam = m.GetParameters().Last();
                        string responseKey = "";

                        ValrinorImpl.SDK.ResponseIdAttribute attr = (ValrinorImpl.SDK.ResponseIdAttribute)m.GetCustomAttributes(typeof(ValrinorImpl.SDK.ResponseIdAttribute), true).FirstOrDefault();
                        if (attr != null) {
                            responseKey = attr.id;
                        }

                        // The delegate is chosen by the callback's generic argument count: one
                        // builds an Action<T1> via CreateAction1, two an Action<T1, T2> via
                        // CreateAction2. Any other count leaves null in that slot.
                        var numGenericType = lastParam.ParameterType.GetGenericArguments().Length;

                        object o = null;
                        if (numGenericType == 1) {
                            o = typeof(InterfaceBrokerNative).GetMethod("CreateAction1").MakeGenericMethod(new Type[] { lastParam.ParameterType.GetGenericArguments()[0] })
                                       .Invoke(this, new object[] { callback, responseKey });
                        } else if (numGenericType == 2) {                    
                            o = typeof(InterfaceBrokerNative).GetMethod("CreateAction2").MakeGenericMethod(new Type[] { lastParam.ParameterType.GetGenericArguments()[0], lastParam.ParameterType.GetGenericArguments()[1] })
                                                    .Invoke(this, new object[] { callback, responseKey });
                        }

                        // Written after the content loop, so it replaces any content value that
                        // matched the callback parameter by name.
                        paramList[paramList.Length-1] = o;
                    }

                    var r = m.Invoke(null, paramList);

                    // Without a callback parameter the method answers when it returns.
                    if (m.GetParameters().Length == 0 || m.GetParameters().Last().Name != "callback")
                        callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", new Dictionary<string, object>() { { GetResponseKey(m), r } }));
                }
                else
                {
                    // Subclasses of NZObject are built from the request content through a
                    // one-argument constructor and invoked with no arguments, so the method must
                    // take no parameters or Invoke throws TargetParameterCountException.
                    if (m.DeclaringType.IsSubclassOf(typeof(NZObject<string, object>)))
                    {
                        object o = Activator.CreateInstance(m.DeclaringType, new object[] { req.content });

                        var r = m.Invoke(o, new object[] { });

                        var responseData = new Dictionary<string, object>();
                        var responseKey = "";

                        // The return value is stored only under a ResponseIdAttribute id; without
                        // the attribute, the success result carries an empty dictionary and r is
                        // dropped.
                        ValrinorImpl.SDK.ResponseIdAttribute attr = (ValrinorImpl.SDK.ResponseIdAttribute)m.GetCustomAttributes(typeof(ValrinorImpl.SDK.ResponseIdAttribute), true).FirstOrDefault();
                        if (attr != null) {
                            responseKey = attr.id;
                            responseData[responseKey] = r;
                        }

                        var rawResult = NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success,
                                                     "",
                                                     responseData);

                        callback(rawResult);
                    }
                    else
                    {
                        // Other instance methods run on a new instance made without the request
                        // content, and answer when they return.
                        object o = Activator.CreateInstance(m.DeclaringType);
                        NZDebug.Verbose(o.ToString());
                        callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", new Dictionary<string, object>() { { GetResponseKey(m), m.Invoke(o, new object[] { }) } }));
                    }
                }
            }
            else
            {
                // With no matching method, the name is read as a property. A leading lowercase
                // "get" is removed, so getToken looks for Token, and only public static properties
                // are searched.
                var refinedName = method;
                if (refinedName.StartsWith("get"))
                    refinedName = refinedName.Substring(3);

                var getter = t.GetProperties(BindingFlags.Static | BindingFlags.Public)
                    .Where(x => string.Compare(x.Name, refinedName, true) == 0)
                    .FirstOrDefault();

                if (getter == null)
                    throw new NotImplementedException("Implementation Not Found : " + klass + "::" + method);

                NZDebug.Verbose("RefinedName : " + refinedName);

                object r = null;
                if (getter.GetGetMethod().IsStatic)
                {
                    r = getter.GetValue(null, null);
                }
                else
                {

                    object o = Activator.CreateInstance(getter.DeclaringType, new object[] { req.content });
                    r = getter.GetValue(o, null);
                }

                // An NZObject result is returned as its dictionary rather than as the object
                // itself.
                if (r is ValrinorImpl.SDK.NZObject<string, object>)
                    r = (r as ValrinorImpl.SDK.NZObject<string, object>).GetDictionary();

                var responseData = new Dictionary<string, object>();
                // The key is the property name unless a ResponseIdAttribute gives one, so a Token
                // property without the attribute answers under "Token".
                var responseKey = GetResponseKey(getter);
                responseData[responseKey] = r;

                var rawResult = NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success,
                    "",
                    responseData);

                callback(rawResult);
            }
        }

        /// <summary>
        /// Falls back to the member's own name when no ResponseIdAttribute is found; the search
        /// includes inherited attributes.
        /// </summary>
        string GetResponseKey(MemberInfo member) 
        {
            string responseKey = member.Name;
            ValrinorImpl.SDK.ResponseIdAttribute attr = (ValrinorImpl.SDK.ResponseIdAttribute)member.GetCustomAttributes(typeof(ValrinorImpl.SDK.ResponseIdAttribute), true).FirstOrDefault();
            if (attr != null) {
                responseKey = attr.id;    
            }

            return responseKey;
        }

        /// <summary>
        /// Adapts a one-argument implementation callback. The argument must be a
        /// ValrinorImpl.SDK.NZResult, or the cast throws when the implementation calls back. The
        /// raw result carries its code and description with null data; responseKey is not used
        /// here.
        /// </summary>
        public object CreateAction1<T1>(Action<NZRawResult> callback, string responseKey)
        {
            Action<T1> action = x => {

                var res = (ValrinorImpl.SDK.NZResult)(object)x;
                callback(NZRawResult.CreateFromRawData(res.code, res.description, null));
            };
            return action;
        }
       
        /// <summary>
        /// Adapts a two-argument callback: the first argument supplies code and description, and
        /// the second becomes the data under responseKey. With no ResponseIdAttribute, that key is
        /// the empty string, giving data {"": y}.
        /// </summary>
        public object CreateAction2<T1, T2>(Action<NZRawResult> callback, string responseKey)
        {
            Action<T1, T2> action = (x, y) => {
                var res = (ValrinorImpl.SDK.NZResult)((object)x);
                callback(NZRawResult.CreateFromRawData(res.code, res.description, new Dictionary<string, object>() {{responseKey, y}}));
            };
            return action;
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only these two notification URIs are wired to implementation listeners; any other URI is
        /// logged and nothing is registered. Push messages arrive under key "message"; game server
        /// messages arrive under "uri" and "message".
        /// </summary>
        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            NZDebug.Verbose("RegisterNotiHandler : " + uri);
            
            if (uri == "Noti://Session.notifyOnlinePushMessage")
            {
                ValrinorImpl.SDK.NZSession.RegisterOnlinePushListener((msg) => {
                    callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success,
                                                          "",
                                                          new Dictionary<string, object>() { { "message", msg }}));
                });
            }
            else if (uri == "Noti://GameServer.notifyGameServerMessage")
            {
                ValrinorImpl.SDK.NZGameServer.RegisterGameServerMessageListener((_uri, msg) =>
                {
                    callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success,
                                                         "",
                                                         new Dictionary<string, object>() { { "uri", _uri }, { "message", msg } }));
                });
            }
        }

        public void UnregisterNotiHandler(string uri)
        {
            NZDebug.Verbose("UnregisterNotiHandler : " + uri);
        }
    }
}
