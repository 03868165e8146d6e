// Stand-in for the Unity engine: canvases, cameras, materials, textures, sprites, sound and the
// legacy Animation, kept plain. Nothing is drawn or heard; values set on them are kept so they can
// be read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight,
    }

    public enum SystemLanguage
    {
        ChineseSimplified = 40, ChineseTraditional = 41, English = 10, French = 14, German = 15,
        Hindi = 43, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30,
        Spanish = 34, Unknown = 42,
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// True when no Canvas sits above this one.
        /// </summary>
        public bool isRootCanvas { get { return rootCanvas == this; } }

        /// <summary>
        /// The topmost Canvas above this one, or this one when there is none.
        /// </summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var canvas = t.gameObject.GetComponent<Canvas>();
                    if (canvas != null) root = canvas;
                }
                return root;
            }
        }

        /// <summary>
        /// The value is always 100 and has no setter. Unity's property can be set on the canvas,
        /// with 100 as its default.
        /// </summary>
        public float referencePixelsPerUnit { get { return 100; } }
    }

    /// <summary>
    /// Each value set sends OnCanvasGroupChanged to the behaviours on its object and below.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; Changed(); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; Changed(); } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; Changed(); } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; Changed(); } }

        void Changed()
        {
            if (m_GameObject != null) Messages.SendToSubtree(transform, "OnCanvasGroupChanged");
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.isActiveAndEnabled && cam.tag == "MainCamera") return cam;
                return null;
            }
        }

        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Draws nothing, so the targetTexture keeps no image. Unity renders the camera's view into
        /// it.
        /// </summary>
        public void Render() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader and repeats give the same instance. Unity's Shader.Find
            // returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>
    /// Keeps the values, textures and keywords set on it.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name) { return m_Values.TryGetValue(name, out var v) ? (T)v : default(T); }

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetTextureScale(string name, Vector2 value) { m_Values[name + "_ST.scale"] = value; }
        public Vector2 GetTextureScale(string name) { return m_Values.ContainsKey(name + "_ST.scale") ? Get<Vector2>(name + "_ST.scale") : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST.offset"); }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "UnityWhite" };
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The materials of the blits drawn into it, in order, for reading back.
        /// </summary>
        public readonly List<Material> blits = new List<Material>();

        /// <summary>
        /// Every render texture made since EngineLoop.Reset, in order, for reading back.
        /// </summary>
        public static readonly List<RenderTexture> made = new List<RenderTexture>();

        /// <summary>
        /// Depth and format are not kept, while Unity's RenderTexture stores them as its depth and
        /// format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            made.Add(this);
            this.width = width;
            this.height = height;
        }

        public bool autoGenerateMips { get; set; } = true;
        public FilterMode filterMode { get; set; }
        public static RenderTexture active { get; set; }

        public bool Create() { return true; }
        public void DiscardContents() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Only the material is recorded, null included. The source and pass are ignored and no
        /// pixels are copied, where Unity draws the source into dest through the material. A null
        /// dest, which in Unity means the screen, records nothing.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { if (dest != null) dest.blits.Add(mat); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            // The pivot is ignored here, while a Unity sprite keeps it as its pivot.
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name is kept. The sample count, channels, frequency and stream flag that
            // Unity's clip holds are all dropped.
            return new AudioClip { name = name };
        }
    }

    /// <summary>
    /// Sounds nothing; keeps the clips played, in order, for reading back.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public readonly List<AudioClip> playedClips = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { if (clip != null) playedClips.Add(clip); }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>
    /// A clip of an Animation under its name; both are serialized with the Animation.
    /// </summary>
    [Serializable]
    public sealed class AnimationState
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] string m_Name;

        public AnimationClip clip { get { return m_Clip; } internal set { m_Clip = value; } }
        public string name { get { return m_Name; } internal set { m_Name = value; } }
        public float time { get; set; }
        public bool enabled { get; set; }
        public float length { get { return clip.length; } }
    }

    /// <summary>
    /// The legacy Animation: a clip played by name runs for its length of game time.
    /// </summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationState> m_States = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.Add(new AnimationState { clip = clip, name = newName });
        }

        AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && state.enabled;
        }

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in m_States) s.enabled = false;
            state.enabled = true;
            state.time = 0;
            return true;
        }

        /// <summary>
        /// Applies nothing. Unity's Sample writes the current state of the clips to the animated
        /// properties.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        void Update()
        {
            foreach (var s in m_States)
            {
                if (!s.enabled) continue;
                // Only the state's time advances and no property of the object is changed, unlike
                // Unity. A clip of length 0 ends on the first Update.
                s.time += Time.deltaTime;
                if (s.time >= s.clip.length) s.enabled = false;
            }
        }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>
        /// Sprites here are never trimmed, so they have no transparent padding.
        /// </summary>
        public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }

        public static Vector4 GetOuterUV(Sprite sprite)
        {
            var r = sprite.rect;
            var tex = sprite.texture;
            return new Vector4(r.xMin / tex.width, r.yMin / tex.height, r.xMax / tex.width, r.yMax / tex.height);
        }
    }
}
