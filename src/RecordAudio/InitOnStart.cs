using UnityEngine;
using UnityEngine.UI;

namespace RecordAudio
{
    /// <summary>
    /// Fills the LoopScrollRect on the same object with totalCount cells when it starts.
    /// </summary>
    [RequireComponent(typeof(LoopScrollRect))]
    public class InitOnStart : MonoBehaviour
    {
        public int totalCount = -1;

        private void Start()
        {
            LoopScrollRect scrollRect = GetComponent<LoopScrollRect>();
            scrollRect.totalCount = totalCount;
            scrollRect.RefillCells();
        }
    }
}
