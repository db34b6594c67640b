/*
 * Records short voice clips, lists the saved clips and plays them on a connected device through
 * BRIRERELCommandController. A press on the record button is split by a 0.2-second timer: a tap
 * opens the clip list and a long press hands the pointer to mRecordAudioControl to record.
 * Finished recordings arrive through the stop-record event, are pushed to the device as files and
 * played there by a numeric ID parsed from the file name. One play status, set through
 * MGlobalAudioItemStatus, is broadcast as an event that this same panel receives to update every
 * list item, so mPlaySoundID must hold the right ID before each status change. Clips are files
 * under Common.DataPath + "RecordAudio/", and a separate path can decode a clip's Opus packets and
 * play it locally through an AudioSource.
 */
using BRIREREL;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using COMMON;
using System;
using System.IO;
using ValnoRex;
using System.Threading;
using System.Timers;
using System.Linq;
using UnityEngine.EventSystems;
using Base.TOOL;
using Base.CONTROL;
using COMMON.Module;
using Module.MediaLibrary;
using Module.Tutorial;
using Concentus.Structs;


namespace RecordAudio
{
    /// <summary>
    /// Must sit on an object with a RectTransform, because Awake and SetPositionHeight read and
    /// move its anchoredPosition.
    /// </summary>
    public class RecordAudioPanel : MonoBehaviour
    {
        /// <summary>
        /// Awake hooks this button's pointer-down, pointer-up and drag actions and OnDestroy
        /// unhooks them; together they tell a tap from a long press.
        /// </summary>
        public DragProxy mRecordAudioBtn;

        public Button mCloseRecordAudioBtn;

        /// <summary>
        /// Shown and set to its "Playing" state while a clip plays or loops, and hidden for every
        /// other status.
        /// </summary>
        public Animator mAudioPlayAnim;

        //消息界面
        public GameObject mRecordAudioMsgPanel;

        //录制界面指引
        public GameObject mRecodeAudioGuideTipsRoot;

        /// <summary>
        /// Dragging the list fires OnDragTest, which hides the pop-up button menu.
        /// </summary>
        public DragPopItem mScrollRectDragProxy;

        public Text mRecodeAudioGuideTipText;

        public ScrollRect mScrollRect;

        /// <summary>
        /// Only the local decode path plays through this source, and StopAudioSource stops it
        /// before device playback or recording starts.
        /// </summary>
        public AudioSource mPlayAudioSource;

        /// <summary>
        /// AddItem keeps its totalCount equal to the item list count, tip entry included.
        /// </summary>
        public LoopScrollRect mLoopScrollRect;
        //录制音频列表为空的提示
        public GameObject mAudioMsgEmptyTips;

        /// <summary>
        /// AddItem resizes this background from the number of entries.
        /// </summary>
        public RectTransform mScrollRectBg;

        public GameObject mPopBtnRoot;

        public GameObject mPopBtnPosRoot;

        //设置音质
        public static int mFrameSize = 960;//创建录音的片段数“片段”，也就是有多少个“片段数量”、也可以理解为“多少个”“一截”等等等等，

        /// <summary>
        /// InitView passes these settings with mFrameSize to mRecordAudioComponent.Init, and the
        /// decoder uses them too: one 960-sample frame at 48000 Hz is 960 / 48000 = 0.02 s of mono
        /// audio.
        /// </summary>
        public static int mSamplingRate = 48000;//采样率

        public static int mBitRate = 12000;//音频码率

        /// <summary>
        /// Passed to Init as the recording length limit.
        /// </summary>
        public static int mMaxRecordTime = 60;//创建录音长度，一般为60s

        /// <summary>
        /// AddItem deletes a file once the list holds more than this plus one entry, so 10 allows
        /// 10 recordings beside the fixed tip entry.
        /// </summary>
        public static int mMaxMsgLength = 10;

        /// <summary>
        /// A clip recorded while the list is closed is sent under this shared ID rather than the ID
        /// from its file name, so each such send reuses it.
        /// </summary>
        public static uint mConstFileID = 65536;

        public RecordAudioControl mRecordAudioControl;

        public RecordAudioComponent mRecordAudioComponent;

        /// <summary>
        /// Re-sorted by fileID from largest to smallest after every AddItem; its indices are the
        /// ones the list view and play events use.
        /// </summary>
        private List<RecordAudioItemData> mAudioRecordItemList;

        /// <summary>
        /// Chosen by the simulator flag; OnDestroy makes the same factory call to remove the
        /// connection listener.
        /// </summary>
        private IControl mControl;

        private Coroutine mDelayHideGuideTipsCoroutine;

        /// <summary>
        /// Saved at pointer-down because LongPress runs later from a coroutine and must pass the
        /// original press to mRecordAudioControl.
        /// </summary>
        private PointerEventData mPressPointerEventData;

        /// <summary>
        /// True from pointer-down until the 0.2 s timer claims the press as a long press or
        /// pointer-up claims it as a tap; whichever clears it first decides.
        /// </summary>
        private bool isStartRecordPress = false;

        /// <summary>
        /// ID of the clip the device was last asked to play; the status setter sends it with each
        /// status change and the device status listener compares reported IDs with it.
        /// </summary>
        private uint mPlaySoundID;

        private EAudioItemStatus mGlobalAudioItemStatus;

        /// <summary>
        /// Index of the clip last played from the list; -1 until a clip is picked.
        /// </summary>
        private int mSelectItemIndex = -1;

        /// <summary>
        /// Serializes decode threads so only one at a time fills and reads DecodeAudioList.
        /// </summary>
        object Decodelock = new object();

        /// <summary>
        /// Decoded PCM frames in file order, each mFrameSize samples long.
        /// </summary>
        private List<short[]> DecodeAudioList;

        /// <summary>
        /// Kept so a new playback or StopAudioSource can stop the previous polling coroutine.
        /// </summary>
        private Coroutine mIAudioPlayStatusCheck;

        /// <summary>
        /// Created on the first decoded frame as a mono decoder at mSamplingRate and reused
        /// afterwards.
        /// </summary>
        private OpusDecoder mOpusDecoder;

        /// <summary>
        /// Carries the file path and loop flag into the decode thread, whose start method takes a
        /// single object.
        /// </summary>
        class DecodeParam
        {
            /// <summary>
            /// 路径
            /// </summary>
            public string path;
            /// <summary>
            /// 模式
            /// </summary>
            public bool mode;
            public DecodeParam(string filename,bool isLoop)
            {
                this.path = filename;
                this.mode = isLoop;
            }
        }

        /// <summary>
        /// Shifts the panel left by the notch height, subscribes to events and button actions,
        /// builds the list, and then applies the current connection state at once through
        /// OnRobotConnect, so starting while disconnected resets the panel.
        /// </summary>
        private void Awake()
        {
            //适配刘海屏
            Vector2 anchoredPosition = gameObject.transform.GetComponent<RectTransform>().anchoredPosition;
            gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x - GlobeValue.NotchHeight, anchoredPosition.y);

            // The start and stop record events come from outside; the item state change event is
            // the one this panel's own status setter sends.
            EventMachine.Register(CommonEventID.Event_PlayRecordAudio, ClickPlayRecordAudio);
            EventMachine.Register(CommonEventID.Event_StartRecordAudio, StartRecordAudio);
            EventMachine.Register(CommonEventID.Event_StopRecordAudio, StopRecordAudio);
            EventMachine.Register(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);
            EventMachine.Register(TutorialEventID.CloseButtonClick, OnCloseButtonClick);
            mRecordAudioBtn.OnPointerDownAction += OnPointerDown;
            mRecordAudioBtn.OnPointerUpAction += OnPointerUp;
            mRecordAudioBtn.OnDragAction += OnDrag;
            mScrollRectDragProxy.OnDragAction += OnDragTest;
            InitView();
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            OnRobotConnect(mControl.IsConnect());
            // A play-status report ends only a one-shot play: while looping, or for any other
            // sound ID, the report is ignored, and only a matching ID that is no longer playing
            // sets ENormal.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemPlaySoundStatus, this, (result) =>
              {
                  if (result.Succeeded)
                  {
                      BRIRERELPlaySoundStatusParamValue paramV = result.Value as BRIRERELPlaySoundStatusParamValue;
                      if (MGlobalAudioItemStatus == EAudioItemStatus.EPlaying)
                      {
                          if (paramV.SoundID == mPlaySoundID)
                          {
                              if (!paramV.IsPlaying)
                              {
                                  MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                              }
                          }
                      }
                  }
              }, true);
        }

        /// <summary>
        /// Ensures the folder exists, adds the fixed "1_1" tip entry and then every file whose path
        /// lacks "temp", hides the list and tips, and initialises the recorder with the static
        /// settings.
        /// </summary>
        void InitView()
        {
            mAudioRecordItemList = new List<RecordAudioItemData>();
            string targetDir = Common.DataPath + "RecordAudio/";
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            //设置第0个消息
            AddItem("1_1");
            string[] files = Directory.GetFiles(targetDir);
            UnityEngine.Debug.Log("Awake:Length:" + files.Length);
            foreach (string file in files)
            {
                // The test runs on the full path, so "temp" anywhere in it, folder included, keeps
                // a file out of the list.
                if (!file.Contains("temp"))
                {
                    AddItem(file);
                }
            }
            mRecordAudioMsgPanel.SetActive(false);
            mRecordAudioBtn.gameObject.SetActive(true);
            mRecordAudioComponent.Init(mSamplingRate, mBitRate, mFrameSize, mMaxRecordTime);
            mRecordAudioControl.SetAudioPanelShow(false);
            mRecodeAudioGuideTipsRoot.SetActive(false);
        }

        /// <summary>
        /// Scrolling the list closes the pop-up menu.
        /// </summary>
        private void OnDragTest(PointerEventData eventData)
        {
            mPopBtnRoot.SetActive(false);
        }


        /// <summary>
        /// Undoes every Awake registration and also sends a stop for mPlaySoundID, whether or not
        /// anything is playing.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_PlayRecordAudio, ClickPlayRecordAudio);
            EventMachine.Unregister(CommonEventID.Event_StartRecordAudio, StartRecordAudio);
            EventMachine.Unregister(CommonEventID.Event_StopRecordAudio, StopRecordAudio);
            EventMachine.Unregister(RecordAudioEventID.ERecordAudioItemStateChange, OnAudioItemStateChange);
            EventMachine.Unregister(TutorialEventID.CloseButtonClick, OnCloseButtonClick);
            mRecordAudioBtn.OnPointerDownAction -= OnPointerDown;
            mRecordAudioBtn.OnPointerUpAction -= OnPointerUp;
            mRecordAudioBtn.OnDragAction -= OnDrag;
            mScrollRectDragProxy.OnDragAction -= OnDragTest;
            BRIRERELCommandController.Instance().StopListening(this);
            ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
            StopSoundFile(mPlaySoundID);
        }

        /// <summary>
        /// Sets y to pHeight and moves x left by NotchHeight from its current value, so each call
        /// shifts x once more on top of the shift made in Awake.
        /// </summary>
        public void SetPositionHeight(int pHeight)
        {
            Vector2 anchoredPosition = gameObject.transform.GetComponent<RectTransform>().anchoredPosition;
            gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x - GlobeValue.NotchHeight, pHeight);
        }

        private void OnCloseButtonClick(params object[] args)
        {
            bool needDelay = false;
            UnityEngine.Debug.Log("...AudioRecordLongPressGuide:" + StatisticManager.GetStatisticValue(StatisticType.AudioRecordLongPressGuide) + "...AudioRecordClickGuide:" + StatisticManager.GetStatisticValue(StatisticType.AudioRecordClickGuide));
            // The long-press tip comes first; the open-panel tip appears on a later close only
            // once the long-press counter is non-zero. Counting as soon as a tip shows means each
            // tip appears at most once through this path.
            if (StatisticManager.GetStatisticValue(StatisticType.AudioRecordLongPressGuide) == 0)
            {
                StatisticManager.Count(StatisticType.AudioRecordLongPressGuide);
                mRecodeAudioGuideTipsRoot.SetActive(true);
                mRecodeAudioGuideTipText.text = "record_audio_long_press_tips".GetTextByKey();
                needDelay = true;
            }
            else if (StatisticManager.GetStatisticValue(StatisticType.AudioRecordClickGuide) == 0)
            {
                StatisticManager.Count(StatisticType.AudioRecordClickGuide);
                mRecodeAudioGuideTipsRoot.SetActive(true);
                mRecodeAudioGuideTipText.text = "record_audio_open_panel_tips".GetTextByKey();
                needDelay = true;
            }
            if (needDelay)
            {
                // The tip hides after 5 s unless LongPress or OnClick hides it first and stops
                // this coroutine.
                mDelayHideGuideTipsCoroutine = StartCoroutine(IDelayHideGuideTips());
            }
        }

        /// <summary>
        /// args[0] is the connection flag; losing the connection resets the status, closes the
        /// panel and clears every item, while connecting changes nothing here.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            if (!(bool)args[0])
            {
                // The setter's broadcast already resets items whose ID differs from mPlaySoundID;
                // the loop below then clears the rest, matching ID included.
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                ClickCloseBtn();
                for (int i = 0; i < mAudioRecordItemList.Count; i++)
                {
                    mAudioRecordItemList[i].status = EAudioItemStatus.ENormal;
                }
            }
        }

        /// <summary>
        /// OnPointerUp and OnDisable stop all coroutines, which also cancels this timer.
        /// </summary>
        IEnumerator IDelayHideGuideTips()
        {
            yield return new WaitForSeconds(5);
            mRecodeAudioGuideTipsRoot.SetActive(false);
        }

        /// <summary>
        /// args are the sound ID and status from the setter's broadcast. Items with that fileID
        /// take the status and all others return to ENormal; with the shared ID 65536 from a direct
        /// send, no list item matches unless one has that ID, so all show normal while the animator
        /// still plays.
        /// </summary>
        private void OnAudioItemStateChange(params object[] args)
        {
            uint fileid = (uint)args[0];
            EAudioItemStatus status = (EAudioItemStatus)args[1];
            for (int i = 0; i < mAudioRecordItemList.Count; i++)
            {
                if (mAudioRecordItemList[i].fileID == fileid)
                {
                    mAudioRecordItemList[i].status = status;
                }
                else
                {
                    mAudioRecordItemList[i].status = EAudioItemStatus.ENormal;
                }
            }
            if(status==EAudioItemStatus.EPlaying||status==EAudioItemStatus.EPlayLooping)
            {
                mAudioPlayAnim.gameObject.SetActive(true);
                // SetActive(true) leaves the object inactive in the hierarchy if a parent is
                // inactive, and Play is called only when it is active.
                if(mAudioPlayAnim.gameObject.activeInHierarchy)
                {
                    mAudioPlayAnim.Play("Playing");
                }
            }
            else
            {
                mAudioPlayAnim.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Relies on this exact child path; the view there starts with one cell per list entry.
            transform.Find("Root/AudioMsgPanel/Left/ScrollView").GetComponent<InitOnStart>().totalCount = mAudioRecordItemList.Count;
        }

        /// <summary>
        /// Stops local playback, every coroutine including the press timer, clears the press flag
        /// and stops any recording, so nothing continues while the panel is hidden.
        /// </summary>
        private void OnDisable()
        {
            StopAudioSource();
            StopAllCoroutines();
            isStartRecordPress = false;
            mRecordAudioControl.StopRecordAudio();
        }


        #region 录音按钮操作

        /// <summary>
        /// With no connection the flag stays false, so the following pointer-up skips OnClick and
        /// only forwards the release to mRecordAudioControl.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!mControl.IsConnect())
            {
                Toast.MakeMessage("single_device_not_connect".GetTextByKey(), ToastSheme.Warning);
                return;
            }
            mPressPointerEventData = eventData;
            isStartRecordPress = true;
            StartCoroutine(LongPressBtn());
        }

        /// <summary>
        /// StopAllCoroutines cancels the 0.2 s timer, so a flag that is still true means the
        /// release came first and counts as a tap. It also stops the tip timer and the local play
        /// poll.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {

            StopAllCoroutines();
            if (isStartRecordPress)
            {
                OnClick();
            }
            isStartRecordPress = false;
            // Forwarded on every release, so the recorder sees the end of a long press as well.
            mRecordAudioControl.OnPointerUp(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            mRecordAudioControl.OnDrag(eventData);
        }

        /// <summary>
        /// Held for 0.3 s, the timer fires at 0.2 s with the flag true, clears it and calls
        /// LongPress; the release then finds it false and skips OnClick.
        /// </summary>
        IEnumerator LongPressBtn()
        {
            yield return new WaitForSeconds(0.2f);
            if (isStartRecordPress)
            {
                isStartRecordPress = false;
                LongPress();
            }
        }

        /// <summary>
        /// Counting the long-press statistic stops OnCloseButtonClick from offering that tip again.
        /// </summary>
        void LongPress()
        {
            mRecordAudioControl.OnPointerDown(mPressPointerEventData);
            StatisticManager.Count(StatisticType.AudioRecordLongPressGuide);
            mRecodeAudioGuideTipsRoot.SetActive(false);
            if (mDelayHideGuideTipsCoroutine != null)
            {
                StopCoroutine(mDelayHideGuideTipsCoroutine);
            }
        }

        /// <summary>
        /// Swaps the record button for the list panel and cancels any guide tip.
        /// </summary>
        void OnClick()
        {
            mRecordAudioBtn.gameObject.SetActive(false);
            mRecordAudioMsgPanel.SetActive(true);
            mRecordAudioControl.SetAudioPanelShow(true);
            //统计
            StatisticManager.Count(StatisticType.AudioRecordClickGuide);
            mRecodeAudioGuideTipsRoot.SetActive(false);
            if (mDelayHideGuideTipsCoroutine != null)
            {
                StopCoroutine(mDelayHideGuideTipsCoroutine);
            }
            //通知飞行界面
            EventMachine.SendEvent(CommonEventID.Event_RecordAudio_OpenMsgPanel, true);
            if (MGlobalAudioItemStatus == EAudioItemStatus.EPlayLooping)
            {
                // Invoke calls the method by name, so renaming RollToLoopItem would leave this
                // call doing nothing.
                Invoke("RollToLoopItem", 0.01f);
            }
        }

        #endregion

        #region 播放录音
        //长按播放单元
        public void OnLongPressItem(RecordAudioItem Item)
        {
        }

        #endregion

        public void OnDeleteAudioFile()
        {

        }

        #region Pop菜单消息
        /// <summary>
        /// Plays the selected clip again in loop mode through PlayRecordAudio, which tries the
        /// device's copy first and pushes the file only if that play fails.
        /// </summary>
        public void OnPlayLoopAudio()
        {
            mPopBtnRoot.SetActive(false);
            // mSelectItemIndex is only set when an item starts playing from the list; before that
            // no clip is chosen and there is nothing to loop.
            if (mSelectItemIndex < 0)
            {
                return;
            }
            PlayRecordAudio(GetFileName(mSelectItemIndex), true);
        }
        #endregion
        #region 音频播放Source处理
        /// <summary>
        /// The poll coroutine is stopped before the source, since it would otherwise see isPlaying
        /// go false and broadcast ENormal.
        /// </summary>
        private void StopAudioSource()
        {
            if (mIAudioPlayStatusCheck != null)
            {
                StopCoroutine(mIAudioPlayStatusCheck);
                mIAudioPlayStatusCheck = null;
            }
            if (mPlayAudioSource.isPlaying)
            {
                mPlayAudioSource.Stop();
            }
        }

        #endregion

        #region 全局状态定义
        /// <summary>
        /// Every set, even to the same value, logs and broadcasts, and listeners get whatever
        /// mPlaySoundID holds at that moment.
        /// </summary>
        public EAudioItemStatus MGlobalAudioItemStatus
        {
            get
            {
                return mGlobalAudioItemStatus;
            }
            set
            {
                UnityEngine.Debug.Log("EAudioItemStatus--------------->");
                mGlobalAudioItemStatus = value;
                //发送状态事件
                EventMachine.SendEvent(RecordAudioEventID.ERecordAudioItemStateChange, mPlaySoundID, mGlobalAudioItemStatus);
            }
        }
        #endregion

        #region 播放、传输文件
        //传输文件
        private void TransformSoundFile(string pFilePath, uint pFileID, Action<bool> pCallBack)
        {
            // Pushes the local file to the device under pFileID; pCallBack receives only the
            // success flag.
            BRIRERELFileInfoParamValue info = new BRIRERELFileInfoParamValue();
            info.FilePath = pFilePath;
            info.FileID = pFileID;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemPushFile, info, (result) =>
            {
                pCallBack?.Invoke(result.Succeeded);
            });
        }
        //播放文件
        private void PlaySoundFile(uint pFileID, bool pIsLoop, Action<bool> pCallBack)
        {
            // Interrupt mode is requested for every play made here.
            BRIRERELPlaySoundCtrlParamValue playPlaySoundCtrlParamValue = new BRIRERELPlaySoundCtrlParamValue();
            playPlaySoundCtrlParamValue.SoundID = pFileID;
            playPlaySoundCtrlParamValue.PlayMode = BRIRERELPlaySoundMode.Interrupt;
            // A loop is requested as PlayTimes 0 with PlayInterval 1, a single play as PlayTimes 1
            // with PlayInterval 0.
            if (pIsLoop)
            {
                playPlaySoundCtrlParamValue.PlayInterval = 1;
                playPlaySoundCtrlParamValue.PlayTimes = 0;
            }
            else
            {
                playPlaySoundCtrlParamValue.PlayInterval = 0;
                playPlaySoundCtrlParamValue.PlayTimes = 1;
            }
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemPlaySound, playPlaySoundCtrlParamValue, (result) =>
            {
                pCallBack?.Invoke(result.Succeeded);
            });
        }
        //停止播放文件
        private void StopSoundFile(uint pFileID)
        {
            // Sent without a callback, so the result is not checked.
            BRIRERELPlaySoundCtrlParamValue playPlaySoundCtrlParamValue = new BRIRERELPlaySoundCtrlParamValue();
            playPlaySoundCtrlParamValue.SoundID = pFileID;
            playPlaySoundCtrlParamValue.PlayMode = BRIRERELPlaySoundMode.Stop;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemPlaySound, playPlaySoundCtrlParamValue, null);
        }
        #endregion

        #region 列表处理
        /// <summary>
        /// 根据index获取文件名
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetFileName(int index)
        {
            // An index at or past the end yields "0"; passed to PlayRecordAudio, "0" has no
            // underscore, so GetFileID gives the current UTC seconds as its ID.
            if (index >= mAudioRecordItemList.Count)
            {
                return "0";
            }
            return mAudioRecordItemList[index].fileName;
        }

        /// <summary>
        /// Out-of-range indices log a warning and return null rather than throwing.
        /// </summary>
        public RecordAudioItemData GetRecordAudioItemDataByIndex(int index)
        {
            if (index < 0 || index >= mAudioRecordItemList.Count)
            {
                UnityEngine.Debug.LogWarning("index < 0 || index > totalnum");
                return null;
            }
            return mAudioRecordItemList[index];
        }

        public int GetRecordItemListCount()
        {
            return mAudioRecordItemList.Count;
        }

        /// <summary>
        /// An out-of-range index falls back to the current UTC seconds, the same fallback GetFileID
        /// uses.
        /// </summary>
        private uint GetFileIDByIndex(int pIndex)
        {
            if (pIndex < 0 || pIndex >= mAudioRecordItemList.Count)
            {
                UnityEngine.Debug.LogWarning("index < 0 || index > totalnum");
                return (uint)BRIRERELHelper.UTCTimeFrom1970InSeconds();
            }
            return mAudioRecordItemList[pIndex].fileID;
        }

        /// <summary>
        /// The ID is the digits before the first underscore of the last path segment:
        /// "dir/12345_7.opus" gives 12345. With no underscore, a leading one or a trailing one, it
        /// is the current UTC seconds instead.
        /// </summary>
        private uint GetFileID(string filePath)
        {
            uint fileID;
            string fileName = filePath.Replace('\\', '/');
            fileName = fileName.Substring(fileName.LastIndexOf('/') + 1);
            int KeyIndex = fileName.IndexOf('_');
            if (KeyIndex <= 0 || KeyIndex + 1 >= fileName.Length)
            {
                fileID = (uint)BRIRERELHelper.UTCTimeFrom1970InSeconds();
            }
            else
            {
                // A prefix that does not parse leaves fileID at 0, which sorts below every other
                // ID.
                uint.TryParse(fileName.Substring(0, KeyIndex), out fileID);
            }
            return fileID;
        }

        /// <summary>
        /// 文件的名字+时间戳，从文件的名字中获取时间戳
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private int GetTimeFromFileName(string filename)
        {
            // Strips the folder and the extension when a name remains between them, then reads the
            // number after the first underscore: "dir/12345_7.opus" gives 7. "1_1" has no slash or
            // dot, so it stays whole and gives 1; the result goes only into analytics data.
            string fileName = filename.Replace('\\', '/');
            int dotIndex = fileName.LastIndexOf('/');
            int gitIndex = fileName.LastIndexOf('.');
            if (gitIndex - dotIndex - 1 > 0)
            {
                fileName = fileName.Substring(dotIndex + 1, gitIndex - dotIndex - 1);
            }
            int fileTime = 1;
            int KeyIndex = fileName.IndexOf('_');
            if (KeyIndex <= 0 || KeyIndex + 1 >= fileName.Length)
            {
                return fileTime;
            }
            // A non-numeric suffix leaves fileTime at 0.
            int.TryParse(fileName.Substring(KeyIndex + 1), out fileTime);
            return fileTime;
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="filePath"></param>
        private void AddItem(string filePath)
        {
            // Adds one entry, re-sorts, resizes the background for 1, 2, 3 or more entries, trims
            // past the cap and updates the view's count and scroll mode.
            uint fileID = GetFileID(filePath);
            UnityEngine.Debug.Log("fileID:" + fileID);
            RecordAudioItemData recordAudioItemData = new RecordAudioItemData(fileID, filePath, EAudioItemStatus.ENormal);
            mAudioRecordItemList.Add(recordAudioItemData);
            mAudioRecordItemList.Sort((s1, s2) => -s1.fileID.CompareTo(s2.fileID));
            if (mAudioRecordItemList.Count <= 1)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 400);
            }
            else if (mAudioRecordItemList.Count == 2)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 430);
            }else if (mAudioRecordItemList.Count == 3)
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 530);
            }
            else
            {
                mScrollRectBg.sizeDelta = new Vector2(498, 560);
            }
            if (mAudioRecordItemList.Count > mMaxMsgLength + 1)
            {
                // Removes the entry just above the last one, which is the oldest recording when
                // the tip entry sorts last. With 11 recordings plus the tip, 12 > 11, so index 10
                // is deleted from disk and the list, leaving 11.
                File.Delete(mAudioRecordItemList[mAudioRecordItemList.Count - 2].fileName);
                mAudioRecordItemList.RemoveAt(mAudioRecordItemList.Count - 2);
            }
            // Up to two entries the list is clamped; from three on it may overscroll elastically.
            if (mAudioRecordItemList.Count > 2)
            {
                mLoopScrollRect.movementType = LoopScrollRect.MovementType.Elastic;
            }
            else
            {
                mLoopScrollRect.movementType = LoopScrollRect.MovementType.Clamped;
            }
            mLoopScrollRect.totalCount = mAudioRecordItemList.Count;
        }
        #endregion

        #region 音频录制控制
        /// <summary>
        /// Also stops any recording in progress; OnRobotConnect calls it when the connection drops.
        /// </summary>
        public void ClickCloseBtn()
        {
            mRecordAudioControl.HideAllRoot();
            mRecordAudioControl.SetAudioPanelShow(false);
            mRecordAudioControl.StopRecordAudio();
            mRecordAudioBtn.gameObject.SetActive(true);
            mRecordAudioMsgPanel.SetActive(false);
            EventMachine.SendEvent(CommonEventID.Event_RecordAudio_OpenMsgPanel, false);
        }

        /// <summary>
        /// Invoked 0.05 s after a kept clip is added, and refills the cells from the first one only
        /// while the list panel is open.
        /// </summary>
        void SetToBottom()
        {
            UnityEngine.Debug.Log("SetToBottom");
            if (mRecordAudioMsgPanel.activeSelf)
            {
                mLoopScrollRect.RefillCells(0);
            }
        }

        /// <summary>
        /// Scrolls so the looping item is in view. With totalCount 6, index 4 equals 6 - 2 and
        /// scrolls to 2; index 3 scrolls to 2; index 0 scrolls to 0.
        /// </summary>
        void RollToLoopItem()
        {
            UnityEngine.Debug.Log("RollToLoopItem");
            if (mRecordAudioMsgPanel.activeSelf)
            {
                if (mSelectItemIndex == 0)
                {
                    //第0个消息是本地提示不是数据
                    mLoopScrollRect.SrollToCell(mSelectItemIndex, 100000f);
                }
                else if (mSelectItemIndex == mLoopScrollRect.totalCount - 2)
                {
                    mLoopScrollRect.SrollToCell(mSelectItemIndex - 2, 100000f);

                }
                else
                {
                    mLoopScrollRect.SrollToCell(mSelectItemIndex - 1, 100000f);
                }
            }
        }

        //开始录制"START_RECORD"
        private void StartRecordAudio(params object[] args)
        {
            // Local playback stops when a recording starts.
            StopAudioSource();
        }

        //结束录制"STOP_RECORD"
        private void StopRecordAudio(params object[] args)
        {
            // args[0] is the stop mode and, for a finished recording, args[1] is the clip's file
            // path.
            EAudioRecordStop mode = (EAudioRecordStop)args[0];
            if (mode == EAudioRecordStop.ENormalRecordStop || mode == EAudioRecordStop.EMaxRecordStop)
            {
                
                string filename = (string)args[1];
                Dictionary<string,string> dict = new Dictionary<string, string>();
                // Analytics record the game mode, whether recording started with the list open,
                // and the number after the underscore in the file name.
                dict.Add("type",mControl.GetCurrState()==BRIRERELAppPage.SinglePlayer?"solo":"battle");
                dict.Add("label",mRecordAudioMsgPanel.activeSelf?"start_record_in_panel":"start_record_direct");
                dict.Add("data",GetTimeFromFileName(filename).ToString());

                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio", dict);
                // mPlaySoundID still holds the previous ID at this point, so this broadcast
                // carries that ID.
                MGlobalAudioItemStatus = EAudioItemStatus.ETransing;
                uint filedid = GetFileID(filename);
                // With the panel open the clip is kept and listed under its own ID; with it closed
                // the clip is only sent using the shared fixed ID mConstFileID and deleted after
                // the transfer. The panel's state at sending decides, not its state at the reply.
                bool keepClip = mRecordAudioMsgPanel.activeSelf;
                if (keepClip)
                {
                    mRecordAudioControl.ShowTransMask(true);
                }
                else
                {
                    filedid = mConstFileID;
                    mRecordAudioControl.ShowTransTipsRoot(true);
                }
                // Later status broadcasts and device reports for this send are matched against
                // this ID.
                mPlaySoundID = filedid;
                TransformSoundFile(filename, filedid, (isTransSucceded) =>
                 {
                     UnityEngine.Debug.Log("传输返回:" + isTransSucceded);
                     if (keepClip)
                     {
                         // The clip joins the list whether or not the transfer succeeded.
                         AddItem(filename);
                         Invoke("SetToBottom", 0.05f);
                     }
                     else
                     {
                         //只负责发送
                         File.Delete(filename);//删除文件
                     }
                     if (isTransSucceded)
                     {
                         // Whatever the play result, the tip and mask close; the status ends as
                         // EPlaying on success and ENormal on failure.
                         PlaySoundFile(filedid, false, (isPlaySucceded) =>
                          {
                              MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                              mRecordAudioControl.ShowTransTipsRoot(false);
                              mRecordAudioControl.ShowTransMask(false);
                              UnityEngine.Debug.Log("播放返回:" + isPlaySucceded);
                              if (isPlaySucceded)
                              {
                                  MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                                  //震动
                                  HandheldVibrate.CreateVibrateLevel1();
                              }
                              else
                              {
                                  MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                              }
                          });
                     }
                     else
                     {
                         mRecordAudioControl.ShowTransTipsRoot(false);
                         mRecordAudioControl.ShowTransMask(false);
                         MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                         Toast.MakeMessage("record_audio_send_fail".GetTextByKey(), ToastSheme.Warning);
                     }
                     // The first finished recording shows the open-panel tip once, if no click has
                     // been counted yet.
                     if (StatisticManager.GetStatisticValue(StatisticType.AudioRecordClickGuide) == 0)
                     {
                         StatisticManager.Count(StatisticType.AudioRecordClickGuide);
                         mRecodeAudioGuideTipsRoot.SetActive(true);
                         mRecodeAudioGuideTipText.text = "record_audio_open_panel_tips".GetTextByKey();
                         mDelayHideGuideTipsCoroutine = StartCoroutine(IDelayHideGuideTips());
                     }
                 });
            }
            else
            {
                UnityEngine.Debug.Log("取消录制");
                // The other stop modes cancel silently; only the invalid-length mode shows a
                // toast.
                if (mode == EAudioRecordStop.ECancelRecordStopByInvalid)
                {
                    Toast.MakeMessage("record_audio_length_limit".GetTextByKey(), ToastSheme.Warning);
                }
            }
        }
        #endregion

        #region 音频播放控制

        /// <summary>
        /// args are the list index and loop flag. Tapping the item that is playing once with a
        /// single-play request stops it, as does a loop request on the item already looping; any
        /// other pairing, such as a single play on a looping item, starts a new play.
        /// </summary>
        private void ClickPlayRecordAudio(params object[] args)
        {
            int index = (int)args[0];
            bool isLoop = (bool)args[1];
            StopAudioSource();
            if (index == mSelectItemIndex && MGlobalAudioItemStatus == EAudioItemStatus.EPlaying && !isLoop)
            {
                //处于播放状态的单元，停止播放
                UnityEngine.Debug.Log("停止播放");
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                StopSoundFile(GetFileIDByIndex(index));
            }
            else if (index == mSelectItemIndex && MGlobalAudioItemStatus == EAudioItemStatus.EPlayLooping && isLoop)
            {
                //处于循环播放状态的单元，停止循环播放
                UnityEngine.Debug.Log("停止播放");
                MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                StopSoundFile(GetFileIDByIndex(index));
            }
            else
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("type", mControl.GetCurrState() == BRIRERELAppPage.SinglePlayer ? "solo" : "battle");
                dict.Add("label","start_play_in_list");
                dict.Add("data", GetTimeFromFileName(GetFileName(index)).ToString());
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio",dict);
                dict = new Dictionary<string, string>();
                dict.Add("type", isLoop?"loopPlay":"singlePlay");
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_record_audio_play", dict);
                // Set before playing so RollToLoopItem and OnPlayLoopAudio know which item this
                // is.
                mSelectItemIndex = index;
                PlayRecordAudio(GetFileName(index), isLoop);
            }
        }

        private void PlayRecordAudio(string filename, bool isLoop)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            StopAudioSource();
            uint fileid = GetFileID(filename);
            // Setting the ID first makes the following ENormal broadcast reset every other item
            // before the device replies.
            mPlaySoundID = fileid;
            //处于状态中的音频单元，停止状态，恢复常态
            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
            //直接播放
            PlaySoundFile(fileid, isLoop, (isPlaySucceded) =>
             {
                 UnityEngine.Debug.Log("播放返回:" + isPlaySucceded);
                 if (isPlaySucceded)
                 {
                     if (isLoop)
                     {
                         MGlobalAudioItemStatus = EAudioItemStatus.EPlayLooping;
                     }
                     else
                     {
                         MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                     }
                 }
                 else
                 {
                     //查看机器是否有这个文件
                     MGlobalAudioItemStatus = EAudioItemStatus.ETransing;
                     // Failure leads to one push of the local file and one retry; a second failure
                     // ends in ENormal with no further attempt.
                     mRecordAudioControl.ShowTransMask(true);
                     TransformSoundFile(filename, fileid, (isTransSucceded) =>
                     {
                         UnityEngine.Debug.Log("传输返回:" + isTransSucceded);
                         if (isTransSucceded)
                         {
                             //直接播放
                             PlaySoundFile(fileid, isLoop, (isPlaySucceded2) =>
                             {
                                 mRecordAudioControl.ShowTransMask(false);
                                 UnityEngine.Debug.Log("播放返回:" + isPlaySucceded2);
                                 if (isPlaySucceded2)
                                 {
                                     if (isLoop)
                                     {
                                         MGlobalAudioItemStatus = EAudioItemStatus.EPlayLooping;
                                     }
                                     else
                                     {
                                         MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                                     }
                                 }
                                 else
                                 {
                                     //播放失败
                                     MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                                 }
                             });
                         }
                         else
                         {
                             Toast.MakeMessage("record_audio_send_fail".GetTextByKey(), ToastSheme.Warning);
                             //传输失败
                             mRecordAudioControl.ShowTransMask(false);
                             MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
                         }
                     });
                 }
             });
        }

        #endregion

        #region 弃用
        #region 音频播放
        /// <summary>
        /// Each call starts a new thread; Decodelock makes them run one after another.
        /// </summary>
        private void StartDecode(string filename,bool isLoop = false)
        {
            UnityEngine.Debug.Log("StartDecode");
            if (DecodeAudioList == null)
            {
                DecodeAudioList = new List<short[]>();
            }
            else
            {
                // Each decode starts from an empty frame list.
                DecodeAudioList.Clear();
            }
            Thread mThread = new Thread(StartDecodeThread);
            mThread.Start(new DecodeParam(filename,isLoop));
        }
        /// <summary>
        /// AudioSource正在播放检测
        /// </summary>
        /// <returns></returns>
        private IEnumerator AudioSourcePlayingChecke()
        {
            // Waits one frame first, then polls each frame until the source stops, and only then
            // broadcasts ENormal.
            yield return null;
            while (mPlayAudioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            MGlobalAudioItemStatus = EAudioItemStatus.ENormal;
        }

        /// <summary>
        /// Each packet decodes into a fresh mFrameSize-sample buffer, 960 samples or 0.02 s at
        /// 48000 Hz.
        /// </summary>
        private void DecodeOnFrame(byte[] compressedPacket, int lenght)
        {
            if (mOpusDecoder == null)
            {
                mOpusDecoder = new OpusDecoder(mSamplingRate,1);
            }
            short[] decodeArray = new short[mFrameSize];
            mOpusDecoder.Decode(compressedPacket, 0, lenght, decodeArray, 0, mFrameSize, false);
            DecodeAudioList.Add(decodeArray);
        }



        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="oroccess"></param>
        private void StartDecodeThread(object oroccess)
        {
            // Reads every packet from the file, decodes them in order, joins the frames into one
            // float buffer and hands clip creation back to the main thread.
            DecodeParam proccess = (DecodeParam)oroccess;
            lock (Decodelock)
            {
                List<byte[]> mPacketList = new List<byte[]>();
                FileStream stream = new FileStream(proccess.path, FileMode.Open);
                byte[] lenByte = new byte[2];
                while (true)
                {
                    // The file is a run of records, each a 2-byte length followed by that many
                    // packet bytes; reading ends when fewer than 2 length bytes remain.
                    int rLen = stream.Read(lenByte, 0, 2);
                    if (rLen != 2)
                    {
                        break;
                    }
                    rLen = RecordAudioComponent.BytesToShort(lenByte);
                    byte[] OnFrameData = new byte[rLen];
                    stream.Read(OnFrameData, 0, rLen);
                    mPacketList.Add(OnFrameData);
                }
                stream.Close();
                foreach (byte[] item in mPacketList)
                {
                    DecodeOnFrame(item,item.Length);
                }
                // A file with no packets shows an error toast on the main thread and plays
                // nothing.
                if (DecodeAudioList.Count <= 0)
                {
                    BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        Toast.MakeMessage("文件解析错误", ToastSheme.Warning);
                    });
                    return;
                }
                // Every frame takes exactly mFrameSize slots, so 50 frames give 50 × 960 = 48000
                // samples, one second at 48000 Hz.
                float[] clipdata = new float[mFrameSize * DecodeAudioList.Count];
                float[] item2 = new float[mFrameSize];
                for (int i = 0; i < DecodeAudioList.Count; i++)
                {
                    RecordAudioComponent.ShortArrayToFloatArray(DecodeAudioList[i], (uint)DecodeAudioList[i].Length, ref item2);
                    Array.Copy(item2, 0, clipdata, i * mFrameSize, mFrameSize);
                }
                // Clip creation, playback and coroutine start are Unity calls, so they run on the
                // main thread.
                BRIRERELThreading.DispatchOnMainThread(() =>
                {
                    AudioClip recordAudioClip = AudioClip.Create("temp", clipdata.Length, 1, mSamplingRate, false);
                    recordAudioClip.SetData(clipdata, 0);
                    mPlayAudioSource.clip = recordAudioClip;
                    mPlayAudioSource.loop = proccess.mode;
                    mPlayAudioSource.Play();
                    if (mIAudioPlayStatusCheck != null)
                    {
                        StopCoroutine(mIAudioPlayStatusCheck);
                        mIAudioPlayStatusCheck = null;
                    }
                    // The status is set before the poll starts so the poll's later ENormal ends
                    // this play.
                    MGlobalAudioItemStatus = EAudioItemStatus.EPlaying;
                    mIAudioPlayStatusCheck = StartCoroutine(AudioSourcePlayingChecke());
                });

            }
        }

        #endregion

        #endregion
    }
}
