// Stand-in for the Unity engine (assembly UnityEngine), which this machine lacks. It holds only the
// engine members the Valrinor SDK uses, doing for them what the engine does, and one call beyond the
// engine's own names: Application.RunFrame, for a host to run a frame. There is no scene, rendering
// or player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        IPhonePlayer,
        Android,
    }

    public static class Application
    {
        // Settable here, so a host or test can play another platform.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; }
        }

        public static void Quit()
        {
            // Sends OnApplicationQuit to each live behaviour and returns, so the process keeps
            // running; a Unity player shuts down.
            foreach (var behaviour in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                ((MonoBehaviour)behaviour).SendMessage("OnApplicationQuit");
            }
        }

        /// <summary>
        /// Runs one frame: steps each running coroutine once.
        /// </summary>
        public static void RunFrame()
        {
            MonoBehaviour.StepCoroutines();
        }
    }

    public class Object
    {
        static readonly List<Object> live = new List<Object>();

        internal static void Add(Object obj)
        {
            live.Add(obj);
        }

        internal static bool IsLive(Object obj)
        {
            return live.Contains(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectsOfType(typeof(T)).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return live.Where(type.IsInstanceOfType).ToArray();
        }

        // There is one scene and it never unloads, so every object already outlives scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Removes objects at once and sends no OnDisable or OnDestroy, whereas Unity destroys at
        /// the end of the frame and sends both.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject;
            if (gameObject != null)
            {
                live.RemoveAll(x => x is Component && ((Component)x).gameObject == gameObject);
            }
            live.Remove(obj);
        }
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Add(this);
        }

        public string name { get; set; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// DisallowMultipleComponent is not checked here, so a second copy gets added; Unity
        /// refuses it. Start is never sent.
        /// </summary>
        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.requiredComponent.IsInstanceOfType))
                {
                    AddComponent(required.requiredComponent);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Add(component);

            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.SendMessage("Awake");
                if (IsLive(behaviour))
                {
                    behaviour.SendMessage("OnEnable");
                }
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        /// <summary>
        /// Runs the routine up to its first yield now, and a step further each frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine);
            if (Step(coroutine))
            {
                coroutines.Add(coroutine);
            }
        }

        internal static void StepCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!IsLive(coroutine.Key) || !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Whatever the routine yields is ignored, so each step waits exactly one frame; Unity
        /// honours yielded waits and nested coroutines.
        /// </summary>
        static bool Step(KeyValuePair<MonoBehaviour, IEnumerator> coroutine)
        {
            try
            {
                return coroutine.Value.MoveNext();
            }
            catch (Exception e)
            {
                // As in the engine, a coroutine that throws is logged and stops.
                Debug.LogException(e);
                return false;
            }
        }

        // Calls the behaviour's own message method (Awake, OnEnable, OnApplicationQuit), if any.
        internal void SendMessage(string methodName)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(this, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Assets/Resources/&lt;path&gt;.json under the current folder, the Unity project root.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(Path.Combine("Assets", "Resources"), path + ".json");
            // Only .json files are found, and only as TextAsset, so any other T gives null; Unity
            // loads any asset type under Resources.
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            lock (random)
            {
                return random.Next(minInclusive, maxExclusive);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            this.requiredComponent = requiredComponent;
        }

        public Type requiredComponent { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
