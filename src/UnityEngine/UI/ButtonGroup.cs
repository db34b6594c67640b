/*
 * Holds the press count and click lock shared by the ButtonExclusion buttons beneath it. The count
 * is clamped at zero, logged on every change, and reset when the object is enabled or the
 * application gains or loses focus.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class ButtonGroup : MonoBehaviour
    {

        private int mPressNum = 0;

        public int PressNum
        {
            get { return mPressNum; }
            set
            {
                mPressNum = Mathf.Max(0, value);
                Base.Debuger.LogWarning("PressNum : " + mPressNum);
            }
        }




        public float DelayUp;

        private bool mIsLock = false;

        public bool IsLock
        {
            get { return mIsLock; }
        }
        /// <summary>
        /// While this runs, IsLock stays true for DelayUp seconds.
        /// </summary>
        private IEnumerator LockClick()
        {
            mIsLock = true;
            yield return new WaitForSeconds(DelayUp);
            mIsLock = false;
        }


        private void OnEnable()
        {
            PressNum = 0;
        }

        private void OnApplicationFocus(bool focus)
        {
            PressNum = 0;
        }
    }

}
