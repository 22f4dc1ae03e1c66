// Stand-in for Unity: renderers, materials, shaders, lights, cameras, particles, textures, sprites, cursor, animator, audio, Application and Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Draws nothing; keeps its material and its enabled flag.</summary>
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;

        // This renderer's own material, made on first access (not copied by Instantiate, so a clone makes its own).
        private Material _material;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material material => _material ??= new Material();

        public Material[] materials => new[] { material };
    }

    /// <summary>The renderer of a particle system.</summary>
    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>A set of named shader values; nothing is drawn.</summary>
    public class Material : Object
    {
        private const string ColorName = "_Color";

        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material()
        {
            _colors[ColorName] = Color.white;
        }

        public Color color
        {
            get { return GetColor(ColorName); }
            set { SetColor(ColorName, value); }
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        /// <summary>The colour set under <paramref name="name"/>, or default(Color) if none.</summary>
        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        /// <summary>The float set under <paramref name="name"/>, or 0 if none.</summary>
        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    /// <summary>Global shader values, kept in a table the host can read.</summary>
    public static class Shader
    {
        private static readonly Dictionary<string, object> Globals = new Dictionary<string, object>();

        public static void SetGlobalTexture(string name, Texture value)
        {
            Globals[name] = value;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            Globals[name] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            Globals[name] = value;
        }

        public static void SetGlobalInteger(string name, int value)
        {
            Globals[name] = value;
        }

        /// <summary>The value last set under <paramref name="name"/> (Texture, float, Vector4 or int), or null.</summary>
        public static object GetGlobal(string name)
        {
            object value;
            return Globals.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Forgets all global values.</summary>
        public static void Clear()
        {
            Globals.Clear();
        }
    }

    /// <summary>A light; only its colour is kept.</summary>
    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary>An orthographic camera; nothing is drawn.</summary>
    public class Camera : Behaviour
    {
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary>Half the visible height in world units.</summary>
        public float orthographicSize = 20f;

        /// <summary>The first enabled camera, active in the hierarchy, on an object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera && camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Orthographic projection along the camera transform: x/y in pixels from the bottom-left corner,
        /// z the distance in front of the camera in world units.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 offset = position - t.position;
            float pixelsPerUnit = pixelHeight / (2f * orthographicSize);
            float x = pixelWidth / 2f + Vector3.Dot(offset, t.right) * pixelsPerUnit;
            float y = pixelHeight / 2f + Vector3.Dot(offset, t.up) * pixelsPerUnit;
            float z = Vector3.Dot(offset, t.forward);
            return new Vector3(x, y, z);
        }
    }

    /// <summary>A particle system; its settings are kept, nothing is emitted.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float _startSize = 1f;
        [SerializeField] private float _startLifetime = 5f;
        [SerializeField] private float _duration = 5f;
        [SerializeField] private Color _startColor = Color.white;
        [SerializeField] private float _shapeRadius = 1f;

        private bool _isPlaying;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public void Play()
        {
            _isPlaying = true;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        /// <summary>Main settings; every property writes through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            public MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float startSize
            {
                get { return _system._startSize; }
                set { _system._startSize = value; }
            }

            public float startLifetime
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }

            /// <summary>With a constant lifetime this is the lifetime itself.</summary>
            public float startLifetimeMultiplier
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }

            public Color startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        /// <summary>Emission shape settings; writes through to the system.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            public ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public float radius
            {
                get { return _system._shapeRadius; }
                set { _system._shapeRadius = value; }
            }
        }
    }

    /// <summary>A texture's size.</summary>
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    /// <summary>A texture whose pixels are kept in memory.</summary>
    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        /// <summary>A texture of the given size, every pixel default(Color).</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>Sets a pixel; coordinates outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            _pixels[y * width + x] = color;
        }

        /// <summary>The pixel at (x, y), coordinates clamped to the texture.</summary>
        public Color GetPixel(int x, int y)
        {
            x = x < 0 ? 0 : (x >= width ? width - 1 : x);
            y = y < 0 ? 0 : (y >= height ? height - 1 : y);
            return _pixels[y * width + x];
        }

        /// <summary>
        /// The colour at normalised (u, v), 0..1 over the texture: bilinear between the four nearest
        /// pixel centres, clamped at the edges.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f;
            float y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;

            Color c00 = GetPixel(x0, y0);
            Color c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1);
            Color c11 = GetPixel(x0 + 1, y0 + 1);

            float w00 = (1f - fx) * (1f - fy);
            float w10 = fx * (1f - fy);
            float w01 = (1f - fx) * fy;
            float w11 = fx * fy;

            return new Color(
                c00.r * w00 + c10.r * w10 + c01.r * w01 + c11.r * w11,
                c00.g * w00 + c10.g * w10 + c01.g * w01 + c11.g * w11,
                c00.b * w00 + c10.b * w10 + c01.b * w01 + c11.b * w11,
                c00.a * w00 + c10.a * w10 + c01.a * w01 + c11.a * w11);
        }
    }

    /// <summary>A sprite; only its name is kept.</summary>
    public class Sprite : Object
    {
        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    /// <summary>The mouse cursor's visibility and image.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>The texture last given to SetCursor (null for the default cursor).</summary>
        public static Texture2D current { get; private set; }

        /// <summary>The hotspot last given to SetCursor.</summary>
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
            Cursor.hotspot = hotspot;
        }

        /// <summary>Back to a visible default cursor.</summary>
        public static void Reset()
        {
            visible = true;
            current = null;
            hotspot = default(Vector2);
        }
    }

    /// <summary>An animator; only the last trigger is kept.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The name given to the last SetTrigger call, or null.</summary>
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }
    }

    /// <summary>A sound; only its name is kept.</summary>
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>An audio source; what it was asked to play is recorded, nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Every clip given to PlayOneShot, in order.</summary>
        public List<AudioClip> playedClips { get; } = new List<AudioClip>();

        /// <summary>The clip last given to PlayOneShot, or null.</summary>
        public AudioClip lastClip { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            playedClips.Add(clip);
            lastClip = clip;
        }
    }

    /// <summary>The running application.</summary>
    public static class Application
    {
        public static event Action quitting;

        /// <summary>True once Quit has been called (until Reset).</summary>
        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            isQuitting = true;
            Action handlers = quitting;
            if (handlers != null)
            {
                handlers();
            }
        }

        /// <summary>Clears the quitting flag.</summary>
        public static void Reset()
        {
            isQuitting = false;
        }
    }

    /// <summary>Logging to the console; drawing calls do nothing.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(Text(message));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(Text(exception));
        }

        public static void DrawRay(Vector3 start, Vector3 direction)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
