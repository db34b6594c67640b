/*
 * Keeps saved skill scripts in an in-memory tree that is loaded lazily from an encrypted LAB.xml
 * in the persistent data path. Each root child is keyed by a generated id and holds title,
 * updateTime, scriptId, content, type, id, python and upload entries. GetAllSkillsNode,
 * GetCustomSkillNode and SaveSkillsData load the tree on first use. UploadSkillType,
 * DeleteSkillsData, GetValue and SetValue need it to be loaded already. Changes stay in memory
 * until SaveLABToXML writes the tree.
 */
using UnityEngine;
using System.Collections.Generic;
using Base.TOOL;
using System.IO;
using System;

namespace COMMON
{
    public class SkillsData : BaseData<SkillsData>
    {
    }

    public static class SkillsManager
    {
        /// <summary>
        /// 配置跟节点数据
        /// </summary>
        private static SkillsData mRootData = null;
        /// <summary>
        /// 配置文件存储路径
        /// </summary>
        private static string mFilePath = Common.GetPersistentDataPath + "/LAB.xml";

        /// <summary>
        /// 加载技能数据
        /// </summary>
        private static void LoadSkillsFormXML()
        {
            if (mRootData != null)
            {
                SaveLABToXML();
            }
            SkillsData data = new SkillsData();
            data.Key = "SkillsData";
            data.Value = UnityEngine.Application.version;
            // Without a file the tree starts empty, with the application version as the root
            // value. Decryption errors are not caught here and propagate to the caller.
            if (File.Exists(mFilePath))
            {
                Base.TOOL.XmlTool.DecryptLoadData(ref data, mFilePath);
            }
            mRootData = data;
        }

        /// <summary>
        /// 保存技能数据
        /// </summary>
        public static void SaveLABToXML()
        {
            Base.TOOL.XmlTool.EncryptSaveData(mRootData, mFilePath);
        }

        /// <summary>
        /// 读取指定配置项
        /// </summary>
        /// <param name="key">查找的配置项</param>
        public static T GetValue<T>(params string[] key)
        {
            return mRootData.FindChild(key).GetValue<T>();
        }

        /// <summary>
        /// 修改指定项的值
        /// </summary>
        /// <param name="key"></param>
        public static void SetValue(System.Object value, params string[] key)
        {
            mRootData.FindChild(key).Value = value;
        }

        /// <summary>
        /// Returns each child's "id" value in child order; every child must have an "id" node.
        /// </summary>
        public static List<string> GetAllSkillsNode()
        {
            if (mRootData == null)
            {
                LoadSkillsFormXML();
            }
            List<string> result = new List<string>();
            for (int i = 0; i < mRootData.Children.Count; i++)
            {
                string id = mRootData.Children[i].FindChild("id").GetValue<string>();
                result.Add(id);
            }
            return result;
        }

        public static string GetCustomSkillNode()
        {
            if (mRootData == null)
            {
                LoadSkillsFormXML();
            }
            string result = null;
            for (int i = 0; i < mRootData.Children.Count; i++)
            {
                SkillsData child = mRootData.Children[i];

                // Every child is checked, and the last one whose type is 1 wins. The result is
                // null when no child has type 1.
                if (child.FindChild("type").GetValue<int>() == 1)
                {
                    result = child.FindChild("id").GetValue<string>();
                }
            }
            return result;
        }

        /// <summary>
        /// Does not load lazily, so the tree must already exist. An unknown id returns without
        /// changes.
        /// </summary>
        public static void UploadSkillType(string id,SkillType type)
        {
            SkillsData data = mRootData.FindChild(id);
            if (data == null)
            {
                return;
            }
            // Any child already holding this type is reset to 0 before the chosen one is set, so
            // for a nonzero type at most one skill holds it afterwards.
            foreach (var item in mRootData.Children)
            {
                if (item.FindChild("type").GetValue<int>() == (int)type)
                {
                    item.FindChild("type").Value = 0;
                }
            }
            data.FindChild("type").Value = (int)type;
        }

        public static string SaveSkillsData(string content)
        {
            if (content == null)
            {
                return null;
            }
            if (mRootData == null)
            {
                LoadSkillsFormXML();
            }
            DateTime nowTime = DateTime.Now;
            // The date parts are not zero-padded, so different days can give the same text; for
            // example, month 1 with day 12 and month 11 with day 2 both end in "112".
            string titleStr = nowTime.Year.ToString() + nowTime.Month.ToString() + nowTime.Day.ToString();
            // The id comes from the current time in whole Unix seconds, so two saves within the
            // same second produce the same id.
            string id = "id" + ConvertDateTimeInt(nowTime);
            SkillsData newChild = mRootData.CreatChildData(id, "");
            newChild.CreatChildData("title", titleStr);
            newChild.CreatChildData("updateTime", titleStr);
            newChild.CreatChildData("scriptId", ConvertDateTimeInt(nowTime));
            newChild.CreatChildData("content", content);
            newChild.CreatChildData("type", 0);
            newChild.CreatChildData("id", id);
            newChild.CreatChildData("python", "");
            // The new entry exists only in memory until SaveLABToXML is called.
            newChild.CreatChildData("upload", false);
            return id;
        }

        public static void DeleteSkillsData(string id)
        {
            mRootData.DeleteChildData(id);
        }

        private static int ConvertDateTimeInt(System.DateTime time)
        {
            // The local time is turned into UTC with its own offset, so the result is Unix seconds.
            System.DateTime startTime = new System.DateTime(1970, 1, 1);
            // The int cast drops fractional seconds; for example, 90.7 seconds after the epoch
            // gives 90.
            return (int)(time.ToUniversalTime() - startTime).TotalSeconds;
        }
    }

}
