// Plain stand-in for Unity's cameras, rendering, animation, audio, GUI and platform services
// (UnityEngine). Nothing is drawn or heard: each keeps what a test must see (clips played,
// materials and their properties, enabled flags).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f, farClipPlane = 1000, fieldOfView = 60, aspect = 16f / 9;
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Engine.Components().OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera" && c.gameObject.activeInHierarchy);
        /// <summary>Viewport x, y (0..1 across the view) and the depth z along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformDirection(p - transform.position);
            float h = local.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return h == 0 ? new Vector3(0.5f, 0.5f, 0) : new Vector3(0.5f + local.x / (2 * h * aspect), 0.5f + local.y / (2 * h), local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = v.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.position + transform.TransformDirection(new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z));
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>Every name is a known shader, found once and shared.</summary>
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on first request, where Unity's Shader.Find gives
            // null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); }
        /// <summary>
        /// Only properties already set, plus _Color and _MainTex, count here, whatever the shader;
        /// in Unity the answer comes from the shader's properties.
        /// </summary>
        public bool HasProperty(string p) => properties.ContainsKey(p) || p == "_Color" || p == "_MainTex";
        public void SetColor(string p, Color c) => properties[p] = c;
        public Color GetColor(string p) => properties.TryGetValue(p, out var v) ? (Color)v : Color.white;
        public void SetFloat(string p, float f) => properties[p] = f;
        public float GetFloat(string p) => properties.TryGetValue(p, out var v) ? Convert.ToSingle(v) : 0;
        public void SetInt(string p, int i) => properties[p] = (float)i;
        public void SetTexture(string p, Texture t) => properties[p] = t;
        public Texture GetTexture(string p) => properties.TryGetValue(p, out var v) ? v as Texture : null;
        public void SetTextureOffset(string p, Vector2 o) => properties[p + "_ST_offset"] = o;
        public Vector2 GetTextureOffset(string p) => properties.TryGetValue(p + "_ST_offset", out var v) ? (Vector2)v : Vector2.zero;
        public void SetTextureScale(string p, Vector2 s) => properties[p + "_ST_scale"] = s;
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material[] materials = new Material[0];
        public Material material
        {
            // Gives the shared first material, unlike Unity, whose getter hands out an instance of
            // it for this renderer.
            get => materials.FirstOrDefault();
            set { if (materials.Length == 0) materials = new[] { value }; else materials[0] = value; }
        }
        /// <summary>
        /// A box at the position sized by the scale, with no mesh, where Unity bounds the rendered
        /// geometry in world space.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        internal override void Cloned() => materials = materials.Select(m => m == null ? null : new Material(m)).ToArray();
    }
    public class MeshRenderer : Renderer { }

    public partial class AnimationClip : Object
    {
        public bool legacy;
        public float length;
    }

    public partial class AnimationState
    {
        public string name;
        public float speed = 1;
        public AnimationClip clip;
    }

    /// <summary>Legacy animation: keeps the clips it was asked to play (played) and the one playing.</summary>
    public partial class Animation : MonoBehaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        /// <summary>Every clip name played, in order.</summary>
        public List<string> played = new List<string>();
        public string playing { get; private set; }
        public AnimationState this[string name]
        {
            get
            {
                // An unknown name makes a new empty state here; Unity's indexer gives null.
                if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }
        public bool Play() => clip != null && Play(clip.name);
        /// <summary>Plays a clip by name; the clip played before it on the same layer stops.</summary>
        public bool Play(string name)
        {
            played.Add(name);
            playing = name;
            this[name].time = 0;
            foreach (var s in states.Values) s.enabled = s.name == name;
            // Always true here, even with no clip under that name, where Unity returns false.
            return true;
        }
        /// <summary>Starts a clip by name (weights are not kept); the clips already playing go on.</summary>
        public void Blend(string name, float targetWeight = 1, float fadeLength = 0.3f)
        {
            played.Add(name);
            if (!this[name].enabled) this[name].time = 0;
            this[name].enabled = true;
        }
        public void AddClip(AnimationClip c, string name) { this[name].clip = c; if (clip == null) clip = c; }
        internal override void Cloned() => played = new List<string>();
    }

    public class AudioClip : Object { }

    /// <summary>Keeps the clips played (played).</summary>
    public class AudioSource : Behaviour
    {
        public List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip c) => played.Add(c);
        internal override void Cloned() => played = new List<AudioClip>();
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class Canvas : Behaviour { }

    public class GUI
    {
        /// <summary>True when the host clicked this label (Host.Click) for this frame.</summary>
        public static bool Button(Rect position, string text) => Host.clicks.Contains(text);
    }

    public class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum FullScreenMovieControlMode { CancelOnInput }

    /// <summary>Movies are not shown; the host sees which were asked for.</summary>
    public class Handheld
    {
        public static readonly List<string> moviesPlayed = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
        {
            moviesPlayed.Add(path);
            return true;
        }
    }

    /// <summary>Stand-in for the platform's leaderboard service: keeps the scores reported.</summary>
    public static class Social
    {
        public static readonly List<(string board, long score)> reported = new List<(string, long)>();
        public static int leaderboardShown;
        public static void ShowLeaderboardUI() => leaderboardShown++;
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reported.Add((board, score));
            // The callback runs at once with true, where Unity waits for the platform's answer,
            // which can be false.
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    public class Avatar : Object { public bool isHuman; }

    /// <summary>Mecanim animator: nothing is animated.</summary>
    public class Animator : Behaviour { public Avatar avatar; }
}
