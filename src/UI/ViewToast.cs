/*
 * Turns toast events into Text children of this view, one GameObject per toast. A coroutine
 * removes timed toasts after their show time. Only one resident toast is tracked, in mResident,
 * and a new resident toast destroys the previous one. The clear and hide events act only on that
 * tracked toast.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using COMMON;

namespace UI
{
    /// <summary>
    /// Shows each toast's text as a line under the view: a timed toast goes after its show time,
    /// the resident one stays until it is cleared. The view itself stays open.
    /// </summary>
    public class ViewToast : UIView
    {
        private GameObject mResident;

        private void Awake()
        {
            EventMachine.Register(CommonEventID.Event_UIView_Toast, OnToast);
            EventMachine.Register(ToastEvent.ClearResidentToast, OnClearResidentToast);
            EventMachine.Register(ToastEvent.HideResidentToast, OnHideResidentToast);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Toast, OnToast);
            EventMachine.Unregister(ToastEvent.ClearResidentToast, OnClearResidentToast);
            EventMachine.Unregister(ToastEvent.HideResidentToast, OnHideResidentToast);
        }

        private void OnToast(params object[] args)
        {
            ToastEntity entity = (ToastEntity)args[0];
            GameObject item = new GameObject(entity.isResident ? "ResidentToast" : "Toast");
            item.transform.SetParent(transform, false);
            item.AddComponent<Text>().text = entity.content;
            // A hidden toast is still created, and tracked if it is resident, so a later hide
            // event carrying false can show it.
            item.SetActive(!entity.isHide);
            if (entity.isResident)
            {
                if (mResident != null)
                {
                    // Replacing the previous resident toast keeps at most one resident toast under
                    // the view.
                    Destroy(mResident);
                }
                mResident = item;
            }
            else
            {
                // The coroutine runs on this view, so if the view is destroyed first, the toast
                // goes with it as a child.
                StartCoroutine(RemoveAfter(item, entity.showTime));
            }
        }

        private IEnumerator RemoveAfter(GameObject item, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Destroy(item);
        }

        private void OnClearResidentToast(params object[] args)
        {
            if (mResident != null)
            {
                Destroy(mResident);
                mResident = null;
            }
        }

        private void OnHideResidentToast(params object[] args)
        {
            if (mResident != null)
            {
                // True hides the resident toast and false shows it again; the event is ignored
                // when there is no resident toast.
                mResident.SetActive(!(bool)args[0]);
            }
        }
    }
}
