// Stand-in for the Unity engine's player loop, with Time, Input, Debug, Application, Resources,
// Graphics and Handheld. The console host and the tests drive it: Engine.Reset, LoadScene, Frame,
// Frames, FindAny and Invoke, Input.SetKey, Resources.Register. Rendering, sound, vibration, web
// links and scene loading are not rebuilt: those calls are recorded as a log line and do nothing
// else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Errors the engine would show in its console: LogError lines and exceptions.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Calls that the stand-in records instead of rendering, playing or loading.</summary>
        public static readonly List<string> Recorded = new List<string>();

        public static void Reset()
        {
            Scene.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            touching.Clear();
            Errors.Clear();
            Recorded.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
        }

        internal static bool loading;

        /// <summary>
        /// Builds a scene as the engine loads one: every object exists before the first Awake, then
        /// Awake and OnEnable run on the active objects in order.
        /// </summary>
        public static void LoadScene(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (var g in Scene.ToList())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToList())
                        if (c is Behaviour b && !b.awoken) Awaken(c);
        }

        /// <summary>Host call: an object by name, active or not.</summary>
        public static GameObject FindAny(string name) => Scene.FirstOrDefault(g => g.name == name);

        internal static void Record(string call)
        {
            Recorded.Add(call);
            Console.WriteLine(call);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly fixedDeltaTime scaled by timeScale, so FixedUpdate runs
            // once per frame rather than zero or several times, as Unity's fixed step can.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.smoothDeltaTime = Time.deltaTime;
            Time.time += Time.deltaTime;
            RunStarts();
            if (Time.timeScale > 0)
            {
                ForEachStarted("FixedUpdate");
                Triggers();
            }
            ForEachStarted("Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.waitingOn != null ? c.waitingOn.done : Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime)
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            ForEachStarted("LateUpdate");
            // Legacy animations advance after LateUpdate here, while Unity updates them before it,
            // so a LateUpdate sees the previous frame's animation time.
            foreach (var a in Live<Animation>()) a.Advance(Time.deltaTime);
            foreach (var d in pendingDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                if (d.Key) DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        static IEnumerable<T> Live<T>() =>
            Scene.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<T>();

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in Live<MonoBehaviour>())
                    if (b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = any = true;
                        Call(b, "Start");
                    }
            }
        }

        static void ForEachStarted(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (!b.destroyed && b.isActiveAndEnabled && b.started) Call(b, message);
        }

        internal static void Register(GameObject g) => Scene.Add(g);

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            if (loading) return;
            var all = new List<GameObject>();
            GameObject.CollectObjects(root, all);
            foreach (var g in all)
            {
                if (g.activeInHierarchy != nowActive) continue;
                foreach (var c in g.components.ToList())
                {
                    if (nowActive) Awaken(c);
                    else if (c is Behaviour b && b.awoken)
                    {
                        if (b.enabled) Call(b, "OnDisable");
                        if (b is MonoBehaviour m) StopCoroutines(m);
                    }
                }
            }
        }

        static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[key] = found;
        }

        // Calls a message on one component; one that returns IEnumerator runs as a coroutine.
        // An exception is logged and the loop goes on, as in the engine.
        internal static object Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator e && c is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator))
                    return StartCoroutine(mb, e);
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        internal static bool SendMessage(GameObject g, string name, object value, bool hasValue, bool requireReceiver)
        {
            bool received = false;
            foreach (var c in g.components.ToList())
            {
                if (!(c is MonoBehaviour)) continue;
                object[] args = hasValue && Find(c.GetType(), name, 1) != null ? new[] { value } : new object[0];
                if (Find(c.GetType(), name, args.Length) == null) continue;
                received = true;
                Call(c, name, args);
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
            return received;
        }

        /// <summary>Calls a method on the first component of the object that has it, as a button does.</summary>
        public static bool Invoke(GameObject g, string name, params object[] args)
        {
            foreach (var c in g.components.ToList())
                if (Find(c.GetType(), name, args.Length) != null)
                {
                    Call(c, name, args);
                    return true;
                }
            return false;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            c.resumeTime = 0;
            object y = c.routine.Current;
            // Any other yielded value, null included, resumes after Update on the next frame,
            // whatever point of the frame Unity would resume it at.
            if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            else if (y is Coroutine other) c.waitingOn = other;
            else if (y is IEnumerator nested) c.waitingOn = StartCoroutine(c.owner, nested);
        }

        internal static void ScheduleDestroy(Object obj, float delay) =>
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                var all = new List<GameObject>();
                GameObject.CollectObjects(g, all);
                bool active = g.activeInHierarchy;
                foreach (var o in all)
                {
                    foreach (var c in o.components.ToList()) DestroyComponent(c, active && o.activeInHierarchy);
                    o.destroyed = true;
                    Scene.Remove(o);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                // Unity logs an error and leaves the Transform in place when asked to destroy one,
                // while this stub throws instead.
                if (c is Transform) throw new InvalidOperationException("A transform can't be destroyed on its own");
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
                if (b is MonoBehaviour m) StopCoroutines(m);
            }
            c.destroyed = true;
        }

        // Copies an object with its children and components; field values are copied, and
        // references into the copied hierarchy point at the copies.
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var sources = new List<GameObject>();
            GameObject.CollectObjects(source, sources);
            foreach (var s in sources)
            {
                var t = (Transform)Activator.CreateInstance(s.transform.GetType());
                var copy = new GameObject(s.name == source.name && s == source ? s.name + "(Clone)" : s.name, t) { tag = s.tag };
                if (!s.activeSelf) copy.SetActive(false);
                map[s] = copy;
                map[s.transform] = t;
                if (s == source)
                {
                    t.position = s.transform.position;
                    t.rotation = s.transform.rotation;
                    t.localScale = s.transform.localScale;
                }
                else
                {
                    t.SetParent((Transform)map[s.transform.parent], false);
                    t.localPosition = s.transform.localPosition;
                    t.localRotation = s.transform.localRotation;
                    t.localScale = s.transform.localScale;
                }
                foreach (var c in s.components.Skip(1))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.attachedTo = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (var pair in map.ToList())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            foreach (var s in sources)
            {
                var copy = (GameObject)map[s];
                if (copy.activeInHierarchy && !loading) foreach (var c in copy.components.ToList()) Awaken(c);
            }
            return map[original];
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Transform), typeof(MonoBehaviour) };

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and non-serialized ones included, where
            // Unity's Instantiate copies only the fields it serializes.
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Behaviour) && f.Name != "enabledField") continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as a Dictionary or a plain class object, is shared by
            // original and copy, where Unity gives the copy its own instance of a serializable
            // class.
            return value;
        }

        // Active, enabled box colliders that overlap, one of the two a trigger, send OnTriggerEnter
        // on the first step, OnTriggerStay while they overlap and OnTriggerExit after, to every
        // script of both objects.
        static void Triggers()
        {
            // Only BoxCollider takes part and no Rigidbody is needed, where Unity sends trigger
            // messages only if one of the pair has a Rigidbody. 2D colliders never trigger here.
            var boxes = Live<BoxCollider>().Where(b => b.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now)
            {
                string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                Notify(pair.Item1, pair.Item2, message);
                Notify(pair.Item2, pair.Item1, message);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)))
            {
                Notify(pair.Item1, pair.Item2, "OnTriggerExit");
                Notify(pair.Item2, pair.Item1, "OnTriggerExit");
            }
            touching = now;
        }

        static void Notify(Collider to, Collider other, string message)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            foreach (var c in to.gameObject.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Call(c, message, other);
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            // Rotated boxes are compared by the axis-aligned boxes around them, so they can report
            // an overlap where Unity's exact test finds none.
            a.WorldBox(out Vector3 ca, out Vector3 ea);
            b.WorldBox(out Vector3 cb, out Vector3 eb);
            for (int i = 0; i < 3; i++)
                if (Math.Abs(ca[i] - cb[i]) >= ea[i] + eb[i] - 1e-4f) return false;
            return true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Reset()
        {
            time = deltaTime = smoothDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        /// <summary>Host call: presses or releases a key; GetKeyDown/GetKeyUp see it for one frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Held keys give -1, 0 or 1 at once, with none of the smoothing of Unity's configured
        /// axes. Any axis other than Horizontal and Vertical gives 0, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static float GetAxis(string axis)
        {
            if (axis == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
            if (axis == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
            return 0;
        }
        static float Axis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }
        internal static void Reset()
        {
            held.Clear();
            EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }
        public static void LogException(Exception e) => LogError(e);
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>Where saves go: the GAME_DATA_PATH setting, else a folder in the user's data folder.</summary>
        public static string persistentDataPath
        {
            // Unity's persistentDataPath is read-only, but here a host may set it, and setting
            // null falls back to GAME_DATA_PATH.
            get => dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameSaves");
            set => dataPath = value;
        }
        public static int targetFrameRate { get; set; }
        public static void OpenURL(string url) => Engine.Record("Application.OpenURL " + url);
        public static void LoadLevel(string name) => Engine.Record("Application.LoadLevel " + name);
        public static void LoadLevelAdditive(string name) => Engine.Record("Application.LoadLevelAdditive " + name);
    }

    public static class Handheld
    {
        public static void Vibrate() => Engine.Record("Handheld.Vibrate");
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) =>
            Engine.Record("Graphics.DrawMeshNow " + mesh?.vertices.Length + " vertices at " + position);
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) =>
            Engine.Record("Graphics.DrawMeshNow " + mesh?.vertices.Length + " vertices at " + matrix.MultiplyPoint(Vector3.zero));
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host call: makes an asset loadable under a path; a game object becomes a prefab.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject g) g.isAsset = true;
            assets[path] = asset;
        }
        internal static void Reset() => assets.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        // Registered assets first, then a placeholder file under Resources/ beside the program:
        // a PNG loads as a Sprite and a .mat file as a Material, named after the file.
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var asset)) return type.IsInstanceOfType(asset) ? asset : null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object loaded = null;
            if (File.Exists(file + ".png")) loaded = new Sprite();
            else if (File.Exists(file + ".mat")) loaded = new Material();
            if (loaded == null || !type.IsInstanceOfType(loaded)) return null;
            loaded.name = Path.GetFileName(path);
            return assets[path] = loaded;
        }
        public static Object[] LoadAll(string path, Type type) =>
            assets.Where(a => a.Key.StartsWith(path + "/") && type.IsInstanceOfType(a.Value)).OrderBy(a => a.Key).Select(a => a.Value).ToArray();
    }
}
