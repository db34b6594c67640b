/*
 * Runs the 1860 debug page. Awake binds three UI elements, subscribes to the video bitrate event
 * and registers listeners for WiFi debug text, system debug log lines and the return-enabled
 * state; OnDestroy undoes both. A coroutine started in Start polls once per second for link-test
 * replies from up to three sources. Each source is gated by a flag that activeTesting sets and
 * cancelTesting clears, and each reply becomes a new line at the top of its own log list. Button
 * and toggle handlers send the return-enabled value and start or cancel armor ID reset, logging
 * the outcome.
 */
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 这个类是1860模块的Manager,实际上Manager里没有什么具体的读取或者设定1860的代码
/// 只有1860模块页面中UI组件的事件.
/// </summary>
namespace Module.InnerTools.View
{
    public class ViewChip1860 : UITool
    {
        /// <summary>
        /// 1860模块的title按钮,之所以不叫button是因为这是一种大按钮,需要点出功能菜单
        /// </summary>
        /// <returns>1860模块的title按钮</returns>
        public override string GetName()
        {
            return "1860";
        }
        private void Awake()
        {
            // FindComponent runs before StartListen so the listener callbacks find the text fields
            // and toggle bound. The flags start false, so the polling coroutine sends nothing
            // until activeTesting is called.
            FindComponent();
            StartListen();
            testing1860 = false;
            testingGimbal = false;
            testingMC = false;
        }

        /// <summary>
        /// 在解锁时要取消数据监听
        /// </summary>
        private void OnDestroy()
        {
            // Both the event subscription and the key listeners must be released here, otherwise
            // the video controller keeps a reference to onUpdateBitRate on this object.
            StopListen();
        }

        /// <summary>
        /// 开启链路测试数据的定时获取
        /// </summary>
        private void Start()
        {
            // The coroutine loops until the GameObject is deactivated or destroyed.
            StartCoroutine(GetChassisCarMotorData());
        }

        IEnumerator GetChassisCarMotorData()
        {
            while (true)
            {
                // Each enabled flag issues one asynchronous request per round. Its reply is
                // appended later by the callback, independently of the one-second wait.
                if (testing1860)
                {
                    BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGet1860LinkAck, result =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdate1860Rece(result.Value.StringValue);
                        }
                    });
                }
                if (testingGimbal)
                {
                    BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELGimbalGetLinkAck, result =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdateGimbalRece(result.Value.StringValue);
                        }
                    });
                }
                if (testingMC)
                {
                    BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELMainControllerGetLinkAck, result =>
                    {
                        if (result.Succeeded)
                        {
                            onUpdateMCRece(result.Value.StringValue);
                        }
                    });
                }
                // With all flags false the loop only waits, issuing no requests.
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Index 0 maps to the 1860 flag, 1 to the main-controller flag and 2 to the gimbal flag;
        /// any other index changes nothing.
        /// </summary>
        public void activeTesting(int index)
        {
            if (index == 0)
            {
                testing1860 = true;
            }
            else if (index == 1)
            {
                testingMC = true;
            }
            else if(index == 2)
            {
                testingGimbal = true;
            }
        }

        /// <summary>
        /// Uses the same index mapping as activeTesting: 0 for 1860, 1 for main controller, 2 for
        /// gimbal.
        /// </summary>
        public void cancelTesting(int index)
        {
            if (index == 0)
            {
                testing1860 = false;
            }
            else if (index == 1)
            {
                testingMC = false;
            }
            else if(index == 2)
            {
                testingGimbal = false;
            }
        }

        /// <summary>
        /// 将UI中各个组件绑定到script主体中,方便管理
        /// </summary>
        private void FindComponent()
        {
            // A path missing from the hierarchy makes Find return null and GetComponent throw
            // during Awake.
            bitRateTexture = transform.Find("Viewport/Content/bitRateNode/Text").GetComponent<Text>();
            wifiRateTeture = transform.Find("Viewport/Content/wifiNode/Text").GetComponent<Text>();
            mReturnEnableToggle = transform.Find("Viewport/Content/ReturnEnableNode/Toggle").GetComponent<Toggle>();
        }

        /// <summary>
        /// 开始监听所有需要数据
        /// </summary>
        private void StartListen()
        {
            // This += subscription must stay paired with the -= in StopListen, otherwise the
            // handler remains registered on the video controller.
            BRIRERELVideoController.Instance().mVideoTransferSpeed += onUpdateBitRate;
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkDebugInfo, this, result =>
            {
                // The Unity object check is false for a null or destroyed Text, so late callbacks
                // skip the write.
                if (result.Succeeded && wifiRateTeture)
                {
                    wifiRateTeture.text = result.Value.StringValue;
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemDebugLog, this, result =>
            {
                if (result.Succeeded)
                {
                    // Each log message clones the template Text into the same parent, sets its
                    // text and activates the clone explicitly, because Instantiate copies the
                    // template's active state. Sibling index 0 puts the newest line at the top.
                    GameObject logDataTemplate = transform.Find("Viewport/Content/FlightControllerLogNode/ScrollView/Viewport/Content/Text").gameObject;
                    Text logDataText = Instantiate(logDataTemplate, logDataTemplate.transform.parent).GetComponent<Text>();
                    logDataText.text = result.Value.StringValue;
                    logDataText.gameObject.SetActive(true);
                    logDataText.transform.SetSiblingIndex(0);
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, this, result =>
            {
                if (result.Succeeded)
                {
                    // Assigning isOn raises the toggle's onValueChanged, so writing only on a real
                    // difference avoids firing it when the state already matches.
                    if (result.Value.BoolValue != mReturnEnableToggle.isOn)
                        mReturnEnableToggle.isOn = result.Value.BoolValue;
                }
            }, true);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        private void StopListen()
        {
            // Removes the bitrate handler and every key listener registered with this object as
            // owner.
            BRIRERELVideoController.Instance().mVideoTransferSpeed -= onUpdateBitRate;
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// 监听视频码流并更新UI
        /// </summary>
        /// <param name="bitRate">视频码流</param>
        private void onUpdateBitRate(int bitRate)
        {
            if (bitRateTexture)
            {
                // Bytes become KB with one decimal: 51200 shows as "50.0KB/S". The Unity object
                // check skips the write if the Text is gone.
                bitRateTexture.text = (bitRate / 1024f).ToString("F1") + "KB/S";
            }
        }

        /// <summary>
        /// 监听WiFi码流并更新UI
        /// </summary>
        /// <param name="key">BRIRERELKeys.BRIRERELWiFiLinkDebugInfo</param>
        /// <param name="message">WiFi码流</param>
        private void onUpdateWifiMessage(BRIRERELKeys key, object message)
        {
            if (wifiRateTeture)
            {
                wifiRateTeture.text = message.ToString();
            }
        }

        /// <summary>
        /// Uses the same clone-and-prepend pattern as the system debug log, writing into the 1860
        /// log list. The template is looked up again on every reply.
        /// </summary>
        private void onUpdate1860Rece(string message)
        {
            GameObject logDataTemplate = transform.Find("Viewport/Content/1860Node/ScrollView/Viewport/Content/Text").gameObject;
            Text logDataText = Instantiate(logDataTemplate, logDataTemplate.transform.parent).GetComponent<Text>();
            logDataText.text = message;
            logDataText.gameObject.SetActive(true);
            logDataText.transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Same pattern, writing into the main-controller log list.
        /// </summary>
        private void onUpdateMCRece(string message)
        {
            GameObject logDataTemplate = transform.Find("Viewport/Content/MCNode/ScrollView/Viewport/Content/Text").gameObject;
            Text logDataText = Instantiate(logDataTemplate, logDataTemplate.transform.parent).GetComponent<Text>();
            logDataText.text = message;
            logDataText.gameObject.SetActive(true);
            logDataText.transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Same pattern, writing into the gimbal log list.
        /// </summary>
        private void onUpdateGimbalRece(string message)
        {
            GameObject logDataTemplate = transform.Find("Viewport/Content/gimbalNode/ScrollView/Viewport/Content/Text").gameObject;
            Text logDataText = Instantiate(logDataTemplate, logDataTemplate.transform.parent).GetComponent<Text>();
            logDataText.text = message;
            logDataText.gameObject.SetActive(true);
            logDataText.transform.SetSiblingIndex(0);
        }

        public void OnReturnEnableValueChanged(bool enable)
        {
            // The result only produces a log line; on failure the toggle keeps the state the user
            // chose.
            BRIRERELBoolParamValue value = new BRIRERELBoolParamValue(enable);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, value, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Set Return Enable Succeeded");
                }
                else
                {
                    Debug.Log("Set Return Enable Failed: " + result.ErrorDesc);
                }
            });
        }

        public void OnStartResetArmorButtonClicked()
        {
            // Asks the device to enter armor ID reset mode; the outcome is only logged.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELArmorEnterResetID, reseult => {
                if (reseult.Succeeded)
                {
                    Debug.Log("Start Reset Armor ID Succeeded!");
                }
                else
                {
                    Debug.Log("Start Reset Armor ID Failed!");
                }
            });
        }

        public void OnCancelResetArmorButtonClicked()
        {
            // Asks the device to leave armor ID reset mode; the outcome is only logged.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELArmorCancelResetID, reseult => {
                if (reseult.Succeeded)
                {
                    Debug.Log("Cancel Reset Armor ID Succeeded!");
                }
                else
                {
                    Debug.Log("Cancel Reset Armor ID Failed!");
                }
            });
        }

        #region 码流和网络速度界面
        /// <summary>
        /// 码流的文本框
        /// </summary>
        private Text bitRateTexture;
        /// <summary>
        /// 网络速度文本框
        /// </summary>
        private Text wifiRateTeture;
        /// <summary>
        /// 监听用的ID
        /// </summary>
        private uint mListenID;

        /// <summary>
        /// Read once per second by GetChassisCarMotorData and changed only through activeTesting
        /// and cancelTesting.
        /// </summary>
        private bool testing1860;
        private bool testingGimbal;
        private bool testingMC;
        #endregion

        #region 其他入口的参数
        /// <summary>
        /// Mirrors the device's return-enabled value through the listener; user changes reach the
        /// device through OnReturnEnableValueChanged.
        /// </summary>
        private Toggle mReturnEnableToggle;
        #endregion
    }
}
