// Stand-in for the game engine's player loop: the small host side that example/ and tests/ use to
// register scene builders, load scenes, run frames and press keys or tap, and the engine's own
// scene loading, script lifecycle, coroutine, physics and destroy passes behind it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine {

public static class Host {
    internal const float FrameTime = 0.02f;
    internal static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);
    public static readonly List<string> errors = new List<string>();
    public static bool quit;

    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
    internal static bool building, tap;
    internal static KeyCode key;
    internal static string level, pendingLevel;
    static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
    static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

    public static void Register(string sceneName, Action builder) { scenes[sceneName] = builder; }

    /// <summary>
    /// Marks a built object as a prefab: it stays out of the scene and is never awake; Instantiate
    /// makes awake copies of it.
    /// </summary>
    public static GameObject Prefab(GameObject g) {
        objects.Remove(g);
        g.asset = true;
        foreach(Transform child in g.transform.children) Prefab(child.gameObject);
        return g;
    }

    /// <summary>
    /// Starts afresh: every object goes, kept ones too, time starts at 0 and the scene is loaded.
    /// </summary>
    public static void Start(string sceneName) {
        foreach(GameObject g in objects.ToArray()) g.keep = false;
        coroutines.Clear();
        destroyQueue.Clear();
        errors.Clear();
        Time.time = Time.realtimeSinceStartup = 0;
        Time.timeScale = 1;
        quit = false;
        Load(sceneName);
    }

    public static void Run(float seconds) {
        for(float t = 0; t < seconds && !quit; t += FrameTime) Frame();
    }

    public static void Key(KeyCode k) { key = k; Frame(); }
    public static void Tap() { tap = true; Frame(); }

    //---------------------------------------------------------------

    static void Load(string sceneName) {
        foreach(GameObject g in objects.ToArray())
            if(!g.transform.parent && !g.keep) DestroyNow(g);
        touching.Clear();
        level = sceneName;
        building = true;
        int first = objects.Count;
        try {
            scenes[sceneName]();
        } finally {
            building = false;
        }
        foreach(GameObject g in objects.GetRange(first, objects.Count - first))
            if(!g.transform.parent && g.activeSelf) Activate(g, true);
    }

    /// <summary>
    /// One frame: Start, physics, Update, coroutines, LateUpdate, then destroys and a level load.
    /// While a web request is under way frames take their real time.
    /// </summary>
    public static void Frame() {
        if(WWW.pending > 0) Thread.Sleep((int) (FrameTime * 1000));
        Time.realtimeSinceStartup += FrameTime;
        Time.deltaTime = FrameTime * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach(MonoBehaviour b in Scripts())
            if(!b.started && IsRunning(b)) { b.started = true; Call(b, "Start", null); }
        // Physics runs once per frame with that frame's delta time, and no FixedUpdate is ever
        // called, unlike Unity, which steps physics on its own fixed timestep and calls
        // FixedUpdate there.
        Physics();
        foreach(MonoBehaviour b in Scripts()) if(b.started && IsRunning(b)) Call(b, "Update", null);
        foreach(Coroutine c in coroutines.ToArray()) c.Step();
        coroutines.RemoveAll(c => c.done);
        foreach(MonoBehaviour b in Scripts()) if(b.started && IsRunning(b)) Call(b, "LateUpdate", null);
        key = KeyCode.None;
        tap = false;
        foreach(var d in destroyQueue.ToArray())
            if(d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
        if(pendingLevel != null) {
            string name = pendingLevel;
            pendingLevel = null;
            Load(name);
        }
    }

    static Object[] Scripts() { return Object.FindObjectsOfType(typeof(MonoBehaviour)); }

    static bool IsRunning(MonoBehaviour b) { return b && b.enabled && b.awake && b.gameObject.activeInHierarchy; }

    static void Physics() {
        float dt = Time.deltaTime;
        var colliders = new List<Collider>();
        foreach(GameObject g in objects.ToArray()) {
            if(!g.activeInHierarchy) continue;
            Rigidbody r = g.GetComponent<Rigidbody>();
            if(r) {
                if(r.useGravity) r.velocity = r.velocity + Gravity * dt;
                r.velocity = r.velocity * Math.Max(0, 1 - r.drag * dt);
                g.transform.position = g.transform.position + r.velocity * dt;
            }
            Collider c = g.GetComponent<Collider>();
            if(c && c.enabled) colliders.Add(c);
        }
        for(int i = 0; i < colliders.Count; i++)
            for(int j = i + 1; j < colliders.Count; j++) {
                Collider a = colliders[i], b = colliders[j];
                var pair = new KeyValuePair<Collider, Collider>(a, b);
                if(!a.Overlaps(b) || (!a.rigidbody && !b.rigidbody)) { touching.Remove(pair); continue; }
                if(!touching.Add(pair)) continue;
                // This stub sends only OnTriggerEnter, once when a pair starts to overlap, and
                // sends no OnTriggerStay, OnTriggerExit or collision messages, all of which Unity
                // also sends.
                a.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                b.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
    }

    //---------------------------------------------------------------

    internal static void Activate(GameObject g, bool on) {
        foreach(Component c in g.components.ToArray()) {
            var b = c as MonoBehaviour;
            if(!b || g.asset || (!on && !b.awake)) continue;
            if(on && !b.awake) Wake(b);
            else if(b.enabled) Call(b, on ? "OnEnable" : "OnDisable", null);
        }
        foreach(Transform child in g.transform.children.ToArray())
            if(child.gameObject.activeSelf) Activate(child.gameObject, on);
    }

    internal static void Wake(MonoBehaviour b) {
        b.awake = true;
        Call(b, "Awake", null);
        if(b.enabled) Call(b, "OnEnable", null);
    }

    internal static void DestroyNow(Object o) {
        if(!o) return;
        var g = o as GameObject;
        if(g) {
            if(g.activeInHierarchy) Activate(g, false);
            foreach(Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach(Component c in g.components) c.destroyed = true;
            g.transform.parent = null;
            objects.Remove(g);
        } else if(o is Component) {
            var b = o as MonoBehaviour;
            if(b && b.awake && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
            ((Component) o).gameObject.components.Remove((Component) o);
        }
        o.destroyed = true;
    }

    //---------------------------------------------------------------

    internal static MethodInfo Method(Type type, string name, int args) {
        string id = type.FullName + "." + name + "/" + args;
        MethodInfo found;
        if(methods.TryGetValue(id, out found)) return found;
        for(Type t = type; t != null && found == null; t = t.BaseType)
            foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if(m.Name == name && m.GetParameters().Length == args) { found = m; break; }
        return methods[id] = found;
    }

    /// <summary>
    /// Calls a script's method of that name with no argument or with the one given; an exception is
    /// logged as the engine does. False where the script has no such method.
    /// </summary>
    internal static bool Call(Component target, string name, object arg) {
        MethodInfo m = Method(target.GetType(), name, 1);
        if(m == null || arg == null) m = Method(target.GetType(), name, 0) ?? m;
        if(m == null) return false;
        try {
            m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
        } catch(TargetInvocationException e) {
            Debug.LogException(e.InnerException);
        }
        return true;
    }
}
}
