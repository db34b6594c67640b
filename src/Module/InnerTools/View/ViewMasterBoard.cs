/*
 * Debug panel for user growth data and two setting-page test values. OnTypeChange picks which
 * UserGrowthDataType an update applies to. OnUpdateData sends the number typed in the input field
 * through BRIRERELUserGrowthManger, and OnDeleteData deletes only after a confirmation prompt. The
 * two Set methods store parsed numbers in GlobeTestValue.
 */
using COMMON;
using BRIREREL;
using Module.Account;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    using InfoShow = COMMON.InfoShow;
    public class ViewMasterBoard : UITool
    {
        public override string GetName()
        {
            return "大师榜";
        }

        /// <summary>
        /// Stays at the enum's zero value until OnTypeChange is first called.
        /// </summary>
        private UserGrowthDataType currentType;

        private void Awake()
        {
        }

        public void OnTypeChange(int type)
        {
            currentType = (UserGrowthDataType)type;
        }

        public void OnUpdateData()
        {
            var inputFiled = transform.Find("Viewport/Content/UpdateData/InputField").GetComponent<InputField>();
            var ss = inputFiled.text;
            long data = 0;
            // TryParse sets data to 0 when the text is empty or not a whole number, and its return
            // value is ignored, so bad input sends 0.
            long.TryParse(ss, out data);
            bool isCover = transform.Find("Viewport/Content/UpdateData/IsCoverToggle").GetComponent<Toggle>().isOn;
            BRIRERELUserGrowthManger.defaultManager().UpdateUserGrowthData(currentType, data, isCover, (UpdateOrGetUserGrowthDataReturnEntity entity) => {
                // The toast reads the value back from the manager's cache inside the success
                // callback, so it shows what the cache holds after the update.
                Toast.MakeMessage("更新成功，数据变成"+BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(currentType),ToastSheme.Sucess);

            }, () => {
                
            });
        }

        public void OnDeleteData()
        {
            // Nothing is deleted unless the prompt runs its confirm delegate.
            InfoShow.ShowSelectPrompt("确定删除数据?", delegate() {
                BRIRERELUserGrowthManger.defaultManager().DeleteUserGrowthData( (DeleteUserGrowthDataReturnEntity entity) => {
                    Toast.MakeMessage("删除成功",ToastSheme.Sucess);
                }, () => {

                });
            });
        }

        public void SetSettingPageTestMileage()
        {
            var inputFiled = transform.Find("Viewport/Content/TestMileage/InputField").GetComponent<InputField>();
            var ss = inputFiled.text;
            long num = 0;
            // Invalid or empty input stores 0 and still shows the success toast.
            long.TryParse(ss, out num);
            GlobeTestValue.SettingPageTestMileage = num;
            Toast.MakeMessage("设置成功", ToastSheme.Sucess);
        }
        
        public void SetSettingPageTestDrivingTime()
        {
            var inputFiled = transform.Find("Viewport/Content/TestDrivingTime/InputField").GetComponent<InputField>();
            var ss = inputFiled.text;
            long num = 0;
            long.TryParse(ss, out num);
            GlobeTestValue.SettingPageTestDrivingTime = num;
            Toast.MakeMessage("设置成功", ToastSheme.Sucess);
        }
    }
}
