// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, coroutines and messages. Only the members the project calls; the host drives
// frames through Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only three of Unity's flags are present, with the same values Unity gives them.
    /// </summary>
    public enum HideFlags { None = 0, HideInInspector = 2, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        string nameField = string.Empty;
        public virtual string name { get => nameField; set => nameField = value; }
        public HideFlags hideFlags { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        // A destroyed object equals null and is false, as the engine makes it.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && !Alive(this));
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj)) Engine.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Clone(original);
            Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components are searched, so typeof(GameObject) gives an empty array here, while
            // Unity returns the active GameObjects for it.
            var found = Engine.Scene.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToList();
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool activeSelfField = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.attachedTo = this;
            components.Add(t);
            Engine.Register(this);
        }
        // A RectTransform among the types replaces the plain Transform, as in the engine.
        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            t.attachedTo = this;
            components.Add(t);
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy =>
            activeSelfField && !destroyed && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, activeInHierarchy);
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && InheritsByName(c.GetType(), type));
        static bool InheritsByName(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name) return true;
            return false;
        }
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy && !g.isAsset) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform c in g.transform) Collect(c.gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
                throw new InvalidOperationException("A transform comes with the object");
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }
        internal void Attach(Component c)
        {
            c.attachedTo = this;
            components.Add(c);
            if (activeInHierarchy && !Engine.loading) Engine.Awaken(c);
        }

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false, true);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true, true);
        public void BroadcastMessage(string methodName) => Broadcast(methodName, null, false);
        public void BroadcastMessage(string methodName, object value) => Broadcast(methodName, value, true);
        void Broadcast(string methodName, object value, bool hasValue)
        {
            var all = new List<GameObject>();
            CollectObjects(this, all);
            bool received = false;
            foreach (var g in all)
                if (g.activeInHierarchy) received |= Engine.SendMessage(g, methodName, value, hasValue, false);
            if (!received) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        internal static void CollectObjects(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform c in g.transform) CollectObjects(c.gameObject, into);
        }

        // By name, or by a path of names such as "Element01/Text_ElementSymbol", among active
        // objects; a leading '/' asks for a root.
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var g in Engine.Scene)
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!rootOnly || t.parent == null)) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject attachedTo;
        public GameObject gameObject => attachedTo;
        public Transform transform => attachedTo.transform;
        public override string name { get => attachedTo != null ? attachedTo.name : base.name; set { if (attachedTo != null) attachedTo.name = value; else base.name = value; } }
        public string tag { get => attachedTo.tag; set => attachedTo.tag = value; }
        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public Component GetComponent(Type type) => attachedTo.GetComponent(type);
        public Component GetComponent(string type) => attachedTo.GetComponent(type);
        public T[] GetComponents<T>() => attachedTo.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => attachedTo.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => attachedTo.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => attachedTo.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName) => attachedTo.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => attachedTo.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        internal bool awoken, started;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (value == enabledField) return;
                enabledField = value;
                if (attachedTo != null && attachedTo.activeInHierarchy && awoken)
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledField && attachedTo.activeInHierarchy;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitingOn;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));
        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    // Marks the engine's serialized fields and inspector hints; the stand-in reads none of them.
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new() constraint allows only types with a public parameterless constructor, and no
        /// Awake or OnEnable message is sent. Unity's CreateInstance has no such constraint and
        /// sends both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
