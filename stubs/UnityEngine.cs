// Stand-in for the Unity engine (plain): only the members that the project's scripts call, enough to let them run.
// GameObject.SendMessage plays the engine's calls of Awake and Start; PlayerPrefs keeps its values in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject
    {
        public string name;
        public bool activeSelf { get; private set; } = true;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Unlike Unity, adding a component here runs no Awake or OnEnable; the caller has to send
        /// them with SendMessage.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        /// Calls the method of that name, private ones too, on each component that has one.
        public void SendMessage(string methodName)
        {
            // A component without such a method is skipped silently, whereas Unity's SendMessage
            // by default logs an error when there is no receiver.
            foreach (Component component in components)
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                    if (method != null)
                    {
                        method.Invoke(component, null);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only sets the flag; Unity would also call OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is float number ? number : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// Seconds since the start.
        public static float time
        {
            // Advances continuously, unlike Unity's Time.time, which stays fixed within a frame.
            get { return (float)clock.Elapsed.TotalSeconds; }
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        LinuxPlayer
    }

    public static class Application
    {
        /// This machine's platform; a test may set another.
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent<T0>
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            if (calls != null)
                calls(arg0);
        }
    }

    public class UnityEvent<T0, T1>
    {
        private UnityAction<T0, T1> calls;

        public void AddListener(UnityAction<T0, T1> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            if (calls != null)
                calls(arg0, arg1);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // Only logs; Unity's LoadScene replaces the current scene, with the load completing in
            // the next frame.
            Debug.Log("SceneManager: scene " + sceneName + " loaded");
        }
    }
}
