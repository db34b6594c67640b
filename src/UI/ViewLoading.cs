using UnityEngine.UI;

using COMMON;

namespace UI
{
    /// <summary>
    /// The loading overlay: a progress bar and the name of the module being loaded; Loading.Enable
    /// opens and closes it.
    /// </summary>
    public class ViewLoading : UIView
    {
        private void Awake()
        {
            EventMachine.Register(CommonEventID.Event_UIView_Loading, OnLoading);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Loading, OnLoading);
        }

        /// <summary>
        /// (value) is the progress; (-1, module) names the module being loaded.
        /// </summary>
        private void OnLoading(params object[] args)
        {
            float value = (float)args[0];
            if (value < 0f)
            {
                string name = ((ModuleType)args[1]).ToString().Replace("MT_", "");
                transform.Find("Tip").GetComponent<Text>().text = Languages.GetTextByKey("mainnenu_" + name + "_desc");
            }
            else
            {
                transform.Find("Progress").GetComponent<Slider>().value = value;
            }
        }
    }
}
