// Part of a plain stand-in for the Unity engine: the object model (Object, GameObject, Component,
// Behaviour, MonoBehaviour), coroutine handles, the script attributes and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        /// <summary>Set once the engine has destroyed the object: it then compares equal to null.</summary>
        internal bool dead;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && dead;
        public static bool operator ==(Object a, Object b) =>
            a is null ? b is null || b.dead : b is null ? a.dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.dead;

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, position, rotation);
        /// <summary>Destroyed at the end of the frame, or once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => EngineHost.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        /// <summary>
        /// Any int is accepted here, whereas Unity only takes layers 0 to 31 and reports an error
        /// for any other value.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be stored as the tag in this stub, whereas Unity throws when the tag
        /// being set is not defined in its tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.objects.Add(this);
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy =>
            activeFlag && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            EngineHost.ActiveChanged(this, was);
        }
        /// <summary>
        /// Any string is compared as it is, and an unknown tag just gives false; Unity reports an
        /// error when the tag being compared is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineHost.components.Add(c);
            EngineHost.version++;
        }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineHost.Activate(new List<Component> { c });
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        /// <summary>This object and its descendants, depth first in child order; inactive ones only when asked.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive) =>
            includeInactive || activeInHierarchy ? Walk(includeInactive) : Enumerable.Empty<GameObject>();
        /// <summary>This object (whatever its state) and the descendants reached through active ones unless all.</summary>
        internal IEnumerable<GameObject> Walk(bool all)
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                if (all || child.gameObject.activeFlag)
                    foreach (var g in child.gameObject.Walk(all)) yield return g;
        }
        public Component GetComponentInChildren(Type type) =>
            Tree(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component =>
            GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public AudioSource audio => GetComponent<AudioSource>();

        /// <summary>The first active object with that name.</summary>
        public static GameObject Find(string name) =>
            EngineHost.objects.FirstOrDefault(g => !g.dead && g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public Rigidbody rigidbody => go.rigidbody;
        public AudioSource audio => go.audio;

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() where T : Component => go.GetComponent<T>();
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public T GetComponentInChildren<T>() where T : Component => go.GetComponentInChildren<T>();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            go.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component =>
            go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Called when the component starts or stops being enabled on an active object.</summary>
        internal virtual void Activated() { }
        internal virtual void Deactivated() { }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (go != null && go.activeInHierarchy) EngineHost.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] Messages messages;
        internal Messages Messages => messages ??= Messages.For(GetType());

        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

        internal override void Activated() { if (awoken) Messages.OnEnable?.Invoke(this); }
        internal override void Deactivated() { if (awoken) Messages.OnDisable?.Invoke(this); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding one waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
        internal Coroutine waitFor;
        internal int frame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log?.Invoke(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors go to the same Log sink as plain messages and are marked only by a
        /// text prefix, whereas Unity logs each one under its own log type and leaves the message
        /// unchanged.
        /// </summary>
        public static void LogWarning(object message) => Log("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Log("Error: " + (message ?? "Null"));
    }
}
