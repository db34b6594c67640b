/*
 * Inner-tool panel that mirrors referee-system state from the BRIREREL command controller and
 * sends test commands back to it. Start first fills the six armor-hit counters from
 * BRIRERELPlayerPrefs. It then registers one listener per key (HP, armor hits, skill attacks,
 * water-gun speed and frequency), each writing into Text nodes under Viewport/Content. It also
 * does one-off reads of the role and color configs to prefill the send sliders. The button
 * handlers read sliders back and call performAction or SetValueForKey, so every transform.Find
 * path here must match the panel's hierarchy.
 */
using UnityEngine.UI;
using Base.TOOL;
using BRIREREL;
using UnityEngine;

namespace Module.InnerTools.View
{
    /// <summary>
    ///     裁判系统
    /// </summary>
    public class ViewJudge : UITool
    {
        public override string GetName()
        {
            return "裁判系统";
        }

        void OnDestroy()
        {
            // StopListening receives the same owner passed to every StartListeningOnKey call in
            // Start, so all the listeners registered there are released here in one call.
            BRIRERELCommandController.Instance().StopListening(this);
        }

        void Start()
        {
            // Shows the stored counts before any listener fires, so the counters are not blank
            // until the first hit arrives.
            OnGetArmorAttackedNum();
            
            // Each listener ignores failed results and leaves the previous text in place; only a
            // successful result overwrites the label.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, this, (result) =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/SendHPNode/currentHP").GetComponent<Text>().text = "当前血量: "+result.Value.IntValue;
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, this, (result) =>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/SendHPNode/totalHP").GetComponent<Text>().text = "总血量: " + result.Value.IntValue;
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELArmorUnderAttack, this, (result) =>
            {
                if (result.Succeeded)
                {
                    // One armor-hit event carries every field shown in the hit section, so this
                    // single handler refreshes all seven labels below.
                    BRIRERELArmorUnderAttackParamValue value = result.Value as BRIRERELArmorUnderAttackParamValue;
                    // Any attack type other than Bullet or Collision falls through to the last
                    // label, so a new enum member would show as that label.
                    string attackType = "水弹";
                    if(value.attackType == BRIRERELArmorUnderAttackType.Bullet)
                    {
                        attackType = "水弹";
                    }else if(value.attackType == BRIRERELArmorUnderAttackType.Collision)
                    {
                        attackType = "碰撞";
                    }
                    else
                    {
                        attackType = "手敲";
                    }
                    transform.Find("Viewport/Content/HitTypeNode/Text").GetComponent<Text>().text = attackType;
                    transform.Find("Viewport/Content/HitedArmorNode/Text").GetComponent<Text>().text = "ID = " +  value.index;
                    transform.Find("Viewport/Content/MICPowerNode/Text").GetComponent<Text>().text = ""+value.micValue;
                    transform.Find("Viewport/Content/ACCNode/Text").GetComponent<Text>().text = ""+value.accValue;
                    transform.Find("Viewport/Content/TeamID/Text").GetComponent<Text>().text = value.teamID.ToString();
                    transform.Find("Viewport/Content/RoleID/Text").GetComponent<Text>().text = value.playerID.ToString();
                    transform.Find("Viewport/Content/Damage/Text").GetComponent<Text>().text = value.damage.ToString();
                    // The counts are only read back here, never incremented. CreateClock is handed
                    // OnGetArmorAttackedNum with 0.5f, so the six counters are re-read from
                    // BRIRERELPlayerPrefs through that callback rather than immediately in this
                    // handler.
                    ClockMachine.It.CreateClock(0.5f, OnGetArmorAttackedNum);
                }
            }, true);
            
            // Displays the last skill attack received. It writes to the Reveive* nodes, which are
            // separate from the RobotID, SkillID and DeviceID sliders that
            // OnSendSkillButtonClicked reads.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack,this,(result)=>
            {
                if (result.Succeeded)
                {
                    BRIRERELAbilitiesAttackParamValue value = result.Value as BRIRERELAbilitiesAttackParamValue;
                    transform.Find("Viewport/Content/ReveiveRobotIDNode/Text").GetComponent<Text>().text = value.playerID.ToString();
                    transform.Find("Viewport/Content/ReveiveSkillIDNode/Text").GetComponent<Text>().text = value.skillID.ToString();
                    transform.Find("Viewport/Content/ReveiveDeviceIDNode/Text").GetComponent<Text>().text = value.deviceID.ToString();
                }
            }, true);
            
            // Speed arrives as a float and frequency as an int, so the two labels read FloatValue
            // and IntValue respectively.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWaterGunShootSpeed,this,(result)=>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/ShootSpeedNode/Text").GetComponent<Text>().text = result.Value.FloatValue+"m/s";
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency,this,(result)=>
            {
                if (result.Succeeded)
                {
                    transform.Find("Viewport/Content/ShootFrequencyNode/Text").GetComponent<Text>().text = result.Value.IntValue+"Hz";
                }
            }, true);
            
            // GetValueForKey is a single read, not a listener, so the sliders show the config as
            // it was when the panel started. Later changes are sent out by the send buttons and
            // are not read back.
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameRoleConfig,(result)=>
            {
                if (result.Succeeded)
                {
                    BRIRERELGameRoleConfigParamValue value = result.Value as BRIRERELGameRoleConfigParamValue;
                    // numberOfTeams goes to the SendTeamIDNode slider, which is the same slider
                    // OnSendTeamIDAndRoleIDClicked reads back into numberOfTeams, so an untouched
                    // panel sends back what it read.
                    transform.Find("Viewport/Content/SendTeamIDNode/slider").GetComponent<Slider>().value = value.numberOfTeams;
                    transform.Find("Viewport/Content/SendRoleIDNode/slider").GetComponent<Slider>().value = value.playerID;
                }
            });
            
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig,(result)=>
            {
                if (result.Succeeded)
                {
                    BRIRERELGameColorConfigParamValue value = result.Value as BRIRERELGameColorConfigParamValue;
                    // Each channel goes to its own slider, matching the sliders OnSendColorClicked
                    // reads R, G and B from.
                    transform.Find("Viewport/Content/SendColorRNode/slider").GetComponent<Slider>().value = value.R;
                    transform.Find("Viewport/Content/SendColorGNode/slider").GetComponent<Slider>().value = value.G;
                    transform.Find("Viewport/Content/SendColorBNode/slider").GetComponent<Slider>().value = value.B;
                }
            });
        }

        /// <summary>
        /// Builds a skill-attack request from three sliders and sends it through performAction; the
        /// outcome is only logged.
        /// </summary>
        public  void OnSendSkillButtonClicked()
        {
            try
            {
                Slider robotID_Slider = transform.Find("Viewport/Content/RobotIDNode/slider").GetComponent<Slider>();
                Slider skillID_Slider = transform.Find("Viewport/Content/SkillIDNode/slider").GetComponent<Slider>();
                Slider slotID_Slider = transform.Find("Viewport/Content/DeviceIDNode/slider").GetComponent<Slider>();
                // The cast truncates toward zero, so a slider at 2.9 sends 2; sliders set to whole
                // numbers never hit this.
                int robotID = (int) robotID_Slider.value;
                int skillID = (int) skillID_Slider.value;
                int slotID = (int) slotID_Slider.value;
                // The constructor takes slot, skill and robot in that order, which is the reverse
                // of the order the sliders are read above.
                BRIRERELAbilitiesAttackParamValue value = new BRIRERELAbilitiesAttackParamValue(slotID,skillID,robotID);
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack, value, (result) =>
                {
                    if (result.Succeeded)
                    {
                        Debug.Log("RM: BRIRERELRobomasterSystemAbilitiesAttack Succeeded!");
                    }
                    else
                    {
                        Debug.Log("RM: BRIRERELRobomasterSystemAbilitiesAttack Failed! ");
                    }
                });
            }
            catch (System.Exception ex)
            {
                // Any exception while building or sending is logged and swallowed here, for
                // example a missing node making transform.Find return null and GetComponent throw.
                Debug.Log("OnSendSkillButtonClicked " + ex.ToString());
            }
        }
        
        /**
         * 复活
         *
         */
        public void OnHPResetButtonClicked()
        {
            // Sends revive with no payload and no callback, so success or failure is not reported
            // in this panel.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemRevive);
        }

        public void OnKillButtonClicked()
        {
            // No callback is passed, so the HP labels change only if the HP listeners later report
            // new values.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemKill);
        }
        public void OnSyncHPValueChanged(float value)
        {
        }
        
        /// <summary>
        /// Resets both the stored count and the label for armor indices 1 through 6. The loop is
        /// one-based to match the armor_N keys and the armorAttackedNode_N names.
        /// </summary>
        public void ClearArmorAttackCnt()
        {
            for (int i = 1; i <= 6; i++)
            {
                BRIRERELPlayerPrefs.SetInt("armor_" + i, 0);
                transform.Find("Viewport/Content/armorAttackedNode_" + i + "/Text").GetComponent<Text>().text = 0.ToString();
            }
        }

        /// <summary>
        /// Reads armor_1 to armor_6 with a default of 0, so an armor with no stored key shows 0.
        /// </summary>
        void OnGetArmorAttackedNum()
        {
            for (int i = 1; i <= 6; i++)
            {
                int num = BRIRERELPlayerPrefs.GetInt("armor_" + i, 0);
                transform.Find("Viewport/Content/armorAttackedNode_" + i + "/Text").GetComponent<Text>().text = num.ToString();
            }
        }

        public void OnSendTeamIDAndRoleIDClicked()
        {
            // A fresh value object is built on each click and sent with SetValueForKey without a
            // callback.
            BRIRERELGameRoleConfigParamValue value = new BRIRERELGameRoleConfigParamValue();
            value.numberOfTeams = (int)transform.Find("Viewport/Content/SendTeamIDNode/slider").GetComponent<Slider>().value;
            value.playerID = (int)transform.Find("Viewport/Content/SendRoleIDNode/slider").GetComponent<Slider>().value;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameRoleConfig, value);
        }

        public void OnSendColorClicked()
        {
            BRIRERELGameColorConfigParamValue value = new BRIRERELGameColorConfigParamValue();
            // Each channel is truncated to int. Nothing here clamps it, so the slider ranges alone
            // decide which color values can be sent.
            value.R= (int)transform.Find("Viewport/Content/SendColorRNode/slider").GetComponent<Slider>().value;
            value.G= (int)transform.Find("Viewport/Content/SendColorGNode/slider").GetComponent<Slider>().value;
            value.B= (int)transform.Find("Viewport/Content/SendColorBNode/slider").GetComponent<Slider>().value;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, value);
        }
    }        
}
