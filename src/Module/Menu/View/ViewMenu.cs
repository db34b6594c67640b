/*
 * Drives the main menu screen. On wake it fades in and builds one entry button per ModuleType
 * value of 100 or more. It loads the account and subscribes to version, account and view
 * open/close events, which OnDestroy unsubscribes. A stack of open overlay views tells whether a
 * popup is showing, and Escape offers the quit prompt only when none is. Entry buttons refuse
 * entry while GlobeValue.VersionComparison is nonzero; otherwise they enter the module after a
 * half-second wait. Other buttons open overlays or enter fixed modules by event.
 */
using System.Collections;
using System.Collections.Generic;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using LOGIC;
using UI;
using UnityEngineEx;

using Base.TOOL;
using Base.AppService;
using DG.Tweening;
using System;

namespace Module.Menu.View
{
    using InfoShow = COMMON.InfoShow;
    public class ViewMenu : UIView
    {
        /// <summary>
        /// Overlay views that are currently open, pushed and popped by the open/close events. An
        /// empty stack means the menu itself is on top.
        /// </summary>
        Stack<ModuleType> viewStack = new Stack<ModuleType>();

        private void Awake()
        {
            var cg = GetComponent<CanvasGroup>();
            cg.alpha = 0;
            // The alpha is tweened from 0 to 1 over 0.5 seconds.
            cg.DOFade(1, 0.5f);

            var allcollection = Enum.GetValues(typeof(ModuleType));

            foreach (var e in allcollection)
            {
                ModuleType type = (ModuleType)e;
                // Enum values below 100 get no entry button.
                if ((int)type < 100)
                    continue;
                CreateModulesEnter(type);
            }

            EventMachine.Register(MenuEventID.Event_UpdateVersion, OnUpdateVersion);
            EventMachine.Register(MenuEventID.Event_UpdateFirmVersion, OnUpdateFirmVersion);


            Singleton<AccountManager>.Instance.LoadModelsFromFile();
            EventMachine.Register(AccountEvent.User_Login, OnUserLogin);
            EventMachine.Register(AccountEvent.User_Logout, OnUserLogout);
            EventMachine.Register(AccountEvent.User_UpdateProfile, OnUserUpdateProgile);


            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);

            // This is sent after the account handlers are registered, so the avatar and name
            // reflect the stored login state at once.
            EventMachine.SendEvent(Singleton<AccountManager>.Instance.CheckIsLogin() ? AccountEvent.User_Login : AccountEvent.User_Logout);

            Input.multiTouchEnabled = true;

            // Both version labels start hidden. Their handlers still fill in the text.
            transform.Find("version").gameObject.SetActive(false);
            transform.Find("FirmVersion").gameObject.SetActive(false);

        }

        void Update()
        {
            // Escape prompts to quit only when no tracked overlay is open. The cancel delegate
            // does nothing.
            if (Input.GetKeyDown(KeyCode.Escape) && viewStack.Count == 0)
            {
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("menu_popup_quit_desc"), delegate ()
                {
                    Debug.Log("quit the programe");
                    Application.Quit();
                }, delegate () { }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_cancel"), Languages.GetTextByKey("common_confirm"));
            }
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(MenuEventID.Event_UpdateVersion, OnUpdateVersion);
            EventMachine.Unregister(MenuEventID.Event_UpdateFirmVersion, OnUpdateFirmVersion);

            EventMachine.Unregister(AccountEvent.User_Login, OnUserLogin);
            EventMachine.Unregister(AccountEvent.User_Logout, OnUserLogout);
            EventMachine.Unregister(AccountEvent.User_UpdateProfile, OnUserUpdateProgile);

            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
        }

        private void CreateModulesEnter(ModuleType type)
        {
            // The template button under Content is cloned into the same parent. A type MT_X gives
            // the clone the name ButtonEnterX and the text key mainnenu_X_desc.
            GameObject obj = transform.Find("Scroll View/Viewport/Content/ButtonEnter").gameObject;
            var enterButton = Instantiate(obj, obj.transform.parent).GetComponent<Button>();
            var typestring = type.ToString().Replace("MT_", "");
            enterButton.gameObject.name = "ButtonEnter" + typestring;
            enterButton.transform.Find("Text").GetComponent<TextLanguages>().Key = "mainnenu_" + typestring + "_desc";

            enterButton.gameObject.SetActive(true);

            enterButton.onClick.AddListener(() =>
            {
                // A nonzero comparison blocks entry and raises the version-mismatch info event
                // with false.
                if (GlobeValue.VersionComparison != 0)
                {
                    //固件版本不符，无法进入对应的功能页面
                    EventMachine.SendEvent(CommonEventID.Event_Logic_VersionComparisonInfoShow, false);
                    return;
                }

                enterButton.GetComponent<Animator>().Play("Selected");
                Waitting.ShowWaitting();
                // The Selected animation and the waiting indicator show for 0.5 seconds. Then the
                // indicator closes and the enter event is sent with the type captured for this
                // button.
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
                {
                    Waitting.CloseWitting();
                    EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, type);
                });
            });
        }

        public void OnClickSettingButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }
        public void OnClickRMConnectionButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        public void OnClickAccountButton()
        {
            // When no user is logged in, the account button does nothing.
            if (Singleton<AccountManager>.Instance.CheckIsLogin())
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Account);
            }

        }


        public void OnUpdateVersion(params object[] args)
        {
            transform.Find("version").GetComponent<Text>().text = (string)args[0];
        }

        public void OnUpdateFirmVersion(params object[] args)
        {
            string ver = (string)args[0];
            // "00.00.00" is the placeholder SystemMenu sends when connected but the version check
            // failed. The state info is hidden for it and shown for real versions and for "N/A".
            transform.Find("FirmwareUpgradeStateInfo").gameObject.SetActive(ver != "00.00.00");
            transform.Find("FirmVersion").GetComponent<Text>().text = (string)args[0];
        }

        public void OnUserLogin(params object[] args)
        {
            // Login restores the white tint that logout greys out. The avatar sprite is loaded
            // from "UIs/head" followed by the avatar id.
            transform.Find("customButton/Image").GetComponent<Image>().color = Color.white;
            var name = Singleton<AccountManager>.Instance.DalmeriaProfileModel.name;
            var avatarId = Singleton<AccountManager>.Instance.GetCurrentUserAvatarId();
            transform.Find("customButton/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            transform.Find("customButton/Text").GetComponent<Text>().text = name;
        }

        public void OnUserLogout(params object[] args)
        {
            // Logout greys the image and swaps in the generic profile sprite. The name text is
            // left as it was.
            transform.Find("customButton/Image").GetComponent<Image>().color = Color.gray;
            transform.Find("customButton/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/Common/profile@2x");
        }

        public void OnUserUpdateProgile(params object[] args)
        {
            var name = Singleton<AccountManager>.Instance.DalmeriaProfileModel.name;
            var avatarId = Singleton<AccountManager>.Instance.GetCurrentUserAvatarId();
            transform.Find("customButton/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + avatarId);
            transform.Find("customButton/Text").GetComponent<Text>().text = name;
        }

        /// <summary>
        /// Only the listed overlay types are tracked. Others, such as MT_Tutorial or module views,
        /// are ignored, so opening them does not block the Escape prompt.
        /// </summary>
        void OnUIViewOpen(params object[] args)
        {
            var value = (ModuleType)args[0];

            switch (value)
            {
                case ModuleType.MT_Account:
                case ModuleType.MT_Support:
                case ModuleType.MT_Setting:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_Waitting:
                    viewStack.Push(value);
                    break;
                case ModuleType.MT_RMConnection:
                    viewStack.Push(value);
                    break;
            }
        }

        /// <summary>
        /// A close pops the top entry without checking that it matches the closed type. The count
        /// check stops an unmatched close from throwing on an empty stack.
        /// </summary>
        void OnUIViewClose(params object[] args)
        {
            var value = (ModuleType)args[0];

            switch (value)
            {
                case ModuleType.MT_Account:
                case ModuleType.MT_Support:
                case ModuleType.MT_Setting:
                case ModuleType.MT_InfoShow:
                case ModuleType.MT_Waitting:
                    if (viewStack.Count > 0)
                        viewStack.Pop();
                    break;
                case ModuleType.MT_RMConnection:
                    if (viewStack.Count > 0)
                        viewStack.Pop();
                    break;
            }
        }

        public void OnClickAcademyButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, ModuleType.MT_Drama);
        }

        public void OnClickMediaLibrary()
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, ModuleType.MT_MediaLibrary);
        }

        public void OnClickFeedbackButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Support);
        }

        public void OnClickTutorialButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Tutorial);
        }
    }
}
