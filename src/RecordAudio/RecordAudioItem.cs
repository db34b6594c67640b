using UnityEngine;
using COMMON;

namespace RecordAudio
{
    /// <summary>
    /// A cell of the voice-clip list: LoopScrollRect tells it the index it shows (ScrollCellIndex);
    /// a tap plays that clip once, the loop button plays it looped (a tap on the clip playing that
    /// way stops it, see RecordAudioPanel).
    /// </summary>
    public class RecordAudioItem : MonoBehaviour
    {
        private int mIndex = -1;

        public int Index
        {
            get { return mIndex; }
        }

        public void ScrollCellIndex(int index)
        {
            mIndex = index;
            // The hint row ("1_1", see RecordAudioPanel.InitView) is no clip: it has no Play or Loop.
            bool clip = FindObjectOfType<RecordAudioPanel>().GetFileName(index) != "1_1";
            transform.Find("PlayBtn").gameObject.SetActive(clip);
            transform.Find("LoopBtn").gameObject.SetActive(clip);
        }

        public void OnClickPlay()
        {
            EventMachine.SendEvent(CommonEventID.Event_PlayRecordAudio, mIndex, false);
        }

        public void OnClickLoop()
        {
            EventMachine.SendEvent(CommonEventID.Event_PlayRecordAudio, mIndex, true);
        }
    }
}
