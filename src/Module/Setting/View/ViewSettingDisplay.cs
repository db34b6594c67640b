/*
 * Drives a Unity settings panel for display options. Awake picks a device control, subscribes to
 * video-format changes and pulls the current anti-flicker, robot colour, headlight brightness and
 * sound values; each value arrives in args[0] of a callback that sets the matching widget and, for
 * most, sends an analytics event. Awake also loads locally stored options into toggles and, on
 * desktop, syncs window mode with the real screen state. The public handlers write a chosen value
 * back to SettingManager or ConfigurationManager and/or send it to the device through mControl.
 */
using System.Collections.Generic;
using Base.CONTROL;
using Base.DEVICE;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Setting.View
{
	public class ViewSettingDisplay : MonoBehaviour
	{
		/// <summary>
		/// Set once in Awake from GlobeValue.IsSimulator and shared by every device read, send and
		/// listener in this class, so nothing here may run before Awake.
		/// </summary>
		private IControl mControl;

		

		/// <summary>
		/// Robot colour palette, with channel bytes divided by 255 to fit Color's 0–1 range. An
		/// entry's position is the index used by the RobotColorNode TapToggle in both
		/// UpdateRobotColor and OnColorTap. Only the last two entries (10 and 11) have equal
		/// channels, which the grey checks in UpdateRobotColor rely on.
		/// </summary>
		private Color[] mColorArray = new Color[]
		{
			new Color( 200f /255f, 0f/255f, 0f/255f ),
			new Color( 255f /255f, 15f/255f, 80f/255f ),
			new Color( 190f /255f, 0f/255f, 255f/255f ),
			new Color( 0f /255f, 0f/255f, 255f/255f ),
			new Color( 50f /255f, 200f/255f, 255f/255f ),
			new Color( 0f /255f, 238f/255f, 139f/255f ),
			new Color( 40f /255f, 140f/255f, 0f/255f ),
            new Color( 170f /255f, 189f/255f, 50f/255f ),
            new Color( 255f /255f, 30f/255f, 0f/255f ),
            new Color( 255f /255f, 95f/255f, 0f/255f ),
			new Color( 255f /255f, 255f/255f, 255f/255f ),
			new Color( 0f /255f, 0f/255f, 0f/255f ),
		};
		
		private void Awake()
		{
			Transform container = transform.Find("Viewport/Content");
			//设备监听添加
			mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
		    // The only subscription held for the object's lifetime; OnDestroy removes it with the
		    // same key, handler and owner.
		    mControl.AddListener(BRIRERELKeys.BRIRERELCameraVideoFormat, OnVideoResolutionCallback, this);
			mControl.PullValue(BRIRERELKeys.BRIRERELCameraAntiFlicker, OnAntiFlickerCallback);
			mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, UpdateRobotColor);
			mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadlightBrightness, UpdateRobotHeadLightBrightness);
			mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, OnAudioCallback);

			// Desktop only: the window-mode rows are shown and the stored WindowMode is
			// overwritten from the real screen state (windowed means not full screen) before being
			// applied.
			if(BRIRERELPlatform.Windows || BRIRERELPlatform.MacOS)
			{
				transform.Find("Viewport/Content/WindowModeNode").gameObject.SetActive(true);
				transform.Find("Viewport/Content/EmptyNode_WindowMode").gameObject.SetActive(true);
				bool windowMode = !Screen.fullScreen;
				SettingManager.SetValue(windowMode, new string[] { "Display", "WindowMode" });
				transform.Find("Viewport/Content/WindowModeNode/SwitchButton").GetComponent<Toggle>().isOn = windowMode;
				WindowModeSetting.SetWindowMode(windowMode);
				if(windowMode)
				{
					// Size text has the form "width * height", e.g. "1280 * 720";
					// OnClickWindowSize finds it in the size list only if that list uses the same
					// text.
					string str = string.Format( "{0} * {1}", Screen.width, Screen.height);
					SettingManager.SetValue(str, new string[] { "Display", "WindowSize" });
					// Height 300 opens the row to show the size line; OnWindowMode shrinks it back
					// to 140 when window mode is turned off.
					transform.Find("Viewport/Content/WindowModeNode").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 300), 0.2f).SetEase(Ease.OutBack);
					transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode").GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetEase(Ease.OutBack);
					transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode/WindowSize").GetComponent<Text>().text = str;
					WindowModeSetting.SetWindowModeResolution(str);
				}
			}

			//初始化显示设置
			//取景器血量
			int FPVBlood = ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value" });
			// The config stores an int flag; only exactly 1 turns the toggle on.
			transform.Find("Viewport/Content/FPVBloodNode/SwitchButton").GetComponent<Toggle>().isOn = FPVBlood == 1 ? true : false;
			//取景器全屏适配
			bool FPVFullDisplay = SettingManager.GetValue<bool>(new string[] { "Display", "FPVFullDisplay" });
			transform.Find("Viewport/Content/FPVFullDisplayNode/SwitchButton").GetComponent<Toggle>().isOn = FPVFullDisplay;
			//是否开启云台角度显示
			bool FPVGimbalScaleEnable = SettingManager.GetValue<bool>(new string[] { "Display", "FPVGimbalScaleEnable" });
			transform.Find("Viewport/Content/FPVGimbalScaleNode/SwitchButton").GetComponent<Toggle>().isOn = FPVGimbalScaleEnable;
			//机器人主色调
			BRIRERELAppPage currPage = mControl.GetCurrState();
			// Robot colour can only be changed from the main page or single-player. The row is
			// hidden everywhere else.
			if(currPage == BRIRERELAppPage.Main || currPage == BRIRERELAppPage.SinglePlayer)
			{
				container.Find("RobotColorNode").gameObject.SetActive(true);
			}else{
				container.Find("RobotColorNode").gameObject.SetActive(false);
			}
			//自动屏幕旋转
			container.Find("AutoRotationNode").gameObject.SetActive(false);
			//APP画质
			int quatily =SettingManager.GetValue<int>(new string[] { "Display", "APPQuatily" });
			// The stored quality int is used directly as the TapToggle index.
			container.Find("APPQualityNode/TapToggle").GetComponent<TapToggle>().SetType(quatily);

			// Initial values are reported under the same "type" keys the change handlers use, so
			// each option is logged on open and on every change.
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_FPV_hp_bar");
			dict.Add("value",FPVBlood.ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);

			dict = new Dictionary<string, string>();
			dict.Add("type","display_FPV_screen_adaptation");
			dict.Add("value",FPVFullDisplay ? "1" : "0");
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value",dict);

			dict = new Dictionary<string, string>();
			dict.Add("type","display_FPV_gimbal_angle_readout");
			dict.Add("value",FPVGimbalScaleEnable ? "1" : "0");
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value",dict);

			dict = new Dictionary<string, string>();
			dict.Add("type","display_3d_quality");
			dict.Add("value",quatily.ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value",dict);
		}

		private void Start()
		{
			// true includes inactive children, so scroll views hidden at Start also get the
			// sensitivity.
			ScrollRect[] allScroll = transform.GetComponentsInChildren<ScrollRect>(true);
			foreach(ScrollRect sr in allScroll)
			{
				sr.scrollSensitivity = GlobeValue.DefaultScrollSensitivity;
			}
		}

		private void OnDestroy()
		{
			// Must mirror the AddListener call in Awake exactly, or the control keeps calling into
			// a destroyed object.
			mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraVideoFormat, OnVideoResolutionCallback, this);
		}

		void OnVideoResolutionCallback(params object[] args)
		{
			// args[0] must be a boxed int; any other boxed type makes the cast throw.
			transform.Find("Viewport/Content/VideoResolutionNode/TapToggle").GetComponent<TapToggle>().SetType((int)args[0]);
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_video_resolution");
			dict.Add("value",((int)args[0]).ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);

		}

		void OnAntiFlickerCallback(params object[] args)
		{
			// Device anti-flicker values are one higher than the toggle index, e.g. device 2
			// selects toggle 1; OnAntiFlicker adds the 1 back.
			transform.Find("Viewport/Content/AntiFlickerNode/TapToggle").GetComponent<TapToggle>().SetType((int)args[0] - 1);
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_anti_flickering");
			dict.Add("value",((int)args[0] - 1).ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);

		}

		void OnAudioCallback(params object[] args)
		{
			bool value = (bool)args[0];
			// Sound uses a ButtonSwitch rather than a Toggle and sends no analytics event.
			transform.Find("Viewport/Content/AudioNode/SwitchButton").GetComponent<ButtonSwitch>().isOn = value;
		}

		/// <summary>
		/// Returns hue in degrees (0–360) from channels in 0–1; greys return 0. Within the g &gt;=
		/// b branch hue runs 0–180, otherwise 360 minus the same sum. E.g. (1,0,1): max 1, min 0, g
		/// &lt; b, so 360 - (0+0+1)*60 = 300; (0,0,1) gives 240.
		/// </summary>
		private float GetH( float r, float g, float b)
		{
			float min = (r > g ? g : r)  > b ? b : (r > g ? g : r);
			float max = (r > g ? r : g)  > b ? (r > g ? r : g) : b;
			if(max == min)
			{
				return 0;
			}else if( g >= b)
			{
				return (max - r + g - min + b - min) / ( max - min) * 60;
			}else{
				return 360 - (max - r + g - min + b - min)/(max - min) * 60;
			}
		}

		/// <summary>
		/// Maps a device colour to the nearest palette index. Coloured input is matched by hue, as
		/// the plain absolute difference capped at 180 with no wrap at 360. Grey input (equal
		/// channels) is matched by weighted brightness 0.3r+0.6g+0.1b against every entry. E.g.
		/// (1,1,1) gives brightness 1, which exactly matches entry 10. The loop runs from the last
		/// index down and only a strictly smaller distance replaces the pick, so on a tie the
		/// higher index wins.
		/// </summary>
		private void UpdateRobotColor(params object[] args)
		{
			Color color = (Color)args[0];
			Debug.Log("UpdateRobotColor:r:" + color.r + " g:" + color.g + " b:" + color.b);
			float colorH = GetH(color.r,color.g,color.b);
			Debug.Log("colorH: H:" + colorH);
			int index = 11;
			// 181 is above any capped hue distance, so the first entry compared always sets the
			// index.
			float delta = 181;
			//找到最符合当前color的color
			for(int i = (mColorArray.Length - 1); i >= 0; i--)
			{
				//颜色不为灰阶
				if(!(color.r == color.g && color.g == color.b))
				{
					float temp = Mathf.Abs( colorH - GetH(mColorArray[i].r,mColorArray[i].g,mColorArray[i].b) );
					if(temp > 180) temp = 180;
					Debug.Log("minDelta:" + delta + " tempDelta:" + temp);
					// Grey palette entries have hue 0 too, so they are left out of the hue match.
					if(delta > temp && !(mColorArray[i].r == mColorArray[i].g && mColorArray[i].g == mColorArray[i].b))
					{
						index = i;
						delta = temp;
					}
				}else{
					float temp = Mathf.Abs( color.r * 0.3f + color.g * 0.6f + color.b * 0.1f  - ( mColorArray[i].r * 0.3f + mColorArray[i].g * 0.6f + mColorArray[i].b * 0.1f ) );
					if(delta > temp)
					{
						index = i;
						delta = temp;
					}
				}
				Debug.Log("aaaa:" + i + " H:" + GetH(mColorArray[i].r,mColorArray[i].g,mColorArray[i].b));
			}
			Debug.Log("ViewSettingDisplay Color Type:" + index);
			// The index goes to the same TapToggle whose choice OnColorTap turns back into a
			// palette colour.
			transform.Find("Viewport/Content").Find("RobotColorNode/TapToggle").GetComponent<TapToggle>().SetType(index);
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_led_color");
			dict.Add("value",index.ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);
		}

		void UpdateRobotHeadLightBrightness(params object[] args)
		{
			// The device sends this value as a boxed long; casting it straight to int would throw.
			long value  = (long)args[0];
			transform.Find("Viewport/Content/HeadLightNode/Slider").GetComponent<UnityEngine.UI.Slider>().value = value;
		}

		#region 设置监听

		public void OnReticleType(int type)
		{
			// Stored locally only; nothing goes to the device and no analytics event is sent.
			SettingManager.SetValue( type , new string[] { "Display", "ReticleType" });
		}

		public void OnVideoResolution(int type)
		{
			mControl.SendVideoResolution(type);
		}

		public void OnAntiFlicker(int type)
		{
			mControl.SendAntiFlicker(type + 1);
		}

		public void OnAudio(bool value)
		{
			// The robot-voice event gets false whatever value is.
			mControl.SendAudio(value);//暂时隐藏机器人发声
			EventMachine.SendEvent(CommonEventID.Event_RobotVoice, false);
			SettingManager.SetValue( value , new string[] { "Display", "Audio" });
		}

		/// <summary>
		/// Turning on sets ArmorEnable to 1 only when the Gun setting is 0; turning off always
		/// clears ArmorEnable. BloodCalcEnable is stored as 1/0, which Awake reads back for the FPV
		/// blood toggle.
		/// </summary>
		public void OnBloodCalcEnable(bool value)
		{
			// 测试代码：允许开启血量条时自动打开blood开关(确保 血量计算计算 (SettingsID.MatchModeIsUseBlood)设置开启!!)
            if (value)
            {
                if (ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" }) == 0) //gun 枪械为0时，开启bloodCalc ArmorEnable 装甲板识别
                {
                    ConfigurationManager.SetValue(1, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
                }
            } else
            {
                ConfigurationManager.SetValue(0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
            }
            ConfigurationManager.SetValue( value == true ? 1 : 0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value" });
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("type", "display_FPV_hp_bar");
            dict.Add("value", value == true ? "1" : "0");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", dict);



        }

		public void OnFPVFullDisplay(bool value)
		{
			// Awake reads this key back the next time the panel opens.
			SettingManager.SetValue( value , new string[] { "Display", "FPVFullDisplay" });
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_FPV_screen_adaptation");
			dict.Add("value",value ? "1":"0");
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);

		}

		public void OnFPVGimbalScaleEnable(bool value)
		{
			Debug.Log("OnFPVGimbalScaleEnable:" + value.ToString());
			SettingManager.SetValue( value , new string[] { "Display", "FPVGimbalScaleEnable" });
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_FPV_gimbal_angle_readout");
			dict.Add("value",value ? "1":"0");
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);
		}

		public void OnAssistedDrivingEnable(bool value)
		{
			SettingManager.SetValue( value , new string[] { "Display", "AssistedDriving" });
		}

		public void OnAutoRotationEnable(bool value)
		{
			Debug.Log("OnAutoRotationEnable:" + value.ToString());
            SettingManager.SetValue( value , new string[] { "Display", "AutoRotationEnable" });
			// Stored first, then applied to the screen.
			SettingManager.SetScreenAutoRotation(value);
		}

		public void OnRobotColorR(float value)
		{
			// Each channel handler reads the other two sliders so the full colour is sent on every
			// change. Sliders hold 0–255, e.g. R 255, G 128, B 0 gives (1, 0.502, 0).
			float G = transform.Find("Viewport/Content/RobotColorNode/SliderG").GetComponent<Slider>().value;
			float B = transform.Find("Viewport/Content/RobotColorNode/SliderB").GetComponent<Slider>().value;
			mControl.SendRobotColor(new Color(value / 255, G / 255, B / 255));
		}

		public void OnRobotColorG(float value)
		{
			float R = transform.Find("Viewport/Content/RobotColorNode/SliderR").GetComponent<Slider>().value;
			float B = transform.Find("Viewport/Content/RobotColorNode/SliderB").GetComponent<Slider>().value;
			mControl.SendRobotColor(new Color( R / 255, value / 255, B / 255));
		}

		public void OnRobotColorB(float value)
		{
			float R = transform.Find("Viewport/Content/RobotColorNode/SliderR").GetComponent<Slider>().value;
			float G = transform.Find("Viewport/Content/RobotColorNode/SliderG").GetComponent<Slider>().value;
			mControl.SendRobotColor(new Color( R / 255, G / 255, value / 255));
		}

		public void OnHeadLightBrightness(float value)
		{
			// Sent as a float; the device reports brightness back as a long in
			// UpdateRobotHeadLightBrightness.
			mControl.SendRobotHeadLightBrightness(value);
		}

		public void OnColorTap(int type)
		{
			Debug.Log("OnColorTap" + type);
			// Indices at or past the palette length are ignored.
			if(type < mColorArray.Length)
			{
				mControl.SendRobotColor(mColorArray[type]);

				// Stored channels are in the 0–1 range, not 0–255.
				SettingManager.SetValue( mColorArray[type].r , new string[] { "Display", "ColorR" });
				SettingManager.SetValue( mColorArray[type].g , new string[] { "Display", "ColorG" });
				SettingManager.SetValue( mColorArray[type].b , new string[] { "Display", "ColorB" });
			}
		}
		
		public void OnChangeAPPQuality(int type)
		{
			// The key must match the one Awake reads, including its spelling.
			SettingManager.SetValue(type, new string[] { "Display", "APPQuatily" });
			DevicePaltform.SetAPPQuality(type);
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("type","display_3d_quality");
			dict.Add("value",type.ToString());
			EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict,"rm_app_setting_function_value", dict);
		}

		public void OnWindowMode(bool value)
		{
			SettingManager.SetValue(value, new string[] { "Display", "WindowMode" });
			// On enable the stored size is shown, clamped to the screen, stored and shown again,
			// then applied, so the label and setting end up with the clamped text.
			if(value)
			{
				//初始化Window分辨率
				string resolution = SettingManager.GetValue<string>(new string[] { "Display", "WindowSize" });
				transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode/WindowSize").GetComponent<Text>().text = resolution;
				resolution= WindowModeSetting.ClampResolutionToScreen(resolution);
				SettingManager.SetValue(resolution, new string[] { "Display", "WindowSize" });
				transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode/WindowSize").GetComponent<Text>().text = resolution;
				//动效处理
				transform.Find("Viewport/Content/WindowModeNode").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 300), 0.2f).SetEase(Ease.OutBack);
				transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode").GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetEase(Ease.OutBack);
				WindowModeSetting.SetWindowModeResolution(resolution);
			}else{
				transform.Find("Viewport/Content/WindowModeNode").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 140), 0.2f).SetEase(Ease.OutBack);
				transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode").GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutBack);
			}
			// Called last in both branches, after any resolution change.
			WindowModeSetting.SetWindowMode(value);
		}

		public void OnClickWindowSize()
		{
			// The lambda captures this list, so the index returned by the prompt refers to the
			// same entries.
			List<string> resolutions = WindowModeSetting.GetAvailableWindowSize();
			global::System.Action<int> OnClick = (int type) => {
				string resolution = resolutions[type];
				WindowModeSetting.SetWindowModeResolution(resolution);
				SettingManager.SetValue(resolution, new string[] { "Display", "WindowSize" });
				transform.Find("Viewport/Content/WindowModeNode/WindowSizeNode/WindowSize").GetComponent<Text>().text = resolution;
			};
			string resolutionNow = SettingManager.GetValue<string>(new string[] { "Display", "WindowSize" });
			// -1 when the stored size text is not in the list; it is passed to the prompt as is.
			int resolutionNowIndex = resolutions.IndexOf(resolutionNow);
			COMMON.InfoShow.ShowMultiSelectPrompt(resolutions, resolutionNowIndex, OnClick, null, Languages.GetTextByKey("setting_display_window_resolution"), "", "");
		}

		#endregion
	}
}
