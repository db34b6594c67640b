/*
 * Controls mouse cursor locking for standalone play in response to two events. Entering FPV locks
 * and hides the cursor. The lock-control event can show it again while in FPV, and holding Tab
 * shows it temporarily. Visibility follows a counter in which each show request adds one and each
 * hide request subtracts one, and the cursor state changes only when the counter moves between 0
 * and 1. Awake registers the handlers and OnDestroy unregisters them; both also request a show.
 */
using UnityEngine;

namespace COMMON
{
    public class StandaloneControl : MonoBehaviour
    {
        private bool mIsCursorShow = true;

        /// <summary>
        /// Counts outstanding show requests: the cursor is visible from 1 upward and locked at 0.
        /// </summary>
        private int mCursorShowCount = 0;
        private bool mIsInFPV = false;

        void Awake()
        {
            // The counter starts at 0, so this first show moves it to 1 and unlocks the cursor.
            IsCursorShow = true;
            EventMachine.Register(CommonEventID.Event_RobotLockControl, OnLockContrl);
            EventMachine.Register(CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }

        void OnDestroy()
        {
            IsCursorShow = true;
            // The preceding show moves a count of 0 to 1, so leaving while locked in FPV releases
            // the cursor; a higher count is only increased.
            EventMachine.Unregister(CommonEventID.Event_RobotLockControl, OnLockContrl);
            EventMachine.Unregister(CommonEventID.Event_RobotEnterFPV, OnIsInFPV);
        }
        
        void Update()
        {
            if (IsCursorShow)
            {
                return;
            }

            // Runs only while the cursor is hidden: pressing Tab unlocks and shows it, and
            // releasing Tab locks it again, without changing the counter.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (Input.GetKeyUp(KeyCode.Tab))
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
        
        bool IsCursorShow
        {
            get { return mIsCursorShow; }
            set
            {
                mIsCursorShow = value;

                // Trace in FPV, starting at count 0: show → 1 (cursor visible), show → 2 (no
                // change), hide → 1 (still visible), hide → 0 (locked and hidden).
                if (mIsCursorShow)
                {
                    mCursorShowCount++;

                    if (mCursorShowCount == 1)
                    {
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                    }
                }
                else
                {
                    mCursorShowCount--;

                    if (mCursorShowCount == 0)
                    {
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 是否处于FPV
        /// </summary>
        bool IsInFPV
        {
            get { return mIsInFPV; }
            set
            {
                mIsInFPV = value;

                if (mIsInFPV)
                {
                    // Changing FPV state first resets the counter to the value that makes the
                    // following call cross the 0/1 boundary, so earlier unmatched requests cannot
                    // keep the cursor in the wrong state.
                    mCursorShowCount = 1;
                    IsCursorShow = false;
                }
                else
                {
                    mCursorShowCount = 0;
                    IsCursorShow = true;
                }
            }
        }

        void OnLockContrl(params object[] args)
        {
            // Outside FPV, lock-control events are ignored. args[0] must be a bool, or the cast
            // throws.
            if (IsInFPV)
            {
                IsCursorShow = (bool)args[0];
            }
        }

        void OnIsInFPV(params object[] args)
        {
            IsInFPV = (bool)args[0];

            // The static copy lets other code read the FPV state without an instance; when several
            // instances exist, the last one to handle the event sets it.
            mIsShowkeyboardShortcuts = IsInFPV;
        }

        static bool mIsShowkeyboardShortcuts = false;

        public static bool IsShowkeyboardShortcuts
        {
            get
            {
                return mIsShowkeyboardShortcuts;
            }
        }
    }
}
