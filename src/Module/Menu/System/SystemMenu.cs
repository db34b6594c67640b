/*
 * Runs the main menu's logic lifecycle. start announces the menu view and the app version, and
 * picks the simulator or real controller. It then reports the main page state, turns off movement
 * control and requests the device configuration. stop closes the view and drops the configuration
 * listener. The reply reaches OnGetDeviceCfgEvent, which turns the check result into a firmware
 * version string, stores it only on success and broadcasts it for the view.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine;
using UnityEngineEx;

using Module.FirmwareUpgrade;

namespace Module.Menu.System
{
    public class SystemMenu : LOGIC.ISystem
    {
        private IControl mController = null;

        #region ISystem Methods

        public void start()
        {
            Loading.SetTipInfo(ModuleType.MT_Menu);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Menu);

            Application.targetFrameRate = 30;

            string version = Application.version;
            EventMachine.SendEvent(MenuEventID.Event_UpdateVersion, version);

            ConnectMode mode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;
            mController = ControllerFactory.GetControl(mode);
            mController.SendCurrState(BRIRERELAppPage.Main, BRIRERELAppScene.Normal);
            BRIRERELFunctionEnableParamValue param = new BRIRERELFunctionEnableParamValue();
            // In this parameter only MovementControl is set, and it is set to false, before the
            // parameter is sent.
            param.SetFunctionEnable(BRIRERELRmEnableFunctionType.MovementControl ,false);
            mController.SendRobomasterSystemFunctionEnable(param);
            // The handler is registered before the request is sent, so a reply delivered during
            // that SendEvent call still reaches it.
            EventMachine.Register(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
            EventMachine.SendEvent(FUEventID.Event_GetDeviceCfg);

            EventMachine.SendEvent(CommonEventID.Event_TryShowQuestionnairePanel);
        }

        public void update()
        {
        }

        public void stop()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Menu);
            EventMachine.Unregister(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
        }

        #endregion ISystem Methods

        #region private
        //FirmwareUpgradeState
        private void OnGetDeviceCfgEvent(params object[] args)
        {
            // args[0] is the check result. args[1] is read only on success, where it holds the
            // version string.
            CheckingState state = (CheckingState)args[0];
            string version = "";
            if (state != CheckingState.CheckSuccece)
            {
                //插拔数据线的情况下，查询版本会一直失败
                ConnectMode connectMode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;
                // On failure the text depends on the link. A connected robot gives "00.00.00",
                // which ViewMenu uses to hide the upgrade state info. No connection gives "N/A".
                if (ControllerFactory.GetControl(connectMode).IsConnect())
                {
                    version = "00.00.00";
                }
                else
                {
                    version = "N/A";
                }
            }
            else
            {
                version = (string)args[1];
                // Only a successful version is persisted, so the failure placeholders never
                // overwrite the stored value.
                BRIRERELPlayerPrefs.SetString(Common.FirmwareVersionKey, version);
            }

            EventMachine.SendEvent(MenuEventID.Event_UpdateFirmVersion, version);
        }
        #endregion
    }
}
