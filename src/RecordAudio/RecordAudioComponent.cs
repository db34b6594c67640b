using System;
using System.IO;
using Concentus.Enums;
using Concentus.Structs;
using UnityEngine;

namespace RecordAudio
{
    /// <summary>
    /// Records the microphone and writes the clip as Opus packets, one per frame of mFrameSize
    /// samples, each after its length (2 bytes, low byte first): the file the robot plays and
    /// RecordAudioPanel reads back.
    /// </summary>
    public class RecordAudioComponent : MonoBehaviour
    {
        private int mSamplingRate = 48000;
        private int mBitRate = 12000;
        private int mFrameSize = 960;
        private int mMaxRecordTime = 60;

        private OpusEncoder mOpusEncoder;
        private AudioClip mRecordClip;
        private float mStartTime;

        public void Init(int samplingRate, int bitRate, int frameSize, int maxRecordTime)
        {
            mSamplingRate = samplingRate;
            mBitRate = bitRate;
            mFrameSize = frameSize;
            mMaxRecordTime = maxRecordTime;
            mOpusEncoder = new OpusEncoder(mSamplingRate, 1, OpusApplication.OPUS_APPLICATION_VOIP);
            mOpusEncoder.Bitrate = mBitRate;
        }

        public bool IsRecording
        {
            get { return mRecordClip != null; }
        }

        /// <summary>
        /// Seconds recorded so far, at most the longest a clip may be.
        /// </summary>
        public float RecordTime
        {
            get { return IsRecording ? Mathf.Min(Time.time - mStartTime, mMaxRecordTime) : 0f; }
        }

        public int MaxRecordTime
        {
            get { return mMaxRecordTime; }
        }

        public void StartRecord()
        {
            mRecordClip = Microphone.Start(null, false, mMaxRecordTime, mSamplingRate);
            mStartTime = Time.time;
        }

        /// <summary>
        /// Ends the recording without keeping it.
        /// </summary>
        public void CancelRecord()
        {
            Microphone.End(null);
            mRecordClip = null;
        }

        /// <summary>
        /// Ends the recording and writes it to the file; the last frame is filled with silence.
        /// </summary>
        public void StopRecord(string filePath)
        {
            // A clip that does not loop stops recording when it is full.
            int samples = Microphone.IsRecording(null) ? Microphone.GetPosition(null) : mRecordClip.samples;
            Microphone.End(null);
            float[] recorded = new float[samples];
            mRecordClip.GetData(recorded, 0);
            mRecordClip = null;

            short[] frame = new short[mFrameSize];
            byte[] packet = new byte[4000];
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                for (int start = 0; start < samples; start += mFrameSize)
                {
                    for (int i = 0; i < mFrameSize; i++)
                    {
                        float sample = start + i < samples ? recorded[start + i] : 0f;
                        frame[i] = (short)Mathf.Clamp(sample * 32767f, -32768f, 32767f);
                    }
                    int length = mOpusEncoder.Encode(frame, 0, mFrameSize, packet, 0, packet.Length);
                    stream.WriteByte((byte)(length & 0xFF));
                    stream.WriteByte((byte)(length >> 8));
                    stream.Write(packet, 0, length);
                }
            }
        }

        /// <summary>
        /// A 16-bit value, low byte first.
        /// </summary>
        public static short BytesToShort(byte[] bytes)
        {
            return (short)(bytes[0] | (bytes[1] << 8));
        }

        /// <summary>
        /// 16-bit PCM to -1..1 (16384 becomes 0.5); the result array is made anew when its length
        /// differs.
        /// </summary>
        public static int ShortArrayToFloatArray(short[] shortArray, uint shortArray_length, ref float[] resultFloatArray)
        {
            if (resultFloatArray == null || resultFloatArray.Length != shortArray_length)
            {
                resultFloatArray = new float[(int)shortArray_length];
            }
            for (int i = 0; i < shortArray_length; ++i)
            {
                resultFloatArray[i] = shortArray[i] / 32768.0f;
            }
            return resultFloatArray.Length;
        }
    }
}
