// Stand-in for the robot: its camera and microphone streams (video frames and audio blocks while the app
// watches), the photos and recordings it hands to the app's local album (the photos' originals kept on its SD
// card, <persistentDataPath>/RobotStandIn/Album/, across starts, until a format), and its speaker's voice clips.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>Size of a decoded video frame: 1280x720, RGB24.</summary>
        public const int VideoWidth = 1280;
        public const int VideoHeight = 720;
        public const int VideoFrameBytes = VideoWidth * VideoHeight * 3;

        /// <summary>An audio block: its index (as a float), then 960 mono samples at 48 kHz (20 ms).</summary>
        public const int AudioBlockSamples = 960;
        public const int AudioSampleRate = 48000;

        /// <summary>Local album events (the app's BRIRERELLocalAblumKeys).</summary>
        private static class AlbumStep
        {
            public const uint Path = 0;
            public const uint ThumbnailPath = 1;
            public const uint StartRecording = 2;
            public const uint StopRecording = 3;
            public const uint StartTakePhoto = 4;
            public const uint LoadOriginal = 5;
            public const uint RecordTime = 7;
            public const uint FetchThumbnailSuceed = 8;
            public const uint FetchOriginPhotoSucceed = 9;
            public const uint FetchOriginPhotoFailed = 10;
        }

        private const int PhotoType = 1;
        private const int VideoType = 2;
        private const float ClipFrameSeconds = 0.02f;
        private const uint PlayModeStop = 0;
        private const float FormatSeconds = 1f;
        private const long MB = 1 << 20;

        private static readonly byte[] sJpeg = { 0xFF, 0xD8, 0xFF, 0xD9 };
        private static readonly byte[] sMp4 = { 0, 0, 0, 16, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 0, 0 };

        private static bool sMediaFrameHooked;
        private static bool sVideoOn;
        private static int sVideoFramesSent;
        private static IntPtr sVideoFrame;
        private static IntPtr sAudioBlock;
        private static int sAudioBlocksSent;
        private static float sAudioOwed;
        private static string sAlbumPath;
        private static string sThumbnailPath;
        private static int sAlbumIndex;
        private static float sRecordStart = -1f;
        private static int sRecordSecondsTold;
        private static readonly Dictionary<uint, float> sClips = new Dictionary<uint, float>();
        private static uint sPlayingClip;
        private static float sPlayingUntil = -1f;
        private static float sFormatUntil = -1f;
        private static readonly List<string> sOriginalsAsked = new List<string>();

        /// <summary>True between the app's StartVideo and StopVideo.</summary>
        public static bool VideoOn
        {
            get { lock (sSync) { return sVideoOn; } }
        }

        /// <summary>Video frames sent to the app so far.</summary>
        public static int VideoFramesSent
        {
            get { lock (sSync) { return sVideoFramesSent; } }
        }

        /// <summary>Audio blocks sent to the app so far.</summary>
        public static int AudioBlocksSent
        {
            get { lock (sSync) { return sAudioBlocksSent; } }
        }

        /// <summary>The voice clips the app has pushed to the robot's speaker, by file id.</summary>
        public static IReadOnlyCollection<uint> VoiceClips
        {
            get { lock (sSync) { return new List<uint>(sClips.Keys); } }
        }

        /// <summary>The voice clip the speaker plays now (0: none).</summary>
        public static uint PlayingClip
        {
            get { lock (sSync) { return sPlayingClip; } }
        }

        static partial void AttachMedia()
        {
            lock (sSync)
            {
                if (!sMediaFrameHooked)
                {
                    EngineLoop.OnFrame += OnMediaFrame;
                    sMediaFrameHooked = true;
                }
                // The robot's own media goes with the power-on state (its SD card's album stays); the app's
                // requests (video on, album folders) are kept as the app's listening registrations are.
                sRecordStart = -1f;
                sFormatUntil = -1f;
                sClips.Clear();
                sPlayingClip = 0;
                sPlayingUntil = -1f;
                sOriginalsAsked.Clear();
            }
            OnEvent(RobotEventType.StartVideo, e => SetVideo(true));
            OnEvent(RobotEventType.StopVideo, e => SetVideo(false));
            OnEvent(RobotEventType.GetNativeTexture, OnGetNativeTexture);
            OnEvent(RobotEventType.LocalAlbum, OnLocalAlbum);
            OnAction("BRIRERELRobomasterSystemPushFile", OnPushFile);
            OnAction("BRIRERELRobomasterSystemPlaySound", OnPlaySound);
            OnAction("BRIRERELCameraFormatSDCard", OnFormatSDCard);
            TellFreeSpace();
        }

        private static bool SetVideo(bool on)
        {
            lock (sSync)
            {
                sVideoOn = on;
                sAudioOwed = 0f;
            }
            Console.Error.WriteLine("robot: video " + (on ? "start" : "stop"));
            return true;
        }

        private static bool OnGetNativeTexture(BridgeEvent e)
        {
            // No GPU texture here: the frames come as data (VideoDataRecv).
            SendToApp(RobotEventType.GetNativeTexture, 0, "{\"Texture\":0,\"FrameWidth\":" + VideoWidth + ",\"FrameHeight\":" + VideoHeight + "}");
            return true;
        }

        /// <summary>Each frame: a video frame and the audio blocks of that time while the video is on and linked; the recording clock; the end of a voice clip.</summary>
        private static void OnMediaFrame()
        {
            bool stream;
            lock (sSync)
            {
                stream = sVideoOn && sLinked;
            }
            if (stream)
            {
                SendVideoFrame();
                SendAudioBlocks();
            }
            TellRecordTime();
            SendOriginals();
            EndClip();
            EndFormat();
        }

        private static void SendVideoFrame()
        {
            int number;
            lock (sSync)
            {
                if (sVideoFrame == IntPtr.Zero)
                {
                    // Kept for the life of the process: the app may read a frame after the call.
                    sVideoFrame = Marshal.AllocHGlobal(VideoFrameBytes);
                    byte[] gray = new byte[VideoFrameBytes];
                    Array.Fill(gray, (byte)0x80);
                    Marshal.Copy(gray, 0, sVideoFrame, VideoFrameBytes);
                }
                number = ++sVideoFramesSent;
            }
            // The frame's first pixels carry its number, so frames differ.
            Marshal.WriteInt32(sVideoFrame, number);
            Shim.EmitData(RobotEventType.Code(RobotEventType.VideoDataRecv, 0), sVideoFrame, VideoFrameBytes, 0);
        }

        private static void SendAudioBlocks()
        {
            lock (sSync)
            {
                if (sAudioBlock == IntPtr.Zero)
                {
                    sAudioBlock = Marshal.AllocHGlobal((AudioBlockSamples + 1) * sizeof(float));
                }
                sAudioOwed += AudioSampleRate * EngineLoop.FrameTime;
            }
            float[] block = new float[AudioBlockSamples + 1];
            while (true)
            {
                int index;
                lock (sSync)
                {
                    if (sAudioOwed < AudioBlockSamples)
                    {
                        return;
                    }
                    sAudioOwed -= AudioBlockSamples;
                    index = sAudioBlocksSent++;
                }
                block[0] = index;
                for (int i = 0; i < AudioBlockSamples; i++)
                {
                    block[i + 1] = 0.05f * (float)Math.Sin(2 * Math.PI * 220 * ((long)index * AudioBlockSamples + i) / AudioSampleRate);
                }
                Marshal.Copy(block, 0, sAudioBlock, block.Length);
                // The length counts floats: the index and the samples.
                Shim.EmitData(RobotEventType.Code(RobotEventType.AudioDataRecv, 0), sAudioBlock, block.Length, 0);
            }
        }

        #region Local album

        private static bool OnLocalAlbum(BridgeEvent e)
        {
            switch (e.SubType)
            {
                case AlbumStep.Path:
                    // The native side makes the folders it is told, so the app finds them (empty) at once.
                    Directory.CreateDirectory(e.Text);
                    lock (sSync) { sAlbumPath = e.Text; }
                    Console.Error.WriteLine("robot: album path " + e.Text);
                    return true;
                case AlbumStep.ThumbnailPath:
                    Directory.CreateDirectory(e.Text);
                    lock (sSync) { sThumbnailPath = e.Text; }
                    Console.Error.WriteLine("robot: album thumbnail path " + e.Text);
                    return true;
                case AlbumStep.StartTakePhoto:
                    TakePhoto();
                    return true;
                case AlbumStep.StartRecording:
                    lock (sSync)
                    {
                        sRecordStart = Time.time;
                        sRecordSecondsTold = 0;
                    }
                    Console.Error.WriteLine("robot: album start recording");
                    return true;
                case AlbumStep.StopRecording:
                    StopRecording();
                    return true;
                case AlbumStep.LoadOriginal:
                    // Downloaded from the next frame on: the app expects the answer after its call.
                    lock (sSync) { sOriginalsAsked.Add(e.Text ?? ""); }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>A photo: its thumbnail goes to the app's thumbnail folder; the original stays on the robot's card until the app loads it.</summary>
        private static void TakePhoto()
        {
            string name = NextAlbumName(PhotoType, sJpeg.Length, 0);
            if (name == null)
            {
                return;
            }
            WriteAlbumFile(SDCardAlbum, name + ".jpg", sJpeg);
            TellFreeSpace();
            WriteAlbumFile(ThumbnailFolder(), name + ".jpg", sJpeg);
            Console.Error.WriteLine("robot: album photo " + name);
            SendToApp(RobotEventType.LocalAlbum, AlbumStep.FetchThumbnailSuceed, name);
        }

        /// <summary>A recording: the video and its thumbnail go to the app's folders, the duration (whole seconds) in the name.</summary>
        private static void StopRecording()
        {
            float seconds;
            lock (sSync)
            {
                if (sRecordStart < 0f)
                {
                    return;
                }
                seconds = Time.time - sRecordStart;
                sRecordStart = -1f;
            }
            string name = NextAlbumName(VideoType, sMp4.Length, (int)Math.Round(seconds));
            if (name == null)
            {
                return;
            }
            WriteAlbumFile(AlbumFolder(), name + ".mp4", sMp4);
            WriteAlbumFile(ThumbnailFolder(), name + ".jpg", sJpeg);
            Console.Error.WriteLine("robot: album recording " + name);
            SendToApp(RobotEventType.LocalAlbum, AlbumStep.FetchThumbnailSuceed, name);
        }

        private static void SendOriginals()
        {
            string[] asked;
            lock (sSync)
            {
                asked = sOriginalsAsked.ToArray();
                sOriginalsAsked.Clear();
            }
            foreach (string name in asked)
            {
                LoadOriginal(name);
            }
        }

        private static void LoadOriginal(string name)
        {
            string original = Path.Combine(SDCardAlbum, name + ".jpg");
            if (!File.Exists(original) || AlbumFolder() == null)
            {
                SendToApp(RobotEventType.LocalAlbum, AlbumStep.FetchOriginPhotoFailed, name);
                return;
            }
            WriteAlbumFile(AlbumFolder(), name + ".jpg", File.ReadAllBytes(original));
            SendToApp(RobotEventType.LocalAlbum, AlbumStep.FetchOriginPhotoSucceed, name);
        }

        /// <summary>Tells the app each whole second of a recording.</summary>
        private static void TellRecordTime()
        {
            int seconds;
            lock (sSync)
            {
                if (sRecordStart < 0f || (int)(Time.time - sRecordStart) <= sRecordSecondsTold)
                {
                    return;
                }
                seconds = ++sRecordSecondsTold;
            }
            SendNumberToApp(RobotEventType.LocalAlbum, AlbumStep.RecordTime, seconds);
        }

        /// <summary>The album's file name: time_index_size_type_duration (null while the app has not told its folders).</summary>
        private static string NextAlbumName(int type, int size, int duration)
        {
            lock (sSync)
            {
                if (sAlbumPath == null || sThumbnailPath == null)
                {
                    Console.Error.WriteLine("robot: album folders not set");
                    return null;
                }
                return DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + (++sAlbumIndex) + "_" + size + "_" + type + "_" + duration;
            }
        }

        private static string AlbumFolder()
        {
            lock (sSync) { return sAlbumPath; }
        }

        private static string ThumbnailFolder()
        {
            lock (sSync) { return sThumbnailPath; }
        }

        /// <summary>Where the robot's SD card keeps the photos' originals, across starts.</summary>
        private static string SDCardAlbum
        {
            get { return Path.Combine(Application.persistentDataPath, "RobotStandIn", "Album"); }
        }

        /// <summary>The card's free space follows what its album holds (whole MB, rounded up).</summary>
        private static void TellFreeSpace()
        {
            long used = Directory.Exists(SDCardAlbum) ? new DirectoryInfo(SDCardAlbum).GetFiles().Sum(file => file.Length) : 0;
            long total;
            lock (sSync)
            {
                total = long.Parse(PlainValue("BRIRERELCameraSDCardTotalSpaceInMB"));
            }
            Set("BRIRERELCameraSDCardRemaingSpaceInMB", (total - (used + MB - 1) / MB).ToString());
        }

        /// <summary>The format: formatting at once; its time later the album is gone, the space free and formatting over.</summary>
        private static int OnFormatSDCard(string json)
        {
            lock (sSync)
            {
                sFormatUntil = Time.time + FormatSeconds;
            }
            Set("BRIRERELCameraSDCardIsFormatting", "true");
            return RobotError.None;
        }

        private static void EndFormat()
        {
            lock (sSync)
            {
                if (sFormatUntil < 0f || Time.time < sFormatUntil)
                {
                    return;
                }
                sFormatUntil = -1f;
            }
            if (Directory.Exists(SDCardAlbum))
            {
                Directory.Delete(SDCardAlbum, true);
            }
            Console.Error.WriteLine("robot: SD card formatted");
            TellFreeSpace();
            Set("BRIRERELCameraSDCardIsFormatting", "false");
        }

        private static void WriteAlbumFile(string folder, string fileName, byte[] data)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, fileName), data);
        }

        #endregion

        #region Voice clips

        /// <summary>{"FilePath":..,"FileID":..}: the clip (2-byte length + Opus packet, 20 ms each) is copied to the speaker.</summary>
        private static int OnPushFile(string json)
        {
            JObject info = json != null ? JObject.Parse(json) : new JObject();
            string path = (string)info["FilePath"];
            uint id = (uint)info["FileID"];
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return RobotError.BadValue;
            }
            int packets = 0;
            byte[] data = File.ReadAllBytes(path);
            for (int at = 0; at + 2 <= data.Length; at += 2 + (data[at] | data[at + 1] << 8))
            {
                packets++;
            }
            lock (sSync)
            {
                sClips[id] = packets * ClipFrameSeconds;
            }
            return RobotError.None;
        }

        /// <summary>{"SoundID","PlayMode","PlayInterval","PlayTimes"}: plays a pushed clip (PlayTimes 0: until stopped) or stops.</summary>
        private static int OnPlaySound(string json)
        {
            JObject ctrl = json != null ? JObject.Parse(json) : new JObject();
            uint id = (uint)ctrl["SoundID"];
            uint mode = (uint)ctrl["PlayMode"];
            uint times = (uint)ctrl["PlayTimes"];
            float length;
            lock (sSync)
            {
                if (mode == PlayModeStop)
                {
                    if (sPlayingClip != id)
                    {
                        return RobotError.None;
                    }
                    sPlayingClip = 0;
                    sPlayingUntil = -1f;
                }
                else if (!sClips.TryGetValue(id, out length))
                {
                    return RobotError.Rejected;
                }
                else
                {
                    sPlayingClip = id;
                    sPlayingUntil = times == 0 ? float.PositiveInfinity : Time.time + length * times;
                }
            }
            TellPlaySound(id, mode != PlayModeStop);
            return RobotError.None;
        }

        /// <summary>A clip played a number of times ends when its time is up.</summary>
        private static void EndClip()
        {
            uint id;
            lock (sSync)
            {
                if (sPlayingClip == 0 || Time.time < sPlayingUntil)
                {
                    return;
                }
                id = sPlayingClip;
                sPlayingClip = 0;
                sPlayingUntil = -1f;
            }
            TellPlaySound(id, false);
        }

        private static void TellPlaySound(uint id, bool playing)
        {
            Set("BRIRERELRobomasterSystemPlaySoundStatus", "{\"SoundID\":" + id + ",\"PlayProgress\":0,\"IsPlaying\":" + (playing ? "true" : "false") + "}");
        }

        #endregion
    }
}
