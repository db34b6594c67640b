/*
 * Shows a single status popup. Awake subscribes to the status-type and view-open events and plays
 * the open animation. OnUIOpen then fills either the connection panel (device sprite, arrow
 * direction, animator Arrow value and text key) or the low-battery panel, based on the status that
 * SystemGamePadStatus sends. Close plays the close animation, and OnCloseAnimFinish sends
 * Event_UIView_Close one frame later. OnDestroy unsubscribes and sends Event_CloseAnimFinish,
 * which lets the status system show its next queued popup.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using UnityEngine.UI;
using COMMON;

namespace Module.GamePadStatus.View
{
    /// <summary>
    /// 遥控器状态栏相关
    /// </summary>
    public class ViewGamePadStatus : UI.UIView
    {
        /// <summary>
        /// Default used before any status arrives; each OnUIOpen call overwrites it.
        /// </summary>
        private GamePadStatusType mCurrentStatusType = GamePadStatusType.GamePadConnected;

        private void Awake()
        {
            // Because registration happens here, only status events sent after Awake reach
            // OnUIOpen.
            EventMachine.Register(GamePadEventID.Event_UIOpenStatusType, OnUIOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            // Plays the open animation by state name as soon as the view is created, before any
            // status has been set.
            transform.GetComponent<Animator>().Play("GamePadStatusOpen");
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(GamePadEventID.Event_UIOpenStatusType, OnUIOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            // Sent on destroy rather than at the end of the close animation; SystemGamePadStatus
            // waits for this event before it marks the popup closed.
            EventMachine.SendEvent(GamePadEventID.Event_CloseAnimFinish);
        }

        /// <summary>
        /// Looks up the child objects by path on every call, so the object must contain
        /// ConnectStatus with Image, Arrow and Text, and LowBattery with Image1 and Text. A status
        /// with no case leaves both panels as they were.
        /// </summary>
        private void OnUIOpen(params object[] args)
        {
            mCurrentStatusType = (GamePadStatusType)args[0];
            Animator animator = transform.GetComponent<Animator>();
            GameObject ConnectStatus = transform.Find("ConnectStatus").gameObject;
            GameObject LowBattery = transform.Find("LowBattery").gameObject;
            Image Connect_Image = transform.Find("ConnectStatus/Image").GetComponent<Image>();
            Image Battery_Image = transform.Find("LowBattery/Image1").GetComponent<Image>();
            Transform Arrow_Transform = transform.Find("ConnectStatus/Arrow").transform;
            TextLanguages Connect_Language = transform.Find("ConnectStatus/Text").GetComponent<TextLanguages>();
            TextLanguages Battery_Language = transform.Find("LowBattery/Text").GetComponent<TextLanguages>();
            switch (mCurrentStatusType)
            {
                case GamePadStatusType.GamePadConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/RC");
                    // Connected states keep the arrow unrotated with Arrow set to 0; disconnected
                    // states flip it 180° about X and set Arrow to 1.
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    Connect_Language.Key = "popup_status_info_gamepad_connect";
                }
                    break;
                case GamePadStatusType.GamePadDisConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/RC");
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    Connect_Language.Key = "popup_status_info_gamepad_disconnect";
                }
                    break;
                case GamePadStatusType.GamePadKeybordConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/Keyboard");
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    Connect_Language.Key = "popup_status_info_gamepad_keybord_connect";
                }
                    break;
                case GamePadStatusType.GamePadKeybordDisConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/Keyboard");
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    Connect_Language.Key = "popup_status_info_gamepad_keybord_disconnect";
                }
                    break;
                case GamePadStatusType.GamePadMouseConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/Mouse");
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    animator.SetInteger("Arrow", 0);
                    Connect_Language.Key = "popup_status_info_gamepad_mouse_connect";
                }
                    break;
                case GamePadStatusType.GamePadMouseDisConnected:
                {
                    ConnectStatus.SetActive(true);
                    LowBattery.SetActive(false);
                    Connect_Image.sprite = Resources.Load<Sprite>("UIs/Mouse");
                    Arrow_Transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
                    animator.SetInteger("Arrow", 1);
                    Connect_Language.Key = "popup_status_info_gamepad_mouse_disconnect";
                }
                    break;
                case GamePadStatusType.GamePadLowBattery:
                {
                    // Battery states hide the connection panel and set only the sprite and text of
                    // the low-battery panel; the arrow is left unchanged.
                    ConnectStatus.SetActive(false);
                    LowBattery.SetActive(true);
                    Battery_Image.sprite = Resources.Load<Sprite>("UIs/RC");
                    Battery_Language.Key = "popup_status_info_gamepad_lowbattery";
                }
                    break;
                case GamePadStatusType.DevicesLowBattery:
                {
                    ConnectStatus.SetActive(false);
                    LowBattery.SetActive(true);
                    Battery_Image.sprite = Resources.Load<Sprite>("UIs/Common/Status/ic_topbar_car_disconnect");
                    Battery_Language.Key = "popup_status_info_device_lowbattery";
                }
                    break;
                case GamePadStatusType.DevicesLowestBattery:
                {
                    ConnectStatus.SetActive(false);
                    LowBattery.SetActive(true);
                    Battery_Image.sprite = Resources.Load<Sprite>("UIs/Common/Status/ic_topbar_car_disconnect");
                    Battery_Language.Key = "popup_status_info_device_lowestbattery";
                }
                    break;
                default:
                    break;
            }
        }

        private void Close()
        {
            transform.GetComponent<Animator>().Play("GamePadStatusClose");
        }

        public void OnCloseAnimFinish()
        {
            StartCoroutine(ICloseAnim());
        }
        /// <summary>
        /// Yielding once defers the close event to the next frame instead of sending it inside the
        /// call that started the coroutine.
        /// </summary>
        IEnumerator ICloseAnim()
        {
            yield return true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GamePadStatus);
        }

        private void OnUIViewOpen(params object[] args) {
            // When the tutorial view opens, moving this object to the last sibling makes Unity
            // draw the popup above its sibling objects.
            if ((ModuleType)args[0] == ModuleType.MT_Tutorial) {
                transform.SetAsLastSibling();
            }
        }
    }
}
