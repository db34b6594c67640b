/*
 * Builds the inner tools screen on load. Each prefab in the InnerToolsView resources folder,
 * except one named entry, becomes a panel under RightBar with its own menu toggle. Each toggle is
 * cloned from a template, labeled with the panel's GetName text, and shows or hides its panel when
 * it changes.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    /// <summary>
    /// 内部工具页面
    /// </summary>
    public class ViewInnerTools : UIView
    {
        private void Awake()
        {
            Transform viewRightRoot = transform.Find("RightBar");

            Transform toggleTran = transform.Find("MenuScrollView/Viewport/Content/Toggle");
            Object[] views = Resources.LoadAll("InnerToolsView");
            for (int i = 0; i < views.Length; i++)
            {
                if ((views[i] as GameObject).name == "0RobotFactoryScrollView")
                {
                    continue;
                }

                var tool_ = Object.Instantiate(views[i], viewRightRoot) as GameObject;
                UITool tool = tool_.GetComponent<UITool>();

                var toggle_ = Object.Instantiate(toggleTran.gameObject, toggleTran.parent) as GameObject;
                Toggle toggle = toggle_.GetComponent<Toggle>();

                toggle.transform.Find("UpText").GetComponent<Text>().text = tool.GetName();
                toggle.transform.Find("DownText").GetComponent<Text>().text = tool.GetName();

                toggle.onValueChanged.AddListener((b) =>
                {
                    tool.gameObject.SetActive(b);
                });

                toggle.gameObject.SetActive(true);
                // Only the asset at index 0 starts on; if that index is the skipped entry, no
                // toggle starts selected.
                toggle.isOn = i == 0 ? true : false;
            }
        }

        public void OnClose()
        {
        }
    }
}
