/*
 * Drives a desktop screen for putting a robot on a network, in one of two modes picked on a select
 * page. The AP panel lists the PC's visible Wi-Fi networks and joins the PC to one, asking for a
 * password when needed. The Station panel either joins a network first or takes typed wired
 * details, then draws a QR code built from the SSID and password for the robot to read. Both
 * panels subscribe to the same native list and selection events and share one SSID-keyed
 * dictionary and the current-SSID field; isInAPPanel and isInStationPanel decide which panel
 * reacts to a selection result. Link-mode events from the robot control save the entered password
 * after a QR code was shown and close the view on a later mode change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using UI;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;

namespace Module.RMConnection.View {
    public class ViewRMConnectionPCNew : UIView {
        /// <summary>
        /// Last link mode passed to OnWiFiLinkMode; the call that closes the view returns before
        /// this is updated.
        /// </summary>
        private LinkMode WifiLinkMode = LinkMode.None;
        /// <summary>
        /// SSID-to-info map rebuilt by both list-update handlers, which are subscribed to the same
        /// event. Each handler clears it and refills it from the same list, so it ends with one
        /// entry per distinct name; a repeated name keeps the entry that came last.
        /// </summary>
        private Dictionary<string, BRIRERELWiFiSSIDInfo> WifiInfoList = new Dictionary<string, BRIRERELWiFiSSIDInfo>();
        /// <summary>
        /// Lets a one-entry AP list trigger one extra refresh; cleared when that refresh starts and
        /// set again ten seconds later by ICountDownAPPanel.
        /// </summary>
        private bool isAPpanelNeedAutoRefresh = true;
        /// <summary>
        /// Compared with GetWiFiPassword results to mean no saved password. OnWiffSSIDChange also
        /// treats null that way; the popup prefill paths compare only against this string.
        /// </summary>
        private string InvalidPassword = "(null)";
        /// <summary>
        /// Station-panel twin of isAPpanelNeedAutoRefresh, reset by ICountDownStationPanel.
        /// </summary>
        private bool isStationpanelNeedAutoRefresh = true;

        /// <summary>
        /// Robot control chosen in Awake by the simulator flag; it supplies the connection state
        /// and the link-mode events and must keep the same listeners until OnDestroy removes them.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Mirrors the robot connection state reported by OnRobotConnect; OnWiFiLinkMode saves a
        /// password only while this is true.
        /// </summary>
        private bool IsConnect = false;

        /// <summary>
        /// Latest SSID reported by the network manager, replayed through OnWiffSSIDChange when the
        /// Station panel opens.
        /// </summary>
        private string WiFiName = null;

        private Text WifiInfoText;
        private Text ChangeButton;

        /// <summary>
        /// Popup of the AP panel that holds both the password page and the connecting/result page.
        /// </summary>
        private GameObject ConnectPop;

        //Mobile App Panel
        private bool isInAPPanel = false;
        /// <summary>
        /// Only one of the two panel flags is set at a time; the selection callbacks of the other
        /// panel return without acting.
        /// </summary>
        private bool isInStationPanel = false;


        /// <summary>
        /// Set by UpdateQRCode whenever a code is drawn and cleared when the user goes back,
        /// chooses another network or the SSID becomes empty; OnWiFiLinkMode saves the password
        /// only while this is set.
        /// </summary>
        private bool isNeedUpdateSavedPassword = false;
        /// <summary>
        /// SSID the popups, retry buttons and QR caption act on; a lookup key into WifiInfoList in
        /// the Wi-Fi paths and the typed name in the wired path.
        /// </summary>
        private string CurSelctSSid;
        /// <summary>
        /// Password taken from the Station popup's input field; the wired path sets it to empty, so
        /// OnWiFiLinkMode never saves anything for a wired code.
        /// </summary>
        private string CurPasswordForSave;

        /// <summary>
        /// isInit makes OnWiFiLinkMode ignore the first non-None mode; isClose keeps the close
        /// event from being sent twice.
        /// </summary>
        private bool isInit = false;
        private bool isClose = false;
        private Image QRCodeImage;

        /// <summary>
        /// When the message passed to UpdateQRCode equals this text, the code is drawn at 0.1 alpha
        /// instead of full opacity; the shown callers overwrite it with GetQRMessage before use.
        /// </summary>
        private static string FakeWiFiInfoText = "BRIREREL.Robomaster";

        /// <summary>
        /// Starts on the select page, caches the Station QR widgets and the AP popup, then wires
        /// every listener that OnDestroy later removes in the same pairs.
        /// </summary>
        void Awake() {
            transform.Find("SelectPage").gameObject.SetActive(true);
            transform.Find("ModePage").gameObject.SetActive(false);

            WifiInfoText = transform.Find(
                    "ModePage/StationPanel/Step1/IntroText/WifiInfoText")
                .GetComponent<Text>();

            ChangeButton = transform.Find(
                    "ModePage/StationPanel/Step1/IntroText/WifiInfoText/ChangeButton")
                .GetComponent<Text>();

            QRCodeImage = transform.Find(
                    "ModePage/StationPanel/Step1/IntroText/WifiInfoText/QRCodeImage")
                .GetComponent<Image>();

            //Mobile App Panel
            ConnectPop = transform.Find("ModePage/APPanel/ConnectPop").gameObject;

            // The simulator flag picks between the two control implementations; everything below
            // talks to the one returned here.
            mControl = ControllerFactory.GetControl(
                GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            IsConnect = mControl.IsConnect();

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiffSSIDChange;
            // Seeds WiFiName with the current SSID. No panel is open yet, so OnWiffSSIDChange only
            // stores it and draws nothing.
            OnWiffSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);
            // Both panels subscribe to the same native events, so each list update rebuilds both
            // lists; the selection callbacks decide by the panel flags which one reacts.
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated +=
                OnWLANWiFiListUpdatedApPanel;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback +=
                OnWLANWiFiSelectedCallbackApPanel;

            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated +=
                OnWLANWiFiListUpdatedStationPanel;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback +=
                OnWLANWiFiSelectedCallbackStationPanel;
            // Polls the wired link once a second for as long as Unity keeps this coroutine running
            // on the object.
            StartCoroutine(IUpdateEthernetConnectivityStatus());
        }


        /// <summary>
        /// Each removal matches a subscription made in Awake; without them the native and network
        /// events would keep calling handlers of a destroyed view.
        /// </summary>
        void OnDestroy() {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiffSSIDChange;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated -=
                OnWLANWiFiListUpdatedApPanel;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback -=
                OnWLANWiFiSelectedCallbackApPanel;

            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiListUpdated -=
                OnWLANWiFiListUpdatedStationPanel;
            BRIRERELControllerManager.Instance().GetNativeController().OnWLANWiFiSelectedCallback -=
                OnWLANWiFiSelectedCallbackStationPanel;
        }

        void Start() {
        }

        #region BaseEvent

        public void OnCloseButtonClick() {
            // Asks the module system to close this view; OnWiFiLinkMode calls this too when the
            // robot switches mode.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        /// <summary>
        /// The flags are set before the refresh so a selection result that arrives during this
        /// panel is routed to the AP handlers.
        /// </summary>
        public void OnAPModeCellClick() {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            isInAPPanel = true;
            isInStationPanel = false;
            OnRefreshWifiListBtnAPPanel();
        }

        public void OnStationModeCellClick() {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = true;
            // Replaying the stored SSID shows a QR code at once when a password is already saved
            // for the PC's current network.
            OnRefreshWifiListBtnStationPanel();
            OnWiffSSIDChange(WiFiName);
        }

        //AP Panel

        public void OnAPPanelBackButtonClick() {
            // Clearing both flags makes later selection callbacks do nothing until a panel is
            // opened again.
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = false;
        }


        /// <summary>
        /// Starts the spinner and asks the native side for a new list; OnWLANWiFiListUpdatedApPanel
        /// stops the spinner and re-enables the button when the list arrives.
        /// </summary>
        public void OnRefreshWifiListBtnAPPanel() {
            RotateRefreshCircleAPPanel();
            BRIRERELControllerManager.Instance().GetNativeController().RefreshWiFiList();
        }

        /// <summary>
        /// Disables the button and spins the circle forever, a full turn every two seconds at
        /// constant speed. DOKill and the rotation reset stop a second call from stacking a tween
        /// on a half-turned circle.
        /// </summary>
        private void RotateRefreshCircleAPPanel() {
            var btnRefresh = transform.Find("ModePage/APPanel/Step2/RefreshButton").GetComponent<Button>();
            btnRefresh.interactable = false;

            var rotaRefresh = transform.Find("ModePage/APPanel/Step2/RefreshButton/RefreshCircle");
            rotaRefresh.gameObject.SetActive(true);
            rotaRefresh.DOKill();
            rotaRefresh.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            rotaRefresh.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart)
                .SetEase(Ease.Linear);
        }

        /// <summary>
        /// Rebuilds the AP list from a native update: sort by name ignoring case, clone the hidden
        /// template for each network, and record every entry in WifiInfoList under its name.
        /// </summary>
        void OnWLANWiFiListUpdatedApPanel(List<BRIRERELWiFiSSIDInfo> listData) {
            listData.Sort((x, y) => string.Compare(x.Name, y.Name, true));
            WifiInfoList.Clear();
            Transform contentRoot = transform.Find("ModePage/APPanel/Step2/SSIDScroll/Viewport/Content").gameObject
                .transform;
            // Walks backwards and stops at index 1, so the child at index 0 is kept; the template
            // must stay the first child of Content.
            for (int i = contentRoot.childCount - 1; i >= 1; i--) {
                Destroy(contentRoot.GetChild(i).gameObject);
            }

            GameObject ScrollItemTemple = contentRoot.Find("ScrollItemTemple").gameObject;
            ScrollItemTemple.SetActive(false);

            foreach (var wifiinfo in listData) {
                // Each clone is named after its SSID, and the click handler reads that name back
                // to look the network up again.
                GameObject item = Instantiate(ScrollItemTemple);
                item.name = wifiinfo.Name;
                item.transform.Find("name").GetComponent<Text>().text = wifiinfo.Name;
                item.transform.Find("Connected").gameObject.SetActive(wifiinfo.Connected);
                item.transform.SetParent(contentRoot);
                item.transform.localScale = Vector3.one;

                item.GetComponent<Button>().onClick.AddListener(delegate { OnApPanelToggleItemButtonClick(item); });
                item.SetActive(true);
                if (wifiinfo.Connected) {
                    // Connected networks are moved to just after the template, so they head the
                    // list above the sorted rest.
                    item.transform.SetSiblingIndex(1);
                }

                WifiInfoList[wifiinfo.Name] = wifiinfo;
            }

            //刷新动画
            Transform rotaRefresh = transform.Find("ModePage/APPanel/Step2/RefreshButton/RefreshCircle");
            rotaRefresh.DOKill();
            rotaRefresh.gameObject.SetActive(false);
            transform.Find("ModePage/APPanel/Step2/RefreshButton").GetComponent<Button>().interactable = true;

            // A list with exactly one entry triggers one more refresh, and the flag blocks further
            // automatic ones for ten seconds; the Station handler runs on the same update with its
            // own flag.
            if (listData.Count == 1 && isAPpanelNeedAutoRefresh) {
                OnRefreshWifiListBtnAPPanel();
                isAPpanelNeedAutoRefresh = false;
                StartCoroutine(ICountDownAPPanel());
            }
        }

        IEnumerator ICountDownAPPanel() {
            yield return new WaitForSeconds(10);
            isAPpanelNeedAutoRefresh = true;
        }

        /// <summary>
        /// A value of 0 means the PC joined the network and anything else is a failure; the result
        /// is ignored unless the AP panel is open.
        /// </summary>
        void OnWLANWiFiSelectedCallbackApPanel(int value) {
            if (isInAPPanel) {
                Debug.Log("OnConnectWifiCallback: " + value);
                SetConnectSubPageUIApPanel(value == 0);
            }
        }

        /// <summary>
        /// Clicking a network already marked connected does nothing; a name no longer in the map
        /// means the list is out of date, so it is refreshed instead.
        /// </summary>
        void OnApPanelToggleItemButtonClick(GameObject item) {
            CurSelctSSid = item.gameObject.name;


            if (WifiInfoList.ContainsKey(CurSelctSSid)) {
                if (!WifiInfoList[CurSelctSSid].Connected) {
                    OnGoForLinkBtnClickApPanel();
                }
            }
            else {
                OnRefreshWifiListBtnAPPanel();
            }
        }


        /// <summary>
        /// Resets the popup and disables its confirm button until a selection result arrives. A
        /// network with HasPassword set is joined straight away without a password; otherwise the
        /// password page is shown.
        /// </summary>
        void OnGoForLinkBtnClickApPanel() {
            var passwordPop = ConnectPop.transform.Find("PasswordInput").gameObject;
            var connectSubPop = ConnectPop.transform.Find("ConnectSubPage").gameObject;

            Button btn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();

            btn.interactable = false;
            btn.GetComponentInChildren<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");

            passwordPop.SetActive(false);
            connectSubPop.SetActive(false);
            if (WifiInfoList[CurSelctSSid].HasPassword) {
                //Connected State
                connectSubPop.SetActive(true);
                ConnectPop.SetActive(true);
                SetConnectSubPageStatusApPanel(true, false, false);
                // The selection string is SSID, password and flag joined by '|'; here the password
                // is empty and the flag is 1, so SSID "Lab" gives "Lab||1".
                StartCoroutine(ConnectWifi(CurSelctSSid + "||1"));
            }
            else {
                passwordPop.transform.Find("TextSsid").GetComponent<Text>().text =
                    CurSelctSSid;
                Debug.Log("Enter the password: " +
                          passwordPop.transform.Find("TextSsid")
                              .GetComponent<Text>().text);
                passwordPop.SetActive(true);
                ConnectPop.SetActive(true);

                Button comfirmBtn = passwordPop.transform.Find("ComfirmBtn").GetComponent<Button>();
                // Removing old listeners first keeps repeated openings from stacking several
                // confirm handlers on the same button.
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnPasswordPopComfirmBtnClickApPanel);

                Button cancelBtn = passwordPop.transform.Find("CancelBtn").GetComponent<Button>();
                cancelBtn.onClick.RemoveAllListeners();
                cancelBtn.onClick.AddListener(() => { ConnectPop.SetActive(false); });
            }
        }

        /// <summary>
        /// Reads the typed password, swaps to the connecting page and starts the join; for SSID
        /// "Lab" and password "abc" the string sent is "Lab|abc|0".
        /// </summary>
        void OnPasswordPopComfirmBtnClickApPanel() {
            string CurSelctPassword = ConnectPop.transform
                .Find("PasswordInput/InputField")
                .GetComponent<InputField>().text;
            Debug.Log(
                "OnPasswordPopComfirmBtnClick, ssid: " + CurSelctSSid);

            var passwordPop = ConnectPop.transform.Find("PasswordInput")
                .gameObject;
            var connectSubPop = ConnectPop.transform.Find("ConnectSubPage")
                .gameObject;
            passwordPop.SetActive(false);
            connectSubPop.SetActive(true);
            SetConnectSubPageStatusApPanel(true, false, false);
            StartCoroutine(
                ConnectWifi(CurSelctSSid + "|" + CurSelctPassword + "|0"));
        }

        /// <summary>
        /// Turns the native result into the popup's final state and re-enables its confirm button,
        /// rebinding it to close on success or retry on failure. A selected SSID missing from the
        /// map is treated as a failure.
        /// </summary>
        void SetConnectSubPageUIApPanel(bool isConnect) {
            Button comfirmBtn = ConnectPop.transform.Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();
            comfirmBtn.interactable = true;

            if (!WifiInfoList.ContainsKey(CurSelctSSid)) {
                //该设备不在可连列表中
                SetConnectSubPageStatusApPanel(false, false, true);
                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageRetryBtnClickApPanel);
            }
            else if (isConnect) {
                // A refresh is requested so the list shows the new connection, and the entry is
                // flagged at once so a click before the refresh lands does nothing.
                OnRefreshWifiListBtnAPPanel();
                WifiInfoList[CurSelctSSid].Connected = true;
                SetConnectSubPageStatusApPanel(false, true, false);
                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageComfirmBtnClickApPanel);
            }
            else {
                SetConnectSubPageStatusApPanel(false, false, true);
                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageRetryBtnClickApPanel);
            }
        }

        /// <summary>
        /// Shows any mix of the three result children and writes the text of each one that is on;
        /// if more than one is on, the last one written wins.
        /// </summary>
        void SetConnectSubPageStatusApPanel(bool bLoading, bool bSuccess, bool bFailure) {
            ConnectPop.transform.Find("ConnectSubPage/Loading").gameObject.SetActive(bLoading);
            if (bLoading) {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connecting");

                Transform loadingBlock = ConnectPop.transform.Find("ConnectSubPage/Loading/bg/block");
                loadingBlock.DOKill();
                loadingBlock.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(-175, 0, 0);
                // The loading block runs from x -175 to x 175 in one second, repeating forever;
                // DOKill before each start keeps only one tween running.
                loadingBlock.DOLocalMoveX(175, 1).SetEase(Ease.Linear).SetLoops(-1);
            }

            ConnectPop.transform.Find("ConnectSubPage/Success").gameObject.SetActive(bSuccess);
            if (bSuccess) {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_ok");
            }

            ConnectPop.transform.Find("ConnectSubPage/Failure").gameObject.SetActive(bFailure);
            if (bFailure) {
                ConnectPop.transform.Find("ConnectSubPage/Text").GetComponent<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_fail");
            }
        }


        void OnConnectSubpageComfirmBtnClickApPanel() {
            ConnectPop.SetActive(false);
        }


        /// <summary>
        /// Clearing HasPassword makes the next attempt open the password page instead of joining
        /// again without one.
        /// </summary>
        void OnConnectSubpageRetryBtnClickApPanel() {
            ConnectPop.SetActive(false);

            if (WifiInfoList.ContainsKey(CurSelctSSid)) {
                WifiInfoList[CurSelctSSid].HasPassword = false;
                OnGoForLinkBtnClickApPanel();
            }
            else {
                OnRefreshWifiListBtnAPPanel();
            }
        }


        //Station Panel


        public void OnStationPanelBackButtonClick() {
            // Same reset as the AP back button, and also disarms the password save so a later mode
            // change stores nothing.
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = false;

            isNeedUpdateSavedPassword = false;
        }

        /// <summary>
        /// The toggle value is not read: any call shows the wireless list and hides the wired form;
        /// the second handler does the reverse.
        /// </summary>
        public void OnWireLessOrWireTapTpggle1(bool value) {
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirelessPanel").gameObject
                .SetActive(true);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirePanel").gameObject.SetActive(false);
        }

        public void OnWireLessOrWireTapTpggle2(bool value) {
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirelessPanel").gameObject
                .SetActive(false);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirePanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns from the QR view to the wireless/wired chooser and disarms the save, since the
        /// code on screen is no longer the chosen one.
        /// </summary>
        public void OnChangeWifiButtonClick() {
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText").gameObject.SetActive(false);
            isNeedUpdateSavedPassword = false;
        }

        /// <summary>
        /// Same rebuild as the AP handler, into the Station list, with its own spinner and
        /// auto-refresh flag.
        /// </summary>
        void OnWLANWiFiListUpdatedStationPanel(List<BRIRERELWiFiSSIDInfo> listData) {
            listData.Sort((x, y) => string.Compare(x.Name, y.Name, true));
            WifiInfoList.Clear();
            Transform contentRoot = transform
                .Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirelessPanel/Viewport/Content").gameObject
                .transform;
            for (int i = contentRoot.childCount - 1; i >= 1; i--) {
                Destroy(contentRoot.GetChild(i).gameObject);
            }

            GameObject ScrollItemTemple = contentRoot.Find("ScrollItemTemple").gameObject;
            ScrollItemTemple.SetActive(false);

            foreach (var wifiinfo in listData) {
                GameObject item = Instantiate(ScrollItemTemple);
                item.name = wifiinfo.Name;
                item.transform.Find("name").GetComponent<Text>().text = wifiinfo.Name;
                item.transform.Find("Connected").gameObject.SetActive(wifiinfo.Connected);
                item.transform.SetParent(contentRoot);
                item.transform.localScale = Vector3.one;

                item.GetComponent<Button>().onClick.AddListener(delegate { OnStationPanelSSIDItemButtonClick(item); });
                item.SetActive(true);
                if (wifiinfo.Connected) {
                    item.transform.SetSiblingIndex(1);
                }

                WifiInfoList[wifiinfo.Name] = wifiinfo;
            }
            //刷新动画
            Transform rotaRefresh = transform.Find(
                "ModePage/StationPanel/Step1/IntroText/WirelessOrWire/RefreshButton/RefreshCircle");
            rotaRefresh.DOKill();
            rotaRefresh.gameObject.SetActive(false);
            transform.Find(
                "ModePage/StationPanel/Step1/IntroText/WirelessOrWire/RefreshButton").GetComponent<Button>().interactable = true;


            // As in the AP handler, a one-entry list gets one more refresh, then none for ten
            // seconds.
            if (listData.Count == 1 && isStationpanelNeedAutoRefresh) {
                OnRefreshWifiListBtnStationPanel();
                isStationpanelNeedAutoRefresh = false;
                StartCoroutine(ICountDownStationPanel());
            }
        }

        IEnumerator ICountDownStationPanel() {
            yield return new WaitForSeconds(10);
            isStationpanelNeedAutoRefresh = true;
        }

        /// <summary>
        /// Routes the native selection result to the Station popup only while the Station panel is
        /// open; 0 means joined.
        /// </summary>
        void OnWLANWiFiSelectedCallbackStationPanel(int value) {
            if (isInStationPanel) {
                Debug.Log("OnConnectWifiCallback: " + value);
                SetConnectSubPageUIStationPanel(value == 0);
            }
        }

        /// <summary>
        /// On success the confirm button is bound to draw the QR code; on failure, or when the SSID
        /// has left the map, it is bound to reopen the password page.
        /// </summary>
        void SetConnectSubPageUIStationPanel(bool isConnect) {
            Button comfirmBtn = transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi")
                .Find("ConnectSubPage/ComfirmBtn").GetComponent<Button>();

            comfirmBtn.interactable = true;

            bool isWifiExistInfoList = WifiInfoList.ContainsKey(CurSelctSSid);
            if (!isWifiExistInfoList) {
                //该设备不在可连列表中
                SetConnectSubpageStatusStationPanel(false, false, true);

                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageRetryBtnClickStationPanel);
            }
            else if (isConnect) {
                OnRefreshWifiListBtnStationPanel();
                WifiInfoList[CurSelctSSid].Connected = true;
                SetConnectSubpageStatusStationPanel(false, true, false);

                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageComfirmBtnClickStationPanel);
            }
            else {
                SetConnectSubpageStatusStationPanel(false, false, true);

                comfirmBtn.GetComponentInChildren<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_retry");
                comfirmBtn.onClick.RemoveAllListeners();
                comfirmBtn.onClick.AddListener(OnConnectSubpageRetryBtnClickStationPanel);
            }
        }

        /// <summary>
        /// Reopens the password page for the same SSID, prefilled with the saved password unless
        /// the controller returns the "(null)" text.
        /// </summary>
        void OnConnectSubpageRetryBtnClickStationPanel() {
            transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi").gameObject.SetActive(false);

            var pwdPop = transform.Find("ModePage/StationPanel/ConnectPopPassWordInput");
            pwdPop.gameObject.SetActive(true);

            pwdPop.Find("PasswordInput/TextSsid").GetComponent<Text>().text = CurSelctSSid;

            //检查本地是否有密码
            string CurSelctPassword = GetWiffPassword(CurSelctSSid);
            if (CurSelctPassword != InvalidPassword) {
                pwdPop.Find("PasswordInput/InputField").GetComponent<InputField>().text = CurSelctPassword;
            }
            else {
                pwdPop.Find("PasswordInput/InputField")
                    .GetComponent<InputField>().text = "";
            }

            pwdPop.Find("PasswordInput/ComfirmBtn").GetComponent<Button>().onClick
                .RemoveAllListeners();
            pwdPop.Find("PasswordInput/ComfirmBtn").GetComponent<Button>().onClick
                .AddListener(() => {
                    pwdPop.gameObject.SetActive(false);

                    // The typed text is kept both for the join and in CurPasswordForSave, which
                    // later feeds the QR message and the saved password.
                    CurSelctPassword = CurPasswordForSave = pwdPop.Find(
                            "PasswordInput/InputField")
                        .GetComponent<InputField>().text;
                    StartCoroutine(
                        ConnectWifi(CurSelctSSid + "|" + CurSelctPassword + "|0"));

                    //显示重试时应该显示的内容
                    transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi")
                        .gameObject.SetActive(true);
                    transform.Find(
                            "ModePage/StationPanel/ConnectPopConnectToWifi/ConnectSubPage/ComfirmBtn/Text")
                        .GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
                    transform
                        .Find("ModePage/StationPanel/ConnectPopConnectToWifi/ConnectSubPage/ComfirmBtn")
                        .GetComponent<Button>().interactable = false;
                    SetConnectSubpageStatusStationPanel(true, false, false);
                });
        }


        /// <summary>
        /// Runs after the PC joined the network: marks it as having a password and shows a QR code
        /// built from the typed password and SSID.
        /// </summary>
        void OnConnectSubpageComfirmBtnClickStationPanel() {
            transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi")
                .gameObject.SetActive(false);

            if (WifiInfoList.ContainsKey(CurSelctSSid)) {
                WifiInfoList[CurSelctSSid].HasPassword = true;
            }

            string msg = FakeWiFiInfoText;

            // The password just entered: the stored one is written only after the robot has read
            // this code and reported Station mode.
            string CurSelctPassword = CurPasswordForSave;
            msg = BRIRERELConnectionController.Instance()
                .GetQRMessage(CurSelctPassword, CurSelctSSid);
            Debug.Log("************QRMessage ssid: " + CurSelctSSid);

            ShowQRCodePanel(msg);
        }

        /// <summary>
        /// A name missing from the map refreshes the list and stops. Otherwise the password page
        /// opens for that SSID, prefilled unless the saved value is the "(null)" text.
        /// </summary>
        public void OnStationPanelSSIDItemButtonClick(GameObject item) {
            if (!WifiInfoList.ContainsKey(item.gameObject.name)) {
                OnRefreshWifiListBtnStationPanel();
                return;
            }

            CurSelctSSid = item.gameObject.name;

            var pwdPop = transform.Find("ModePage/StationPanel/ConnectPopPassWordInput");
            pwdPop.gameObject.SetActive(true);

            pwdPop.Find("PasswordInput/TextSsid").GetComponent<Text>().text = CurSelctSSid;

            //检查本地是否有密码
            string CurSelctPassword = GetWiffPassword(CurSelctSSid);
            if (CurSelctPassword != InvalidPassword) {
                pwdPop.Find("PasswordInput/InputField")
                    .GetComponent<InputField>().text = CurSelctPassword;
            }
            else {
                pwdPop.Find("PasswordInput/InputField")
                    .GetComponent<InputField>().text = "";
            }

            // For a network the PC is already on, confirming draws the QR code from the typed
            // password without joining again; otherwise the PC joins first and the code comes
            // after a successful result.
            if (WifiInfoList[CurSelctSSid].Connected) {
                //该wifi已连接, 密码已知，输入得到密码，ssid，msg 不需连接，直接显示二维码
                pwdPop.Find("PasswordInput/ComfirmBtn").GetComponent<Button>()
                    .onClick.RemoveAllListeners();
                pwdPop.Find("PasswordInput/ComfirmBtn").GetComponent<Button>()
                    .onClick.AddListener(() => {
                        CurPasswordForSave = pwdPop.Find(
                            "PasswordInput/InputField").GetComponent<InputField>().text;

                        string msg = FakeWiFiInfoText;
                        CurSelctPassword = pwdPop.Find(
                            "PasswordInput/InputField").GetComponent<InputField>().text;
                        msg = BRIRERELConnectionController.Instance()
                            .GetQRMessage(CurSelctPassword, CurSelctSSid);
                        Debug.Log("************QRMessage ssid: " + CurSelctSSid);
                        ShowQRCodePanel(msg);
                        pwdPop.gameObject.SetActive(false);
                    });
            }
            else {
                pwdPop.Find("PasswordInput/ComfirmBtn")
                    .GetComponent<Button>().onClick.RemoveAllListeners();
                pwdPop.Find("PasswordInput/ComfirmBtn").GetComponent<Button>()
                    .onClick.AddListener(() => {
                        pwdPop.gameObject.SetActive(false);

                        CurSelctPassword = pwdPop.Find(
                            "PasswordInput/InputField").GetComponent<InputField>().text;
                        // Same '|'-joined format as the AP path with flag 0, for example
                        // "Lab|abc|0".
                        StartCoroutine(ConnectWifi(CurSelctSSid + "|" + CurSelctPassword + "|0"));

                        CurPasswordForSave = pwdPop.Find(
                            "PasswordInput/InputField").GetComponent<InputField>().text;

                        transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi")
                            .gameObject.SetActive(true);

                        transform
                            .Find("ModePage/StationPanel/ConnectPopConnectToWifi/ConnectSubPage/ComfirmBtn/Text")
                            .GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_btn_comfirm");
                        transform
                            .Find("ModePage/StationPanel/ConnectPopConnectToWifi/ConnectSubPage/ComfirmBtn")
                            .GetComponent<Button>().interactable = false;

                        SetConnectSubpageStatusStationPanel(true, false, false);
                    });
            }
        }

        /// <summary>
        /// Station twin of OnRefreshWifiListBtnAPPanel; the spinner stops in
        /// OnWLANWiFiListUpdatedStationPanel.
        /// </summary>
        public void OnRefreshWifiListBtnStationPanel() {
            RotateRefreshCircleStationPanel();
            BRIRERELControllerManager.Instance().GetNativeController().RefreshWiFiList();
        }

        private void RotateRefreshCircleStationPanel() {
            var btnRefresh = transform
                .Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/RefreshButton")
                .GetComponent<Button>();
            btnRefresh.interactable = false;

            var rotaRefresh = transform
                .Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/RefreshButton/RefreshCircle");
            rotaRefresh.gameObject.SetActive(true);

            rotaRefresh.DOKill();
            rotaRefresh.GetComponent<RectTransform>().localRotation = Quaternion.identity;
            rotaRefresh.DORotate(Vector3.forward * -360, 2, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart)
                .SetEase(Ease.Linear);
        }

        /// <summary>
        /// Polls the wired connection once a second: when connected it shows the status mark and
        /// the name, password and OK fields; when not, those controls are hidden and only the
        /// disconnected text stays.
        /// </summary>
        IEnumerator IUpdateEthernetConnectivityStatus() {
            Transform wirePanel = transform.Find(
                "ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirePanel");
            Text statusText = wirePanel.Find("WireConnectStatus/name").GetComponent<Text>();
            GameObject connectedImage = wirePanel.Find("WireConnectStatus/Connected").gameObject;
            GameObject titleText = wirePanel.Find("Text2").gameObject;
            GameObject NameInput = wirePanel.Find("WifiNameInputField").gameObject;
            GameObject Pwdinput = wirePanel.Find("PassInputField").gameObject;
            GameObject OkButton = wirePanel.Find("OkButton").gameObject;

            while (true) {
                if (BRIRERELControllerManager.Instance().GetNativeController()
                    .GetEthernetConnectivity()) {
                    statusText.GetComponent<Text>().text =
                        Languages.GetTextByKey("setting_connectguide_routerguide1_pc_wired_status_connected");
                    connectedImage.SetActive(true);
                    titleText.SetActive(true);
                    NameInput.SetActive(true);
                    Pwdinput.SetActive(true);
                    OkButton.SetActive(true);
                }
                else {
                    statusText.GetComponent<Text>().text =
                        Languages.GetTextByKey("setting_connectguide_routerguide1_pc_wired_status_disconnected");
                    connectedImage.SetActive(false);
                    titleText.SetActive(false);
                    NameInput.SetActive(false);
                    Pwdinput.SetActive(false);
                    OkButton.SetActive(false);
                }

                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Builds a QR code from the typed wired SSID and password without any join attempt;
        /// emptying CurPasswordForSave keeps OnWiFiLinkMode from saving a password for this path.
        /// </summary>
        public void OnGenerateQRCodeButtonClick() {
            Transform wirePanel = transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire/WirePanel");
            string name = wirePanel.Find("WifiNameInputField").GetComponent<InputField>().text;
            string password = wirePanel.Find("PassInputField").GetComponent<InputField>().text;

            CurSelctSSid = name;
            CurPasswordForSave = "";

            string msg = FakeWiFiInfoText;
            msg = BRIRERELConnectionController.Instance()
                .GetQRMessage(password, name);
            Debug.Log("************QRMessage wifiname:" + name);
            ShowQRCodePanel(msg);
        }

        public void OnReInputPwdButtonClick() {
        }

        /// <summary>
        /// Opens the enlarged QR panel, whose image gets the same sprite in UpdateQRCode.
        /// </summary>
        public void OnQRCodeImageClick() {
            transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// Station twin of SetConnectSubPageStatusApPanel, using the router wording of the texts
        /// and the same looping loading block.
        /// </summary>
        void SetConnectSubpageStatusStationPanel(bool bLoading, bool bSuccess, bool bFailure) {
            Transform wirelessPanel =
                transform.Find("ModePage/StationPanel/ConnectPopConnectToWifi");
            wirelessPanel.Find("ConnectSubPage/Loading").gameObject
                .SetActive(bLoading);
            if (bLoading) {
                wirelessPanel.transform.Find("ConnectSubPage/Text")
                    .GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connecting_router");

                Transform loadingBlock =
                    wirelessPanel.Find("ConnectSubPage/Loading/bg/block");
                loadingBlock.DOKill();
                loadingBlock.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(-175, 0, 0);
                loadingBlock.DOLocalMoveX(175, 1).SetEase(Ease.Linear)
                    .SetLoops(-1);
            }

            wirelessPanel.transform.Find("ConnectSubPage/Success")
                .gameObject.SetActive(bSuccess);
            if (bSuccess) {
                wirelessPanel.Find("ConnectSubPage/Text").GetComponent<Text>().text =
                    Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_ok_router");
            }

            wirelessPanel.Find("ConnectSubPage/Failure")
                .gameObject.SetActive(bFailure);
            if (bFailure) {
                wirelessPanel.Find("ConnectSubPage/Text")
                    .GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide2_pc_popup_connect_fail_router");
            }
        }

        #endregion


        #region WiflistEvent

        //----------------------------------

        void OnRobotConnect(params object[] args) {
            // args[0] is cast to bool, so the event must carry the connection state as its first
            // argument.
            bool isConnect = (bool) args[0];
            IsConnect = isConnect;
            Debug.Log("ViewRMConnectionMobileNew: OnRobotConnect:" + IsConnect);
        }


        /// <summary>
        /// Stores the SSID and, only while the Station panel is open, hides the enlarged QR panel.
        /// An empty SSID disarms the save; an SSID with a saved password skips the password page
        /// and draws a QR code at once.
        /// </summary>
        void OnWiffSSIDChange(string wifi) {
            WiFiName = wifi;
            if (isInStationPanel) {
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);

                if (string.IsNullOrEmpty(WiFiName)) {
                    isNeedUpdateSavedPassword = false;
                    return;
                }

                // Both null and the "(null)" text count as no saved password here; the password is
                // fetched again for each use.
                if (!(GetWiffPassword(WiFiName) == null || GetWiffPassword(WiFiName) == InvalidPassword)) {
                    //已经连接过
                    transform.Find("ModePage/StationPanel/ConnectPopPassWordInput").gameObject
                        .SetActive(false);
                    QRCodeImage.gameObject.SetActive(true);

                    string Password = GetWiffPassword(WiFiName);

                    // The QR message here gets the saved password with an empty SSID, while the
                    // caption still shows WiFiName through CurSelctSSid.
                    string msg = BRIRERELConnectionController.Instance()
                        .GetQRMessage(Password, "");

                    CurSelctSSid = WiFiName;

                    ShowQRCodePanel(msg);
                }
            }
        }

        /// <summary>
        /// Saves CurPasswordForSave only when the robot is connected, a QR code has been drawn, the
        /// new mode is Station, the Station panel is open and the password is not empty. Then the
        /// first non-None mode only sets isInit, and any later non-None mode closes the view once.
        /// </summary>
        private void OnWiFiLinkMode(params object[] args) {
            LinkMode linkMode = (LinkMode) args[0];
            if (IsConnect) {
                if (isNeedUpdateSavedPassword) {
                    if (linkMode == LinkMode.Station) {
                        if (isInStationPanel) {
                            if (!string.IsNullOrEmpty(CurPasswordForSave)) {
                                BRIRERELControllerManager.Instance().GetConnectionController().SetWiFiPassword(CurPasswordForSave);
                                Debug.Log("ViewRMConnectionPCNew: SavePwd");
                            }
                        }
                    }
                }
            }

            if (linkMode != LinkMode.None) {
                if (isInit) {
                    if (!isClose) {
                        // For the events None, AP, Station: None is recorded, AP sets isInit, and
                        // Station closes the view and returns before WifiLinkMode is updated.
                        isClose = true;
                        OnCloseButtonClick();
                        return;
                    }
                }
                else {
                    isInit = true;
                }
            }
            WifiLinkMode = linkMode;
            Debug.Log("ViewRMConnectionMobileNew: OnWiFiLinkMode:" + WifiLinkMode);
        }

        /// <summary>
        /// The first yield makes the join start on the next frame, after the popup changes made by
        /// the caller.
        /// </summary>
        IEnumerator ConnectWifi(string strInfo) {
            yield return true;
            BRIRERELControllerManager.Instance().GetNativeController()
                .PerformWiFiSelection(strInfo);
        }

        /// <summary>
        /// Returns whatever the connection controller stores for the SSID; callers treat null and
        /// the "(null)" text as no saved password.
        /// </summary>
        string GetWiffPassword(string wifiName) {
            return BRIRERELControllerManager.Instance().GetConnectionController()
                .GetWiFiPassword(wifiName);
        }


        void OpenSettingView() {
            BRIRERELControllerManager.Instance()
                .GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        /// <summary>
        /// Swaps the chooser for the QR view, writes the SSID into the caption and draws the code.
        /// CurSelctSSid must not be null here, as its Length is read.
        /// </summary>
        private void ShowQRCodePanel(string msg) {
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessOrWire").gameObject
                .SetActive(false);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText").gameObject
                .SetActive(true);

            string showName = CurSelctSSid;
            // Names longer than 25 characters are cut to 25 and get "...", so a 30-character SSID
            // is shown as 28 characters.
            if (showName.Length > 25) {
                showName = showName.Substring(0, 25) + "...";
            }

            WifiInfoText.text =
                Languages.GetTextByKey("setting_connectguide_routerguide_connected_desc")
                    .Replace("XXX", showName);

            UpdateQRCode(msg);
        }

        /// <summary>
        /// Arms the password save before anything else, even when the image is missing, then draws
        /// the message as a QR code of the image's size.
        /// </summary>
        void UpdateQRCode(string message) {
            isNeedUpdateSavedPassword = true;
            Debug.Log("UpdateQRCode");
            if (QRCodeImage == null) {
                return;
            }

            // The rect size is truncated to whole pixels; a 300.6 by 300.6 image gives a 300 by
            // 300 code and 90000 pixels.
            int with = (int) QRCodeImage.rectTransform.rect.width;
            int height = (int) QRCodeImage.rectTransform.rect.height;

            var w = new MultiFormatWriter();
            BitMatrix m = w.encode(message, BarcodeFormat.QR_CODE, with, height);

            // Pixels are stored row by row: index y * width + x, so (x 5, y 2) in a 300-wide code
            // lands at 605.
            Color32[] pixels = new Color32[with * height];

            var pixelBlackColor = new Color32(0, 0, 0, 255);
            var pixellWhiteColor = new Color32(255, 255, 255, 255);

            for (var y = 0; y < height; y++) {
                for (var x = 0; x < with; x++) {
                    if (m[x, y])
                        pixels[y * with + x] = pixelBlackColor;
                    else
                        pixels[y * with + x] = pixellWhiteColor;
                }
            }

            Texture2D mainTexture = new Texture2D(with, height);
            mainTexture.SetPixels32(pixels);
            mainTexture.Apply();
            // The pivot is at the bottom-left corner; the enlarged panel reuses this sprite, so
            // both images always show the same code.
            QRCodeImage.sprite = Sprite.Create(mainTexture, new Rect(0, 0, with, height), new Vector2(0, 0));
            transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<Image>().sprite =
                QRCodeImage.sprite;
            // Both images need a CanvasGroup; the faint 0.1 alpha marks a code built from the
            // default message.
            if (message.Equals(FakeWiFiInfoText)) {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha =
                    0.1f;
            }
            else {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha =
                    1f;
            }
        }

        #endregion
    }
}
