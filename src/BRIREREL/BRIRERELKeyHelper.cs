/*
 * Maps the BRIRERELKeys enum to protocol metadata read from KeyPropertyAttribute on each enum
 * member. On first use, LoadKeyAttributes reflects over the enum once and fills two shared tables:
 * an array indexed by the key's integer value and a dictionary from protocol value back to key.
 * Every public lookup except GetCachedKeyProperty loads the tables first. Keys without the
 * attribute have a null array slot. Lookups for such keys return null, 0, false or
 * BRIRERELKeyNone, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BRIREREL
{
    /// <summary>
    /// Placed on BRIRERELKeys members to give each key its protocol value, data type and access
    /// type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class KeyPropertyAttribute : Attribute
    {
        private Type mDataType;
        private uint mValue;
        private KeyAccessType mAccessType;

        public Type DataType
        {
            get { return mDataType; }
            private set { mDataType = value; }
        }

        public uint Value
        {
            get { return mValue; }
            private set { mValue = value; }
        }

        public KeyAccessType AccessType
        {
            get { return mAccessType; }
            private set { mAccessType = value; }
        }

        public KeyPropertyAttribute(uint value, Type type, KeyAccessType accessType)
        {
            mValue = value;
            mDataType = type;
            mAccessType = accessType;
        }
    }

    public static class BRIRERELKeyHelper
    {
        /// <summary>
        /// Indexes by the key's integer value. It returns null for a key without the attribute, and
        /// throws IndexOutOfRangeException for a value outside 0 to BRIRERELKeysCount - 1.
        /// </summary>
        public static KeyPropertyAttribute GetKeyProperty(BRIRERELKeys key)
        {
            LoadKeyAttributes();
            return mAttributes[(int)key];
        }

        /// <summary>
        /// This method never calls LoadKeyAttributes. Until another method has loaded the tables,
        /// it returns BRIRERELKeyNone and leaves attribute unchanged.
        /// </summary>
        public static BRIRERELKeys GetCachedKeyProperty(uint keyValue, ref KeyPropertyAttribute attribute)
        {
            BRIRERELKeys key = BRIRERELKeys.BRIRERELKeyNone;
            if (mKeyMap.TryGetValue(keyValue, out key))
            {
                attribute = mAttributes[(int)key];
            }

            return key;
        }

        public static BRIRERELKeys GetKeyByKeyValue(uint keyValue)
        {
            LoadKeyAttributes();
            BRIRERELKeys key = BRIRERELKeys.BRIRERELKeyNone;
            if (mKeyMap.TryGetValue(keyValue, out key))
            {
                return key;
            }

            // Returned explicitly because a failed TryGetValue resets key to
            // default(BRIRERELKeys), not to the value it was initialized with.
            return BRIRERELKeys.BRIRERELKeyNone;
        }

        public static uint GetKeyValueByKey(BRIRERELKeys key)
        {
            LoadKeyAttributes();
            KeyPropertyAttribute attr = mAttributes[(int)key];
            if(attr != null)
            {
                return attr.Value;
            }

            // Zero is returned when the key carries no KeyPropertyAttribute.
            return 0;
        }

        public static bool HasAccessType(BRIRERELKeys key, KeyAccessType type)
        {
            LoadKeyAttributes();
            KeyPropertyAttribute attr = mAttributes[(int)key];
            // This is a bitwise test that is true when the key's access type shares at least one
            // flag with type. Passing a combination of flags therefore asks for any of them, not
            // all of them.
            return attr != null && (attr.AccessType & type) != 0;
        }

        /// <summary>
        /// Both tables and the flag are filled only by LoadKeyAttributes and are not changed
        /// afterwards.
        /// </summary>
        private static Dictionary<uint, BRIRERELKeys> mKeyMap = new Dictionary<uint, BRIRERELKeys>();
        private static KeyPropertyAttribute[] mAttributes = new KeyPropertyAttribute[(int)BRIRERELKeys.BRIRERELKeysCount];
        private static bool mKeyLoaded = false;

        private static void LoadKeyAttributes()
        {
            if (mKeyLoaded)
            {
                return;
            }

            // Every value from BRIRERELKeyNone up to BRIRERELKeysCount is visited by name, and
            // mAttributes is sized by BRIRERELKeysCount.
            for (BRIRERELKeys key = BRIRERELKeys.BRIRERELKeyNone; key < BRIRERELKeys.BRIRERELKeysCount; ++key)
            {
                BRIRERELKeys realKey = key;
                // The enum field is looked up by name, because attributes sit on the field's
                // MemberInfo and not on the enum value.
                MemberInfo[] memInfo = typeof(BRIRERELKeys).GetMember(realKey.ToString());
                if (memInfo == null || memInfo.Length == 0)
                    continue;

                MemberInfo minfo = memInfo[0];
                if (minfo == null)
                    continue;

                object[] attributes = minfo.GetCustomAttributes(typeof(KeyPropertyAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    KeyPropertyAttribute attr = attributes[0] as KeyPropertyAttribute;
                    // Dictionary.Add throws if two keys declare the same protocol value. Because
                    // mKeyLoaded is set only after the loop, such a throw leaves the flag false
                    // and keeps the entries already added.
                    mKeyMap.Add(attr.Value, realKey);
                    mAttributes[(int)realKey] = attr;
                }
            }
            // Set last, so the tables count as loaded only after every key has been visited.
            mKeyLoaded = true;
        }

    }
}
