/*
 * Shows modal prompts by cloning an InfoShowNode prefab under the ViewInfoShow child of the UI
 * root and then sending an InfoShow event with the prompt's texts and callbacks. All three show
 * methods share CurrentInfoShowID. At -1 no prompt view is open, so the first prompt opens the
 * MT_InfoShow module before counting itself. ClosePrompt puts the counter back to -1 and closes
 * that module. Missing titles and button texts are filled from localized strings, and a cap on the
 * counter blocks new prompts once it is reached.
 */
namespace COMMON
{
    using DG.Tweening;
    using System;
    using UI;
    using UnityEngine;

    public static class InfoShow
    {
        /// <summary>
        /// Index of the newest prompt, sent with its InfoShow event; -1 means no prompt view is
        /// open.
        /// </summary>
        public static int CurrentInfoShowID = -1;
        /// <summary>
        /// Checked only by ShowPrompt.
        /// </summary>
        public static bool EnablePrompt = true;
        /// <summary>
        /// Checked only by ShowSelectPrompt; ShowMultiSelectPrompt checks neither flag.
        /// </summary>
        public static bool EnableSelectPrompt = true;
        /// <summary>
        /// The check runs before the increment, so the counter can reach 29: at 28 the check passes
        /// and the counter rises to 29, after which further prompts are only logged.
        /// </summary>
        private static int MaxInfosShows = 28;

        public static void ClosePrompt()
        {
            CurrentInfoShowID = -1;
            if (UIViewRoot.Instance.ViewIsExist(ModuleType.MT_InfoShow))
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, new object[] { ModuleType.MT_InfoShow });
            }
        }

        public static void ShowMultiSelectPrompt(System.Collections.Generic.List<string> selectInfoList, int currentSelectID, Action<int> action = null, Action cancel = null, string title = "", string cancelText = "", string actionText = "")
        {
            if (CurrentInfoShowID > MaxInfosShows)
            {
                Debug.LogError("弹窗过多:" + title);
            }
            else
            {
                if (CurrentInfoShowID <= -1)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[] { ModuleType.MT_InfoShow });
                }
                CurrentInfoShowID++;
                // The clone starts fully transparent at 60% scale, then fades in and grows to full
                // size over 0.2 seconds.
                GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InfoShowNode"), UIViewRoot.Instance.transform.Find("ViewInfoShow"));
                obj2.name = "InfoShowNode";
                obj2.GetComponent<CanvasGroup>().alpha = 0f;
                obj2.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
                obj2.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f);
                obj2.GetComponent<RectTransform>().DOScale(1f, 0.2f).SetEase(Ease.Linear);
                if (string.IsNullOrEmpty(title))
                {
                    title = Languages.GetTextByKey("common_popup_title_tip");
                }
                if (string.IsNullOrEmpty(cancelText))
                {
                    cancelText = Languages.GetTextByKey("common_cancel");
                }
                if (string.IsNullOrEmpty(actionText))
                {
                    actionText = Languages.GetTextByKey("common_confirm");
                }
                // The payload is an untyped positional array, and its layout differs for each
                // PromptType.
                EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, new object[] { PromptType.MultiSelect, selectInfoList, currentSelectID, action, cancel, title, cancelText, actionText, CurrentInfoShowID });
            }
        }

        public static void ShowPrompt(string info, Action action = null, string title = "", string actionText = "")
        {
            if (EnablePrompt)
            {
                if (CurrentInfoShowID > MaxInfosShows)
                {
                    Debug.LogError("弹窗过多:" + info);
                }
                else
                {
                    if (CurrentInfoShowID <= -1)
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[] { ModuleType.MT_InfoShow });
                    }
                    CurrentInfoShowID++;
                    GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InfoShowNode"), UIViewRoot.Instance.transform.Find("ViewInfoShow"));
                    obj2.name = "InfoShowNode";
                    obj2.GetComponent<CanvasGroup>().alpha = 0f;
                    // Normal prompts animate in over 0.1 seconds with a sine ease, faster than the
                    // 0.2-second linear animation of the other two kinds.
                    obj2.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);
                    obj2.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f);
                    obj2.GetComponent<RectTransform>().DOScale(1f, 0.1f).SetEase(Ease.InSine);
                    if (string.IsNullOrEmpty(title))
                    {
                        title = Languages.GetTextByKey("common_popup_title_tip");
                    }
                    if (string.IsNullOrEmpty(actionText))
                    {
                        actionText = Languages.GetTextByKey("common_confirm");
                    }
                    // A normal prompt sends no cancel text or callback, so only the action button
                    // label gets a default.
                    EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, new object[] { PromptType.Normal, info, action, title, actionText, CurrentInfoShowID });
                }
            }
        }

        public static void ShowSelectPrompt(string info, Action action = null, Action cancel = null, string title = "", string cancelText = "", string actionText = "")
        {
            if (EnableSelectPrompt)
            {
                if (CurrentInfoShowID > MaxInfosShows)
                {
                    Debug.LogError("弹窗过多:" + info);
                }
                else
                {
                    if (CurrentInfoShowID <= -1)
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[] { ModuleType.MT_InfoShow });
                    }
                    CurrentInfoShowID++;
                    GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InfoShowNode"), UIViewRoot.Instance.transform.Find("ViewInfoShow"));
                    obj2.name = "InfoShowNode";
                    obj2.GetComponent<CanvasGroup>().alpha = 0f;
                    obj2.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
                    obj2.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f);
                    obj2.GetComponent<RectTransform>().DOScale(1f, 0.2f).SetEase(Ease.Linear);
                    if (string.IsNullOrEmpty(title))
                    {
                        title = Languages.GetTextByKey("common_popup_title_tip");
                    }
                    if (string.IsNullOrEmpty(cancelText))
                    {
                        cancelText = Languages.GetTextByKey("common_cancel");
                    }
                    if (string.IsNullOrEmpty(actionText))
                    {
                        actionText = Languages.GetTextByKey("common_confirm");
                    }
                    EventMachine.SendEvent(CommonEventID.Event_UIView_InfoShow, new object[] { PromptType.Select, info, action, cancel, title, cancelText, actionText, CurrentInfoShowID });
                }
            }
        }
    }
}
