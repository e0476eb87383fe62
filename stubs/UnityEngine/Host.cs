// Part of a plain stand-in for the Unity engine: the host side (EngineHost, the stand-in's own API for the
// program that plays the engine's part): scene loading, the frame loop, script messages, coroutines and
// destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>Every live component, in creation order (the order scripts are messaged in).</summary>
        internal static readonly List<Component> components = new List<Component>();
        /// <summary>Bumped whenever components are added or dropped from the list above.</summary>
        internal static int version;
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        /// <summary>True while LoadScene builds: activation messages are held back.</summary>
        static bool holding;

        public static GameObject PrefabHolder { get; private set; }
        public static RuntimePlatform Platform { get; set; }
        public static NetworkReachability Reachability { get; set; }
        /// <summary>What Application.isEditor answers (false unless set).</summary>
        public static bool IsEditor { get; set; }
        public static string PrefsPath { get => PlayerPrefs.path; set => PlayerPrefs.Load(value); }
        public static string ResourcesPath { get; set; }
        public static int ScreenWidth { get; set; } = 960;
        public static int ScreenHeight { get; set; } = 640;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Where Debug.Log and print lines go.</summary>
        public static Action<string> Log = Console.WriteLine;
        /// <summary>Told of every Play and PlayOneShot of a clip: (source, clip, oneShot).</summary>
        public static Action<AudioSource, AudioClip, bool> SoundStarted;
        /// <summary>Every live GameObject, prefabs included, in creation order.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(g => !g.dead).ToArray();

        public static void Reset()
        {
            foreach (var g in objects) g.dead = true;
            foreach (var c in components) c.dead = true;
            objects.Clear();
            components.Clear();
            version++;
            routines.Clear();
            doomed.Clear();
            Physics.touching.Clear();
            holding = false;
            Time.now = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Clear();
            Input.mousePosition = Vector3.zero;
            QuitRequested = false;
            IsEditor = false;
            Platform = RuntimePlatform.WindowsPlayer;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Random.Seed(0);
            PlayerPrefs.Load(null);
            PrefabHolder = new GameObject("Prefabs");
            PrefabHolder.SetActive(false);
        }

        public static void Seed(int seed) => Random.Seed(seed);

        /// <summary>
        /// Runs build with activation held back, then sends Awake to every script on an active object in
        /// creation order, then OnEnable to the enabled ones, then starts the play-on-awake sources.
        /// </summary>
        public static void LoadScene(Action build)
        {
            int first = components.Count;
            holding = true;
            try { build(); }
            finally { holding = false; }
            Activate(components.Skip(first).Where(c => !c.dead && c.go.activeInHierarchy).ToList());
        }

        /// <summary>
        /// One frame of dt seconds: the clock; Start for the scripts not yet started; FixedUpdate; physics (gravity,
        /// then trigger messages); Update; coroutines; LateUpdate; visibility messages; due destroys; then the
        /// one-frame input is cleared. Scripts run in creation order, from the list as the frame began.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.now += deltaTime;
            Time.deltaTime = deltaTime;
            Time.fixedDeltaTime = deltaTime;
            Time.frameCount++;
            var scripts = components.OfType<MonoBehaviour>().ToArray();
            foreach (var b in scripts)
                if (!b.started && Runs(b)) { b.started = true; b.Messages.Start?.Invoke(b); }
            Each(scripts, m => m.FixedUpdate);
            Physics.Step(deltaTime);
            Each(scripts, m => m.Update);
            RunCoroutines();
            Each(scripts, m => m.LateUpdate);
            Renderer.UpdateVisibility();
            DestroyDue();
            Input.Clear();
        }

        static bool Runs(MonoBehaviour b) => !b.dead && b.awoken && b.enabled && b.go.activeInHierarchy;
        static void Each(MonoBehaviour[] scripts, Func<Messages, Action<MonoBehaviour>> pick)
        {
            foreach (var b in scripts)
                if (b.started && Runs(b)) pick(b.Messages)?.Invoke(b);
        }

        /// <summary>Sends a message to every script on the object.</summary>
        internal static void Send(GameObject g, Func<Messages, Action<MonoBehaviour>> pick)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.dead) pick(b.Messages)?.Invoke(b);
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var b in ActiveScripts()) b.Messages.OnApplicationPause?.Invoke(b, paused);
        }

        public static void ApplicationQuit()
        {
            foreach (var b in ActiveScripts()) b.Messages.OnApplicationQuit?.Invoke(b);
            PlayerPrefs.Save();
        }

        static IEnumerable<MonoBehaviour> ActiveScripts() =>
            components.OfType<MonoBehaviour>().ToArray().Where(b => !b.dead && b.go.activeInHierarchy);

        /// <summary>Next frame: one touch, phase Began, at that screen point.</summary>
        public static void Touch(Vector2 screenPos) => Input.touchList.Add(new Touch
        { position = screenPos, phase = TouchPhase.Began, fingerId = Input.touchList.Count });
        /// <summary>Next frame: the mouse at that point, the button down (and held) for that one frame.</summary>
        public static void MouseClick(int button, Vector2 screenPos)
        {
            Input.mousePosition = screenPos;
            Input.buttonsDown[button] = Input.buttonsHeld[button] = true;
        }
        /// <summary>Next frame: GetKeyDown(key) and GetKeyDown("its lower-case name") are true.</summary>
        public static void KeyDown(KeyCode key) => Input.keys.Add(key);

        /// <summary>The first live object with that name that is not a prefab (nor part of one).</summary>
        public static GameObject Find(string name, bool includeInactive) => objects.FirstOrDefault(g =>
            !g.dead && g.name == name && (includeInactive || g.activeInHierarchy) && !IsPrefab(g.transform));
        static bool IsPrefab(Transform t) => t != null && (t.gameObject == PrefabHolder || IsPrefab(t.parentT));

        // ---- activation ----

        /// <summary>Awake to the scripts not yet awake, then OnEnable (and the engine's own enabling) to the enabled ones.</summary>
        internal static void Activate(List<Component> list)
        {
            if (holding) return;
            foreach (var c in list)
                if (c is MonoBehaviour b && !b.awoken && !b.dead && b.go.activeInHierarchy)
                {
                    b.awoken = true;
                    b.Messages.Awake?.Invoke(b);
                }
            foreach (var c in list.Where(c => c is MonoBehaviour).Concat(list.Where(c => !(c is MonoBehaviour))))
                if (!c.dead && (!(c is Behaviour b) || b.enabled) && c.go.activeInHierarchy) c.Activated();
        }

        /// <summary>Called after g's own flag or parent changed, with whether it was active in the hierarchy before.</summary>
        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (holding || was == g.activeInHierarchy) return;
            var list = g.Walk(false).SelectMany(o => o.components).ToList();
            if (!was) { Activate(list); return; }
            foreach (var c in list)
                if (!c.dead && (!(c is Behaviour b) || b.enabled)) c.Deactivated();
            foreach (var co in routines)
                if (!co.owner.go.activeInHierarchy) co.done = true;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (holding) return;
            if (b.enabled) b.Activated(); else b.Deactivated();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in routines)
                if (co.owner == owner) co.done = true;
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Step(Coroutine co)
        {
            if (!co.routine.MoveNext()) { co.done = true; return; }
            co.frame = Time.frameCount;
            co.wakeAt = 0;
            co.waitFor = null;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.wakeAt = Time.now + w.seconds; break;
                case Coroutine c: co.waitFor = c; break;
                case IEnumerator nested: co.waitFor = StartCoroutine(co.owner, nested); break;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.dead || !co.owner.go.activeInHierarchy) co.done = true;
                else if (co.frame < Time.frameCount && Time.now + 1e-6 >= co.wakeAt && (co.waitFor == null || co.waitFor.done))
                    Step(co);
            }
            routines.RemoveAll(co => co.done);
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj, float delay)
        {
            if (!(obj is null)) doomed.Add((obj, Time.now + delay));
        }

        static void DestroyDue()
        {
            for (int i = 0; i < doomed.Count; i++)
                if (doomed[i].due <= Time.now + 1e-6)
                {
                    var obj = doomed[i].obj;
                    doomed.RemoveAt(i--);
                    DestroyNow(obj);
                }
            objects.RemoveAll(g => g.dead);
            if (components.RemoveAll(c => c.dead) > 0) version++;
        }

        /// <summary>OnDisable to the enabled scripts of an active object, OnDestroy to the awake ones, then gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.dead) return;
            switch (obj)
            {
                case GameObject g:
                    var parent = g.transform.parentT;
                    if (g.activeInHierarchy)
                    {
                        g.activeFlag = false;
                        ActiveChanged(g, true);
                    }
                    var tree = g.Walk(true).ToList();
                    foreach (var o in tree)
                        foreach (var c in o.components.ToArray())
                            if (c is MonoBehaviour b && b.awoken) b.Messages.OnDestroy?.Invoke(b);
                    foreach (var o in tree)
                    {
                        o.dead = true;
                        foreach (var c in o.components) c.dead = true;
                    }
                    parent?.children.Remove(g.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component of a GameObject is not permitted.");
                    break;
                case Component c:
                    if (c.go.activeInHierarchy && (!(c is Behaviour on) || on.enabled)) c.Deactivated();
                    if (c is MonoBehaviour m && m.awoken) m.Messages.OnDestroy?.Invoke(m);
                    c.dead = true;
                    c.go.components.Remove(c);
                    break;
                default:
                    obj.dead = true;
                    break;
            }
        }
    }

    /// <summary>The script messages a MonoBehaviour type answers, found by name (public or not) and compiled once.</summary>
    internal sealed class Messages
    {
        public Action<MonoBehaviour> Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy,
            OnBecameVisible, OnBecameInvisible, OnApplicationQuit;
        public Action<MonoBehaviour, Collider> OnTriggerEnter, OnTriggerStay, OnTriggerExit;
        public Action<MonoBehaviour, bool> OnApplicationPause;

        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        internal static Messages For(Type type)
        {
            if (!cache.TryGetValue(type, out var m)) cache[type] = m = new Messages(type);
            return m;
        }

        Messages(Type type)
        {
            foreach (var f in typeof(Messages).GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(this, Bind(type, f.Name, f.FieldType));
        }

        /// <summary>A delegate calling the named method on the runtime type or a base (a coroutine if it returns one).</summary>
        static Delegate Bind(Type type, string name, Type delegateType)
        {
            Type[] args = delegateType.GetGenericArguments();
            Type[] parameters = args.Skip(1).ToArray();
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.DeclaredOnly, null, parameters, null);
                if (method == null) continue;
                var ps = args.Select(Expression.Parameter).ToArray();
                Expression call = Expression.Call(Expression.Convert(ps[0], type), method, ps.Skip(1));
                if (method.ReturnType == typeof(IEnumerator))
                    call = Expression.Call(ps[0], typeof(MonoBehaviour).GetMethod(nameof(MonoBehaviour.StartCoroutine)), call);
                return Expression.Lambda(delegateType, Expression.Block(typeof(void), call), ps).Compile();
            }
            return null;
        }
    }
}
