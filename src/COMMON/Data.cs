using System;
using System.Collections.Generic;
using System.Globalization;
using Base.TOOL;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// A node of the runtime data tree (see DataPool): a key, a value, child nodes and listeners
    /// that get the new value whenever Value is set.
    /// </summary>
    public class Data : IData<Data>, IDataNode
    {
        private readonly List<Data> mChildren = new List<Data>();
        private readonly List<DataCallback> mListeners = new List<DataCallback>();
        private object mValue;
        private Data mParent;

        public Data()
        {
        }

        public Data(string key, object value)
        {
            Key = key;
            mValue = value;
        }

        public string Key { get; set; }

        public string Path
        {
            get { return mParent == null ? Key : mParent.Path + "/" + Key; }
        }

        public Data Parent
        {
            get { return mParent; }
        }

        public object Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                foreach (DataCallback callback in mListeners.ToArray())
                {
                    if (!mListeners.Contains(callback))
                    {
                        continue;
                    }
                    try
                    {
                        callback(value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        public List<Data> Children
        {
            get { return mChildren; }
        }

        public string GetKey()
        {
            return Key;
        }

        public T GetValue<T>()
        {
            if (mValue == null)
            {
                return default(T);
            }
            if (mValue is T)
            {
                return (T)mValue;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(mValue is string ? Enum.Parse(type, (string)mValue, true) : Enum.ToObject(type, mValue));
            }
            return (T)Convert.ChangeType(mValue, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Follows keys from the index-th one down the tree; null when a key is missing.
        /// </summary>
        public Data FindChild(int index, params string[] keys)
        {
            if (keys == null || index >= keys.Length)
            {
                return this;
            }
            Data child = mChildren.Find(c => c.Key == keys[index]);
            return child == null ? null : child.FindChild(index + 1, keys);
        }

        public Data FindChild(params string[] keys)
        {
            return FindChild(0, keys);
        }

        /// <summary>
        /// Adds a child; one already under the key is replaced by the new one.
        /// </summary>
        public Data CreatChildData(string key, object value)
        {
            DeleteChildData(key);
            Data child = new Data(key, value);
            child.mParent = this;
            mChildren.Add(child);
            return child;
        }

        public void DeleteChildData(string key)
        {
            Data child = mChildren.Find(c => c.Key == key);
            if (child != null)
            {
                RemoveChild(child);
            }
        }

        public void RemoveChild(Data child)
        {
            if (child != null && mChildren.Remove(child))
            {
                child.mParent = null;
                child.Release();
            }
        }

        public void ClearChildren()
        {
            foreach (Data child in mChildren.ToArray())
            {
                RemoveChild(child);
            }
        }

        public void StartListener(DataCallback callback)
        {
            if (callback != null && !mListeners.Contains(callback))
            {
                mListeners.Add(callback);
            }
        }

        public void StopListener(DataCallback callback)
        {
            mListeners.Remove(callback);
        }

        public void StopAllListener()
        {
            mListeners.Clear();
        }

        private void Release()
        {
            StopAllListener();
            ClearChildren();
        }
    }
}
