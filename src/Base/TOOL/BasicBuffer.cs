/*
 * Stores items in a fixed array used as a ring: mHead is the slot of the oldest item and mCount is
 * how many follow it, both guarded by one lock.
 */
using System;

namespace Base.TOOL
{
    /// <summary>
    /// A ring buffer of fixed capacity. Writing past the capacity drops the oldest items; Read(n)
    /// always returns n items, padding with default(T) when fewer are waiting.
    /// </summary>
    public class BasicBuffer<T>
    {
        private readonly T[] mBuffer;
        private int mHead;
        private int mCount;
        private readonly object mLock = new object();

        public BasicBuffer(int capacity)
        {
            mBuffer = new T[Math.Max(capacity, 1)];
        }

        public int Available()
        {
            lock (mLock)
            {
                return mCount;
            }
        }

        public void Clear()
        {
            lock (mLock)
            {
                mHead = 0;
                mCount = 0;
            }
        }

        public void Write(T[] data)
        {
            if (data == null)
            {
                return;
            }
            lock (mLock)
            {
                int capacity = mBuffer.Length;
                // Items that would be overwritten within this same call are skipped: with capacity
                // 4, ten new items start at index 6, so only the last 4 are kept.
                int start = Math.Max(0, data.Length - capacity);
                for (int i = start; i < data.Length; i++)
                {
                    if (mCount == capacity)
                    {
                        // When the buffer is full, the oldest item is dropped by moving the head
                        // on before the new item goes into the freed slot.
                        mHead = (mHead + 1) % capacity;
                        mCount--;
                    }
                    mBuffer[(mHead + mCount) % capacity] = data[i];
                    mCount++;
                }
            }
        }

        public T[] Read(int length)
        {
            T[] result = new T[Math.Max(length, 0)];
            lock (mLock)
            {
                // Slots past the waiting items stay default: Read(5) with 3 waiting gives those 3
                // and two defaults; a negative length gives an empty array.
                int count = Math.Min(result.Length, mCount);
                for (int i = 0; i < count; i++)
                {
                    result[i] = mBuffer[mHead];
                    mHead = (mHead + 1) % mBuffer.Length;
                }
                mCount -= count;
            }
            return result;
        }
    }
}
