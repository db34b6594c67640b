/*
 * Handles gimbal-domain messages: reset, stop, speed moves, relative angle moves and absolute
 * angle moves. Commands are sent only while the controller is connected. The constructor listens
 * to the gimbal's reset state and tells the page continueNextStep when a reset ends.
 * OnDestroyAbstraction stops that listener.
 */
using COMMON;
using BRIREREL;
using UnityEngine;
using System;
using Debug = UnityEngine.Debug;

namespace Virtual
{
	public class VisualGimbalAbstraction : VirtualMessageAbstraction
	{
        /// <summary>
        /// Last reset state seen. Only a change from 1 to 0, meaning a reset that just finished,
        /// lets the page continue.
        /// </summary>
        private int gimbalResetResult = 0;
		public VisualGimbalAbstraction()
		{
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalResetPositionState, this, (result) =>
            {
				if (result.Succeeded)
                {
                    Debug.Log("##### BRIRERELGimbalResetPositionState: " + result.Value.IntValue);
                    if(result.Value.IntValue == 0 && gimbalResetResult == 1){
                        webView.EvaluateJS("continueNextStep();");
                    }
                    gimbalResetResult = result.Value.IntValue; 
         		}
         	}, true);
		}

        public override void OnDestroyAbstraction()
        {
            base.OnDestroyAbstraction();
            BRIRERELCommandController.Instance().StopListening(this);
        }
		
        public override void Stop(params object[] args)
        {
            StopGimbal();
        }

        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            switch (msg.Path)
            {
				case "resetGimbal":
					if (mControl.IsConnect())
                    {
						mControl.SendGimbalReset();
						GimbalAttitude attitude = mControl.GetGimbalAttitude();
                        // If the gimbal is already near centre (absolute yaw under 10 and pitch
                        // under 5), the page continues at once instead of waiting for the state
                        // change.
                        if(Math.Abs(attitude.YawOpposite) < 10.0f && Math.Abs(attitude.Pitch) < 5.0f){
                            webView.EvaluateJS("continueNextStep();");
                        }
                    }
                    break;
                case "stopGimbal":
                    StopGimbal();
                    break;
                case "rotateSpeed":
                    // Arguments are parsed with int.Parse, so a missing or non-numeric value
                    // throws.
                    int speed = int.Parse(msg.Args["speed"]);
                    int axis = int.Parse(msg.Args["axis"]);
                    if (mControl.IsConnect())
                    {
                        mControl.SendGimbalSpeedPose(speed, axis);
                    }
                    break;
                case "rotateAngle":
                    // The invariant culture makes "0.5" parse the same on every device locale.
                    float duration = float.Parse(msg.Args["duration"], System.Globalization.CultureInfo.InvariantCulture);
					int rotation = int.Parse(msg.Args["rotation"]);
                    int axisType = int.Parse(msg.Args["axis"]);
					// Only axis 0 is clamped, to -60..60. For example, 75 becomes 60, while other
					// axes pass unchanged.
					if(axisType == 0 && rotation < -60){
						rotation = -60;
					}else if(axisType == 0 && rotation > 60){
						rotation = 60;
					}
                    if (mControl.IsConnect())
                    {
                        mControl.SendGimbalAnglePose(rotation, axisType, duration);
                    }
                    break;
                case "absoluteAngle":
                    float durationAbsolute = float.Parse(msg.Args["duration"], System.Globalization.CultureInfo.InvariantCulture);
					int rotationAbsolute = int.Parse(msg.Args["rotation"]);
                    int axisTypeAbsolute = int.Parse(msg.Args["axis"]);
					// Absolute moves on axis 0 are clamped to an uneven range of -25..35. For
					// example, -40 becomes -25 and 50 becomes 35.
					if(axisTypeAbsolute == 0 && rotationAbsolute < -25){
						rotationAbsolute = -25;
					}else if(axisTypeAbsolute == 0 && rotationAbsolute > 35){
						rotationAbsolute = 35;
					}
                    if (mControl.IsConnect())
                    {
                        mControl.SendGimbalAbsoluteAnglePose(rotationAbsolute, axisTypeAbsolute, durationAbsolute);
                    }
                    break;
			}
		}

        private void StopGimbal()
        {
            if (mControl.IsConnect())
            {
                mControl.SendStopGimbal();
            }
        }
	}

}
