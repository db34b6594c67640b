// Stand-in for the Unity engine: textures, sprites, materials, fonts, audio, cameras, renderers and animators (values kept, nothing drawn or played; animators deliver their declared animation events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        public IntPtr GetNativeTexturePtr()
        {
            // The instance ID is returned as the pointer. Unity returns the graphics API's handle
            // for the texture.
            return new IntPtr(GetInstanceID());
        }
    }

    /// <summary>Keeps the pixels or raw bytes it is given.</summary>
    public class Texture2D : Texture
    {
        private Color32[] mPixels;
        private byte[] mRawData;

        internal Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            // nativeTex and linear are ignored and a plain empty texture is made. Unity wraps the
            // native texture it is given.
            return new Texture2D(width, height, format, mipChain);
        }

        public void SetPixels32(Color32[] colors)
        {
            mPixels = (Color32[])colors.Clone();
        }

        public Color32[] GetPixels32()
        {
            // Only pixels stored by SetPixels32 come back, and an all-zero array of width * height
            // comes back if none were set. Bytes from LoadRawTextureData are never turned into
            // pixels here, whereas in Unity GetPixels32 reads the loaded data.
            return mPixels ?? new Color32[width * height];
        }

        public void LoadRawTextureData(byte[] data)
        {
            mRawData = (byte[])data.Clone();
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() : this(256, 256, 24)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    /// <summary>Keeps the colours set on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            mColors[name] = value;
        }

        public Color GetColor(string name)
        {
            return mColors.TryGetValue(name, out Color c) ? c : Color.white;
        }
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
    }

    /// <summary>No glyphs: every character advances by half the font size (a whole size for wide characters).</summary>
    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            int px = size > 0 ? size : 14;
            info = new CharacterInfo { index = ch, size = size, style = style, advance = ch < 0x2E80 ? px / 2 : px };
            // This always returns true. In Unity, it returns false for a character that has not
            // been requested into the font texture at that size and style.
            return true;
        }
    }

    /// <summary>Keeps its samples; length is samples / frequency.</summary>
    public class AudioClip : Object
    {
        private float[] mData = new float[0];

        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                mData = new float[lengthSamples * channels],
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            // Samples that would run past the end of the clip are dropped. Unity's documentation
            // says the write wraps around to the start of the clip.
            Array.Copy(data, 0, mData, offsetSamples * channels, Math.Min(data.Length, mData.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            // A read past the end of the clip stops there, leaving the rest of data untouched.
            // Unity's documentation says the read wraps around to the clip's start.
            Array.Copy(mData, offsetSamples * channels, data, 0, Math.Min(data.Length, mData.Length - offsetSamples * channels));
            return true;
        }
    }

    /// <summary>Plays nothing; isPlaying holds for the clip's length in frame time (or until Stop when looping).</summary>
    public class AudioSource : Behaviour
    {
        private float mStartTime = float.NaN;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return clip != null && !float.IsNaN(mStartTime) && (loop || Time.time < mStartTime + clip.length); }
        }

        public void Play()
        {
            mStartTime = Time.time;
        }

        public void Stop()
        {
            mStartTime = float.NaN;
        }

        public void Pause()
        {
            mStartTime = float.NaN;
        }

        /// <summary>
        /// Nothing is created. Unity makes a temporary object with an AudioSource that plays the
        /// clip and then destroys itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
        }
    }

    public enum AudioSpeakerMode
    {
        Mono = 1,
        Stereo = 2,
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
    }

    public static class AudioSettings
    {
        public static AudioConfiguration GetConfiguration()
        {
            // Fixed values are returned. Unity reports the configuration of the actual audio
            // output.
            return new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000 };
        }
    }

    /// <summary>
    /// Keeps the state asked for and the parameters set, and delivers the animation events a prefab
    /// manifest declares for a state (nothing is animated).
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly List<Animator> sPlaying = new List<Animator>();

        private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();

        /// <summary>The animation events: that many seconds into the state, the method is called.</summary>
        internal readonly List<(string state, float time, string method)> mEvents = new List<(string, float, string)>();

        private float mStateTime;

        public string currentState { get; private set; }

        public void Play(string stateName)
        {
            currentState = stateName;
            mStateTime = 0f;
            if (mEvents.Any(e => e.state == stateName) && !sPlaying.Contains(this))
            {
                sPlaying.Add(this);
            }
        }

        /// <summary>
        /// Each frame, after Update: the state of each active animator with events to come runs on, and
        /// each event it passes calls its method by name on the animator's object, as the engine does.
        /// </summary>
        internal static void Advance()
        {
            foreach (Animator a in sPlaying.ToArray())
            {
                if (!a.isActiveAndEnabled)
                {
                    continue;
                }
                string state = a.currentState;
                float from = a.mStateTime;
                a.mStateTime += Time.deltaTime;
                foreach (var e in a.mEvents.Where(e => e.state == state && e.time >= from && e.time < from + Time.deltaTime).ToArray())
                {
                    a.gameObject.SendToBehaviours(e.method);
                }
            }
            sPlaying.RemoveAll(a => IsNull(a) || !a.mEvents.Any(e => e.state == a.currentState && e.time >= a.mStateTime));
        }

        public void SetInteger(string name, int value)
        {
            mParameters[name] = value;
        }

        public int GetInteger(string name)
        {
            return mParameters.TryGetValue(name, out object v) ? (int)v : 0;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The camera's position, rotation and projection are ignored. The ray starts at the
            // screen point's x and y with z 0 and points along world forward, whereas Unity casts
            // it through the camera.
            return new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public class Collider : Component
    {
    }

    /// <summary>No physics world: nothing is ever hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public static class Graphics
    {
        public static Rendering.GraphicsTier activeTier { get; set; } = Rendering.GraphicsTier.Tier3;
    }
}
