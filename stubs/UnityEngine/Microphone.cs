// Stand-in for the Unity engine: Microphone (one stand-in device; a recording fills its clip with a quiet sine as frames pass).
using System;

namespace UnityEngine
{
    public static class Microphone
    {
        private const float Amplitude = 0.05f;
        private const float Tone = 440f;

        private static AudioClip sClip;
        private static bool sLoop;
        private static float sStartTime;
        private static int sFilled;
        private static bool sRecording;

        public static string[] devices
        {
            get { return new[] { "Stand-in microphone" }; }
        }

        /// <summary>Starts recording into a new clip of lengthSec seconds (any device name, null = the default).</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            sClip = AudioClip.Create("Microphone", Math.Max(lengthSec, 1) * frequency, 1, frequency, false);
            sLoop = loop;
            sStartTime = Time.time;
            sFilled = 0;
            sRecording = true;
            return sClip;
        }

        public static void End(string deviceName)
        {
            Fill();
            sRecording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            Fill();
            return sRecording;
        }

        /// <summary>The sample the recording has reached in its clip (0 when not recording).</summary>
        public static int GetPosition(string deviceName)
        {
            Fill();
            return sRecording ? sFilled % sClip.samples : 0;
        }

        /// <summary>Writes the samples the frame time passed since Start has recorded; a clip that does not loop stops when full.</summary>
        private static void Fill()
        {
            if (!sRecording)
            {
                return;
            }
            int reached = (int)((Time.time - sStartTime) * sClip.frequency);
            if (!sLoop && reached >= sClip.samples)
            {
                reached = sClip.samples;
            }
            if (reached > sFilled)
            {
                float[] data = new float[reached - sFilled];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Amplitude * (float)Math.Sin(2 * Math.PI * Tone * (sFilled + i) / sClip.frequency);
                }
                int offset = sFilled % sClip.samples;
                int first = Math.Min(data.Length, sClip.samples - offset);
                float[] head = new float[first];
                Array.Copy(data, head, first);
                sClip.SetData(head, offset);
                if (first < data.Length)
                {
                    float[] tail = new float[data.Length - first];
                    Array.Copy(data, first, tail, 0, tail.Length);
                    sClip.SetData(tail, 0);
                }
                sFilled = reached;
            }
            if (!sLoop && sFilled >= sClip.samples)
            {
                sRecording = false;
            }
        }
    }
}
