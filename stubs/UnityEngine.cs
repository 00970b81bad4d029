// Stand-in for the Unity engine (UnityEngine), which is not rebuilt: only the members that the app's scripts call,
// and the frame loop (Engine) that Unity would run, driven by the start and the tests. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject()
        {
            transform = new Transform { gameObject = this };
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // Only the flag changes in this stub: the object's behaviours still get Update. In
            // Unity, an inactive object's scripts get no Update.
            activeSelf = value;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);

        public void SetParent(Transform parent)
        {
            // This stub only adds the transform to the new parent's children. Unity also removes
            // it from its old parent and sets its parent reference.
            parent.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time)
        {
            Engine.Later(Time.time + time, () => Engine.Send(this, methodName));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            // Any yielded value, WaitForSeconds included, waits a single frame here, unlike Unity.
            // This stub also returns nothing, where Unity returns a Coroutine.
            Engine.Resume(routine);
        }
    }

    /// <summary>
    /// The frame loop that Unity runs: Awake on AddComponent, then each frame Start once, Update, due Invoke calls and coroutines.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1 / 64f;

        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        private static readonly List<(float due, Action action)> waiting = new List<(float, Action)>();

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            unstarted.Add(behaviour);
            Send(behaviour, "Awake");
        }

        internal static void Send(MonoBehaviour behaviour, string method, params object[] args)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
        }

        internal static void Later(float due, Action action)
        {
            waiting.Add((due, action));
        }

        /// <summary>
        /// Runs a coroutine up to its next yield; it goes on a frame later (a WWW is done at once, so a yielded one waits no longer).
        /// </summary>
        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Later(Time.time + FrameTime, () => Resume(routine));
            }
        }

        /// <summary>
        /// Unloads the scene: its behaviours, Invoke calls and coroutines are dropped and the microphone stops.
        /// </summary>
        public static void Clear()
        {
            behaviours.Clear();
            unstarted.Clear();
            waiting.Clear();
            Microphone.End(null);
        }

        public static void Frame()
        {
            // Every frame lasts exactly 1/64 s of game time, unlike Unity, where deltaTime is the
            // real time the frame took.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            List<MonoBehaviour> starting = unstarted.ToList();
            unstarted.Clear();
            starting.ForEach(b => Send(b, "Start"));
            behaviours.ToList().ForEach(b => Send(b, "Update"));
            List<(float due, Action action)> due = waiting.Where(w => w.due <= Time.time).ToList();
            waiting.RemoveAll(w => w.due <= Time.time);
            due.ForEach(w => w.action());
        }

        public static void Focus(bool focus)
        {
            behaviours.ToList().ForEach(b => Send(b, "OnApplicationFocus", focus));
        }

        public static void Quit()
        {
            // Unity sends OnApplicationQuit before these on quitting, but this stub does not send
            // it.
            behaviours.ToList().ForEach(b => Send(b, "OnDisable"));
            behaviours.ToList().ForEach(b => Send(b, "OnDestroy"));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0, 1);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message ?? "Null");
        }
    }

    public static class Application
    {
        /// <summary>
        /// The folder named by the setting PERSISTENT_DATA_PATH, else VoiceChanger under the local application data.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VoiceChanger")).FullName;
    }

    /// <summary>
    /// Keys and values kept in PlayerPrefs.json in the current persistentDataPath, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string file;
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            string json = JsonSerializer.Serialize(Values);
            File.WriteAllText(file, json);
        }
    }
}
