using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// A node of a saved tree (settings, configurations, statistics, skills): a key, a value, child
    /// nodes and listeners that get the new value whenever Value is set. T is the node class itself,
    /// so Children, FindChild and CreatChildData give that class. XmlTool saves and loads the trees.
    /// </summary>
    public class BaseData<T> : IData<T>, IDataNode where T : BaseData<T>, new()
    {
        private readonly List<T> mChildren = new List<T>();
        private readonly List<DataCallback> mListeners = new List<DataCallback>();
        private object mValue;
        private T mParent;

        public string Key { get; set; }

        public string Path
        {
            get { return mParent == null ? Key : mParent.Path + "/" + Key; }
        }

        public T Parent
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

        public List<T> Children
        {
            get { return mChildren; }
        }

        public string GetKey()
        {
            return Key;
        }

        public TValue GetValue<TValue>()
        {
            if (mValue == null)
            {
                return default(TValue);
            }
            if (mValue is TValue)
            {
                return (TValue)mValue;
            }
            Type type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            if (type.IsEnum)
            {
                return (TValue)(mValue is string ? Enum.Parse(type, (string)mValue, true) : Enum.ToObject(type, mValue));
            }
            return (TValue)Convert.ChangeType(mValue, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Follows keys from the index-th one down the tree; null when a key is missing.
        /// </summary>
        public T FindChild(int index, params string[] keys)
        {
            if (keys == null || index >= keys.Length)
            {
                return (T)this;
            }
            T child = mChildren.Find(c => c.Key == keys[index]);
            return child == null ? null : child.FindChild(index + 1, keys);
        }

        public T FindChild(params string[] keys)
        {
            return FindChild(0, keys);
        }

        /// <summary>
        /// Adds a child at the end; one already under the key is replaced by the new one.
        /// </summary>
        public T CreatChildData(string key, object value)
        {
            DeleteChildData(key);
            T child = new T();
            child.Key = key;
            child.mValue = value;
            child.mParent = (T)this;
            mChildren.Add(child);
            return child;
        }

        public void DeleteChildData(string key)
        {
            T child = mChildren.Find(c => c.Key == key);
            if (child != null)
            {
                mChildren.Remove(child);
                child.mParent = null;
                child.Release();
            }
        }

        public void ClearChildren()
        {
            foreach (T child in mChildren.ToArray())
            {
                DeleteChildData(child.Key);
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
