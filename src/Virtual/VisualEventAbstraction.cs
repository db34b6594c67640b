/*
 * Handles event-domain messages. "attacked" starts listening for armor hits, and "dection" turns
 * on a detection mode. Both act only while connected. Hits are reported to the page through
 * continueCallback. Stop removes the listener and turns detection off.
 */
using COMMON;
using BRIREREL;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Virtual
{
    public class VisualEventAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnTriggerUnderAttack, this);
            if (mControl.IsConnect())
            {
                mControl.SendDetectionEnable(BRIRERELDetectionType.Off);
            }
        }
        
        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            var path = msg.Path;
            if (path == "attacked")
            {
                if (mControl.IsConnect())
                {
                    mControl.AddListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnTriggerUnderAttack , this);
                }
                return;
            }
            // Any path other than these two is ignored.
            if (path != "dection")
            {
                return;
            }
            // The type must be a number or int.Parse throws. Face maps to HeadAndShoulder, Human
            // to Human, and any other value to Pose.
            var type = (VisualDectionHumanType)int.Parse(msg.Args["type"]);
            BRIRERELDetectionType detectionType;
            if (type == VisualDectionHumanType.Face)
            {
                detectionType = BRIRERELDetectionType.HeadAndShoulder;
            }
            else if(type == VisualDectionHumanType.Human)
            {
                detectionType = BRIRERELDetectionType.Human;
            }
            else
            {
                detectionType = BRIRERELDetectionType.Pose;
            }
            if(mControl.IsConnect()){
                mControl.SendDetectionEnable(detectionType);
            }
        }
        
        void OnTriggerUnderAttack(params object[] args)
        {
            if (webView == null)
            {
                return;
            }
            var value = (int) args[0];
            Debug.Log("BRIRERELArmorUnderAttackParamValue web index: " + value);
            // Example: a hit with value 2 calls continueCallback('attacked_2') on the page.
            webView.EvaluateJS("continueCallback('attacked_" + value + "');");
        }
    }
}
