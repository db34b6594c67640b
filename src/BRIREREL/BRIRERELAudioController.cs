/*
 * Buffers audio packets pushed from native code and plays them through Unity's audio filter
 * callback. OnEventCallback, called by the native bridge, unpacks each packet (a leading index
 * float, then samples) into outputAudioSamples. OnAudioFilterRead, on Unity's audio thread, drains
 * that buffer and writes each sample to every output channel. Both sides lock on @lock. Playback
 * runs only while mFPVStartPlayAudio (StartPlayAudio/StopPlayAudio) and mStartPlayAudio (set once
 * enough samples are buffered) are true, and intake also needs the audio setting. ResetAudioPlay
 * empties the buffer when that setting changes or the connection drops, so playback waits for a
 * refill. The static helpers convert between 16-bit PCM, A-law and float samples.
 */
using ValnoRex;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.IO;
using Base.TOOL;
using COMMON;

namespace BRIREREL
{
    /// <summary>
    /// One received packet: mIndex is the sequence number taken from the packet's first float, and
    /// mData holds its samples. Arrays made by GetAudioDataStructFromCache are 960 floats long,
    /// which caps a packet at 961 floats.
    /// </summary>
    public class AudioData
    {
        public int mIndex;
        public float[] mData;
        public bool mIsValid = true;
    }
    /// <summary>
    /// <para>用于接收Native传过来的声音流并播放声音</para>
    /// <para>挂载在MonoBehaviour生命周期内容存在的物体上</para>
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class BRIRERELAudioController : MonoBehaviour, BRIRERELEventHandler
    {
        private static BRIRERELAudioController mInstance =null;
        /// <summary>
        /// Set on the first OnAudioFilterRead call; until then OnEventCallback drops every packet,
        /// so nothing is buffered before Unity's audio thread is running.
        /// </summary>
        private bool mStartReceivData;
        /// <summary>
        /// Set once at least mStartBufferSize samples are buffered, and cleared by StartPlayAudio
        /// and ResetAudioPlay; while it is false OnAudioFilterRead writes nothing into the output.
        /// </summary>
        private bool mStartPlayAudio;
        /// <summary>
        /// Turned on by StartPlayAudio and off by StopPlayAudio; both playback and packet intake
        /// require it.
        /// </summary>
        private bool mFPVStartPlayAudio;
        /// <summary>
        /// Thresholds on outputAudioSamples.Available(): the buffer is created with 19200 slots,
        /// above 4800 playback skips ahead, at or below 1920 it throttles, and 1920 buffered
        /// samples are needed before playback starts or restarts.
        /// </summary>
        private static int mOutBufferSize = 19200;
        private static int mMaxBufferSize = 4800;
        private static int mMinBufferSize = 1920;
        private static int mStartBufferSize = 1920;
        /// <summary>
        /// Mirrors the Display/Audio setting; while false, incoming packets are discarded.
        /// </summary>
        private bool mSetingAudioSwitch;
        #region 生成.Log文件操作
        System.IO.StreamWriter mLogsw;
        FileStream mCallBackData;
        FileStream mReadDdata;

        StreamWriter mCallBackDataTime;
        StreamWriter mReadDdataTime;
        #endregion
        #region Audio
        /// <summary>
        /// Guards outputAudioSamples and the playback flags shared between the native callback and
        /// Unity's audio thread.
        /// </summary>
        private object @lock = new object();
        private int mBufferLength = 2;
        private List<AudioData> mCacheData = new List<AudioData>(); 
        BasicBuffer<float> outputAudioSamples = new BasicBuffer<float>(mOutBufferSize);
        /// <summary>
        /// Sequence numbers of the current and previous packet, compared to spot gaps; both are -1
        /// before the first packet.
        /// </summary>
        private int mCurrReceivedIndex = -1;
        private int mLastReceivedIndex = -1;
   
        #endregion

        #region Unity Update

        /// <summary>
        /// Returns the instance set by the most recent Awake, or null before any Awake has run.
        /// </summary>
        public static BRIRERELAudioController Instance()
        {
            return BRIRERELAudioController.mInstance;
        }
        void Awake()
        {
            BRIRERELAudioController.mInstance = this;
            AudioConfiguration configuraiton = AudioSettings.GetConfiguration();
            int sampleRate = configuraiton.sampleRate;
            AudioSpeakerMode speakMode = configuraiton.speakerMode;
            Debug.Log("BRIRERELAudioController Awake " + "samplerage:" + sampleRate + " speakmode:" + speakMode);
            CreateLogFile();

            
        }

        // Use this for initialization
        void Start()
        {
            // Registers for AudioDataRecv so the bridge delivers packets to OnEventCallback;
            // OnDestroy unregisters.
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.AudioDataRecv);
            this.mStartReceivData = false;
            this.mStartPlayAudio = false;
            IDataNode audioSetting = SettingManager.GetSettingData("Display","Audio");
            mSetingAudioSwitch = audioSetting.GetValue<bool>();

            // A change of the audio setting empties the buffer, so playback must refill to
            // mStartBufferSize before it resumes.
            audioSetting.StartListener((v) => {
                 mSetingAudioSwitch = (bool)v;
                ResetAudioPlay();
            });
            
            // When the connection key reports false, the buffered audio is discarded.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this, result => {
                if(result.Succeeded && !result.Value.BoolValue)
                {
                    ResetAudioPlay();
                }
            }, true);
        }

        void OnDestroy()
        {
            if (mLogsw != null)
            {
                mLogsw.Close();
                mLogsw = null;
            }
            if (mCallBackData != null)
            {
                mCallBackData.Close();
                mCallBackData = null;
            }
            if (mReadDdata != null)
            {
                mReadDdata.Close();
                mReadDdata = null;
            }
            mCacheData.Clear();
            BRIRERELUnityBridge.Instance().UnregisterEventHandler((BRIRERELEventHandler)this);
        }
        #endregion

        #region LogFile
        private void CreateLogFile()
        {
        }
        private void AudioLog(string mLog)
        {

        }
        #endregion
        /// <summary>
        /// <para>外部调用，处理Unity的Audio播放流程，</para>
        /// </summary>
        /// <param name="data">可设置的声道数据, 左耳: data[0];右耳: data[1]</param>
        /// <param name="channels"></param>
        private
        void OnAudioFilterRead(float[] data, int channels)
        {
            // Runs on Unity's audio thread, so every access to the shared buffer and flags happens
            // under @lock.
            lock (@lock)
            {
                // The first callback opens packet intake in OnEventCallback.
                if (mStartReceivData == false)
                {
                    mStartReceivData = true;
                }
                // Until both flags are set, data is left exactly as Unity filled it.
                if (mStartPlayAudio == true && mFPVStartPlayAudio == true)
                {
                    float[] readfloat = null;
                    readLength = data.Length;
                    // readLength counts frames. For example, a stereo callback of 2048 floats
                    // reads 1024 samples, and each is later copied to both channels.
                    if (channels == 1)
                    {
                        readLength = data.Length;
                    }
                    else
                    {
                        readLength = data.Length / channels;
                    }
                    // With a backlog above 4800, the first Read's result is overwritten before
                    // use. That block is dropped and only the second is played, which shrinks
                    // latency.
                    if (outputAudioSamples.Available() > mMaxBufferSize)
                    {
                        readfloat = outputAudioSamples.Read(readLength);
                        readfloat = outputAudioSamples.Read(readLength);
                        AudioLog("OnAudioFilterRead: 1, " + DateTime.UtcNow.Ticks.ToString() + ", " + outputAudioSamples.Available().ToString());
                        CopyDataToAudioManager(readfloat, data, channels);
                        // Leaving the low-buffer branch resets its counters, so the next starve
                        // begins with a skipped callback.
                        fillCustomDataFlag = false;
                        playIndex = 0;
                        return;
                    }
                    else if (outputAudioSamples.Available() > mMinBufferSize)
                    {
                        readfloat = outputAudioSamples.Read(readLength);
                        AudioLog("OnAudioFilterRead: 2, " + DateTime.UtcNow.Ticks.ToString() + ", " + outputAudioSamples.Available().ToString());
                        CopyDataToAudioManager(readfloat, data, channels);
                        fillCustomDataFlag = false;
                        playIndex = 0;
                        return;
                    }
                    else
                    {
                        // At or below 1920 buffered, the output is throttled. The first such
                        // callback writes nothing so the buffer can refill, then up to
                        // FILL_MAX_FREQ callbacks play. Example: skip, play (playIndex 1), play
                        // (2), play (3, reset), skip again.
                        if (!fillCustomDataFlag)
                        {
                            fillCustomDataFlag = true;
                            AudioLog("OnAudioFilterRead: 3, " + DateTime.UtcNow.Ticks.ToString() + ", " + outputAudioSamples.Available().ToString());
                            return;
                        }
                        readfloat = outputAudioSamples.Read(readLength);
                        AudioLog("OnAudioFilterRead: 2, " + DateTime.UtcNow.Ticks.ToString() + ", " + outputAudioSamples.Available().ToString());
                        CopyDataToAudioManager(readfloat, data, channels);
                        playIndex++;
                        if(playIndex >= FILL_MAX_FREQ)
                        {
                            playIndex = 0;
                            fillCustomDataFlag = false;
                        }
                       
                    }
                }
            }
        }


        /// <summary>
        /// Mono output copies srcdata straight across. Otherwise each source sample fills every
        /// channel of one frame, so srcdata needs data.Length / channels samples. A null source
        /// leaves the output as it was.
        /// </summary>
        private void CopyDataToAudioManager(float[] srcdata, float[] tardata, int channels)
        {
            if (srcdata == null)
                return;
            if (channels == 1)
            {
                Array.Copy(srcdata, tardata, tardata.Length);//(target, source, spaceSize);
            }
            else
            {
                int targetIndex = 0;
                int srcindex = 0;
                while (targetIndex < tardata.Length)
                {
                    for (int i = 0; i < channels; i++)
                    {
                        tardata[targetIndex + i] = srcdata[srcindex];
                    }
                    targetIndex += channels;
                    srcindex++;
                }
            }
        }

        /// <summary>
        /// 外部调用，给Native调用
        /// <para>responce AudioController Event...</para>
        /// </summary>
        /// <param name="e">AudioDataRecv事件类型</param>
        /// <param name="ptr">IntPtr数据资源</param>
        /// <param name="length">IntPtr数据长度</param>
        /// <param name="tag"></param>
        
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, UInt64 tag)
        {

            // Checked before taking the lock; a packet that arrives while any of these is false is
            // discarded, not queued.
            if (mStartReceivData == false || mFPVStartPlayAudio == false || mSetingAudioSwitch == false)
            {
                return;
            }
           

            if (e.Type == BRIRERELUnityEventType.AudioDataRecv)
            {
                lock (@lock)
                {
                    // Blocks come from mCacheData when it has any, otherwise 960-float arrays are
                    // made; only the length - 1 samples received are written.
                    AudioData audioData = GetAudioDataStructFromCache();
                    GetNativeArrayToAudioData(audioData, ptr, length);
                    // The range copies only the length - 1 samples just written, so older samples
                    // past the packet's end in a reused array are not buffered.
                    outputAudioSamples.Write(audioData.mData[..(length - 1)]);
                    AudioLog("OnEventCallback: audioData Index = " + audioData.mIndex + ", " + length.ToString() + ", " + DateTime.UtcNow.Ticks.ToString() + ", " + outputAudioSamples.Available().ToString());
                    mCurrReceivedIndex = audioData.mIndex;
                    // A non-consecutive index only triggers an AudioLog call; the samples are
                    // buffered regardless.
                    if (mCurrReceivedIndex - mLastReceivedIndex != 1)
                    {
                        AudioLog("OnEventCallback: audioData Index = " + audioData.mIndex);
                    }
                    mLastReceivedIndex = mCurrReceivedIndex;
                    // Example: with 961-float packets (960 samples), the second packet brings
                    // Available to 1920 and starts playback.
                    if (outputAudioSamples.Available() >= mStartBufferSize)
                    {
                        mStartPlayAudio = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marshals length consecutive T values from native memory, stepping the pointer by
        /// Marshal.SizeOf(T). The pointer-size branch uses ToInt64 on 64-bit builds, because
        /// ToInt32 throws for addresses beyond the int range.
        /// </summary>
        public static T[] GetNativeArray<T>(System.IntPtr array, int length)
        {
            T[] resultArray = new T[length];
            int offset = Marshal.SizeOf(typeof(T));

            if (IntPtr.Size == 4)
            {
                for (int i = 0; i < resultArray.Length; ++i)
                {
                    resultArray[i] = (T)Marshal.PtrToStructure(array, typeof(T));
                    array = new IntPtr(array.ToInt32() + offset);
                }
            }
            else
            {
                for (long i = 0; i < resultArray.Length; ++i)
                {
                    resultArray[i] = (T)Marshal.PtrToStructure(array, typeof(T));
                    array = new IntPtr(array.ToInt64() + offset);
                }
            }
            return resultArray;
        }

        /// <summary>
        /// Packet layout read here: one float holding the index, truncated to int, then length - 1
        /// float samples copied into data.mData, which must have room for them.
        /// </summary>
        public void GetNativeArrayToAudioData(AudioData data, System.IntPtr array, int length)
        {
            data.mIndex = (int)(float)Marshal.PtrToStructure(array, typeof(float));
            int offset = Marshal.SizeOf(typeof(float));
            if (IntPtr.Size == 4)
            {
                array = new IntPtr(array.ToInt32() + offset);
            }
            else
            {
                array = new IntPtr(array.ToInt64() + offset);
            }
            Marshal.Copy(array, data.mData, 0, length - 1);
        }

        /// <summary>
        /// Scales 16-bit PCM to floats by dividing by 32768, so -32768 becomes -1.0 and 16384
        /// becomes 0.5. The result array is reused when its length already matches, and the
        /// returned count is that length.
        /// </summary>
        private static int ShortArrayToFloatArray(short[] shortArray, uint shortArray_length, ref float[] resultFloatArray)
        {
            if (resultFloatArray == null || resultFloatArray.Length != shortArray_length)
                resultFloatArray = new float[(int)shortArray_length];

            for (int i = 0; i < shortArray_length; ++i)
            {
              float temp =(float)(shortArray[i] / 32768.0f);
              resultFloatArray[i] = temp;
            }
            return resultFloatArray.Length;
        }

        /// <summary>
        /// Multiplies each float by 32768 and stores it as two little-endian bytes, so the output
        /// is twice as long. For example, 0.5 gives 16384, stored as bytes 0x00, 0x40.
        /// </summary>
        public static int FloatArrayToByteArray(float[] floatArray, uint floatArray_length, ref byte[] resultByteArray)
        {
            if (resultByteArray == null || resultByteArray.Length != (floatArray_length * 2))
                resultByteArray = new byte[(int)floatArray_length * 2];
            for (int i = 0; i < floatArray_length; i++)
            {
                byte[] temp = FloatToByteArray(floatArray[i] * 32768);
                resultByteArray[i * 2] = temp[0];
                resultByteArray[i * 2 + 1] = temp[1];
            }
            return resultByteArray.Length;
        }
        static private byte[] FloatToByteArray(float _float)
        {
            byte[] result = new byte[2];  //存放结果

            // Going through int keeps the two's-complement bits of negative samples.
            ushort value = (ushort)(int)_float;
            // Example: -0.5 scales to -16384, which as ushort is 0xC000, giving low byte 0x00 and
            // then high byte 0xC0.
            byte hight = (byte)(value >> 8);
            byte low = (byte)(value & 0xff);
            result[0] = low;
            result[1] = hight;

            return result;
        }

        /// <summary>
        /// Splits the bytes into groups of bytes_per_value, rebuilds each little-endian value
        /// through BytesToFloat and divides it by 32767. For example, 0x00, 0x40 gives 16384 /
        /// 32767 ≈ 0.50002. byteArray_length should be a multiple of bytes_per_value.
        /// </summary>
        private static int ByteArrayToFloatArray(byte[] byteArray, uint byteArray_length, byte bytes_per_value, ref float[] resultFloatArray)
        {
            if (resultFloatArray == null || resultFloatArray.Length != (byteArray_length / bytes_per_value))
                resultFloatArray = new float[(int)(byteArray_length / bytes_per_value)];

            int index = 0;
            for (int i = 0; i < byteArray_length; i += bytes_per_value)
            {
                byte[] temp_byteArray = new byte[(int)bytes_per_value];
                for (int j = 0; j < bytes_per_value; j++)
                {
                    temp_byteArray[j] = byteArray[i + j];
                }
                float value = BytesToFloat(temp_byteArray);
                value = (short)value / 32767.0f;
                resultFloatArray[index++] = value;
            }
            return resultFloatArray.Length;
        }

        /// <summary>
        /// ORs the bytes in little-endian order and keeps the low 16 bits as a signed short, so
        /// {0xFF, 0xFF} becomes 65535 and then -1. A third or fourth byte lands above bit 15 and is
        /// dropped by that cast.
        /// </summary>
        private static float BytesToFloat(byte[] arr)
        {
            float frequency = 0f;

            int result = 0;
            for (int i = 0; i < arr.Length; ++i)
            {
                result |= arr[i] << (8 * i);
            }

            frequency = (short)result;

            return frequency;
        }

        /// <summary>
        /// Expands G.711 A-law bytes to linear samples. Each byte's 0x55 inversion is undone, and
        /// its 7 magnitude bits split into a 3-bit segment and a 4-bit step. Segments above 0 get
        /// the implicit leading bit, then half a step is added and the value is shifted by the
        /// segment. Example: 0xFF becomes 0xAA, magnitude 42, segment 2, step 10, giving 26, then
        /// 424, then 848. lseg must not exceed logbuf.Length.
        /// </summary>
        short[] AlawExpand(long lseg, byte[] logbuf)
        {
            
            short t1, t2;
            short[] linbuf = new short[lseg];
            for (long i = 0; i < lseg; i++)
            {

                var test1 = (short)(logbuf[i] ^ 0x55); //对应协议中的通用i_char = j_char ^ xor_byte;    a律自动为0x55
                t1 = (short)(test1 & 0x7F);  //0111 1111

                t2 = (short)(t1 >> 4);     //段 :  t2
                t1 = (short)(t1 & 0x0f);  //名: t1

                //account for quantization step
                if (t2 > 0)
                    t1 += 16;   //0001 0000      得到量化级
                t1 = (short)((t1 << 4) + 8); //加半个步长
                if (t2 > 1)  //还原斜率
                    t1 <<= (t2 - 1);

                // The sign comes from the raw byte's top bit, which the 0x55 mask leaves
                // unchanged; for example, 0xD5 decodes to +8 and 0x55 to -8.
                linbuf[i] = (short)(((short)logbuf[i] > 127) ? t1 : -t1); //1000 0000
            }
            return linbuf;
        }

        

        /// <summary>
        /// Truncates the float to a short and stores it as two little-endian bytes; for example,
        /// -1.0f gives 0xFFFF, stored as 0xFF, 0xFF.
        /// </summary>
        static private byte[] ShortToByteArray(float _float)
        {
            byte[] result = new byte[2];  //存放结果

            short value = (short)_float;
            byte hight = (byte)(value >> 8);
            byte low = (byte)(value & 0xff);
            result[0] = low;
            result[1] = hight;

            return result;
        }

        /// <summary>
        /// 外部调用，开始播放声音
        /// </summary>
        public void StartPlayAudio()
        {
            // Empties the buffer and requires a fresh refill to mStartBufferSize, so samples
            // buffered before the start are never played.
            outputAudioSamples.Clear();
            this.mFPVStartPlayAudio = true;
            this.mStartPlayAudio = false;
        }
        /// <summary>
        /// 外部调用，开始关闭声音
        /// </summary>
        public void StopPlayAudio()
        {
            // Only playback is gated here; buffered samples stay until the next StartPlayAudio or
            // ResetAudioPlay clears them.
            this.mFPVStartPlayAudio = false;
        }

        private void ResetAudioPlay()
        {
            lock (@lock)
            {
                this.outputAudioSamples.Clear();
                this.mStartPlayAudio = false;
            }
        }

        /// <summary>
        /// 生成cache audio data,分配float大小960
        /// </summary>
        /// <returns></returns>
        private AudioData GetAudioDataStructFromCache()
        {
            AudioData audioData = null;
            // Takes the oldest pooled block first. A reused block keeps its old samples, and
            // OnEventCallback overwrites them only up to the new packet's length.
            if(mCacheData.Count > 0)
            {
                audioData = mCacheData[0];
                mCacheData.RemoveAt(0);
            }
            else
            {
                audioData = new AudioData();
                audioData.mData = new float[960];
            }
            return audioData;
        }
        #region 填充自定义声音数据，Start Audio时，暂停Unity提供的播放逻辑，直到自定义声音数据大于mStartBufferSize，再开始播放Unity Audio 模块
        /// <summary>
        /// Number of callbacks played from a low buffer between two skipped callbacks.
        /// </summary>
        private const int FILL_MAX_FREQ = 3;
        private int playIndex = 0;
        bool fillCustomDataFlag;
        #endregion
        /// <summary>
        /// Frames per channel for the current OnAudioFilterRead call, shared by all its branches.
        /// </summary>
        int readLength;
        private const int FrameLength = 960;//一帧大小
    }
}
