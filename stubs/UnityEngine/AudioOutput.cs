// Stand-in for the Unity engine: the audio mixer's thread (each frame hands a frame's worth of silent stereo samples to OnAudioFilterRead on objects with an enabled AudioSource; nothing is heard).
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class AudioOutput
    {
        private const int Channels = 2;

        [ModuleInitializer]
        internal static void Attach()
        {
            EngineLoop.OnFrame += Mix;
        }

        private static void Mix()
        {
            int frames = (int)(AudioSettings.GetConfiguration().sampleRate * EngineLoop.FrameTime);
            foreach (MonoBehaviour mb in LifeCycle.sBehaviours.ToArray())
            {
                if (!mb.mStarted || !mb.mEnabledCalled || mb.mDestroyed)
                {
                    continue;
                }
                MethodInfo filter = LifeCycle.FindMethod(mb.GetType(), "OnAudioFilterRead");
                if (filter == null || filter.GetParameters().Length != 2)
                {
                    continue;
                }
                AudioSource source = (AudioSource)mb.gameObject.FindComponent(typeof(AudioSource));
                if (source != null && source.enabled)
                {
                    LifeCycle.Send(mb, "OnAudioFilterRead", new float[frames * Channels], Channels);
                }
            }
        }
    }
}
