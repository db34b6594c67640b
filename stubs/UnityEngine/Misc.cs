// Stand-in for the Unity engine: attributes, scenes, timeline, rendering and post-processing types, AOT.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }

        public AddComponentMenu(string menuName, int order)
        {
        }
    }

    /// <summary>AddComponent adds the required components first.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent)
        {
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2)
        {
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are not written: loading one keeps the objects there are and only reports done.</summary>
    public static class SceneManager
    {
        private const string FirstScene = "Main";
        private static string sActive = FirstScene;

        public static Scene GetActiveScene()
        {
            return new Scene { name = sActive };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                sActive = sceneName;
            }
            var op = new SceneLoad();
            // The operation is already done when it is returned. In Unity, a scene load completes
            // on a later frame, so code that waits on it only sees it done a frame or more later.
            op.Finish();
            return op;
        }

        internal static void Clear()
        {
            sActive = FirstScene;
        }

        private sealed class SceneLoad : AsyncOperation
        {
            internal void Finish()
            {
                SetDone();
            }
        }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>No timeline: time runs on with the frame clock while playing.</summary>
    public class PlayableDirector : Behaviour
    {
        private double mTime;
        private float mPlayedAt = float.NaN;

        public double time
        {
            get { return float.IsNaN(mPlayedAt) ? mTime : mTime + (Time.time - mPlayedAt); }
            set
            {
                mTime = value;
                mPlayedAt = float.IsNaN(mPlayedAt) ? float.NaN : Time.time;
            }
        }

        public void Play()
        {
            if (float.IsNaN(mPlayedAt))
            {
                mPlayedAt = Time.time;
            }
        }

        public void Pause()
        {
            mTime = time;
            mPlayedAt = float.NaN;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }

    public enum GraphicsTier
    {
        Tier1 = 0,
        Tier2 = 1,
        Tier3 = 2,
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
