// Stand-in for the game engine's services (namespace UnityEngine): time, input, screen, cameras,
// plain physics, audio and asset state, player prefs kept in a file, web requests, application
// and debug output, and the enums the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;

namespace UnityEngine {

public enum RuntimePlatform {
    OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, IPhonePlayer, Android, LinuxPlayer,
    NaCl, FlashPlayer, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM, WP8Player, BlackBerryPlayer
}
public enum iPhoneGeneration { Unknown }
public enum KeyCode { None, Escape }
public enum ScreenOrientation { AutoRotation }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
public enum TouchScreenKeyboardType { Default, ASCIICapable }
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum ForceMode { Force, Impulse }
public static class SleepTimeout { public const int SystemSetting = -2; }

//---------------------------------------------------------------

public static class Time {
    public static float deltaTime, time, realtimeSinceStartup;
    public static float timeScale = 1;
}

public static class Input {
    public static bool multiTouchEnabled = true;
    public static bool GetKeyDown(KeyCode key) { return Host.key == key; }
    public static bool GetMouseButtonDown(int button) { return button == 0 && Host.tap; }
}

public static class Screen {
    public static int width = 480, height = 320;
    public static ScreenOrientation orientation;
    public static int sleepTimeout;
}

public static class Debug {
    /// <summary>
    /// Always false in this stub, while in Unity it is true in the Editor and in development
    /// builds.
    /// </summary>
    public static bool isDebugBuild { get { return false; } }
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogError(object message) { Host.errors.Add(message.ToString()); Console.WriteLine("Error: " + message); }
    public static void LogException(Exception e) { LogError(e); }
}

public static class Application {
    public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    /// <summary>
    /// Fixed to LinuxPlayer here; Unity reports the platform that is actually running.
    /// </summary>
    public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    public static string loadedLevelName { get { return Host.level; } }
    public static void LoadLevel(string name) { Host.pendingLevel = name; }
    /// <summary>
    /// Only prints the address to the console; Unity hands it to the system to open.
    /// </summary>
    public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    public static void Quit() { Host.quit = true; }
}

public static class SystemInfo {
    /// <summary>
    /// The machine name here, not Unity's own per-device identifier.
    /// </summary>
    public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
}

//---------------------------------------------------------------

/// <summary>
/// Kept in PlayerPrefs.json in the working folder, written on every change.
/// </summary>
public static class PlayerPrefs {
    const string file = "PlayerPrefs.json";
    static Dictionary<string, string> prefs = File.Exists(file)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

    public static string GetString(string key) { return GetString(key, ""); }
    public static string GetString(string key, string defaultValue) { string v; return prefs.TryGetValue(key, out v) ? v : (defaultValue ?? ""); }
    public static int GetInt(string key, int defaultValue) { string v; return prefs.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
    /// <summary>
    /// Every change rewrites the whole file at once, while Unity holds changes in memory until Save
    /// or quit.
    /// </summary>
    public static void SetString(string key, string value) { prefs[key] = value; Save(); }
    public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
    public static void DeleteKey(string key) { prefs.Remove(key); Save(); }
    public static void DeleteAll() { prefs.Clear(); Save(); }
    public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(prefs)); }
}

//---------------------------------------------------------------

/// <summary>
/// A real HTTP GET through the standard proxy setting, run in the background.
/// </summary>
public class WWW : IDisposable {
    internal static int pending;
    readonly CancellationTokenSource cancel = new CancellationTokenSource();
    volatile bool done, disposed;
    string _error, _text = "";

    public WWW(string url) {
        Interlocked.Increment(ref pending);
        Get(url);
    }

    async void Get(string url) {
        try {
            using(var client = new HttpClient()) {
                HttpResponseMessage reply = await client.GetAsync(url, cancel.Token);
                _text = await reply.Content.ReadAsStringAsync();
                if(!reply.IsSuccessStatusCode) _error = (int) reply.StatusCode + " " + reply.ReasonPhrase;
            }
        } catch(Exception e) {
            _error = e.Message;
        }
        done = true;
        Interlocked.Decrement(ref pending);
    }

    public bool isDone { get { return done || disposed; } }
    public string error { get { return disposed ? "aborted" : done ? _error : null; } }
    public string text { get { return done ? _text : ""; } }
    public void Dispose() { disposed = true; cancel.Cancel(); }
    public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
}

//---------------------------------------------------------------

public class Camera : Behaviour {
    public bool orthographic;
    public float orthographicSize = 5;
    public float aspect { get { return (float) Screen.width / Screen.height; } }

    /// <summary>
    /// Returns the first enabled camera found, with no check of the MainCamera tag that Unity's
    /// Camera.main requires.
    /// </summary>
    public static Camera main { get { foreach(Camera c in FindObjectsOfType(typeof(Camera))) if(c.enabled) return c; return null; } }

    /// <summary>
    /// Orthographic mapping only, ignoring rotation and the orthographic flag; Unity also handles
    /// perspective cameras.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 p) {
        Vector3 c = transform.position;
        return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2 + Screen.width / 2,
                           (p.y - c.y) / orthographicSize * Screen.height / 2 + Screen.height / 2, p.z - c.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 p) {
        Vector3 c = transform.position;
        return new Vector3(c.x + (p.x - Screen.width / 2f) * 2 / Screen.width * orthographicSize * aspect,
                           c.y + (p.y - Screen.height / 2f) * 2 / Screen.height * orthographicSize, c.z + p.z);
    }
}

//---------------------------------------------------------------

public class Rigidbody : Component {
    public float mass = 1, drag;
    public bool useGravity = true;
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode) {
        velocity = velocity + force * ((mode == ForceMode.Impulse ? 1 : Time.deltaTime) / mass);
    }
}

/// <summary>
/// A box of the given size around its object's position.
/// </summary>
public class Collider : Component {
    public bool enabled = true;
    public Vector3 size = Vector3.one;

    internal bool Overlaps(Collider o) {
        Vector3 a = transform.position, b = o.transform.position;
        return Math.Abs(a.x - b.x) * 2 < size.x + o.size.x && Math.Abs(a.y - b.y) * 2 < size.y + o.size.y;
    }
}

//---------------------------------------------------------------

public class AudioClip : Object {
    public float length;
    public AudioClip(string name, float length) { this.name = name; this.length = length; }
}

public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool isPlaying { get; private set; }
    public AudioClip lastOneShot { get; private set; }
    /// <summary>
    /// Only sets a flag and plays no sound, and isPlaying stays true after the clip would end until
    /// Pause or Stop, unlike Unity.
    /// </summary>
    public void Play() { isPlaying = clip != null; }
    public void Pause() { isPlaying = false; }
    public void Stop() { isPlaying = false; }
    public void PlayOneShot(AudioClip c) { lastOneShot = c; }
}

public class TextAsset : Object {
    public string text { get; private set; }
    public TextAsset(string name, string text) { this.name = name; this.text = text; }
}

public class Mesh : Object {
    public Bounds bounds;
}

public class MeshFilter : Component {
    public Mesh mesh;
}

public class MeshRenderer : Component {
    public bool enabled = true;
}

public class AnimationClip : Object {
    public float length;
}

public class Animation : Behaviour {
    public AnimationClip clip;
    public bool Play() { return clip != null; }
}

public class ParticleEmitter : Component {
    public bool emit;
}

public static class StaticBatchingUtility {
    /// <summary>
    /// Empty body, so nothing is combined, unlike Unity, which batches the meshes under the root.
    /// </summary>
    public static void Combine(GameObject root) {}
}
}
