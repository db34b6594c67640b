using COMMON;
using Base.TOOL;
using BRIREREL;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static RockVR.Video.VideoCaptureCtrl;
using Debug = UnityEngine.Debug;

namespace Module.RMConnection.View
{
    using InfoShow = COMMON.InfoShow;
    //安卓端／IOS端
    public class ViewRMConnectionMobile : UIView
    {

        public Toggle APToggle;
        public Toggle StationToggle;
        public Toggle RCToggle;

        public GameObject APPages;
        public GameObject StationPages;
        public GameObject RCPages;

        public RMWifiMode mWiFiMode = RMWifiMode.None;
        public string wifiSSID = "";
        public bool isConnect2RobotCar = false;

        //连接状态变化回调
        public Action<bool> OnDeviceConnectChangeAction = b => { Debug.Log("default OnDeviceConnectChangeAction call"); };
        //WiFiSSID变化回调
        public Action<string> OnWiFiSSIDChangeAction = s => { Debug.Log("default OnDeviceConnectChangeAction call"); };
        //切换模式回调
        public Action<RMWifiMode> OnWifiModeChangeAction = (i) =>
         {
         };



        private bool oldIsConnect = true;

        private Color highlightColor = new Color(0xFA / 255.0f, 0xFF / 255.0f, 0x00 / 255.0F, 0.8f);

        public GameObject BG;
        public GameObject FG;
        public GameObject Content;


        private void Awake()
        {
            APToggle.onValueChanged.AddListener(OnAPToogleValueChange);
            StationToggle.onValueChanged.AddListener(OnStationToogleValueChange);
            RCToggle.onValueChanged.AddListener(OnRCToogleValueChange);

            transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.AddListener(OnBackBtnClick);
        }

        private void Start()
        {
            EventMachine.Register(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);
            EventMachine.Register(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnDeviceConnectChange);
            EventMachine.Register(RMConnectionEvent.WiFiModeChange, OnWifiModeChange);
            EventMachine.Register(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);


            //向外界要一次最新的值(ssid，连接状态，wifi模式)
            EventMachine.SendEvent(RMConnectionEvent.GetWiFiSSID);
            EventMachine.SendEvent(RMConnectionEvent.GetIsConnect);
            EventMachine.SendEvent(RMConnectionEvent.GetWiFiMode);

            BRIRERELControllerManager.Instance().GetConnectionController().OnPairCompleted += OnPairCompletedAction;
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnDeviceConnectChange);
            EventMachine.Unregister(RMConnectionEvent.WiFiModeChange, OnWifiModeChange);
            EventMachine.Unregister(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);

            EventMachine.Unregister(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);

            BRIRERELControllerManager.Instance().GetConnectionController().OnPairCompleted -= OnPairCompletedAction;
        }

        protected void OnWifiSSIDChangeMethod(params object[] args)
        {
            string ssid = args[0] as string;

            wifiSSID = ssid;

            OnWiFiSSIDChangeAction(ssid);
        }
        protected void OnDeviceConnectChange(params object[] args)
        {
            bool isConnect = (bool)args[0];//通知下一个界面上位机是否已经连接
            isConnect2RobotCar = isConnect;
            Debug.Log("isConnect2RobotCar：" + isConnect2RobotCar);
            OnDeviceConnectChangeAction(isConnect);
            if (isConnect == true && oldIsConnect == false)
            {
                //从断开连接到连接上，关掉自己
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
            }
            oldIsConnect = isConnect;
        }
        protected void OnWifiModeChange(params object[] args)
        {
            mWiFiMode = (RMWifiMode)args[0];
            OnWifiModeChangeAction(mWiFiMode);
        }

        private void OnAPToogleValueChange(bool enable)
        {
            APPages.SetActive(enable);
            APToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_mobile_btn"));
        }
        private void OnStationToogleValueChange(bool enable)
        {
            StationPages.SetActive(enable);
            StationToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_router_btn"));
        }
        private void OnRCToogleValueChange(bool enable)
        {
            RCPages.SetActive(enable);
            RCToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_rc_btn"));
        }

        private void SetToogleHighLight(int id)
        {
            switch (id)
            {
                case 0://全部熄灭
                    {
                        APToggle.transform.Find("Mask").gameObject.SetActive(false);
                        StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                        RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                        break;
                    }
                case 1://AP点亮
                    {
                        APToggle.transform.Find("Mask").gameObject.SetActive(true);
                        StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                        RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                        break;
                    }
                case 2://Station点亮
                    {
                        APToggle.transform.Find("Mask").gameObject.SetActive(false);
                        StationToggle.transform.Find("Mask").gameObject.SetActive(true);
                        RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                        break;
                    }
                case 3://RC点亮
                    {
                        APToggle.transform.Find("Mask").gameObject.SetActive(false);
                        StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                        RCToggle.transform.Find("Mask").gameObject.SetActive(true);
                        break;
                    }
                default:
                    {
                        Debug.LogError("error id:" + id);
                        break;
                    }
            }
        }

        private void OnChangeTopBarTittle(params object[] args)
        {
            string title = (string)args[0];
            Debug.Log("修改topbar的标题:" + title);
            transform.Find("TopBar/TittleText").GetComponent<Text>().text = title;
        }



        private void OnBackBtnClick()
        {
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }
        private void OnCloseRMConnectionUI(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        public void OnCloseBtnClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        private void OnEnable()
        {
        }

        private void OnPairCompletedAction(string ip)
        {
            Debug.Log("ViewRMConnectionMobile----->:OnPairCompletedAction");
            Toast.MakeMessage(Languages.GetTextByKey("common_connect_sucess_toast"), ToastSheme.Sucess);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }


    }

    public class ViewRMConnectionMobileNew: UIView
    {
        private Base.CONTROL.IControl mControl;
        private bool IsConnect = false;
        private Base.CONTROL.LinkMode WifiLinkMode = Base.CONTROL.LinkMode.None;
        private string WiFiName;
        private Text WifiInfoText;
        private Text ChangeButton;
        private InputField PasswordInputField;
        private string InvalidPassword = "(null)";
        private bool isInAPPanel = false;
        private bool isInStationPanel = false;
        private bool isNeedUpdateSavedPassword = false;
        private bool isInit = false;
        private bool isClose = false;

        private Image QRCodeImage = null;

        private void Awake()
        {
            transform.Find("SelectPage").gameObject.SetActive(true);
            transform.Find("ModePage").gameObject.SetActive(false);

            WifiInfoText = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText").GetComponent<Text>();
            ChangeButton = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/ChangeButton").GetComponent<Text>();
            PasswordInputField = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/PasswordInputField").GetComponent<InputField>();
            QRCodeImage = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/QRCodeImage").GetComponent<Image>();

            mControl = Base.CONTROL.ControllerFactory.GetControl(GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.UnReal : Base.CONTROL.ConnectMode.Real);

            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            IsConnect = mControl.IsConnect();

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiffSSIDChange;
            OnWiffSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);

            PasswordInputField.onEndEdit.AddListener(OnPasswordInputFieldEndEdit);
        }

        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiffSSIDChange;
        }

        private void Start()
        {
        }

        public void OnCloseButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        public void OnAPModeCellClick()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);

            isInAPPanel = true; isInStationPanel = false;
        }

        public void OnStationModeCellClick()
        {
            if (iOS13Adaptation())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_connect_router_locationaccess_content"), null, Languages.GetTextByKey("setting_connect_router_locationaccess_title"), "");
                return;
            }
            OpenStationModePanel();
        }

        private void OpenStationModePanel()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(true);

            isInAPPanel = false; isInStationPanel = true;

            OnWiffSSIDChange(this.WiFiName);

            if (this.WifiLinkMode == Base.CONTROL.LinkMode.None)
            {
                SetStationPanelUI(false);
            }
        }

        private bool iOS13Adaptation()
        {
#if UNITY_IPHONE
        if (BRIRERELNetworkManager.DefaultManager().IsHotspotEnable())
            {
                return false;
            }
            System.Version mIos13Version = new System.Version(13, 0, 0);
            System.Version mSystemVersion = new System.Version(UnityEngine.iOS.Device.systemVersion);
            if (mSystemVersion.CompareTo(mIos13Version) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
#else
            return false;
#endif
        }

        public void OnAPPanelBackButtonClick()
        {
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false; isInStationPanel = false;
        }

        public void OnAPPanelGoConnectButtonClick()
        {
            OpenSettingView();
        }

        public void OnStationPanelBackButtonClick()
        {
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false; isInStationPanel = false;
            isNeedUpdateSavedPassword = false;
        }

        public void OnChangeWifiButtonClick()
        {
            OpenSettingView();
        }

        public void OnPasswordInputFieldEndEdit(string password)
        {
            QRCodeImage.gameObject.SetActive(true);
            PasswordInputField.gameObject.SetActive(false);

            string message = BRIRERELConnectionController.Instance().GetQRMessage(password, "");
            UpdateQRCode(message);
        }

        public void OnReInputPwdButtonClick()
        {
            QRCodeImage.gameObject.SetActive(false);
            PasswordInputField.gameObject.SetActive(true);
            isNeedUpdateSavedPassword = false;
        }

        public void OnQRCodeImageClick()
        {
            transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(true);
        }

        private void SetStationPanelUI(bool isConnectWifi)
        {
            if (isConnectWifi == false)
            {
                WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_notconnected_desc");
                ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_goconnected_btn");
                PasswordInputField.gameObject.SetActive(false);
                QRCodeImage.gameObject.SetActive(false);

                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);

                return;
            }

            string ssid = WiFiName;
            if (WiFiName.Length > 25) { ssid = WiFiName.Substring(0, 25) + "...";}
            WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_connected_desc").Replace("XXX", ssid);
            ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_switch_btn");

            PasswordInputField.gameObject.SetActive(false);
            QRCodeImage.gameObject.SetActive(true);
        }

        private void OnRobotConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];

            IsConnect = isConnect;
            Debug.Log("ViewRMConnectionMobileNew: OnRobotConnect:" + IsConnect);
        }

        private void OnWiffSSIDChange(string wifi)
        {
            WiFiName = wifi;//断开连接也可能会变成“”，所以这里不做连接情况的判断。
            Debug.Log("ViewRMConnectionMobileNew: OnWiffSSIDChange:" + WiFiName);
            if (isInStationPanel == true)
            {
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);

                if (string.IsNullOrEmpty(WiFiName) != false)
                {
                    SetStationPanelUI(false);
                    isNeedUpdateSavedPassword = false;
                }
                else
                {
                    SetStationPanelUI(true);
                    if (GetWiffPassword(WiFiName) == null || GetWiffPassword(WiFiName) == InvalidPassword)
                    {
                        QRCodeImage.gameObject.SetActive(false);
                        PasswordInputField.gameObject.SetActive(true);
                        PasswordInputField.text = "";
                    }
                    else
                    {
                        QRCodeImage.gameObject.SetActive(true);
                        PasswordInputField.gameObject.SetActive(false);

                        string password = GetWiffPassword(WiFiName);
                        PasswordInputField.text = password;

                        string message = BRIRERELConnectionController.Instance().GetQRMessage(password, "");
                        UpdateQRCode(message);
                    }
                }
            }
        }

        private void OnWiFiLinkMode(params object[] args)
        {
            Base.CONTROL.LinkMode mode = (Base.CONTROL.LinkMode)args[0];

            if ((IsConnect != false) && (isNeedUpdateSavedPassword != false) && (mode == Base.CONTROL.LinkMode.Station) && (isInStationPanel != false))
            {
                BRIRERELControllerManager.Instance().GetConnectionController().SetWiFiPassword(PasswordInputField.text);
                Debug.Log("ViewRMConnectionMobileNew: SavePwd");
            }

            if (mode != Base.CONTROL.LinkMode.None)
            {
                if (isInit != false)
                {
                    if (isClose == false)
                    {
                        isClose = true;
                        OnCloseButtonClick();
                        return;
                    }
                }
                else
                {
                    isInit = true;
                }
            }
            this.WifiLinkMode = mode;
            Debug.Log("ViewRMConnectionMobileNew: OnWiFiLinkMode:" + this.WifiLinkMode);
            if (this.WifiLinkMode == Base.CONTROL.LinkMode.None)
            {
                this.SetStationPanelUI(false);
            }
        }

        private string GetWiffPassword(string wifiName)
        {
            return BRIRERELControllerManager.Instance().GetConnectionController().GetWiFiPassword(wifiName);
        }

        private string GetConnectionGUID()
        {
            return BRIRERELControllerManager.Instance().GetConnectionController().AppID.ToString();
        }

        private static string FakeWiFiInfoText = "BRIREREL.Robomaster";

        private void OpenSettingView()
        {
            BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        private void UpdateQRCode(string message)
        {
            isNeedUpdateSavedPassword = true;
            Debug.Log("UpdateQRCode");
            if (QRCodeImage == null)
            {
                return;
            }
            Rect rect = QRCodeImage.rectTransform.rect;
            int QrCodeWidth = (int)rect.width;
            int QrCodeHeight = (int)rect.height;
            ZXing.Common.BitMatrix bitMatrix = new ZXing.MultiFormatWriter().encode(message, ZXing.BarcodeFormat.QR_CODE, QrCodeWidth, QrCodeHeight);
            Color32[] c = new Color32[QrCodeWidth * QrCodeHeight];
            Color32 white = new Color32(255, 255, 255, 255);
            Color32 black = new Color32(0, 0, 0, 255);

            for (int y = 0; y < QrCodeHeight; y++)
            {
                for (int x = 0; x < QrCodeWidth; x++)
                {
                    if (bitMatrix[x, y])
                    {
                        c[y * QrCodeWidth + x] = black;
                    }
                    else
                    {
                        c[y * QrCodeWidth + x] = white;
                    }
                }
            }
            Texture2D texture = new Texture2D(QrCodeWidth, QrCodeHeight);
            texture.SetPixels32(c);
            texture.Apply();

            QRCodeImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, QrCodeWidth, QrCodeHeight), new Vector2(0f, 0f));
            transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<Image>().sprite = this.QRCodeImage.sprite;

            if (message.Equals(FakeWiFiInfoText))
            {
                this.QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 0.1f;
                return;
            }
            this.QRCodeImage.GetComponent<CanvasGroup>().alpha = 1.0f;
            transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 1.0f;
        }
    }

    //电脑端
    public class ViewRMConnectionPC : UIView
    {

        private Toggle APToggle;
        private Toggle StationToggle;
        private Toggle RCToggle;

        private GameObject APPages;
        private GameObject StationPages;
        private GameObject RCPages;

        private void Awake()
        {
            transform.Find("Content/Toggles").gameObject.SetActive(true);
            APToggle = transform.Find("Content/Toggles/APToggle").GetComponent<Toggle>();
            StationToggle = transform.Find("Content/Toggles/StationToggle").GetComponent<Toggle>();
            RCToggle = transform.Find("Content/Toggles/RCToggle").GetComponent<Toggle>();

            APPages = transform.Find("Content/Pages/APPages").gameObject;
            StationPages = transform.Find("Content/Pages/StationPages").gameObject;
            RCPages = transform.Find("Content/Pages/RCPages").gameObject;


            APToggle.gameObject.SetActive(true);
            StationToggle.gameObject.SetActive(true);
            RCToggle.gameObject.SetActive(false);

            APPages.SetActive(false);
            StationPages.SetActive(false);
            RCPages.SetActive(false);

            APToggle.onValueChanged.AddListener(OnAPToogleValueChange);
            StationToggle.onValueChanged.AddListener(OnStationToogleValueChange);
            RCToggle.onValueChanged.AddListener(OnRCToogleValueChange);

            transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.AddListener(OnBackBtnClick);
        }

        private void Start()
        {
            EventMachine.Register(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);
            EventMachine.Register(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);
            EventMachine.Unregister(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);
        }

        private void OnAPToogleValueChange(bool enable)
        {
            APPages.SetActive(enable);
            APToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_pc_btn"));
        }
        private void OnStationToogleValueChange(bool enable)
        {
            StationPages.SetActive(enable);
            StationToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_router_pc_btn"));
        }
        private void OnRCToogleValueChange(bool enable)
        {
            RCPages.SetActive(enable);
            RCToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_rc_btn"));
        }

        private void OnChangeTopBarTittle(params object[] args)
        {
            string title = (string)args[0];
            Debug.Log("修改topbar的标题:" + title);
            transform.Find("TopBar/TittleText").GetComponent<Text>().text = title;
        }

        private void OnBackBtnClick()
        {
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }
        private void OnCloseRMConnectionUI(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        public void OnCloseBtnClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

    }

}
