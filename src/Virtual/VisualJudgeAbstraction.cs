/*
 * Accepts judge-domain messages and ignores them; Stop does nothing either.
 */
using COMMON;
using BRIREREL;
using UnityEngine;

namespace Virtual
{
    public class VisualJudgeAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {
        }

        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
        }
    }
}
