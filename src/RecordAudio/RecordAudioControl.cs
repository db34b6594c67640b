/*
 * Pointer presses, drags and releases on this object drive the sibling RecordAudioComponent, which
 * holds the actual recording state; every handler first checks its IsRecording so stray events do
 * nothing. Update shows the elapsed seconds and ends the clip once it reaches the longest time.
 * All ways of ending go through the private StopRecord, which writes a kept clip to a numbered
 * file or discards a dropped one, then raises the event. The root objects are optional inspector
 * links.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRIREREL;
using COMMON;

namespace RecordAudio
{
    /// <summary>
    /// The hold-to-record button beside the clip list (RecordAudioPanel also hands it the floating
    /// record button's long press): pressing starts a clip, dragging up over the cancel distance
    /// marks it to be dropped, releasing ends it. A clip shorter than mMinRecordTime is dropped as
    /// invalid; one that reaches the longest time ends by itself. The end is sent as
    /// Event_StopRecordAudio (how it ended, and the file of a kept clip).
    /// </summary>
    [RequireComponent(typeof(RecordAudioComponent))]
    public class RecordAudioControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        // 录音中
        public GameObject mRecordingRoot;
        // 松开取消
        public GameObject mCancelRoot;
        // 传输中遮罩(列表打开时)
        public GameObject mTransMask;
        // 传输中提示(列表关闭时)
        public GameObject mTransTipsRoot;
        public Text mRecordTimeText;

        /// <summary>
        /// Seconds, compared with RecordTime on release; a cancelled release is dropped as
        /// cancelled even when it is also this short.
        /// </summary>
        public float mMinRecordTime = 1f;
        /// <summary>
        /// Screen pixels, since PointerEventData.position is in screen coordinates.
        /// </summary>
        public float mCancelDragDistance = 100f;

        private RecordAudioComponent mRecordAudioComponent;
        private Vector2 mPressPosition;
        private bool mIsCancel = false;
        private bool mIsAudioPanelShow = false;

        /// <summary>
        /// Static, so file ids keep rising across all instances and panel reopenings in one run.
        /// </summary>
        private static uint sLastFileID = 0;

        private void Awake()
        {
            mRecordAudioComponent = GetComponent<RecordAudioComponent>();
        }

        private void Update()
        {
            if (!mRecordAudioComponent.IsRecording)
            {
                return;
            }
            if (mRecordTimeText != null)
            {
                // Truncated to whole seconds: 4.7 s shows as 4".
                mRecordTimeText.text = (int)mRecordAudioComponent.RecordTime + "\"";
            }
            // RecordTime is clamped to MaxRecordTime, so this test becomes true exactly when the
            // limit is reached; StopRecord then clears IsRecording, so it fires once.
            if (mRecordAudioComponent.RecordTime >= mRecordAudioComponent.MaxRecordTime)
            {
                StopRecord(EAudioRecordStop.EMaxRecordStop);
            }
        }

        public void SetAudioPanelShow(bool show)
        {
            mIsAudioPanelShow = show;
        }

        public void HideAllRoot()
        {
            SetActive(mRecordingRoot, false);
            SetActive(mCancelRoot, false);
            SetActive(mTransMask, false);
            SetActive(mTransTipsRoot, false);
        }

        public void ShowTransMask(bool show)
        {
            SetActive(mTransMask, show);
        }

        public void ShowTransTipsRoot(bool show)
        {
            SetActive(mTransTipsRoot, show);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second finger pressing during a recording must not restart it.
            if (mRecordAudioComponent.IsRecording)
            {
                return;
            }
            mPressPosition = eventData.position;
            mIsCancel = false;
            mRecordAudioComponent.StartRecord();
            SetActive(mRecordingRoot, true);
            SetActive(mCancelRoot, false);
            EventMachine.SendEvent(CommonEventID.Event_StartRecordAudio);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!mRecordAudioComponent.IsRecording)
            {
                return;
            }
            // Only upward movement counts, measured from the press: pressed at y=200, y=320 gives
            // 120 > 100, so cancel; dragging back below 300 clears it again.
            mIsCancel = eventData.position.y - mPressPosition.y > mCancelDragDistance;
            SetActive(mRecordingRoot, !mIsCancel);
            SetActive(mCancelRoot, mIsCancel);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!mRecordAudioComponent.IsRecording)
            {
                return;
            }
            if (mIsCancel)
            {
                StopRecord(EAudioRecordStop.ECancelRecordStopByUser);
            }
            else if (mRecordAudioComponent.RecordTime < mMinRecordTime)
            {
                StopRecord(EAudioRecordStop.ECancelRecordStopByInvalid);
            }
            else
            {
                StopRecord(EAudioRecordStop.ENormalRecordStop);
            }
        }

        /// <summary>
        /// Drops a recording in progress (the panel closes or goes away).
        /// </summary>
        public void StopRecordAudio()
        {
            // Also tolerates a call before Awake has run.
            if (mRecordAudioComponent != null && mRecordAudioComponent.IsRecording)
            {
                StopRecord(EAudioRecordStop.ECancelRecordStopByUser);
            }
        }

        private void StopRecord(EAudioRecordStop mode)
        {
            SetActive(mRecordingRoot, false);
            SetActive(mCancelRoot, false);
            if (mode == EAudioRecordStop.ENormalRecordStop || mode == EAudioRecordStop.EMaxRecordStop)
            {
                // 文件名：文件ID_时长(秒)，文件ID为UTC秒数，同一秒内的第二条顺延
                int seconds = Math.Max(1, (int)Math.Round(mRecordAudioComponent.RecordTime));
                // Worked case: a clip ends at UTC second 1000, giving id 1000; another ends in
                // that same second, so max(1000, 1001) gives 1001.
                uint fileID = Math.Max((uint)BRIRERELHelper.UTCTimeFrom1970InSeconds(), sLastFileID + 1);
                sLastFileID = fileID;
                // A 2.6 s clip rounds to 3, giving ".../RecordAudio/1001_3.opus"; seconds must be
                // read before the next line, which clears the clip and sets RecordTime to 0.
                string filePath = Common.DataPath + "RecordAudio/" + fileID + "_" + seconds + ".opus";
                mRecordAudioComponent.StopRecord(filePath);
                // Sent after the file is written, so listeners can read it at once.
                EventMachine.SendEvent(CommonEventID.Event_StopRecordAudio, mode, filePath);
            }
            else
            {
                mRecordAudioComponent.CancelRecord();
                // Nothing is written; the event carries only the mode.
                EventMachine.SendEvent(CommonEventID.Event_StopRecordAudio, mode);
            }
        }

        /// <summary>
        /// The roots are optional inspector links, so a missing one is skipped.
        /// </summary>
        private static void SetActive(GameObject go, bool active)
        {
            if (go != null)
            {
                go.SetActive(active);
            }
        }
    }
}
