/*
 * Shows short toasts and a single resident message by opening the MT_Toast view if needed and
 * sending it a ToastEntity. While ToastAction is set, MakeMessage hands messages to it and
 * MakeResidentMessage does nothing. Setting ToastAction also hides or restores resident toasts
 * through HideResidentMessage. Hiding is nested using a stack of earlier states, and toasts
 * created while hidden carry isHide.
 */
namespace COMMON
{
    using System;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;

    public static class Toast
    {
        /// <summary>
        /// True while resident toasts are hidden; copied into the isHide of each new entity.
        /// </summary>
        private static bool CurResidentToastHide = false;
        /// <summary>
        /// Holds the hide state from before each hide call, so each un-hide restores exactly the
        /// state its matching hide replaced.
        /// </summary>
        private static System.Collections.Generic.Stack<bool> ResidentHideStack = new System.Collections.Generic.Stack<bool>();
        /// <summary>
        /// Text of the resident message being shown; while it is set, new resident messages are
        /// ignored.
        /// </summary>
        private static string CurrentResidentMessage;
        private static System.Action<string, COMMON.ToastSheme> _toastAction;
        private static void MakeMessage(string content, ToastIconType iconType, bool isResident, float showTime = 2f)
        {
            // Content that is empty once spaces are removed is dropped. Content must not be null,
            // because Replace is called on it first.
            if (string.IsNullOrEmpty(content.Replace(" ", "")))
            {
                return;
            }
            ShowViewToast();
            ToastEntity entity = new ToastEntity();
            entity.content = content;
            entity.showTime = showTime;
            entity.iconType = iconType;
            entity.isResident = isResident;

            if (CurResidentToastHide)
                entity.isHide = true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, new object[] { entity });
        }
        public static void MakeMessage(string content, COMMON.ToastSheme sheme)
        {
            // A non-null ToastAction takes over: the message is logged and passed to it, and the
            // toast view is not used.
            if (ToastAction == null)
            {
                switch (sheme)
                {
                    case ToastSheme.Sucess:
                        MakeMessage(content, ToastIconType.Sucess, false, 2f); break;
                    case ToastSheme.Warning:
                        MakeMessage(content, ToastIconType.Warning, false, 2f); break;
                    case ToastSheme.Error:
                        MakeMessage(content, ToastIconType.Error, false, 2f); break;
                    case ToastSheme.Normal:
                        MakeMessage(content, ToastIconType.None, false, 2f); break;
                    default:
                        throw new ArgumentOutOfRangeException("sheme", sheme, null);
                }
            }
            else
            {
                Debug.Log("ToastAction----->content:" + content + ",sheme:" + sheme);
                ToastAction(content, sheme);
            }
        }

        /// <summary>
        /// Always uses the toast view, even when ToastAction is set.
        /// </summary>
        public static void MakeDirectMessage(string content, ToastSheme sheme)
        {
            switch (sheme)
            {
                case ToastSheme.Sucess:
                    MakeMessage(content, ToastIconType.Sucess, false, 2f); break;
                case ToastSheme.Warning:
                    MakeMessage(content, ToastIconType.Warning, false, 2f); break;
                case ToastSheme.Error:
                    MakeMessage(content, ToastIconType.Error, false, 2f); break;
                case ToastSheme.Normal:
                    MakeMessage(content, ToastIconType.None, false, 2f); break;
                default:
                    throw new ArgumentOutOfRangeException("sheme", sheme, null);
            }
        }

        public static void MakeResidentMessage(string content)
        {
            if (ToastAction == null)
            {
                // Only one resident message is shown at a time. A new one appears only when none
                // is current and the content is non-empty, and it uses the Error icon.
                if (String.IsNullOrEmpty(CurrentResidentMessage) && (!String.IsNullOrEmpty(content)))
                {
                    CurrentResidentMessage = content;
                    Toast.MakeMessage(content, ToastIconType.Error, true);
                }
            }
        }



        public static void ClearCurrentResidentMessage()
        {
            if (!string.IsNullOrEmpty(CurrentResidentMessage))
            {
                CurrentResidentMessage = null;
                // The clear event is sent only when a resident message was recorded, so repeated
                // calls send nothing.
                EventMachine.SendEvent(ToastEvent.ClearResidentToast);
            }
        }

        public static bool GetCurResidentToastHide()
        {
            return CurResidentToastHide;
        }

        /// <summary>
        /// Example: hide(true) while visible pushes false, and a second hide(true) pushes true. The
        /// first un-hide pops true and stays hidden; the second pops false and shows again. An
        /// un-hide with an empty stack does nothing.
        /// </summary>
        public static void HideResidentMessage(bool hide)
        {
            if (hide)
            {
                ResidentHideStack.Push(CurResidentToastHide);
                EventMachine.SendEvent(ToastEvent.HideResidentToast, new object[] { true });
                CurResidentToastHide = true;
            }
            else
            {
                if (ResidentHideStack.Count > 0)
                {
                    bool newHide = ResidentHideStack.Pop();
                    EventMachine.SendEvent(ToastEvent.HideResidentToast, new object[] { newHide });
                    CurResidentToastHide = newHide;
                }
            }
        }

        public static string GetCurrentResidentMessage()
        {
            return CurrentResidentMessage;
        }

        public static System.Action<string, COMMON.ToastSheme> ToastAction
        {
            get { return _toastAction; }
            // Each non-null assignment pushes one hide level and each null assignment pops one, so
            // replacing one handler with another non-null handler adds a level.
            set
            {
                _toastAction = value;
                if (value == null)
                {
                    HideResidentMessage(false);
                }
                else
                {
                    HideResidentMessage(true);
                }
            }
        }

        private static void ShowViewToast()
        {
            if (!UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Toast))
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[]
                {
                    ModuleType.MT_Toast
                });
            }
        }
    }

    public class ToastEntity
    {
        public string content;
        public float showTime;
        public ToastIconType iconType;
        public bool isResident;
        public bool isHide;
    }
}
