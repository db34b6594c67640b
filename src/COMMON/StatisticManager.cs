/*
 * Keeps one integer counter for each StatisticType value, named after the enum member. The
 * counters are stored as a key/value tree and saved to an encrypted Statistic.xml in the streaming
 * assets path. The first public call loads the tree: defaults of 0 are built for every enum
 * member, then any values from the file are copied over them. Set and Count change a counter and
 * write the whole file straight away, and GetStatisticValue reads one. The _IsLoaded flag records
 * whether the file was read successfully; while it is false, each public call tries to load again.
 */
using UnityEngine;
using Base.TOOL;
using System.IO;
using System.Collections.Generic;

namespace COMMON
{
    /// <summary>
    /// 统计数据管理类
    /// </summary>
    public static class StatisticManager
    {
        private class StatisticData : BaseData<StatisticData>
        {
        }

        /// <summary>
        /// 配置跟节点数据
        /// </summary>
        private static StatisticData mRootData = null;
        /// <summary>
        /// 配置文件存储路径
        /// </summary>
        private static string mFilePath = Common.GetStreamingAssetsPath + "/Statistic.xml";

        /// <summary>
        /// Statistic表名的字典
        /// </summary>
        private static Dictionary<StatisticType, string> StaticsticTypeDict = new Dictionary<StatisticType, string>();

        /// <summary>
        /// 是否加载过
        /// </summary>
        private static bool _IsLoaded = false;

        /// <summary>
        /// 初始化StaticsticTypeDict，增加新类型统计的话在这里新加key和值就行，值就是StatisticType
        /// </summary>
        private static void InitStaticsticTypeDict()
        {
            // One entry per enum member, keyed by the enum value and named by its ToString. If two
            // members share an underlying value, GetValues returns that value twice and Add throws
            // ArgumentException.
            StaticsticTypeDict = new Dictionary<StatisticType, string>();

            foreach (StatisticType value in System.Enum.GetValues(typeof(StatisticType)))
            {
                StaticsticTypeDict.Add(value, value.ToString());
            }
        }

        public static void ResetAllStatistic()
        {
            mRootData = new StatisticData();
            mRootData.Key = "StatisticData";
            mRootData.Value = Application.version;
            InitStaticsticTypeDict();
            foreach (KeyValuePair<StatisticType, string> keyValue in StaticsticTypeDict)
            {
                // Every counter starts at 0 directly under the root.
                mRootData.CreatChildData(keyValue.Value, 0);
            }
        }

        /// <summary>
        /// 加载统计数据
        /// </summary>
        public static void LoadStatisticFromXML()
        {
            if (mRootData == null)
            {
                ResetAllStatistic();
            }

            // _IsLoaded becomes true only after the file is decrypted and merged. If there is no
            // file, later calls call this method again, but because mRootData already exists it is
            // not reset and the in-memory counts survive.
            if (File.Exists(mFilePath))
            {

                StatisticData data = new StatisticData();
                data.Key = "StatisticData";
                data.Value = Application.version;
                //这里可能解析错误
                try
                {
                    Base.TOOL.XmlTool.DecryptLoadData(ref data, mFilePath);
                    CopyStatisticData(mRootData, data);

                    _IsLoaded = true;
                }
                catch
                {
                    // A file that fails to decrypt or merge is deleted, and the counters keep
                    // their current in-memory values; the next Set or Count writes a new file.
                    File.Delete(mFilePath);
                    Debug.LogError("Statistic.xml文件未加密，已将该文件删除");
                }
            }
            Debug.Log("Load statistic data with path [" + mFilePath + "]");
        }

        /// <summary>
        /// Copies values by key from the file's tree onto the tree of current enum members,
        /// recursing into matching children. File entries for members that no longer exist are
        /// dropped.
        /// </summary>
        private static void CopyStatisticData(StatisticData target, StatisticData source)
        {
            for (int i = 0; i < target.Children.Count; i++)
            {
                StatisticData data = target.Children[i];
                StatisticData sData = source.FindChild(data.Key);
                if (sData != null)
                {
                    data.Value = sData.Value;
                    CopyStatisticData(data, sData);
                }
            }
        }

        /// <summary>
        /// 保存统计数据
        /// </summary>
        public static void SaveStatisticToXML()
        {
            Base.TOOL.XmlTool.EncryptSaveData(mRootData, mFilePath);
            Debug.Log("Save statistic data to path [" + mFilePath + "]");
        }

        /// <summary>
        /// 读取指定配置项
        /// </summary>
        /// <param name="key">查找的配置项</param>
        private static T GetValue<T>(params string[] key)
        {
            return mRootData.FindChild(key).GetValue<T>();
        }

        /// <summary>
        /// 修改指定项的值
        /// </summary>
        /// <param name="key"></param>
        private static void SetValue(System.Object value, params string[] key)
        {
            mRootData.FindChild(key).Value = value;
        }

        /// <summary>
        /// 设置某个统计的值
        /// </summary>
        /// <param name="type">统计类型</param>
        /// <param name="value">统计的次数</param>
        public static void Set(StatisticType type, int value)
        {
            if (!_IsLoaded)
            {
                StatisticManager.LoadStatisticFromXML();
            }

            // After loading, the dictionary holds every declared member, so this branch is reached
            // only for values outside the enum, such as an int cast to StatisticType.
            if (StaticsticTypeDict.ContainsKey(type))
            {
                string tableName = StaticsticTypeDict[type];
                SetValue(value, tableName);
                // Each Set or Count writes the whole file at once, so no separate save call is
                // needed.
                SaveStatisticToXML();
            }
            else
            {
                Debug.LogError("StatisticManager----->Set:StaticsticTypeDict不包含这个key:" + type);
            }
        }

        /// <summary>
        /// 增加一次某个统计的值
        /// </summary>
        /// <param name="type">统计类型</param>
        public static void Count(StatisticType type)
        {
            if (!_IsLoaded)
            {
                StatisticManager.LoadStatisticFromXML();
            }

            if (StaticsticTypeDict.ContainsKey(type))
            {
                string tableName = StaticsticTypeDict[type];
                // Reads the current int and stores it plus one; for example, 4 becomes 5. At
                // int.MaxValue, the default unchecked arithmetic wraps to int.MinValue.
                SetValue(GetValue<int>(tableName) + 1, tableName);
                SaveStatisticToXML();
            }
            else
            {
                Debug.LogError("StatisticManager----->Count:StaticsticTypeDict不包含这个key:" + type);
            }
        }

        /// <summary>
        /// 获取某种统计类型的值
        /// </summary>
        /// <param name="type"></param>
        public static int GetStatisticValue(StatisticType type)
        {
            if (!_IsLoaded)
            {
                StatisticManager.LoadStatisticFromXML();
            }

            if (StaticsticTypeDict.ContainsKey(type))
            {
                string tableName = StaticsticTypeDict[type];
                return GetValue<int>(tableName);
            }
            else
            {
                Debug.LogError("StatisticManager----->GetStatisticValue:StaticsticTypeDict不包含这个key:" + type);
            }
            // An unknown type returns 0, the same value as a counter that was never incremented.
            return 0;
        }
    }

}
