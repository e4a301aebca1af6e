// Engine stand-in: rendering, cameras, lights, particles and audio as plain state holders. Nothing
// is drawn or heard; cameras do the screen/world arithmetic the scripts rely on.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds rendering, camera, light, particle, animation and audio settings as plain fields,
    /// where setters mostly store values and draw, load and emit calls do no real work. The
    /// camera's viewport, screen and world conversions are real arithmetic on its transform, the
    /// Screen size and its rect.
    /// </summary>
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, where a shader that is not found gives
        /// null.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Ignores the bytes and keeps the size, unlike Unity, which decodes PNG or JPG data into
        /// the texture and resizes it.
        /// </summary>
        public void LoadImage(byte[] data) { }
        public void Apply() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; color = Color.white; }
        /// <summary>
        /// mainTextureOffset and mainTextureScale are not copied here, unlike Unity, where a copied
        /// material keeps them.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> p in source._properties) _properties[p.Key] = p.Value;
            name = source.name;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string property, Color value) { _properties[property] = value; }
        public Color GetColor(string property) { object v; return _properties.TryGetValue(property, out v) ? (Color)v : Color.white; }
        public void SetFloat(string property, float value) { _properties[property] = value; }
        public float GetFloat(string property) { object v; return _properties.TryGetValue(property, out v) ? (float)v : 0f; }
        public void SetTexture(string property, Texture value) { _properties[property] = value; }
        /// <summary>
        /// Always true here, unlike Unity, which gives false for a property the material's shader
        /// lacks.
        /// </summary>
        public bool HasProperty(string property) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);

        public int vertexCount { get { return vertices.Length; } }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) return;
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        /// <summary>
        /// Leaves normals, uv and colors in place, unlike Unity, which clears all vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows;
        public bool receiveShadows;
        public int sortingOrder;
        public Material sharedMaterial;
        bool _ownMaterial;

        /// <summary>
        /// Like Unity, the first use makes this renderer its own copy of the shared material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _ownMaterial = true; }
        }

        public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }

        /// <summary>
        /// The object's scaled unit box.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                // Ignores the mesh and the rotation, unlike Unity, whose bounds enclose the
                // rendered geometry in world space.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        /// <summary>
        /// No camera check here, unlike Unity, where this is true only while some camera sees the
        /// renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
        public void SetVertexCount(int count) { }
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float _aspect = -1f;

        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (Screen.width * rect.width) / (Screen.height * rect.height); }
            set { _aspect = value; }
        }

        public void ResetAspect() { _aspect = -1f; }

        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }
        public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }

        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                    if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Viewport point (0..1, 0..1, distance along the view) to world.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            Transform t = transform;
            return t.position + t.right * ((v.x * 2f - 1f) * w) + t.up * ((v.y * 2f - 1f) * h) + t.forward * v.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 d = p - t.position;
            float z = Vector3.Dot(d, t.forward);
            float h = HalfHeight(z), w = h * aspect;
            return new Vector3((Vector3.Dot(d, t.right) / w + 1f) * 0.5f, (Vector3.Dot(d, t.up) / h + 1f) * 0.5f, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

        public Ray ViewportPointToRay(Vector3 v)
        {
            Transform t = transform;
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), t.forward);
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(t.position, far - t.position);
        }

        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

        public void Render() { }
    }

    /// <summary>
    /// Legacy animation: remembers which named animation plays; nothing moves.
    /// </summary>
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public string playing { get; private set; }

        public bool isPlaying { get { return playing != null; } }

        public bool Play() { return Play("default"); }
        /// <summary>
        /// Succeeds for any name here, unlike Unity, which gives false when no such animation
        /// exists.
        /// </summary>
        public bool Play(string animation) { playing = animation; return true; }
        public void Stop() { playing = null; }
        public bool IsPlaying(string name) { return playing == name; }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 5f;
        public float startSize = 1f;
        public float startSpeed = 5f;
        public float startLifetime = 5f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public int particleCount { get; private set; }

        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        /// <summary>
        /// Particles never expire here, unlike Unity, where they die after their lifetime.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
        public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
        public int particleCount { get; private set; }

        public void Emit() { particleCount++; }
        public void Emit(int count) { particleCount += count; }
        public void ClearParticles() { particleCount = 0; }
    }

    public class GUIStyle { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public int samples;
        public int frequency = 44100;
        public int channels = 1;
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>
    /// Remembers what it plays; playing time follows real time.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public bool bypassEffects;
        public float volume = 1f;
        public float pitch = 1f;
        public int priority = 128;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public float panLevel = 1f;
        public float spread;
        public AudioRolloffMode rolloffMode;
        bool _playing;
        float _startedAt;
        float _pausedTime;

        public AudioClip lastOneShot { get; private set; }

        public float time
        {
            get
            {
                if (!_playing) return _pausedTime;
                float t = Time.realtimeSinceStartup - _startedAt;
                if (clip != null && loop && clip.length > 0f) t %= clip.length;
                return t;
            }
            set
            {
                _pausedTime = value;
                _startedAt = Time.realtimeSinceStartup - value;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                if (clip != null && !loop && Time.realtimeSinceStartup - _startedAt >= clip.length) _playing = false;
                return _playing;
            }
        }

        public void Play()
        {
            _playing = true;
            _startedAt = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// The delay is ignored here, while Unity starts the clip that many samples later.
        /// </summary>
        public void Play(ulong delay) { Play(); }

        public void Stop()
        {
            _playing = false;
            _pausedTime = 0f;
        }

        public void Pause()
        {
            _pausedTime = time;
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { lastOneShot = oneShot; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
