/*
 * Holds the battle-mode tuning values (skill timings, scores, overheat figures and four enable
 * flags) and moves them between three forms: the configuration store, read through
 * ConfigurationManager; a comma-separated string of 19 fields; and the XML file written by
 * ConfigurationManager. A new instance always starts from the configuration store. ParseSeriData
 * can then overwrite its fields from a string that GetSeriData produced. SaveToCache pushes the
 * fields back to the store, and SaveToCacheAndFile also persists them. The field order in
 * GetSeriData and ParseSeriData, and the key names shared by the constructor and SaveToCache, must
 * stay in step for these round trips to return the same values.
 */
using UnityEngine;
using System.Text;
using System.Globalization;

namespace COMMON
{
    /// <summary>
    /// 作为比赛模式例子
    /// </summary>
    public class BattleParamEntity
    {
        /// <summary>
        /// 除去SerialVersionUID有多少个参数
        /// </summary>
        private const int ParamsNum = 19;

        /// <summary>
        /// The initializer values never reach a caller: the constructor reassigns every one of
        /// these 19 fields from configuration. Editing a number here therefore does not change a
        /// constructed entity.
        /// </summary>
        public float RadomSkillCd = 3f;
        public float VertigoTime = 1.5f;
        public float BlindnessTime = 1.5f;
        public float SpeedUpTime = 2f;
        public float InvincibleTime = 2f;
        public float DeadToInjured = 3f;
        public float ReviveGodTime = 5f;
        public int GunSpeed = 8;
        public int ChaosModeSpeed = 2;
        public int KillScore = 100;
        public int HitScore = 10;
        public int DeadScore = -50;
        public int OverheatIncrease = 200;
        public int OverheatCool1 = 3000;
        public int OverheatCool2 = 1500;
        /// <summary>
        /// The four *Enable fields are ints rather than bools. They travel through the
        /// configuration store and the comma string as plain integers, and GetSeriData writes
        /// whatever int they hold.
        /// </summary>
        public int VertigoEnable = 1;
        public int BlindnessEnable = 1;
        public int SpeedUpEnable = 1;
        public int InvincibleEnable = 1;

        /// <summary>
        /// Reads each field from section "BattleParamConfigurationData" / "battleParam" under a key
        /// equal to the field's own name. These are the same three-part keys SaveToCache writes, so
        /// a save followed by a new instance returns the saved values.
        /// </summary>
        public BattleParamEntity()
        {
            RadomSkillCd = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "RadomSkillCd");
            VertigoTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "VertigoTime");
            BlindnessTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "BlindnessTime");
            SpeedUpTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "SpeedUpTime");
            InvincibleTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "InvincibleTime");
            DeadToInjured = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "DeadToInjured");
            ReviveGodTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "ReviveGodTime");
            GunSpeed = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "GunSpeed");
            ChaosModeSpeed = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "ChaosModeSpeed");
            KillScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "KillScore");
            HitScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "HitScore");
            DeadScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "DeadScore");
            OverheatIncrease = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "OverheatIncrease");
            OverheatCool1 = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "OverheatCool1");
            OverheatCool2 = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "OverheatCool2");
            VertigoEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "VertigoEnable");
            BlindnessEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "BlindnessEnable");
            SpeedUpEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "SpeedUpEnable");
            InvincibleEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", "InvincibleEnable");
        }

        /// <summary>
        /// Writes every field to the same keys the constructor reads, changing only the
        /// configuration store. SaveToCacheAndFile is the path that also writes the file.
        /// </summary>
        public void SaveToCache()
        {
            ConfigurationManager.SetValue(RadomSkillCd, "BattleParamConfigurationData", "battleParam", "RadomSkillCd");
            ConfigurationManager.SetValue(VertigoTime, "BattleParamConfigurationData", "battleParam", "VertigoTime");
            ConfigurationManager.SetValue(BlindnessTime, "BattleParamConfigurationData", "battleParam", "BlindnessTime");
            ConfigurationManager.SetValue(SpeedUpTime, "BattleParamConfigurationData", "battleParam", "SpeedUpTime");
            ConfigurationManager.SetValue(InvincibleTime, "BattleParamConfigurationData", "battleParam", "InvincibleTime");
            ConfigurationManager.SetValue(DeadToInjured, "BattleParamConfigurationData", "battleParam", "DeadToInjured");
            ConfigurationManager.SetValue(ReviveGodTime, "BattleParamConfigurationData", "battleParam", "ReviveGodTime");
            ConfigurationManager.SetValue(GunSpeed, "BattleParamConfigurationData", "battleParam", "GunSpeed");
            ConfigurationManager.SetValue(ChaosModeSpeed, "BattleParamConfigurationData", "battleParam", "ChaosModeSpeed");
            ConfigurationManager.SetValue(KillScore, "BattleParamConfigurationData", "battleParam", "KillScore");
            ConfigurationManager.SetValue(HitScore, "BattleParamConfigurationData", "battleParam", "HitScore");
            ConfigurationManager.SetValue(DeadScore, "BattleParamConfigurationData", "battleParam", "DeadScore");
            ConfigurationManager.SetValue(OverheatIncrease, "BattleParamConfigurationData", "battleParam", "OverheatIncrease");
            ConfigurationManager.SetValue(OverheatCool1, "BattleParamConfigurationData", "battleParam", "OverheatCool1");
            ConfigurationManager.SetValue(OverheatCool2, "BattleParamConfigurationData", "battleParam", "OverheatCool2");
            ConfigurationManager.SetValue(VertigoEnable, "BattleParamConfigurationData", "battleParam", "VertigoEnable");
            ConfigurationManager.SetValue(BlindnessEnable, "BattleParamConfigurationData", "battleParam", "BlindnessEnable");
            ConfigurationManager.SetValue(SpeedUpEnable, "BattleParamConfigurationData", "battleParam", "SpeedUpEnable");
            ConfigurationManager.SetValue(InvincibleEnable, "BattleParamConfigurationData", "battleParam", "InvincibleEnable");
        }

        public void SaveToCacheAndFile()
        {
            // Order matters: the store is updated first so that SaveBattleParamSettingToXml writes
            // the new values rather than the previous ones.
            SaveToCache();
            ConfigurationManager.SaveBattleParamSettingToXml();
        }

        /// <summary>
        /// Builds the 19-field string whose positions ParseSeriData reads by index, with 18 commas
        /// between fields and no trailing comma. With the initializer values it would give
        /// "3,1.5,1.5,2,2,3,5,8,2,100,10,-50,200,3000,1500,1,1,1,1".
        /// </summary>
        public string GetSeriData()
        {
            StringBuilder strBuilder = new StringBuilder();
            // Floats use the invariant culture so the decimal point is always '.'. A culture that
            // writes 1.5 as "1,5" would otherwise add an extra comma and break the 19-field count.
            strBuilder.Append(RadomSkillCd.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(VertigoTime.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(BlindnessTime.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(SpeedUpTime.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(InvincibleTime.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(DeadToInjured.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(ReviveGodTime.ToString(CultureInfo.InvariantCulture) + ",");
            strBuilder.Append(GunSpeed + ",");
            strBuilder.Append(ChaosModeSpeed + ",");
            strBuilder.Append(KillScore + ",");
            strBuilder.Append(HitScore + ",");
            strBuilder.Append(DeadScore + ",");
            strBuilder.Append(OverheatIncrease + ",");
            strBuilder.Append(OverheatCool1 + ",");
            strBuilder.Append(OverheatCool2 + ",");
            strBuilder.Append(VertigoEnable + ",");
            strBuilder.Append(BlindnessEnable + ",");
            strBuilder.Append(SpeedUpEnable + ",");
            strBuilder.Append(InvincibleEnable);
            return strBuilder.ToString();
        }

        /// <summary>
        /// Splits on ',' and accepts the input only when it yields exactly ParamsNum (19) parts.
        /// For example, "3,1.5" splits into 2 parts: the error is logged, no exception is thrown,
        /// and every field keeps its current value.
        /// </summary>
        public void ParseSeriData(string data)
        {
            try
            {
                // A null data makes Split throw inside the try. The catch below logs that
                // exception and rethrows it.
                string[] dataArray = data.Split(',');
                if (dataArray.Length == ParamsNum)
                {
                    // Fields are assigned in index order. If parsing fails at index k, the fields
                    // before k already hold the new values and those after k keep the old ones
                    // when the exception leaves the method.
                    RadomSkillCd = float.Parse(dataArray[0], CultureInfo.InvariantCulture);
                    VertigoTime = float.Parse(dataArray[1], CultureInfo.InvariantCulture);
                    BlindnessTime = float.Parse(dataArray[2], CultureInfo.InvariantCulture);
                    SpeedUpTime = float.Parse(dataArray[3], CultureInfo.InvariantCulture);
                    InvincibleTime = float.Parse(dataArray[4], CultureInfo.InvariantCulture);
                    DeadToInjured = float.Parse(dataArray[5], CultureInfo.InvariantCulture);
                    ReviveGodTime = float.Parse(dataArray[6], CultureInfo.InvariantCulture);
                    // The integer fields are parsed with int.Parse and no explicit culture, unlike
                    // the float fields above, which use the invariant culture.
                    GunSpeed = int.Parse(dataArray[7]);
                    ChaosModeSpeed = int.Parse(dataArray[8]);
                    KillScore = int.Parse(dataArray[9]);
                    HitScore = int.Parse(dataArray[10]);
                    DeadScore = int.Parse(dataArray[11]);
                    OverheatIncrease = int.Parse(dataArray[12]);
                    OverheatCool1 = int.Parse(dataArray[13]);
                    OverheatCool2 = int.Parse(dataArray[14]);
                    VertigoEnable = int.Parse(dataArray[15]);
                    BlindnessEnable = int.Parse(dataArray[16]);
                    SpeedUpEnable = int.Parse(dataArray[17]);
                    InvincibleEnable = int.Parse(dataArray[18]);
                }
                else
                {
                    Debug.LogError("BattleParamEntity----->:ParseSeriData长度不对，长度为:" + dataArray.Length);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("BattleParamEntity----->ParseSeriData Exception:" + ex);
                // The bare throw rethrows the original exception with its stack trace, so callers
                // such as GetEntityFromData see the parse failure after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Creates an entity from configuration and then overlays the string. If the string has the
        /// wrong field count, the returned entity simply carries the configured values.
        /// </summary>
        public static BattleParamEntity GetEntityFromData(string data)
        {
            BattleParamEntity entity = new BattleParamEntity();
            entity.ParseSeriData(data);
            return entity;
        }
    }
}
