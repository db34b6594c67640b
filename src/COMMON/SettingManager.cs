/*
 * Keeps the app settings as one in-memory tree of key/value nodes. The tree is grouped under
 * Control, Display, System and Battle, and is saved to an encrypted Setting.xml in the streaming
 * assets path. ResetAllSetting builds the tree with default values. LoadSettingFormXML builds
 * those defaults if needed and then copies in any matching values from the file, so newly added
 * keys keep their defaults and keys no longer defined are dropped. GetValue, SetValue and
 * GetSettingData all work on the tree and need it to exist; only SaveSettingToXML writes changes
 * to disk. SetScreenAutoRotation applies the rotation choice to the Unity Screen.
 */
using UnityEngine;
using Base.TOOL;
using System.IO;
using COMMON;

namespace COMMON
{
    /// <summary>
    /// APP设置管理数据类
    /// </summary>
    public static class SettingManager
    {
        /// <summary>
        /// A private node type; deriving from BaseData with itself as the type argument gives
        /// children and lookups typed as SettingData.
        /// </summary>
        private class SettingData : BaseData<SettingData>
        {
        }

        /// <summary>
        /// 配置跟节点数据
        /// </summary>
        private static SettingData mRootData = null;
        /// <summary>
        /// 配置文件存储路径
        /// </summary>
        private static string mFilePath = Common.GetStreamingAssetsPath + "/Setting.xml";

        /// <summary>
        /// Replaces the whole tree with defaults and discards any in-memory changes. The root Value
        /// is set to the running application version.
        /// </summary>
        public static void ResetAllSetting()
        {
            mRootData = new SettingData();
            mRootData.Key = "SettingData";
            mRootData.Value = Application.version;
            //控制
            SettingData controlSetting = mRootData.CreatChildData("Control", 0);
            controlSetting.CreatChildData("Controller", 2);
            // Creates the nine sensitivity keys once for each control type 0 to 3, with the type
            // number as a suffix, for example "SensitivityMode0" through "SensitivityMode3".
            ResetAllControlVaulueByType(controlSetting, 0);
            ResetAllControlVaulueByType(controlSetting, 1);
            ResetAllControlVaulueByType(controlSetting, 2);
            ResetAllControlVaulueByType(controlSetting, 3);
            //载具
            controlSetting.CreatChildData("ChassisMoveFSpeed", (float)(1.5));
            controlSetting.CreatChildData("ChassisMoveBSpeed", (float)(1.5));
            controlSetting.CreatChildData("ChassisMoveACCSpeed", (float)50);
            //载具平移刹车速度
            controlSetting.CreatChildData("ChassisMoveBrakeACCSpeed", (float)50);
            //载具陆地速度
            controlSetting.CreatChildData("ChassisLandMoveSpeed", (float)(1.5));
            //陆地载具加速度
            controlSetting.CreatChildData("ChassisLandMoveACCSpeed", (float)50);
            //陆地载具平移刹车速度
            controlSetting.CreatChildData("ChassisLandMoveBrakeACCSpeed", (float)50);
            //云台舵机平滑
            controlSetting.CreatChildData("SafeMode", false);

            //陀螺仪
            controlSetting.CreatChildData("Gyro", false);
            //陀螺仪灵敏度
            controlSetting.CreatChildData("GyroSensitivity", 50);
            //3D触控
            controlSetting.CreatChildData("ForceTouch", false);
            //3D触控灵敏度
            controlSetting.CreatChildData("ForceTouchSensitivity", 3);
            //手柄震动
            controlSetting.CreatChildData("HandheldVibrate", false);

            //显示
            SettingData displaySetting = mRootData.CreatChildData("Display", 0);
            displaySetting.CreatChildData("APPQuatily", 0);
            displaySetting.CreatChildData("FPVEffect", true);
            //准心
            displaySetting.CreatChildData("ReticleType", 1);
            //机器人颜色
            displaySetting.CreatChildData("RobotColor", "#000000");
            //视频分辨率
            displaySetting.CreatChildData("VideoResolution", 1);
            //防闪屏
            displaySetting.CreatChildData("AntiFlashing", true);
            //视频音量
            displaySetting.CreatChildData("Audio", true);
            //辅助驾驶
            displaySetting.CreatChildData("AssistedDriving", false);
            //第一视角
            displaySetting.CreatChildData("FPVFullDisplay", false);

            displaySetting.CreatChildData("FPVGimbalScaleEnable", false);

            //显示color btn的颜色
            displaySetting.CreatChildData("ColorR", 0.15f);
            displaySetting.CreatChildData("ColorG", 0.89f);
            displaySetting.CreatChildData("ColorB", 0.5f);
            //屏幕自动旋转
            displaySetting.CreatChildData("AutoRotationEnable",true);
            //windows字段
            displaySetting.CreatChildData("WindowMode", false);
            displaySetting.CreatChildData("WindowSize", "1920 * 1080");

            //System系统设置
            SettingData systemSetting = mRootData.CreatChildData("System", 0);
            //语言
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
            {
                // Simplified Chinese and generic Chinese both map to zh. Italian, and every
                // language not listed, gets en.
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.zh.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.zhHant.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.ja.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.de.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.es.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.Korean)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.ko.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.fr.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.ru.ToString());
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.en.ToString());
            }
            else
            {
                systemSetting.CreatChildData("Language", BRIRERELLanguageType.en.ToString());
            }
            systemSetting.CreatChildData("GPS", true);

            systemSetting.CreatChildData("BRIRERELRobotInfo", false);

            //打印log
            systemSetting.CreatChildData("PrintLog", false);
            //产品改善
            systemSetting.CreatChildData("ProductImprove", false);
            //大师追踪
            systemSetting.CreatChildData("MasteryTracker", false);

            //战斗设置
            SettingData battleSetting = mRootData.CreatChildData("Battle", 0);
            battleSetting.CreatChildData("BattleSkillA", 1101);
            battleSetting.CreatChildData("BattleSkillB", 1102);
        }

        /// <summary>
        /// Each "…Custom" key and its plain counterpart start with the same number (35, 35, 50,
        /// 40). SensitivityMode starts at 0.
        /// </summary>
        private static void ResetAllControlVaulueByType(SettingData pSettingdata, int pType)
        {
            //灵敏度模式
            pSettingdata.CreatChildData("SensitivityMode" + pType, 0);
            //俯仰灵敏度
            pSettingdata.CreatChildData("MoveFBSensitivityCustom" + pType, 35);
            //yaw偏航灵敏度
            pSettingdata.CreatChildData("MoveLRSensitivityCustom" + pType, 35);
            //yaw偏航灵敏度
            pSettingdata.CreatChildData("GimbalYawSensitivityCustom" + pType, 50);
            //pitch俯仰灵敏度
            pSettingdata.CreatChildData("GimbalPitchSensitivityCustom" + pType, 40);
            //当前使用的 俯仰灵敏度
            pSettingdata.CreatChildData("MoveFBSensitivity" + pType, 35);
            //当前使用的 yaw偏航灵敏度
            pSettingdata.CreatChildData("MoveLRSensitivity" + pType, 35);
            //当前使用的 yaw偏航灵敏度
            pSettingdata.CreatChildData("GimbalYawSensitivity" + pType, 50);
            //当前使用的 pitch俯仰灵敏度
            pSettingdata.CreatChildData("GimbalPitchSensitivity" + pType, 40);
        }

        /// <summary>
        /// 加载APP设置
        /// </summary>
        public static void LoadSettingFormXML()
        {
            // Defaults are built first, so any key missing from the file keeps its default. If the
            // tree already exists it is not reset, and the file values are merged over the current
            // in-memory values.
            if (mRootData == null)
            {
                ResetAllSetting();
            }

            if (File.Exists(mFilePath))
            {
                SettingData data = new SettingData();
                data.Key = "SettingData";
                data.Value = "SettingData";
                try
                {
                    // The file is decrypted into a separate tree and then merged. If decryption or
                    // the merge throws, the file is deleted and the defaults stay in place; the
                    // next SaveSettingToXML writes a fresh file.
                    Base.TOOL.XmlTool.DecryptLoadData(ref data, mFilePath);
                    CopySettingData(mRootData, data);
                }
                catch
                {
                    File.Delete(mFilePath);
                    Debug.LogError("Setting.xml文件未加密，已将该文件删除");
                }
            }
            Debug.Log("Load setting data with path [" + mFilePath + "]");
        }

        /// <summary>
        /// Walks the target tree, which defines the valid keys, and for each child looks up a node
        /// with the same key at the same level in the source. When one is found, its Value is
        /// copied and the walk recurses into it. Source-only keys are ignored, and the root Value
        /// is never copied, so the root keeps the current application version.
        /// </summary>
        private static void CopySettingData(SettingData target, SettingData source)
        {
            for (int i = 0; i < target.Children.Count; i++)
            {
                SettingData data = target.Children[i];
                SettingData sData = source.FindChild(data.Key);
                if (sData != null)
                {
                    data.Value = sData.Value;
                    CopySettingData(data, sData);
                }
            }
        }

        /// <summary>
        /// 保存APP设置
        /// </summary>
        public static void SaveSettingToXML()
        {
            // Writes the whole current tree, including the root version value. mRootData must have
            // been created by ResetAllSetting or LoadSettingFormXML first.
            Base.TOOL.XmlTool.EncryptSaveData(mRootData, mFilePath);
            Debug.Log("Save setting data to path [" + mFilePath + "]");
        }

        /// <summary>
        /// 读取指定配置项
        /// </summary>
        /// <param name="key">查找的配置项</param>
        public static T GetValue<T>(params string[] key)
        {
            // Needs a loaded tree and passes the key array to FindChild. If FindChild returns null
            // for an unknown path, the GetValue call throws a NullReferenceException.
            return mRootData.FindChild(key).GetValue<T>();
        }

        /// <summary>
        /// 修改指定项的值
        /// </summary>
        /// <param name="key"></param>
        public static void SetValue(System.Object value, params string[] key)
        {
            // Changes only the in-memory node; call SaveSettingToXML to persist it. The null-root
            // and unknown-path cases behave as in GetValue.
            mRootData.FindChild(key).Value = value;
        }

        public static IDataNode GetSettingData(params string[] key)
        {
            return mRootData.FindChild(key);
        }
     
        /// <summary>
        /// 设置屏幕自动旋转
        /// </summary>
        public static void SetScreenAutoRotation(bool pAuto)
        {
            // Automatic rotation is limited to the two landscape orientations; portrait and
            // upside-down are disabled before AutoRotation is turned on.
            if (pAuto)
            {
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.orientation = ScreenOrientation.AutoRotation;
            }
            else
            {
                // Turning rotation off writes a current landscape orientation back as a fixed
                // value, which pins the screen there. Any other current orientation is left as it
                // is.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                else if (Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
            }
        }
    }

}
