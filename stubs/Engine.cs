// Stand-in for the Unity engine's object model and player loop, not the real engine: objects,
// components, behaviours and their messages, coroutines, deferred Destroy, Instantiate, scene
// loading and a frame loop at a fixed 60 frames a second of game time, driven by the start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        internal virtual bool Dead => destroyed;

        static bool IsNull(Object o) => o is null || o.Dead;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent = null) => Engine.Instantiate(original, parent);
        /// <summary>
        /// Destroy only queues the object; when frame time reaches it, it is removed without the
        /// OnDisable or OnDestroy messages that Unity sends.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add((obj, Engine.time + t));
        /// <summary>
        /// Only a GameObject is accepted here: a component throws InvalidCastException, whereas
        /// Unity's DontDestroyOnLoad also keeps a component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).keep = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, asset;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !Dead && (transform.parent == null ? !asset : transform.parent.gameObject.InScene);

        /// <summary>
        /// Deactivating stops the coroutines of the object and its children but sends no OnDisable,
        /// which Unity does send.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Enable(this);
            else if (was && !activeInHierarchy) Engine.routines.RemoveAll(c => c.owner.transform.IsIn(transform));
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this, true).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            c.Added();
            if (c is MonoBehaviour m && activeInHierarchy && InScene && !Engine.loading) Engine.Wake(m);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override bool Dead => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual void Added() { }
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only parent offsets are added; unlike Unity, the parents' rotation and scale are
        /// ignored.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this); else Engine.roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
        }

        internal bool IsIn(Transform t) => this == (object)t || (parent != null && parent.IsIn(t));
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (routine.MoveNext())
            {
                Engine.routines.Add(c);
                c.Wait();
            }
            return c;
        }

        internal override Component Copy()
        {
            var m = (MonoBehaviour)base.Copy();
            m.awoken = m.started = false;
            return m;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double at;
        internal bool endOfFrame;

        internal void Wait()
        {
            endOfFrame = routine.Current is WaitForEndOfFrame;
            at = Engine.time + (routine.Current is WaitForSeconds w ? w.seconds : 0);
        }

        internal void Step()
        {
            if (!Engine.Live(owner) || !routine.MoveNext()) Engine.routines.Remove(this);
            else Wait();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The player's side of the engine, called by the start (example/) and by nothing in src/:
    /// it resets the world, builds a scene through SceneBuilder, runs frames and delivers input.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        const double Epsilon = 1e-6;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene, activeScene;
        internal static bool loading, mouseDown, mouseHeld;
        internal static KeyCode? keyDown;
        internal static Vector3 mousePosition;
        internal static int frame;
        public static bool quit;
        /// <summary>Builds the named scene's objects; all of them exist before any Awake runs.</summary>
        public static Action<string> SceneBuilder;
        public static Action<string> Log = Console.WriteLine;
        public static double time => frame / 60.0;

        public static void Reset()
        {
            roots.Clear(); routines.Clear(); doomed.Clear(); LeanTween.tweens.Clear(); Resources.folders.Clear();
            pendingScene = activeScene = null;
            frame = 0;
            quit = mouseDown = mouseHeld = false;
            keyDown = null;
        }

        /// <summary>Takes a prefab or Resources asset out of the scene: it never runs and is not found.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.transform.SetParent(null);
            roots.Remove(go);
            go.asset = true;
            return go;
        }

        public static void AddResources(string folder, params Object[] assets) => Resources.folders[folder] = assets;

        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (var r in roots.Where(r => !r.keep).ToList()) Kill(r);
            activeScene = name;
            int kept = roots.Count;
            loading = true;
            try { SceneBuilder(name); } finally { loading = false; }
            foreach (var r in roots.Skip(kept).ToList()) Enable(r);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !quit; n--) Frame();
        }

        public static void Frame()
        {
            frame++;
            var all = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var m in all.Where(m => !m.started && Live(m)).ToList())
            {
                m.started = true;
                if (Call(m, "Start") is IEnumerator e) m.StartCoroutine(e);
            }
            // Only Start and Update are sent each frame; Unity's FixedUpdate and LateUpdate are
            // never called here.
            foreach (var m in all) if (m.started && Live(m)) Call(m, "Update");
            LeanTween.Update();
            foreach (var c in routines.Where(c => !c.endOfFrame && c.at <= time + Epsilon).ToList()) c.Step();
            foreach (var c in routines.Where(c => c.endOfFrame).ToList()) c.Step();
            foreach (var d in doomed.Where(d => d.at <= time + Epsilon).ToList())
            {
                doomed.Remove(d);
                Kill(d.obj);
            }
            if (pendingScene != null) LoadScene(pendingScene);
            mouseDown = false;
            keyDown = null;
        }

        public static void Mouse(Vector3 position, bool held)
        {
            mousePosition = position;
            mouseDown = held && !mouseHeld;
            mouseHeld = held;
        }

        public static void Key(KeyCode key) => keyDown = key;

        /// <summary>Pointer-down reaches EventTrigger entries; then an interactable Button or Toggle acts.</summary>
        public static bool Click(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return false;
            var entries = go.components.OfType<EventTrigger>().SelectMany(t => t.triggers).Where(t => t.eventID == EventTriggerType.PointerDown).ToList();
            foreach (var entry in entries) entry.callback.Invoke(new BaseEventData());
            var s = go.GetComponent<Selectable>();
            bool pressed = s != null && s.interactable;
            if (pressed) s.Press();
            return entries.Count > 0 || pressed;
        }

        internal static bool Live(MonoBehaviour m) => !m.Dead && m.gameObject.activeInHierarchy && m.gameObject.InScene;

        /// <summary>The scene's active objects, root by root, depth first.</summary>
        internal static IEnumerable<GameObject> Active() => roots.ToList().SelectMany(r => Tree(r, true));

        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var t in g.transform.children.ToList())
                foreach (var x in Tree(t.gameObject, activeOnly)) yield return x;
        }

        internal static void Enable(GameObject go)
        {
            if (loading || !go.InScene) return;
            foreach (var m in go.GetComponentsInChildren<MonoBehaviour>()) Wake(m);
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            Call(m, "OnEnable");
        }

        static object Call(MonoBehaviour m, string message)
        {
            var key = (m.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return method?.Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = Clone(original, parent);
            copy.name = original.name + "(Clone)";
            if (copy.activeInHierarchy) Enable(copy);
            return copy;
        }

        static GameObject Clone(GameObject o, Transform parent)
        {
            var g = new GameObject(o.name) { tag = o.tag, active = o.active };
            g.transform.SetParent(parent);
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localScale = o.transform.localScale;
            // Components are shallow copies, so a reference a copied behaviour holds to an object
            // inside the original still points at the original, whereas Unity remaps such
            // references to the clone.
            foreach (var c in o.components.Skip(1)) g.Attach(c.Copy());
            foreach (var t in o.transform.children) Clone(t.gameObject, g.transform);
            return g;
        }

        static void Kill(Object o)
        {
            if (o is GameObject g)
            {
                if (g.destroyed) return;
                foreach (var x in Tree(g, false).ToList()) x.destroyed = true;
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
                routines.RemoveAll(c => c.owner.Dead);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }
    }
}
