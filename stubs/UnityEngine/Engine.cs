// Stands in for the Unity engine: the frame loop, messages, coroutines, scenes, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded;
    }

    /// <summary>
    /// The loop that the host drives, one fixed step a frame: pending scene loads, Start, Update,
    /// coroutines, triggers, OnPostRender, then the objects destroyed during the frame.
    /// </summary>
    public static class Engine
    {
        public const float TimeStep = 1f / 32f;

        internal static int frame;
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData building;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Builds a prefab: kept out of every scene, never woken, copied by Instantiate.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            var outer = building;
            building = new SceneData();
            try { return build(); }
            finally { building = outer; }
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / TimeStep); i > 0 && !QuitRequested; i--) Step();
        }

        public static void Step()
        {
            frame++;
            SceneManagement.SceneManager.ProcessPending();
            var behaviours = new List<MonoBehaviour>();
            foreach (var scene in scenes.ToList())
                foreach (var root in scene.roots.ToList())
                    CollectPostOrder(root, behaviours);
            foreach (var mb in behaviours)
                if (Running(mb) && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            Physics.CheckTriggers();
            foreach (var mb in behaviours)
                if (Running(mb) && mb.started) Send(mb, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && c.yieldFrame < frame && Ready(c.current)) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var camera in Live<Camera>().ToList())
                foreach (var mb in camera.GetComponents<MonoBehaviour>())
                    if (Running(mb)) Send(mb, "OnPostRender");
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        private static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.Live && mb.gameObject.activeInHierarchy;

        private static void CollectPostOrder(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (var child in go.transform.children.ToList()) CollectPostOrder(child.gameObject, list);
            list.AddRange(go.GetComponents<MonoBehaviour>());
        }

        /// <summary>Components of the loaded scenes' active objects, in hierarchy order.</summary>
        internal static IEnumerable<T> Live<T>()
        {
            foreach (var scene in scenes.Where(s => s.loaded).ToList())
                foreach (var root in scene.roots.ToList())
                    foreach (var c in root.GetComponentsInChildren<T>())
                        yield return c;
        }

        /// <summary>Application.SendMessage-like call of a script's message, found by name on its class chain.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(mb, args);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>The device going to the background (true) or coming back.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in Live<MonoBehaviour>().ToList()) Send(mb, "OnApplicationPause", paused);
        }

        internal static void LogException(Exception e) => Console.WriteLine("Exception: " + e);

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled) Send(mb, "OnEnable");
        }

        /// <summary>Awake and OnEnable for an object that has come alive, then for its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && mb.awoken) { if (mb.enabled) Send(mb, "OnEnable"); }
                else Wake(c);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour mb && mb.awoken && component.gameObject.Live)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            // A Transform passed here takes its whole GameObject with it, while Unity refuses to
            // destroy a Transform component and only logs an error.
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            bool live = go.Live, active = go.activeInHierarchy;
            go.transform.Siblings.Remove(go.transform.Entry);
            DestroyTree(go, live, active);
        }

        private static void DestroyTree(GameObject go, bool live, bool active)
        {
            foreach (var child in go.transform.children.ToList())
                DestroyTree(child.gameObject, live, active && child.gameObject.activeSelf);
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                mb.StopAllCoroutines();
                if (!live || !mb.awoken) continue;
                if (active && mb.enabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        internal static SceneData SceneForNew() => building ?? scenes.FirstOrDefault();

        internal static void Advance(Coroutine c)
        {
            try
            {
                if (c.done || !c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                c.done = true;
                return;
            }
            c.current = c.routine.Current;
            c.yieldFrame = frame;
            if (c.current is WaitForSeconds wait) c.current = Time.time + wait.seconds;
        }

        private static bool Ready(object wait)
        {
            switch (wait)
            {
                case float until: return Time.time >= until;
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            var copy = Copy(source, parent != null ? parent.gameObject.scene : SceneForNew(), map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, from.GetType(), map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.Live && copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        private static GameObject Copy(GameObject source, SceneData scene, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, scene, source.transform is RectTransform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (var c in source.components)
                if (!(c is Transform))
                {
                    var component = (Component)Activator.CreateInstance(c.GetType(), true);
                    component.gameObject = copy;
                    copy.components.Add(component);
                    map[c] = component;
                    if (c is Behaviour b && !b.enabled) ((Behaviour)component).enabled = false;
                }
            foreach (var child in source.transform.children)
            {
                var childCopy = Copy(child.gameObject, null, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
                childCopy.scene = scene;
            }
            return copy;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields, and the engine's own state.</summary>
        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            // Readonly fields are copied as well, though Unity's serializer skips them.
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            // An instance of a class without [Serializable] is handed over by reference, so the
            // copy and the original share it, whereas Unity does not serialize such a field and
            // its copy keeps whatever the new component's constructor left there.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var result = Activator.CreateInstance(type, true);
            CopyFields(value, result, type, map);
            return result;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal object current;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner) { this.routine = routine; this.owner = owner; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>
        /// Game time is the frame count times the fixed 1/32 s step, so it moves on by exactly one
        /// step per Step call whatever the wall clock does; realtimeSinceStartup gives the same
        /// value here, unlike Unity, where it follows real time.
        /// </summary>
        public static float time => Engine.frame * Engine.TimeStep;
        public static float deltaTime => Engine.TimeStep;
        public static float realtimeSinceStartup => time;
    }

    public enum KeyCode
    {
        None = 0,
        /// <summary>
        /// Only these two of Unity's key codes exist here.
        /// </summary>
        Escape = 27
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>The mouse of the device stand-in; the host presses, moves and releases it between frames.</summary>
    public static class Input
    {
        private static bool down, held, up;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        /// <summary>
        /// No touch is ever reported and the mouse alone carries input, while Unity reports the
        /// device's touches.
        /// </summary>
        public static int touchCount => 0;

        public static Touch GetTouch(int index) => throw new ArgumentException("No touch " + index);
        /// <summary>
        /// Only the left button (0) is tracked here; every other button reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static void Press(Vector3 position)
        {
            mousePosition = position;
            down = held = true;
        }

        public static void Move(Vector3 position) => mousePosition = position;

        public static void Release()
        {
            held = false;
            up = true;
        }

        public static void Scroll(float delta) => mouseScrollDelta = new Vector2(0f, delta);
        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void EndFrame()
        {
            down = up = false;
            mouseScrollDelta = Vector2.zero;
            keys.Clear();
        }
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        private static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
        private static string data = Path.Combine(persistent, "Assets");

        /// <summary>
        /// Both paths can be set here and each read creates the folder, while in Unity they are
        /// read-only.
        /// </summary>
        public static string persistentDataPath { get => Directory.CreateDirectory(persistent).FullName; set => persistent = value; }
        public static string dataPath { get => Directory.CreateDirectory(data).FullName; set => data = value; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Always reports a local network connection, whatever the machine's state, while Unity
        /// reports the device's actual reachability.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only sets the flag that stops Run's loop; nothing else shuts down, whereas Unity quits
        /// the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920×1080 size rather than the real window's, as Unity would give.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Draws nothing here; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine's name, where Unity gives an identifier unique to the device.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }
}
