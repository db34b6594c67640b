/*
 * Shows the feedback page in a hidden web view and hands it the login token and system details.
 * The URL is loaded when the view is built. Each load event schedules SendToken on a 0.3-second
 * clock. OnGetSystemInfo answers the page's request by filling a FeedbackInfo and passing its JSON
 * to the callback the page named.
 */
using Base.AppService;
using Base.TOOL;
using COMMON;
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using BRIREREL;
using Debug = UnityEngine.Debug;

namespace Module.LAB.Virtual
{
	public class FeedbackModuleWebViewController : BaseWebViewController
	{
		public override void Initialize(RectTransform pParent)
        {
            base.Initialize(pParent);
            if (m_webView == null)
            {
                CreateWebView(pParent);
            }
        }
            
        public void CreateWebView(RectTransform pParent)
        {
            m_webView = new BRIRERELWebViewObject("FeedbackModuleWebView",pParent);
                m_webView.Init((msg) =>
                				{
                					OnReceivedMessage(msg);
                				},
                				true,
                				"",
                				(msg) =>
                				{
                					Debug.LogError(String.Format("CallOnError[{0}]", msg));
                				},
                				(msg) =>
                				{
                					Debug.Log(String.Format("CallOnLoaded[{0}]", msg));
                                    // The token goes out 0.3 seconds after each load event rather
                                    // than inside the load callback itself.
                                    Singleton<ClockMachine>.It.CreateClock(0.3f, () =>
                                    {
                                        SendToken();
                                    });
                				},
                				true
                );
                
                LoadUrl();
                m_webView.SetVisibility(false);
            
        }            
        
        /// <summary>
        /// 加载web地址
        /// </summary>
        private void LoadUrl()
        {
            string url = BRIRERELLabManager.PageURL("lead.html#/Feedback");
            m_webView.LoadURL(url);
        }
        
        private void SendToken()
        {
	        var token = Singleton<AccountManager>.Instance.GetCurrentToken();
	        // Logs only whether a token exists, never its value.
	        Debug.Log("token : " + (string.IsNullOrEmpty(token) ? "<empty>" : "<hidden>"));
	        m_webView.EvaluateJS("jsbridge.loadFeedBack('" + token + "');");
        }


 
        /// <summary>
        /// 获取系统信息
        /// </summary>
        protected override void OnGetSystemInfo(VirtualWebMessage message)
        {
	        FeedbackInfo pInfo = new FeedbackInfo();
	        pInfo.appVersion = Application.version;
	        pInfo.deviceModule = SystemInfo.deviceModel;
	        pInfo.firmwareVersion = BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey);
	        if (string.IsNullOrEmpty(pInfo.firmwareVersion))
	        {
		        // A missing or empty stored firmware version is reported as this placeholder.
		        pInfo.firmwareVersion = "00.00.0000";
	        }
	        pInfo.osType = SystemInfo.operatingSystem;
	        // Without a cb_id, or with a null one, nothing is sent back.
	        if (message.Args.ContainsKey("cb_id"))
	        {
		        var cbId = message.Args["cb_id"];
		        if (cbId == null)
		        {
			        return;
		        }

		        var pJsonStr = JsonConvert.SerializeObject(pInfo);
		        // The info is serialized twice. The first pass makes the JSON text, and the second
		        // turns that text into a quoted JavaScript string for JSON.parse, escaping its
		        // inner quotes.
		        string js = "jsbridge[" + JsonConvert.SerializeObject(cbId) + "](JSON.parse(" + JsonConvert.SerializeObject(pJsonStr) + "));";
		        m_webView.EvaluateJS(js);
		        Debug.Log("feedback : system info :" + js);
	        }
        }
    }
}
