/*
 * A Unity UI tool panel that sends camera, sound, transmission-rate and test commands through the
 * singleton BRIRERELCommandController and reflects the values it pushes back. Awake first resolves
 * the label components by hierarchy path, then registers listeners that write cached state (mode,
 * recording flag, recording seconds, sound flag) and recolor or relabel controls. Button handlers
 * read that cached state to decide what to send, so the panel's behaviour depends on the listeners
 * having fired. The two voice sliders share static marker fields so that a value fetched from the
 * controller is not sent straight back. OnDestroy passes this panel to StopListening, the same
 * owner given to every StartListeningOnKey call in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Numerics;
using BRIREREL;
using UnityObject = UnityEngine.Object;
using UnityEngine.Events;
using DG.Tweening;

namespace Module.InnerTools.View
{
    /// <summary>
    /// This is a test panel that drives the camera, sound and video-cache test commands through
    /// BRIRERELCommandController. Its labels are refreshed only from listener callbacks.
    /// </summary>
    public class ViewCamera : UITool
    {
        /// <summary>
        /// Label of the main action button: the photo label in photo mode, otherwise a start or
        /// stop recording label followed by the mm:ss time, drawn red while recording.
        /// </summary>
        private Text mCameraActionButtonText;
        /// <summary>
        /// Last value from the recording-time listener, reset to 0 when the recording flag turns
        /// false; GetCurrentRecordingTime formats it.
        /// </summary>
        private int mRecordingTimeInSeconds;
        /// <summary>
        /// Cached by UpdateUI and read by OnCameraAction to choose between shooting a photo and
        /// recording.
        /// </summary>
        private BRIRERELCameraMode mCameraMode;
        /// <summary>
        /// Set only by the is-recording listener; it picks the start or stop label in the time
        /// listener and the action OnCameraAction sends.
        /// </summary>
        private Boolean mIsRecording;
        /// <summary>
        /// Public and not looked up in InitUI, so it has to be assigned before UpdateUI runs on a
        /// valid mode, or SetActive throws.
        /// </summary>
        public GameObject mCameraVideoSize = null;
        public GameObject mCameraPhotoSize = null;
        /// <summary>
        /// Capture and video mode labels; UpdateUI paints the selected mode yellow and the other
        /// white.
        /// </summary>
        private Text mCameraCaptureText;
        private Text mCameraVideoText;
        /// <summary>
        /// The video format listener paints only the 720p30 and 1080p30 cases; any other format
        /// value leaves all four colours as they were.
        /// </summary>
        private Text mCameraVideo720P30Text;
        private Text mCameraVideo720P60Text;
        private Text mCameraVideo1080P30Text;
        private Text mCameraVideo1080P60Text;
        /// <summary>
        /// Photo size labels; exactly one is yellow after each photo size callback, and any size
        /// other than 720 or 1080 selects the 2K label.
        /// </summary>
        private Text mCameraPhotoSize720Text;
        private Text mCameraPhotoSize1080Text;
        private Text mCameraPhotoSize2KText;
        /// <summary>
        /// Shows the opposite of the current state: "关" while sound is enabled, "开" while it is
        /// not.
        /// </summary>
        private Text mPlaySoundButtonText;
        /// <summary>
        /// -1 means no fetched value is pending. onUpdatePlayVoice stores the fetched value here,
        /// and setPlayVoice skips one send while it is not -1. Static, so every instance shares it.
        /// </summary>
        private static int playVoiceValue = 0;
        /// <summary>
        /// Same marker as playVoiceValue, for the record-volume slider, set by onUpdateRecordVoice
        /// and consumed by setRecordVoice.
        /// </summary>
        private static int recordVoiceValue = 0;

        /// <summary>
        /// Cached from the system-sound listener; OnPlaySoundSwitchButtonClicked sends the opposite
        /// of this value and does not change it itself.
        /// </summary>
        private Boolean mPlaySoundEnabled;

#region UITool
        public override string GetName()
        {
            return "相机";
        }

        /// <summary>
        /// Unregisters the listeners that Awake added with this panel as owner, so no callback
        /// touches labels of a destroyed object.
        /// </summary>
        void OnDestroy()
        {
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// Reads the mode synchronously with GetAvailableValueForKey; with no value yet nothing
        /// changes. TakePhoto shows the photo-size group, and every other mode value is treated as
        /// video and shows the video-size group.
        /// </summary>
        void UpdateUI()
        {
            BRIRERELResult mode = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.BRIRERELCameraMode);
            if (mode.Value != null)
            {
                Debug.Log("RM: BRIRERELCameraMode " + mode.Value.IntValue);

                // The controller stores the mode as an integer, so it is cast back to the enum
                // before comparing.
                mCameraMode = (BRIRERELCameraMode)mode.Value.IntValue;
                if (mCameraMode == BRIRERELCameraMode.TakePhoto)
                {
                    mCameraCaptureText.color = Color.yellow;
                    mCameraVideoText.color = Color.white;
                    mCameraActionButtonText.text = "拍照";
                    mCameraVideoSize.SetActive(false);
                    mCameraPhotoSize.SetActive(true);
                }
                else
                {
                    mCameraCaptureText.color = Color.white;
                    mCameraVideoText.color = Color.yellow;
                    mCameraActionButtonText.text = "开始录像 " + this.GetCurrentRecordingTime();
                    mCameraVideoSize.SetActive(true);
                    mCameraPhotoSize.SetActive(false);
                }
            }
        }

        /// <summary>
        /// InitUI must run first, since every listener below writes to the label fields it fills.
        /// Both voice markers are reset so the first slider send is not skipped.
        /// </summary>
        public void Awake()
        {
            this.InitUI();

            playVoiceValue = -1;
            recordVoiceValue = -1;

            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraMode, this, delegate (BRIRERELResult result)
            {
                UpdateUI();
            }, true);
            // Called once directly after registering so the panel reflects a mode value that is
            // already available, not only later changes.
            UpdateUI();

            // Recording-time updates keep the start or stop prefix chosen by mIsRecording; e.g. 75
            // seconds while recording gives the stop label with "01:15".
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    this.mRecordingTimeInSeconds = result.Value.IntValue;
                    if (this.mIsRecording == true)
                    {
                        this.mCameraActionButtonText.text = "停止录像 " + this.GetCurrentRecordingTime();
                    }
                    else
                    {
                        this.mCameraActionButtonText.text = "开始录像 " + this.GetCurrentRecordingTime();
                    }
                }
            }, true);

            // On a true flag the button turns red with the stop label; on false it turns black and
            // the time resets to 0, so the label reads "00:00".
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsRecording, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("RM: BRIRERELCameraIsRecording " + result.Value.BoolValue);

                    this.mIsRecording = result.Value.BoolValue;
                    if (result.Value.BoolValue == true)
                    {
                        this.mCameraActionButtonText.text = "停止录像 " + this.GetCurrentRecordingTime();
                        this.mCameraActionButtonText.color = Color.red;
                    }
                    else
                    {
                        this.mCameraActionButtonText.color = Color.black;
                        this.mRecordingTimeInSeconds = 0;
                        this.mCameraActionButtonText.text = "开始录像 " + this.GetCurrentRecordingTime();
                    }
                }
            }, true);

            // Picks which photo size label is yellow; the last branch also catches unknown values,
            // so they show as 2K.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraPhotoSize, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("RM: BRIRERELCameraPhotoSize " + result.Value.IntValue);

                    BRIRERELCameraPhotoSize temp = (BRIRERELCameraPhotoSize)result.Value.IntValue;
                    if (temp == BRIRERELCameraPhotoSize.PhotoSize1280x720)
                    {
                        this.mCameraPhotoSize2KText.color = Color.white;
                        this.mCameraPhotoSize1080Text.color = Color.white;
                        this.mCameraPhotoSize720Text.color = Color.yellow;
                    }
                    else if (temp == BRIRERELCameraPhotoSize.PhotoSize1920x1080)
                    {
                        this.mCameraPhotoSize2KText.color = Color.white;
                        this.mCameraPhotoSize1080Text.color = Color.yellow;
                        this.mCameraPhotoSize720Text.color = Color.white;
                    }
                    else
                    {
                        this.mCameraPhotoSize2KText.color = Color.yellow;
                        this.mCameraPhotoSize1080Text.color = Color.white;
                        this.mCameraPhotoSize720Text.color = Color.white;
                    }
                }
            }, true);

            // Only the two 30 fps formats are handled; the 60 fps labels are never highlighted
            // here.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraVideoFormat, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("RM: BRIRERELCameraVideoSize " + result.Value.IntValue);

                    BRIRERELCameraVideoFormat temp = (BRIRERELCameraVideoFormat)result.Value.IntValue;
                    if (temp == BRIRERELCameraVideoFormat.VideoFormat1280x720_30fps)
                    {
                        this.mCameraVideo720P30Text.color = Color.yellow;
                        this.mCameraVideo720P60Text.color = Color.white;
                        this.mCameraVideo1080P30Text.color = Color.white;
                        this.mCameraVideo1080P60Text.color = Color.white;

                    } else if (temp == BRIRERELCameraVideoFormat.VideoFormat1920x1080_30fps)
                    {
                        this.mCameraVideo720P30Text.color = Color.white;
                        this.mCameraVideo720P60Text.color = Color.white;
                        this.mCameraVideo1080P30Text.color = Color.yellow;
                        this.mCameraVideo1080P60Text.color = Color.white;
                    }
                }
            }, true);

            // Caches the sound flag and flips the button text so it names the action a click will
            // take.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    this.mPlaySoundEnabled = result.Value.BoolValue;
                    this.mPlaySoundButtonText.text = (this.mPlaySoundEnabled == true) ? "关" : "开";
                }
            }, true);

            // The current camera index is only logged; no label depends on it.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraCurrentCameraIndex, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("Camera: current index: " + result.Value.IntValue);
                }
            }, true);
        }

        /// <summary>
        /// Only sends the request; the labels change once the mode listener reports the new value
        /// through UpdateUI.
        /// </summary>
        public void OnCaptureModeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, (long)BRIRERELCameraMode.TakePhoto, null);
        }

        public void OnVideoModeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, (long)BRIRERELCameraMode.RecordVideo, null);
        }

        /// <summary>
        /// Sends the 720p 30 fps format; the highlight follows from the video format listener.
        /// </summary>
        public void On720P30FpsVideoSizeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoFormat, (long)BRIRERELCameraVideoFormat.VideoFormat1280x720_30fps, null);
        }

        public void On720P60FpsVideoSizeButtonClicked()
        {
        }

        public void On1080P30FpsVideoSizeButtonClicked()
        { 
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoFormat, (long)BRIRERELCameraVideoFormat.VideoFormat1920x1080_30fps, null);
        }

        public void On1080P60FpsVideoSizeButtonClicked()
        {
        }

        /// <summary>
        /// Photo size requests as in the three handlers below; the yellow label is set by the photo
        /// size listener, not here.
        /// </summary>
        public void On720PPhotoSizeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, (long)BRIRERELCameraPhotoSize.PhotoSize1280x720, null);
        }

        public void On1080PPhotoSizeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, (long)BRIRERELCameraPhotoSize.PhotoSize1920x1080, null);
        }

        public void On2KPhotoSizeButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraPhotoSize, (long)BRIRERELCameraPhotoSize.PhotoSize2560x1440, null);
        }

        /// <summary>
        /// Sends the camera switch action with index 0; the result is only logged.
        /// </summary>
        public void OnMainCameraButtonClicked()
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue(0);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraSwitch, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("Camera: switch succeeded");
                }
                else
                {
                    Debug.Log("Camera: switch failed");
                }
            });
        }

        /// <summary>
        /// Same switch action with index 1.
        /// </summary>
        public void OnSecondaryCameraButtonClicked()
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue(1);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraSwitch, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("Camera: switch succeeded");
                }
                else
                {
                    Debug.Log("Camera: switch failed");
                }
            });
        }

        /// <summary>
        /// The slider value is scaled by 10 and cast to long, which drops the fraction: 2.37
        /// becomes 23.7 and then 23.
        /// </summary>
        public void OnCameraDigitalZoomValueChanged(float value)
        {
            Debug.Log("RM: OnCameraDigitalZoomValueChanged " + value);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, (long)(value * 10), null);
        }

        /// <summary>
        /// Chooses the action from cached state only: in video mode, stop if recording, otherwise
        /// start; in any other mode, shoot a photo. The labels update later through the listeners.
        /// </summary>
        public void OnCameraAction()
        {
            Debug.Log("RM: OnCameraAction ");
            if (mCameraMode == BRIRERELCameraMode.RecordVideo)
            {
                if (mIsRecording)
                {
                    Debug.Log("RM: BRIRERELCameraStopRecordVideo ");
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStopRecordVideo, null);

                }
                else
                {
                    Debug.Log("RM: BRIRERELCameraStartRecordVideo ");
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo, null);
                }
            } else {
                Debug.Log("RM: BRIRERELCameraStartShootPhoto ");
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStartShootPhoto, null);
            }
        }

        /// <summary>
        /// Fetches both volume settings asynchronously; each successful reply goes through
        /// onUpdate*, which marks the value as fetched before moving the slider.
        /// </summary>
        public void getVoiceFixed() {
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELMainControllerGetRecordSetting, delegate (BRIRERELResult result) {
                if (result.Succeeded) {
                    onUpdateRecordVoice(BRIRERELKeys.BRIRERELMainControllerGetRecordSetting, result.Value.IntValue);
                }
            });

            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELMainControllerGetPlayRecordSetting, delegate (BRIRERELResult result) {
                if (result.Succeeded) {
                    onUpdatePlayVoice(BRIRERELKeys.BRIRERELMainControllerGetPlayRecordSetting, result.Value.IntValue);
                }
            });
        }

        /// <summary>
        /// Sends the given state widened to long with no range check.
        /// </summary>
        public void setRecordState(int state) {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerRecordState, (long)state, null);
        }

        /// <summary>
        /// Reads the input field text, e.g. "12" sends 12. Empty, non-numeric or out-of-range text
        /// makes int.Parse throw; it is logged and nothing is sent.
        /// </summary>
        public void setPlayAttribute() {
            Text fixedNumber = transform.Find("Viewport/Content/playNode/InputField/Text").GetComponent<Text>();
            int temp = -1;
            try {
                temp = int.Parse(fixedNumber.text);
            } catch (Exception e) {
                Debug.LogError("PlayRecord EffectID not value : " + e.ToString());
                return;
            }

            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerPlayRecordAttr, (long)temp, null);
        }

        /// <summary>
        /// With no fetched value pending, the slider value is truncated to int and sent. After
        /// onUpdatePlayVoice stores 40, the next call sees 40, sends nothing and clears the marker,
        /// so only a later call sends. The marker is always cleared at the end.
        /// </summary>
        public void setPlayVoice() {
            Slider slider = transform.Find("Viewport/Content/voiceNode/playSlider").GetComponent<Slider>();
            if (playVoiceValue == -1) {
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerSetPlayRecordSetting, (long)(int)slider.value, null);
            }
            
            playVoiceValue = -1;
        }

        /// <summary>
        /// Same skip-once rule as setPlayVoice, using recordVoiceValue and the record setting key.
        /// </summary>
        public void setRecordVoice() {
            Slider slider = transform.Find("Viewport/Content/recordVoiceNode/playSlider").GetComponent<Slider>();
            if (recordVoiceValue == -1) {
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerSetRecordSetting, (long)(int)slider.value, null);
            }

            recordVoiceValue = -1;
        }

        /// <summary>
        /// When sound is enabled it sends false plus StopRecordSound, otherwise true plus
        /// StartRecordSound. The two requests are sent one after the other, and the second does not
        /// wait for the first reply.
        /// </summary>
        public void OnPlaySoundSwitchButtonClicked()
        {
            Int64 commandId = BRIRERELCommonTestID.StartRecordSound;
            Int64 namedValue = 1;
            if (mPlaySoundEnabled == true)
            {
                namedValue = 0;
                commandId = BRIRERELCommonTestID.StopRecordSound;
            }

            // namedValue is 1 only in the not-enabled case, so the bool sent is the opposite of
            // mPlaySoundEnabled.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, new BRIRERELBoolParamValue(namedValue == 1 ? true : false), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debug.Log("RM: Set Succeeded");
                }
            });
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCommonTest, commandId, null);
        }

        /// <summary>
        /// Sends a fixed test id through the common test key, as the video cache handlers below do
        /// with their own ids.
        /// </summary>
        public void OnPlayCacheSoundButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCommonTest, BRIRERELCommonTestID.PlayRecordSound, null);
        }

        public void OnStartVideoCacheButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCommonTest, BRIRERELCommonTestID.StartRecordVideo, null);
        }

        public void OnStopVideoCacheButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCommonTest, BRIRERELCommonTestID.StopRecordVideo, null);
        }

        public void OnPlayVideoCacheButtonClicked()
        {
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCommonTest, BRIRERELCommonTestID.PlayRecordVideo, null);
        }

        /// <summary>
        /// Each lookup chains GetComponent on Find; a missing path throws, the catch only logs, and
        /// every field after the failing one stays null. The photo labels map Text3 to 720, Text2
        /// to 1080 and Text1 to 2K.
        /// </summary>
        private void InitUI()
        {
            try {
                this.mCameraActionButtonText = transform.Find("Viewport/Content/CameraActionNode/Button/Text").GetComponent<Text>();
                this.mCameraActionButtonText.text = "拍照";
                this.mCameraVideoText = transform.Find("Viewport/Content/CameraModeNode/RecordVideo").GetComponent<Text>();
                this.mCameraCaptureText = transform.Find("Viewport/Content/CameraModeNode/TakePhoto").GetComponent<Text>();
                this.mCameraVideo720P30Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T720_30").GetComponent<Text>();
                this.mCameraVideo720P60Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T720_60").GetComponent<Text>();
                this.mCameraVideo1080P30Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T1080_30").GetComponent<Text>();
                this.mCameraVideo1080P60Text = transform.Find("Viewport/Content/CameraVideoSizeNode/T1080_60").GetComponent<Text>();

                this.mCameraPhotoSize720Text = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text3").GetComponent<Text>();
                this.mCameraPhotoSize1080Text = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text2").GetComponent<Text>();
                this.mCameraPhotoSize2KText = transform.Find("Viewport/Content/CameraPhotoSizeNode/Text1").GetComponent<Text>();

                this.mPlaySoundButtonText = transform.Find("Viewport/Content/PlaySoundNode/PlaySoundButton/Text").GetComponent<Text>();
            } catch (Exception e) {
                Debug.Log("RM: InitUI Exception " + e.ToString());
            }
        }

        /// <summary>
        /// Hours are dropped by the modulo: 3725 seconds gives sec 5 and min 62 % 60 = 2, so
        /// "02:05".
        /// </summary>
        private string GetCurrentRecordingTime()
        {
            int sec = mRecordingTimeInSeconds % 60;
            int min = (mRecordingTimeInSeconds / 60) % 60;

            String s = String.Format("{0:D2}:{1:D2}", min, sec);
            return s;
        }

        /// <summary>
        /// Stores the fetched value in the marker before moving the slider, so a setPlayVoice call
        /// during or after the move skips sending it back.
        /// </summary>
        private void onUpdatePlayVoice(BRIRERELKeys key, int message) {
            Slider slider = transform.Find("Viewport/Content/voiceNode/playSlider").GetComponent<Slider>();
            playVoiceValue = message;
            slider.value = message;
        }

        /// <summary>
        /// Record-volume counterpart of onUpdatePlayVoice, setting recordVoiceValue before the
        /// slider.
        /// </summary>
        private void onUpdateRecordVoice(BRIRERELKeys key, int message) {
            Slider slider = transform.Find("Viewport/Content/recordVoiceNode/playSlider").GetComponent<Slider>();
            recordVoiceValue = message;
            slider.value = message;
        }

        /// <summary>
        /// Sends 2.4 as a float param on the transmission rate key and logs only on success; the
        /// next two handlers send 3.4 and 6.0 the same way.
        /// </summary>
        public void OnNormalButtonClicked()
        {
            BRIRERELParamValue param = new BRIRERELFloatParamValue(2.4f);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoTransRate, param, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("BRIRERELCameraVideoTransRate Set 2.4Mbps");
                }
            });
        }

        public void OnGoodButtonClicked()
        {
            BRIRERELParamValue param = new BRIRERELFloatParamValue(3.4f);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoTransRate, param, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("BRIRERELCameraVideoTransRate Set 3.4Mbps");
                }
            });
        }

        public void OnBestButtonClicked()
        {
            BRIRERELParamValue param = new BRIRERELFloatParamValue(6.0f);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoTransRate, param, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("BRIRERELCameraVideoTransRate Set 6.0Mbps");
                }
            });
        }
#endregion
    }
}
