/*
 * Drives a WiFi tool panel that shows link settings read through BRIRERELCommandController and
 * writes user changes back. Awake subscribes to country code changes, fills the channel selection
 * mode label and enables SNR push. It also registers key listeners, owned by this component, for
 * signal quality, current channel, per-channel SNR, SSID and password. OnDestroy stops every
 * listener for this owner, disables SNR push and unsubscribes. The SNR listener builds one bar per
 * channel from a template and colors each bar using the channel number last stored by the
 * current-channel listener.
 */
using BRIREREL;
using UnityEngine;
using Base.TOOL;
using BRIREREL.Features;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewWiFi : UITool
    {
        /// <summary>
        /// Last channel number reported by the device, which the SNR handler compares against to
        /// highlight the active channel; until the first report arrives it is 0.
        /// </summary>
        private int mCurrChannel;

        public override string GetName()
        {
            return "WiFi";
        }

        private void Awake()
        {
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged += OnCountryCodeChanged;
            // Calls the handler once with the current code, so the label is filled before any
            // change fires.
            this.OnCountryCodeChanged(BRIRERELCountryCodeManager.defaultManager().CountryCode);

            InitWiFiLinkChannelSelectionMode();

            //Wifi质量等级显示
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELAirLinkSignalQuality, this, result =>
            {
                if (result.Succeeded)
                {
                    // Maps the raw quality value to a level from 1 to 4; for example, a value of
                    // 30 shows as "Quality LV.3 [30]".
                    int lv = GetWiFiSignalQualityLevel(result.Value.IntValue);
                    transform.Find("Viewport/Content/WiFiChannelModeNode/Quality").GetComponent<Text>().text =
                        "Quality LV." + lv + " [" + result.Value.IntValue + "]";
                }
            }, true);
            
            //更新WiFi信道选择
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELLongParamValue currChannel = (result.Value as BRIRERELLongParamValue);
                    // The value is only stored here; the new channel gets its highlight on the
                    // next SNR update.
                    mCurrChannel = (int) currChannel.value;
                }
            }, true);

            //发送请求WiFi信号强度更新
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSNRPushEnabled, new BRIRERELBoolParamValue(true));
            // SNR push was switched on just before this so that values arrive here; OnDestroy
            // switches it off again.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkSNR, this, result =>
            {
                Debug.LogWarning("WIFILinkSNR Change!");

                if (result.Succeeded)
                {
                    BRIRERELWiFiSNRParamValue info = (result.Value as BRIRERELWiFiSNRParamValue);

                    for (int i = 0; i < info.channels.Count; i++)
                    {
                        Debug.LogWarning("Channel[" + info.channels[i].channel + "]\t:" + info.channels[i].value);

                        // Bars are looked up by the name "channel" plus the channel number. Each
                        // channel is therefore cloned once from the template and reused on later
                        // updates.
                        Transform item = transform.Find("Viewport/Content/WiFiSignalQualityNode/Form/Viewport/Content/channel" + info.channels[i].channel);
                        if (item == null)
                        {
                            GameObject obj = transform.Find("Viewport/Content/WiFiSignalQualityNode/Form/Viewport/Content/channel").gameObject;
                            item = GameObject.Instantiate(obj, obj.transform.parent).transform;
                            item.name = "channel" + info.channels[i].channel;
                            item.gameObject.SetActive(true);
                            // The channel number is copied into a local so that the click handler
                            // sets this bar's channel rather than depending on the loop index.
                            long currchannel = info.channels[i].channel;
                            item.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber,
                                    new BRIRERELLongParamValue(currchannel));
                            });
                        }
                        item.Find("Name").GetComponent<Text>().text = info.channels[i].channel.ToString();
                        item.Find("Value").GetComponent<Text>().text = info.channels[i].value.ToString();

                        // The current channel takes precedence, then channels with a value above
                        // -70, then the rest. Bar height below is Lerp(0, 448, (100 + value) /
                        // 40): -80 gives 0.5 and 224 units, -60 or higher gives 448, and -100 or
                        // lower gives 0, because Mathf.Lerp clamps t.
                        if (info.channels[i].channel == mCurrChannel)
                        {
                            item.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#00FF61FF");
                        }
                        else if (info.channels[i].value > -70)
                        {
                            item.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#FF4747FF");
                        }
                        else
                        {
                            item.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#47B3FFFF");
                        }
                        //通道质量ui
                        item.GetComponent<RectTransform>().sizeDelta 
                            = new Vector2(100, Mathf.Lerp(0, 448, (100 + info.channels[i].value) / 40f));
                    }
                }
            }, true);


            //更新WiFi SSID
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkSSID, this, result =>
            {
                if (result.Succeeded)
                {
                    var info = (result.Value as BRIRERELStringParamValue);
                    transform.Find("Viewport/Content/WiFiSSIDNode/InputField").GetComponent<InputField>().text =
                        info.value;
                }
            }, true);

            //更新WiFi 密码
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkPassword, this, result =>
            {
                if (result.Succeeded)
                {
                    var info = (result.Value as BRIRERELStringParamValue);
                    transform.Find("Viewport/Content/WiFiPasswordNode/InputField")
                        .GetComponent<InputField>().text = info.value;
                }
            }, true);

            // Restores the saved switch state, defaulting to on (1) when nothing is stored;
            // OnSwitchCountryCode saves it.
            transform.Find("Viewport/Content/WiFiCountryCodeSwitch/Toggle1")
                .GetComponent<Toggle>().isOn = (BRIRERELPlayerPrefs.GetInt("WiFiCountryCodeSwitch", 1)==1)?true:false;
        }

        void OnCountryCodeChanged(string code)
        {
            transform.Find("Viewport/Content/WiFiCountryCodeTest/countrycode").GetComponent<Text>().text
                = code;
        }

        private void OnDestroy()
        {
            // Removes every key listener registered in Awake with this component as owner.
            BRIRERELCommandController.Instance().StopListening(this);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSNRPushEnabled, new BRIRERELBoolParamValue(false));

            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged -= OnCountryCodeChanged;
        }

        /// <summary>
        /// 将WIFI传输速率转变为质量等级 1到4，4最好
        /// </summary>
        /// <param name="value">BRIRERELKeys.BRIRERELAirLinkSignalQuality</param>
        /// <returns>等级</returns>
        private int GetWiFiSignalQualityLevel(int value)
        {
            // Thresholds: below 10 gives 1, 10 to 24 gives 2, 25 to 44 gives 3, and 45 or more
            // gives 4.
            if (value < 10)
            {
                return 1;
            }
            if (value < 25)
            {
                return 2;
            }
            if (value < 45)
            {
                return 3;
            }
            return 4;
        }

        #region UI相关
        /// <summary>
        /// 美版老设置 wifi SSID
        /// </summary>
        public void OnSetWIFISSID()
        {
            var value = transform.Find("Viewport/Content/WiFiSSIDNode/InputField").GetComponent<InputField>().text;
            // Writes the SSID and then performs the link reboot action; the password setter
            // follows the same order.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSSID, new BRIRERELStringParamValue(value));
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELWiFiLinkReboot);
        }

        /// <summary>
        /// 美版老设置 wifi 密码
        /// </summary>
        public void OnSetWIFIPassword()
        {
            var value = transform.Find("Viewport/Content/WiFiPasswordNode/InputField").GetComponent<InputField>().text;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkPassword, new BRIRERELStringParamValue(value));
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELWiFiLinkReboot);
        }

        /// <summary>
        /// 测试设置国家码
        /// </summary>
        public void OnSendCountryCode()
        {
            // Reads the Text child that displays the input field's text, then forces the manager
            // to that code.
            string countryCode = transform.Find("Viewport/Content/WiFiCountryCodeNode/InputField/Text").GetComponent<Text>().text;
            BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString(countryCode);
        }

        /// <summary>
        /// 获取国家码
        /// </summary>
        public void OnSendLocalTestCountryCode()
        {
            Debug.Log("开始查询");
            float i = 0.0f;
            // float.TryParse sets its out value to 0 on failure, so unparseable input is sent as
            // 0. The two values are passed to the manager as a location pair.
            float.TryParse(transform.Find("Viewport/Content/WiFiCountryCodeTest/InputFieldx/Text").GetComponent<Text>().text, out i);
            float j = 0.0f;
            float.TryParse(transform.Find("Viewport/Content/WiFiCountryCodeTest/InputFieldy/Text").GetComponent<Text>().text, out j);
            BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithLocation(i, j);
        }

        /// <summary>
        /// 修改WiFi信道选择模式
        /// </summary>
        /// <param name="value">do Auto Channel</param>
        public void OnWiFiLinkChannelSelectionMode(bool value)
        {
            // Auto is written as 0 and Manual as 1, which matches how
            // InitWiFiLinkChannelSelectionMode decodes the value.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, new BRIRERELLongParamValue(value?0:1));
            transform.Find("Viewport/Content/WiFiChannelModeNode/Mode").GetComponent<Text>().text 
                = value ? "Auto" : "Manual";
        }

        /// <summary>
        /// 初始化当前信道选择模式
        /// </summary>
        private void InitWiFiLinkChannelSelectionMode()
        {
            BRIRERELResult result = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode);
            // When no value is available, the label keeps whatever text it already has.
            if (result.Value != null)
            {
                BRIRERELLongParamValue selectionMode = (result.Value as BRIRERELLongParamValue);
                transform.Find("Viewport/Content/WiFiChannelModeNode/Mode").GetComponent<Text>().text
                    = selectionMode.value == 0 ? "Auto" : "Manual";
            }
        }



        public void OnSwitchCountryCode(bool isOn)
        {
            // Stored as 1 or 0 under the key that Awake restores the toggle from.
            BRIRERELPlayerPrefs.SetInt("WiFiCountryCodeSwitch",isOn?1:0);
        }
        //不使用配对方式查询SSID
        public void OnSSIDLogEnableButtonClicked() {
            BRIRERELUnityEvent evt = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.EnableLog);
            BRIRERELUnityBridge.Instance().SendEvent(evt);
        }
        #endregion
    }
}
