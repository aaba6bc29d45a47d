// Stand-in for the Unity engine's components and assets that the project touches. Each keeps the
// state the code reads back; rendering and sound are not rebuilt (AudioSource.PlayClipAtPoint and
// Material.SetPass only record the call).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0;
        public bool SetPass(int pass)
        {
            Engine.Record("Material.SetPass " + name);
            return true;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            tangents = new Vector4[0];
        }
        // Each vertex takes the normalised sum of the faces it belongs to.
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++) n[triangles[i + k]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh, sharedMesh;
    }

    public class Renderer : Component
    {
        Material materialField;
        public bool enabled = true;
        // Each renderer has its own material, made on first use.
        public Material material
        {
            // The first material here is a new blank white one, where Unity copies the renderer's
            // shared material.
            get => materialField ?? (materialField = new Material());
            set => materialField = value;
        }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The axis-aligned box around the rotated, scaled collider in world space.
        internal void WorldBox(out Vector3 worldCenter, out Vector3 extents)
        {
            worldCenter = transform.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
            extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }
    }

    public class Collider2D : Behaviour { public bool isTrigger; }
    public class BoxCollider2D : Collider2D { }
    public class Rigidbody : Component { public bool isKinematic; }
    public class HingeJoint : Component { }
    public class ConstantForce : Behaviour { }
    public class Camera : Behaviour { }
    public class Light : Behaviour { }
    public class NetworkView : Behaviour { }
    public class GUIText : Behaviour { public string text; }
    public class GUITexture : Behaviour { }
    public class ParticleEmitter : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) =>
            Engine.Record("AudioSource.PlayClipAtPoint " + (clip ? clip.name : "null") + " at " + position);
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public float length => clip.length;
    }

    // Legacy animation: clips by name, each with a state that plays in scaled time and stops at
    // its end unless it loops.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip clip, string newName) =>
            states[newName] = new AnimationState { clip = clip, name = newName };
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) return false;
            // Other enabled states keep playing here, where Unity's Play in its default
            // StopSameLayer mode stops the other animations in the layer.
            s.enabled = true;
            return true;
        }
        public void Stop(string name)
        {
            var s = this[name];
            if (s == null) return;
            s.enabled = false;
            s.time = 0;
        }
        public bool isPlaying { get { foreach (var s in states.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) => this[name]?.enabled == true;

        internal void Advance(float dt)
        {
            if (!enabled) return;
            foreach (var s in states.Values)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                bool past = s.time > s.length || s.time < 0;
                if (!past || wrapMode == WrapMode.ClampForever) continue;
                // PingPong starts again from 0 like Loop here, where Unity plays the clip back and
                // forth. Default and Once stop the state and rewind it. The component's one
                // wrapMode stands for every state, where Unity gives each AnimationState its own.
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) s.time = Mathf.Repeat(s.time, s.length);
                else Stop(s.name);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        /// <summary>
        /// Only the exact name passed to Animator.Play matches, where Unity also accepts the name
        /// with its layer prefix.
        /// </summary>
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// layerIndex is ignored: one state name serves every layer, and it stays null until Play
        /// is called.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
    public class Image : Graphic { public Sprite sprite; }
    public class Text : Graphic { public string text = string.Empty; }
    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
