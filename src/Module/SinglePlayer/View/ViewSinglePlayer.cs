using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Base.CONTROL;
using BRIREREL;
using COMMON;
using Module.InnerTools.View;
using UI;

namespace Module.SinglePlayer.View
{
    /// <summary>
    /// The single-player screen's controls: each sends the event the single-player system or the
    /// vision follow listens for, and photo and record go to the controller. It shows the follow
    /// state and the followed target's rectangle.
    /// </summary>
    public class ViewSinglePlayer : UIView
    {
        private IControl mController;

        private void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            EventMachine.Register(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Register(CommonEventID.Event_UIView_Drawrect, OnDrawRect);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(SPEventID.Event_RobotAutoFollowStateChange, OnAutoFollowStateChange);
            EventMachine.Unregister(CommonEventID.Event_UIView_Drawrect, OnDrawRect);
        }

        private void Update()
        {
            // A tap on the video picks the target to follow: the point as fractions of the picture,
            // measured from its top left, as the robot's vision gives its rectangles.
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 point = new Vector2(Input.mousePosition.x / Screen.width, 1f - Input.mousePosition.y / Screen.height);
                EventMachine.SendEvent(CommonEventID.Event_UIView_Pointrect, point, 1);
            }
        }

        public void OnFire(bool fire)
        {
            EventMachine.SendEvent(SPEventID.Event_UIControl, fire);
        }

        public void OnZoom(float zoom)
        {
            EventMachine.SendEvent(SPEventID.Event_UI2RobotCameraDigitalZoom, (int)zoom);
        }

        public void OnCameraMode(int mode)
        {
            EventMachine.SendEvent(SPEventID.Event_UI2RobotCameraMode, mode);
        }

        /// <summary>
        /// Either claw slider sends both: the grip and the height, each from -1 to 1.
        /// </summary>
        public void OnClaw(float value)
        {
            float claw = transform.Find("Claw").GetComponent<Slider>().value;
            float height = transform.Find("ClawHeight").GetComponent<Slider>().value;
            EventMachine.SendEvent(SPEventID.Event_UI2RobotControlClaw, claw, height);
        }

        /// <summary>
        /// The switch goes back when the robot refuses to start or stop the skill.
        /// </summary>
        public void OnCustomSkill(bool start)
        {
            Action<bool> callback = succeeded =>
            {
                if (!succeeded && this != null)
                {
                    transform.Find("CustomSkill").GetComponent<Toggle>().SetIsOnWithoutNotify(!start);
                }
            };
            EventMachine.SendEvent(SPEventID.Event_UI2RobotCustomSkill, start, callback);
        }

        public void OnPause(bool pause)
        {
            EventMachine.SendEvent(SPEventID.Event_UI2Pause, pause);
        }

        /// <summary>
        /// Following starts by searching; off, neither its state nor its target shows.
        /// </summary>
        public void OnAutoFollow(bool follow)
        {
            OnAutoFollowStateChange(follow ? 1 : 0);
            transform.Find("TargetRect").gameObject.SetActive(false);
            EventMachine.SendEvent(SPEventID.Event_UI2AutoFollow, follow);
        }

        public void OnVisionDistance(float distance)
        {
            EventMachine.SendEvent(SPEventID.Event_UIVisionDistance, distance);
        }

        public void OnClickRevive()
        {
            EventMachine.SendEvent(SPEventID.Event_RobotRevied);
        }

        /// <summary>
        /// Takes (true) or refuses (false) the target the robot has locked.
        /// </summary>
        public void OnClickConfirmTarget(bool confirm)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Pointrect, Vector2.zero, confirm ? 2 : 3);
        }

        public void OnClickPhoto()
        {
            mController.TakePhoto();
        }

        public void OnRecord(bool record)
        {
            if (record)
            {
                mController.StartRecordVideo();
            }
            else
            {
                mController.StopRecordVideo();
            }
        }

        public void OnClickBack()
        {
            EventMachine.SendEvent(SPEventID.Event_UIEnd);
        }

        /// <summary>
        /// (state): 1 searching, 2 a target locked (waiting to be confirmed), 3 following; the
        /// matching child of FollowState shows.
        /// </summary>
        private void OnAutoFollowStateChange(params object[] args)
        {
            Transform states = transform.Find("FollowState");
            for (int i = 0; i < states.childCount; i++)
            {
                states.GetChild(i).gameObject.SetActive(i + 1 == (int)args[0]);
            }
        }

        /// <summary>
        /// The first rectangle is the followed target; an empty one hides it.
        /// </summary>
        private void OnDrawRect(params object[] args)
        {
            BRIRERELVisionRect target = ((List<BRIRERELVisionRect>)args[0])[0];
            ViewDrawRect drawRect = transform.Find("TargetRect").GetComponent<ViewDrawRect>();
            drawRect.mPos = new Vector2(target.X, target.Y);
            drawRect.mSize = new Vector2(target.Width, target.Height);
            drawRect.gameObject.SetActive(target.Width > 0f && target.Height > 0f);
        }
    }
}
