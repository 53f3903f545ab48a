// Stand-in for the game engine's object model (namespace UnityEngine): objects that count as null
// once destroyed, game objects with their components and transforms, scripts with their messages
// and coroutines. Host runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
    public static bool operator ==(Object a, Object b) { return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object o) { return this == o as Object; }
    public override int GetHashCode() { return base.GetHashCode(); }

    public static void Destroy(Object o) { Destroy(o, 0); }
    public static void Destroy(Object o, float t) { if(o) Host.destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
    public static void DestroyImmediate(Object o) { Host.DestroyNow(o); }

    public static void DontDestroyOnLoad(Object o) {
        // Unity accepts only root objects or their components here and warns otherwise, while this
        // stub climbs to the root and keeps the whole tree that holds the object.
        Transform t = (o is GameObject) ? ((GameObject)o).transform : ((Component)o).transform;
        while(t.parent) t = t.parent;
        t.gameObject.keep = true;
    }

    /// <summary>
    /// Only components are searched, so asking for GameObject gives an empty array here, where
    /// Unity returns the active game objects.
    /// </summary>
    public static Object[] FindObjectsOfType(Type type) {
        var found = new List<Object>();
        foreach(GameObject g in Host.objects.ToArray())
            if(g.activeInHierarchy)
                foreach(Component c in g.components)
                    if(type.IsInstanceOfType(c)) found.Add(c);
        return found.ToArray();
    }
    public static Object FindObjectOfType(Type type) {
        Object[] found = FindObjectsOfType(type);
        return found.Length > 0 ? found[0] : null;
    }
    public static T FindObjectOfType<T>() where T : Object { return (T) FindObjectOfType(typeof(T)); }

    /// <summary>
    /// Copies a game object with its children and components; references inside the copied tree
    /// point to the copies. The copy is awake at once unless a scene is being built.
    /// </summary>
    public static Object Instantiate(Object original) {
        GameObject src = (original is GameObject) ? (GameObject) original : ((Component) original).gameObject;
        var map = new Dictionary<Object, Object>();
        GameObject copy = CloneTree(src, null, map);
        copy.name = src.name + "(Clone)";
        foreach(Component c in copy.components) c.name = copy.name;
        foreach(Object c in map.Values)
            if(c is Component && !(c is Transform)) Remap(c, map);
        if(!Host.building && copy.activeSelf) Host.Activate(copy, true);
        return (original is GameObject) ? copy : map[original];
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
        var g = new GameObject(src.name);
        g.activeSelf = src.activeSelf;
        g.layer = src.layer;
        map[src] = g;
        map[src.transform] = g.transform;
        g.transform.parent = parent;
        g.transform.localPosition = src.transform.localPosition;
        g.transform.localRotation = src.transform.localRotation;
        g.transform.localScale = src.transform.localScale;
        foreach(Component c in src.components) {
            if(c is Transform) continue;
            // MemberwiseClone copies every field, private and non-serialized ones too, and arrays
            // of non-engine elements stay shared, while Unity copies only serialized fields,
            // deep-copies serialized arrays and lists and leaves all other fields at their
            // defaults.
            var copy = (Component) c.MemberwiseClone();
            copy.gameObject = g;
            if(copy is MonoBehaviour) ((MonoBehaviour) copy).awake = ((MonoBehaviour) copy).started = false;
            g.components.Add(copy);
            map[c] = copy;
        }
        foreach(Transform child in src.transform.children) CloneTree(child.gameObject, g.transform, map);
        return g;
    }

    static void Remap(Object o, Dictionary<Object, Object> map) {
        // Only fields declared directly on the component and its lists and arrays are remapped,
        // while Unity also remaps references held inside nested serializable classes.
        for(Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
            foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                object v = f.GetValue(o);
                Object mapped;
                if(v is Object && map.TryGetValue((Object) v, out mapped)) {
                    f.SetValue(o, mapped);
                } else if(v is IList && (!(v is Array) || typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))) {
                    // lists and arrays of objects are copied, so the copy never shares them
                    IList src = (IList) v, copy = (v is Array) ? (IList) ((Array) v).Clone() : (IList) Activator.CreateInstance(v.GetType());
                    for(int i = 0; i < src.Count; i++) {
                        object e = src[i];
                        if(e is Object && map.TryGetValue((Object) e, out mapped)) e = mapped;
                        if(v is Array) copy[i] = e; else copy.Add(e);
                    }
                    f.SetValue(o, copy);
                }
            }
        }
    }
}

//---------------------------------------------------------------

public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    internal bool activeSelf_ = true, keep, asset;
    public int layer;
    public Transform transform { get; private set; }

    public GameObject(string name) {
        this.name = name;
        transform = new Transform();
        transform.gameObject = this;
        components.Add(transform);
        Host.objects.Add(this);
    }

    public static GameObject Find(string name) {
        // The name is compared as a whole string, while Unity reads slashes in it as a path
        // through the hierarchy.
        foreach(GameObject g in Host.objects)
            if(g.name == name && g.activeInHierarchy) return g;
        return null;
    }

    public bool activeSelf { get { return activeSelf_; } internal set { activeSelf_ = value; } }
    public bool activeInHierarchy { get { return activeSelf_ && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
    public bool active { get { return activeInHierarchy; } }

    public void SetActive(bool value) {
        if(value == activeSelf_) return;
        bool was = activeInHierarchy;
        activeSelf_ = value;
        if(was != activeInHierarchy) Host.Activate(this, value);
    }

    public void SetActiveRecursively(bool value) {
        foreach(Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(value);
        SetActive(value);
    }

    public T AddComponent<T>() where T : Component, new() {
        if(typeof(T) == typeof(Rigidbody) && GetComponent<Rigidbody>()) return null;
        var c = new T();
        c.gameObject = this;
        components.Add(c);
        if(!Host.building && !asset && activeInHierarchy && c is MonoBehaviour) Host.Wake((MonoBehaviour)(object) c);
        return c;
    }

    public T GetComponent<T>() where T : class {
        foreach(Component c in components) if(c is T) return c as T;
        return null;
    }

    public T GetComponentInChildren<T>() where T : class {
        T[] all = GetComponentsInChildren<T>();
        return all.Length > 0 ? all[0] : null;
    }

    public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
        var found = new List<T>();
        if(includeInactive || activeInHierarchy) Collect(found, includeInactive);
        return found.ToArray();
    }

    void Collect<T>(List<T> found, bool includeInactive) where T : class {
        foreach(Component c in components) if(c is T) found.Add(c as T);
        foreach(Transform child in transform.children)
            if(includeInactive || child.gameObject.activeSelf) child.gameObject.Collect(found, includeInactive);
    }

    public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        bool received = false;
        foreach(Component c in components.ToArray())
            if(c is MonoBehaviour) received |= Host.Call(c, methodName, value);
        if(!received && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
}

//---------------------------------------------------------------

public class Component : Object {
    GameObject go;
    public GameObject gameObject { get { return go; } internal set { go = value; name = value.name; } }
    public Transform transform { get { return gameObject.transform; } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }
    public bool active { get { return gameObject.active; } }

    public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
    public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
    public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
}

public class Behaviour : Component {
    public bool enabled = true;
}

//---------------------------------------------------------------

public class MonoBehaviour : Behaviour {
    internal bool awake, started;

    public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
    public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
    public Coroutine StartCoroutine(string methodName, object value) {
        MethodInfo m = Host.Method(GetType(), methodName, value == null ? 0 : 1);
        var routine = (IEnumerator) m.Invoke(this, value == null ? null : new object[] { value });
        return Coroutine.Start(this, routine, methodName);
    }

    public void StopCoroutine(string methodName) {
        foreach(Coroutine c in Host.coroutines) if(c.owner == this && c.name == methodName) c.done = true;
    }
}

//---------------------------------------------------------------

public class YieldInstruction {}

public class WaitForSeconds : YieldInstruction {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal string name;
    internal bool done;
    IEnumerator routine;
    object waitFor;
    float until;

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name) {
        var c = new Coroutine { owner = owner, routine = routine, name = name };
        // A coroutine started before the coroutine pass of Host.Frame is stepped again in that
        // same pass, so after a yield of null it resumes in the frame it began, where Unity waits
        // for the next frame.
        Host.coroutines.Add(c);
        c.Step();
        return c;
    }

    /// <summary>
    /// Runs the routine on to its next yield once what it waits for is there.
    /// </summary>
    internal void Step() {
        if(!owner || !owner.gameObject.activeInHierarchy) done = true;
        if(done) return;
        if(waitFor is WaitForSeconds && Time.time < until) return;
        if(waitFor is Coroutine && !((Coroutine) waitFor).done) return;
        if(waitFor is WWW && !((WWW) waitFor).isDone) return;
        try {
            if(!routine.MoveNext()) { done = true; return; }
        } catch(Exception e) {
            done = true;
            Debug.LogException(e);
            return;
        }
        waitFor = routine.Current;
        if(waitFor is WaitForSeconds) until = Time.time + ((WaitForSeconds) waitFor).seconds;
    }
}
}
