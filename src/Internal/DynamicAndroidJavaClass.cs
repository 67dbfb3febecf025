/*
 * Reaches Unity's AndroidJavaClass, AndroidJavaObject and AndroidJNI through reflection, looking
 * the types up by assembly-qualified name at run time instead of referencing them directly. Each
 * instance wraps one Java class. GetStatic and CallStatic close the matching generic Unity method
 * over the requested result type and invoke it on that wrapped object.
 */
using System;
using Valrinor.Base;
using UnityEngine;
using System.Reflection;
using System.Linq;

namespace Valrinor.SDK.Internal {
    public class DynamicAndroidJavaClass {
        object instance;
        Type type;

        /// <summary>
        /// If the type lookup or construction fails, the exception is logged rather than thrown,
        /// and instance stays null.
        /// </summary>
        public DynamicAndroidJavaClass (string name) {
            type = Type.GetType("UnityEngine.AndroidJavaClass, UnityEngine");
            try {
                instance = Activator.CreateInstance(type, name);
                if (instance == null) {
                    throw new Exception();
                }
            } catch (Exception e) {
                NZDebug.Exception(e);
            }
        }
        /// <summary>
        /// ThreadStatic gives each thread its own flag, so AttachThread and DetachThread set it for
        /// the calling thread only.
        /// </summary>
        [ThreadStatic] public static bool isJNISafeThread = false;
        public static int AttachThread () {
            Type androidJNIType = GetAndroidJNIObjectType();
            isJNISafeThread = true;
            return (int)androidJNIType.GetMethod("AttachCurrentThread").Invoke(null, null);
        }
        public static int DetachThread () {
            Type androidJNIType = GetAndroidJNIObjectType();
            isJNISafeThread = false;
            return (int)androidJNIType.GetMethod("DetachCurrentThread").Invoke(null, null);
        }
        public static Type GetAndroidJavaObjectType () {
            return Type.GetType("UnityEngine.AndroidJavaObject, UnityEngine");
        }
        public static Type GetAndroidJNIObjectType () {
            return Type.GetType("UnityEngine.AndroidJNI, UnityEngine");
        }
        public T GetStatic<T> (string name) {
            return (T)GetStatic(name, typeof(T));
        }
        /// <summary>
        /// GetStatic is looked up on the Java class type and closed over the requested result type.
        /// </summary>
        public object GetStatic (string name, Type type) {

            var mi = this.type.GetMethod("GetStatic").MakeGenericMethod(type);
            return mi.Invoke(instance, new object[]{ name });
        }
        public T CallStatic<T> (string name, params object[] args){
            return (T)CallStatic(name, typeof(T), args);
        }
        public object CallStatic (string name, Type _type, params object[] args) {
            // Picks the generic CallStatic overload that has two parameters (the name and the
            // params array) and one type argument; First throws if none matches. Example:
            // CallStatic<string>("request", activity, json) arrives here with args = [activity,
            // json], and that array is passed as the single second argument.
            var mi = type.GetMethods()
            .Where(m => m.Name == "CallStatic")
            .Select(m => new { Method = m, Params = m.GetParameters(), Args = m.GetGenericArguments() })
            .Where(x => x.Params.Length == 2 && x.Args.Length == 1)
            .Select(x => x.Method.MakeGenericMethod(_type))
            .First();

            return mi.Invoke(instance, new object[]{ name, args });
        }
    }
}
