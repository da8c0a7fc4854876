// Stand-in for the Unity engine: objects, game objects, components, behaviours, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = string.Empty;
        public virtual string name { get { return objName; } set { objName = value; } }

        static bool Dead(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        /// <summary>
        /// The delay t is ignored, so the object is always destroyed at the end of the current
        /// frame; Unity waits t seconds first.
        /// </summary>
        public static void Destroy(Object o, float t = 0f)
        {
            if (Dead(o)) return;
            Engine.destroyQueue.Add(o);
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static Object Instantiate(Object original) { return original.CloneObject(); }
        public static T Instantiate<T>(T original) where T : Object { return (T)original.CloneObject(); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var o = original.CloneObject();
            if (o is GameObject go) { go.transform.localPosition = position; go.transform.localRotation = rotation; }
            return o;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool isAsset;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.roots.Add(this);
        }
        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            isAsset = asset;
            components.Add(rect ? new RectTransform { gameObject = this } : new Transform { gameObject = this });
            if (!asset) Engine.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get { for (var t = transform; t != null; t = t.parentT) if (!t.gameObject.selfActive) return false; return !destroyed; }
        }

        /// <summary>
        /// Neither OnDisable nor OnEnable is sent when the active state changes here, while Unity
        /// sends them to the object's enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            if (!value)
                foreach (var b in GetComponentsInChildren<MonoBehaviour>(true)) b.StopAllCoroutines();
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public Component GetComponent(Type t)
        {
            foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive) where T : class
        {
            if (!inactive && !go.selfActive) return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var ch in go.transform.children) Collect(ch.gameObject, list, inactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// Awake and OnEnable are never called on the new component in this stub; Unity calls them
        /// during AddComponent when the object is active.
        /// </summary>
        public Component AddComponent(Type t)
        {
            if (typeof(UI.LayoutGroup).IsAssignableFrom(t) && components.Any(c => c is UI.LayoutGroup && !c.destroyed)) return null;
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            components.Add(c);
            c.OnAdded();
            return c;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, false); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true); }
        void SendMessage(string methodName, object value, bool hasValue)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = Engine.FindMethod(c.GetType(), methodName, hasValue ? 1 : 0);
                if (m == null) continue;
                received = true;
                // As in Unity, a message to a coroutine method starts the coroutine.
                if (Engine.Invoke(c, m, hasValue ? new[] { value } : new object[0]) is IEnumerator co) ((MonoBehaviour)c).StartCoroutine(co);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var root in Engine.roots.ToArray())
            {
                var found = FindIn(root.transform, parts[0]);
                foreach (var f in found)
                {
                    var t = parts.Length == 1 ? f : f.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
        static IEnumerable<Transform> FindIn(Transform t, string name)
        {
            if (t.gameObject.destroyed || !t.gameObject.selfActive) yield break;
            if (t.gameObject.name == name) yield return t;
            foreach (var c in t.children.ToArray()) foreach (var r in FindIn(c, name)) yield return r;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var root in Engine.roots.ToArray())
                foreach (var t in root.GetComponentsInChildren<Transform>())
                    if (t.gameObject.tag == tag && !t.gameObject.destroyed) list.Add(t.gameObject);
            return list.ToArray();
        }

        /// <summary>
        /// OnDisable and OnDestroy are not sent to the destroyed behaviours in this stub, unlike
        /// Unity.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components) { if (c is MonoBehaviour mb) mb.StopAllCoroutines(); c.destroyed = true; }
            destroyed = true;
            if (transform.parentT != null) transform.parentT.children.Remove(transform);
            Engine.roots.Remove(this);
        }

        internal override Object CloneObject() { return CloneTree(this, null, false); }
        /// <summary>
        /// The clone's behaviours get no Awake or OnEnable at Instantiate time; in Unity they run
        /// on an active clone before Instantiate returns.
        /// </summary>
        internal static GameObject CloneTree(GameObject src, Transform parent, bool asset)
        {
            var go = new GameObject(src.name + (parent == null ? "(Clone)" : ""), src.transform is RectTransform, asset || (parent != null && parent.gameObject.isAsset));
            if (parent != null) go.name = src.name;
            go.selfActive = src.selfActive;
            go.tag = src.tag;
            go.layer = src.layer;
            go.components.Clear();
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var copy = c.CloneFor(go);
                go.components.Add(copy);
            }
            go.transform.children.Clear();
            go.transform.parentT = null;
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); Engine.roots.Remove(go); }
            foreach (var ch in src.transform.children.ToArray()) if (!ch.gameObject.destroyed) CloneTree(ch.gameObject, go.transform, asset);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        internal virtual void OnAdded() { }
        internal virtual Component CloneFor(GameObject go)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            c.AfterClone();
            return c;
        }
        internal virtual void AfterClone() { }
        internal override void DestroyNow()
        {
            destroyed = true;
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            gameObject?.components.Remove(this);
        }
        internal override Object CloneObject() { return GameObject.CloneTree(gameObject, null, false).GetComponent(GetType()); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only flips the flag here: no OnEnable or OnDisable message is sent, as
        /// Unity would send.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal float waitUntil;
        internal Func<bool> waitFor;
        internal Coroutine waitCo;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }
        /// <summary>For the start: a coroutine of this behaviour still waits.</summary>
        public bool Busy { get { return coroutines.Count > 0; } }

        /// <summary>
        /// The coroutine starts even on an inactive game object here, while Unity refuses and logs
        /// an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public void StopAllCoroutines() { foreach (var co in coroutines) co.done = true; coroutines.Clear(); }
        internal override Component CloneFor(GameObject go)
        {
            var c = (MonoBehaviour)base.CloneFor(go);
            c.started = false;
            typeof(MonoBehaviour).GetField(nameof(coroutines), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, new List<Coroutine>());
            return c;
        }
    }

    /// <summary>The frame loop and the scene: what the Unity player does around the project's scripts.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int webInFlight;
        public static readonly List<string> Errors = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Called with each line that is logged (the start prints them).</summary>
        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        public const float FrameTime = 1f / 60f;
        static DateTime lastFrame = DateTime.UtcNow;
        static bool inFrame;

        /// <summary>Empties the scene and reads the settings again: a new run of the player.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) r.DestroyNow();
            roots.Clear();
            destroyQueue.Clear();
            Errors.Clear();
            Logs.Clear();
            QuitRequested = false;
            Time.time = 0;
            Input.Clear();
            Settings.Read();
            PlayerPrefs.Load();
            Resources.cache.Clear();
        }

        public static IEnumerable<GameObject> SceneRoots { get { return roots.Where(r => !r.destroyed).ToArray(); } }
        public static bool WebBusy { get { return webInFlight > 0; } }

        /// <summary>One frame: Start, Update, animation events, coroutines, then the destroys of the frame.</summary>
        public static void Step()
        {
            if (webInFlight > 0)
            {
                var left = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - lastFrame);
                if (left > TimeSpan.Zero) System.Threading.Thread.Sleep(left);
            }
            lastFrame = DateTime.UtcNow;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            inFrame = true;
            var active = roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Behaviour>()).ToArray();
            var behaviours = active.OfType<MonoBehaviour>().ToArray();
            foreach (var b in behaviours)
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours)
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var an in active.OfType<Animator>())
                if (!an.destroyed) an.Tick();
            foreach (var b in roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToArray())
                foreach (var co in b.coroutines.ToArray()) if (!co.done && Ready(co)) Advance(co);
            inFrame = false;
            Input.EndFrame();
            FlushDestroys();
        }

        internal static void FlushDestroys()
        {
            var list = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in list) o.DestroyNow();
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitCo != null) return co.waitCo.done;
            if (co.waitFor != null) return co.waitFor();
            return Time.time >= co.waitUntil - 0.00001f;
        }

        static void Call(MonoBehaviour b, string method)
        {
            var m = FindMethod(b.GetType(), method, 0);
            if (m != null) Invoke(b, m, new object[0]);
        }

        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                var ps = m.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
                        args[i] = Convert.ChangeType(args[i], ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        /// <summary>Runs a click handler or other host call as Unity does: an exception is logged and the frame goes on.</summary>
        public static void Run(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
            // A host call between frames (the start's click or message) stands for the frame it comes in: its destroys happen at that frame's end.
            if (!inFrame) FlushDestroys();
        }

        internal static void Advance(Coroutine co)
        {
            co.waitCo = null; co.waitFor = null; co.waitUntil = 0;
            while (co.stack.Count > 0 && !co.done)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                else if (y is Coroutine c) co.waitCo = c;
                else if (y is WWW www) co.waitFor = () => www.isDone;
                else if (y is AsyncOperation op) co.waitFor = () => op.isDone;
                else co.waitUntil = Time.time + FrameTime / 2;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        internal static void LogException(Exception e)
        {
            var line = "Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Errors.Add(line);
            Output?.Invoke("[error] " + line);
        }
        internal static void Log(string line)
        {
            Logs.Add(line);
            Output?.Invoke("[log] " + line);
        }
        internal static void LogError(string line)
        {
            Errors.Add(line);
            Output?.Invoke("[error] " + line);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Engine.LogError(message?.ToString() ?? "Null"); }
    }

    public static class Time
    {
        /// <summary>
        /// Time only moves forward when Step runs, by exactly FrameTime each time; in Unity it
        /// follows real time and deltaTime varies from frame to frame.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, so a coroutine that yields an AsyncOperation resumes on the
        /// next frame; in Unity it is true only once the operation has finished.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }
}
