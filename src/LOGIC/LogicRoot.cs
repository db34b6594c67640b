/*
 * Boots the program once and drives it frame by frame. The first instance survives scene loads,
 * builds the always-on services and switches modules when the logic events arrive. Services start
 * in list order before the menu is entered, and every frame updates them in that order and then
 * the current module's system. Entering a module stops the running system, or closes the view of a
 * module that has none, shows the loading view, then creates the new system or opens the module's
 * view. Re-entering the running module waits until its old view is gone before starting it again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Base.TOOL;
using COMMON;
using UI;
using ValnoRex;

namespace LOGIC
{
    /// <summary>
    /// The program's entry: hosts the always-on systems and the current module's system, switches
    /// modules on the logic events and starts at the menu.
    /// </summary>
    public class LogicRoot : U3DSingleton<LogicRoot>
    {
        /// <summary>
        /// The always-on services: filled only in Awake and never removed here, they run for the
        /// whole life of this object.
        /// </summary>
        private readonly List<ISystem> mServices = new List<ISystem>();
        /// <summary>
        /// Null while no module runs, or when the module has no system of its own; CreateSystem
        /// returns one only for Menu, SinglePlayer, LAB and Battle.
        /// </summary>
        private ISystem mCurrentSystem = null;
        private ModuleType mCurrentModule = ModuleType.MT_Logo;
        /// <summary>
        /// False until the first EnterModule, so the MT_Logo start value of mCurrentModule is never
        /// stopped or closed.
        /// </summary>
        private bool mHasModule = false;

        public ModuleType CurrentModule
        {
            get { return mCurrentModule; }
        }

        private void Awake()
        {
            // A second copy destroys itself before registering anything, which is why OnDestroy
            // skips the unregistering for it.
            if (!IsSingle)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            FilesHelper.FilesCopy();
            BRIRERELThreading.Initialize();
            mServices.Add(new Module.Setting.System.SystemSetting());
            mServices.Add(new SystemVersionCheck());
            mServices.Add(new SystemAccount());
            mServices.Add(new Module.MessageCenter.System.SystemMessageCenter());
            mServices.Add(new Module.FirmwareUpgrade.System.SystemFirmwareUpgrade());
            mServices.Add(new Module.RMConnection.System.SystemRMConnection());
            mServices.Add(new Module.GamePadStatus.System.SystemGamePadStatus());
            mServices.Add(new Module.LAB.System.SystemUploadDsp());

            EventMachine.Register(CommonEventID.Event_Logic_EnterModule, OnEnterModule);
            EventMachine.Register(CommonEventID.Event_Logic_EnterMenu, OnEnterMenu);
            EventMachine.Register(CommonEventID.Event_Logic_FirmwareUpgrade, OnFirmwareUpgrade);
        }

        private void Start()
        {
            // Services start before the menu is entered, so any handler a service registers in its
            // start is in place when the menu's system starts.
            foreach (ISystem service in mServices)
            {
                service.start();
            }
            EnterModule(ModuleType.MT_Menu);
        }

        private void Update()
        {
            // Services update before the module's system each frame, in the order they were added
            // in Awake.
            for (int i = 0; i < mServices.Count; i++)
            {
                mServices[i].update();
            }
            if (mCurrentSystem != null)
            {
                mCurrentSystem.update();
            }
        }

        private void OnDestroy()
        {
            if (!IsSingle)
            {
                return;
            }
            EventMachine.Unregister(CommonEventID.Event_Logic_EnterModule, OnEnterModule);
            EventMachine.Unregister(CommonEventID.Event_Logic_EnterMenu, OnEnterMenu);
            EventMachine.Unregister(CommonEventID.Event_Logic_FirmwareUpgrade, OnFirmwareUpgrade);
        }

        /// <summary>
        /// The system that runs a module; a module without one only shows its view.
        /// </summary>
        private static ISystem CreateSystem(ModuleType type)
        {
            switch (type)
            {
                case ModuleType.MT_Menu:
                    return new Module.Menu.System.SystemMenu();
                case ModuleType.MT_SinglePlayer:
                    return new Module.SinglePlayer.System.SystemSinglePlayer();
                case ModuleType.MT_LAB:
                    return new Module.LAB.System.SystemLAB();
                case ModuleType.MT_Battle:
                    return new Module.Battle.System.SystemBattle();
                default:
                    return null;
            }
        }

        private void EnterModule(ModuleType type)
        {
            // Leaving a module: its system is stopped, or, for a module without a system, its view
            // is closed by event.
            if (mHasModule)
            {
                if (mCurrentSystem != null)
                {
                    mCurrentSystem.stop();
                }
                else
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, mCurrentModule);
                }
                // For example, entering Menu while Menu runs: the old view must be gone before
                // Event_UIView_Open or the menu system can open it again.
                if (type == mCurrentModule)
                {
                    // The closed view goes at the end of the frame; the module starts again once
                    // it is gone, so that its view can open anew.
                    mHasModule = false;
                    mCurrentSystem = null;
                    StartCoroutine(EnterModuleAgain(type));
                    return;
                }
            }

            // The loading view shows while the module starts, until its view is open.
            Loading.Enable = true;
            mHasModule = true;
            mCurrentModule = type;
            // Types without a system get null here and fall to opening the module's view directly.
            mCurrentSystem = CreateSystem(type);
            if (mCurrentSystem != null)
            {
                mCurrentSystem.start();
            }
            else
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, type);
            }
            // Sent after the system has started or the view open was requested, so listeners see
            // the new mCurrentModule.
            EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, type);
            StartCoroutine(CloseLoading(type));
        }

        private IEnumerator CloseLoading(ModuleType type)
        {
            // Checked every frame until the view exists; if the view never opens, the loading view
            // stays up.
            yield return new WaitUntil(() => UIViewRoot.Instance.ViewIsExist(type));
            Loading.Enable = false;
        }

        private IEnumerator EnterModuleAgain(ModuleType type)
        {
            // Waits while the closed view still exists, then runs EnterModule again, now with
            // mHasModule false so nothing is stopped twice.
            yield return new WaitWhile(() => UIViewRoot.Instance.ViewIsExist(type));
            EnterModule(type);
        }

        private void OnEnterModule(params object[] args)
        {
            EnterModule((ModuleType)args[0]);
        }

        private void OnEnterMenu(params object[] args)
        {
            EnterModule(ModuleType.MT_Menu);
        }

        private void OnFirmwareUpgrade(params object[] args)
        {
            EnterModule(ModuleType.MT_FirmwareUpgrade);
        }
    }
}
