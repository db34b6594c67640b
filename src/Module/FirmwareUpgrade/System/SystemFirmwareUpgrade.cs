/*
 * Tracks the robot's firmware, runs its upgrade from the firmware page, and reports the game pad's
 * firmware to the menu. The robot's CFG is requested through the firmware controller under a
 * timeout clock. Askers who come while a request is out share its answer, and a good answer is
 * parsed into mDeviceRelease. The server's CFG for that deviceid is then fetched by coroutine into
 * mServerRelease, and both set GlobeValue.VersionComparison. UI events move mState through
 * checking, download, install, transfer, upgrade and reboot; each outcome goes back out as events.
 * start must run before any handler, since it sets mControl and registers what stop removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Networking;

using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;

namespace Module.FirmwareUpgrade.System
{
    /// <summary>
    /// Always on: tells the menu the robot's firmware version, the settings the game pad's, and
    /// runs the upgrade the firmware view shows: the robot's CFG against the server's, download,
    /// unpack, md5 check, transfer to the robot, its upgrade and reboot.
    /// </summary>
    public class SystemFirmwareUpgrade : LOGIC.ISystem
    {
        /// <summary>
        /// Seconds the robot has to answer a CFG request before the clock calls
        /// FinishCfgQuery(false).
        /// </summary>
        private const float CfgTimeout = 5f;
        /// <summary>
        /// Key of the single timeout clock; creating and destroying it by this key ties it to the
        /// one outstanding CFG request.
        /// </summary>
        private const string CfgClockKey = "FirmwareCfgTimeOut";

        private IControl mControl;
        /// <summary>
        /// ChangeState is the only writer after this initializer, so GlobeValue.IsInUpgrading and
        /// the UI stay in step with it.
        /// </summary>
        private FirmwareUpgradeState mState = FirmwareUpgradeState.Initialize;

        /// <summary>
        /// Starts as an empty release so its version and deviceid can be read before any CFG
        /// arrives; it is replaced by a parsed release on success and Reset on failure.
        /// </summary>
        private FirmwareRelease mDeviceRelease = new FirmwareRelease();
        /// <summary>
        /// Cleared before each request, so the status callback cannot parse an answer left from an
        /// earlier query.
        /// </summary>
        private string mDeviceCfg;
        /// <summary>
        /// Callbacks waiting on the request in flight; a non-empty list means a request is out.
        /// </summary>
        private readonly List<Action<bool>> mCfgWaiters = new List<Action<bool>>();

        // The newest release on the server, its modules' files under PackageDir.
        private FirmwareRelease mServerRelease;

        /// <summary>
        /// Null when the bundled gamepad.cfg fails to parse, which SendGamePadInfo treats as no
        /// newer firmware.
        /// </summary>
        private FirmwareRelease mGamePadRelease;
        private bool mGamePadConnected;
        private string mGamePadVersion;

        #region ISystem Methods

        public void start()
        {
            // The simulator gets the UnReal connection, a real device the Real one.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnConnectionChange, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnection, this);
            // Each successful version report from the game pad is stored and resent to the menu; a
            // failed report keeps the previous version.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadFirmwareVersion, this, result =>
            {
                if (result.Succeeded)
                {
                    mGamePadVersion = result.Value.StringValue;
                    SendGamePadInfo();
                }
            }, true);

            // The game pad's firmware ships with the app: a CFG and its module files.
            string gamePadDir = GamePadPackageDir();
            // mGamePadRelease is filled by ref; a false return nulls it, dropping any partial
            // parse.
            if (!FirmwareUtils.ParserCFGByFileNmae(gamePadDir + "gamepad.cfg", gamePadDir, ref mGamePadRelease))
            {
                mGamePadRelease = null;
            }

            EventMachine.Register(FUEventID.Event_GetDeviceCfg, OnGetDeviceCfg);
            EventMachine.Register(FUEventID.Event_GetCurrentState, OnGetCurrentState);
            EventMachine.Register(FUEventID.Event_UIClickDown, OnClickDown);
            EventMachine.Register(FUEventID.Event_UIClickUpdate, OnClickUpdate);
            EventMachine.Register(FUEventID.Event_UI2Exit, OnExit);
            EventMachine.Register(FUEventID.Event_UIGetGamePadAppFirmVersion, OnGetGamePadVersion);
            EventMachine.Register(CommonEventID.Event_Logic_FirmwareUpgrade, OnEnterFirmwareUpgrade);
        }

        public void update()
        {
        }

        public void stop()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnConnectionChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnection, this);
            BRIRERELCommandController.Instance().StopListening(this);
            EventMachine.Unregister(FUEventID.Event_GetDeviceCfg, OnGetDeviceCfg);
            EventMachine.Unregister(FUEventID.Event_GetCurrentState, OnGetCurrentState);
            EventMachine.Unregister(FUEventID.Event_UIClickDown, OnClickDown);
            EventMachine.Unregister(FUEventID.Event_UIClickUpdate, OnClickUpdate);
            EventMachine.Unregister(FUEventID.Event_UI2Exit, OnExit);
            EventMachine.Unregister(FUEventID.Event_UIGetGamePadAppFirmVersion, OnGetGamePadVersion);
            EventMachine.Unregister(CommonEventID.Event_Logic_FirmwareUpgrade, OnEnterFirmwareUpgrade);
        }

        #endregion ISystem Methods

        #region The robot's CFG

        private static BRIRERELFirmwareUpgradeController Firmware()
        {
            return BRIRERELControllerManager.Instance().GetFirmwareController();
        }

        /// <summary>
        /// Asks the robot for its CFG; done(true) once it is parsed into mDeviceRelease. Askers
        /// that come while a request is out share its answer.
        /// </summary>
        private void QueryDeviceCfg(Action<bool> done)
        {
            // When the robot is disconnected, the device release is cleared and this caller alone
            // gets false at once, without joining any queued waiters.
            if (!mControl.IsConnect())
            {
                mDeviceRelease.Reset();
                done(false);
                return;
            }
            mCfgWaiters.Add(done);
            // A later asker just waits; FinishCfgQuery hands it the first request's answer.
            if (mCfgWaiters.Count > 1)
            {
                return;
            }
            mDeviceCfg = null;
            BRIRERELFirmwareUpgradeController controller = Firmware();
            controller.AddFirmwareUpgradeCfgCallback(OnDeviceCfg);
            controller.AddFirmwareUpgradeCfgStatusCallback(OnDeviceCfgStatus);
            // If no status callback ends the query within CfgTimeout, the clock ends it as failed.
            Singleton<ClockMachine>.It.CreateClock(CfgClockKey, CfgTimeout, () => FinishCfgQuery(false));
            controller.SendGetFirmwareCfg();
        }

        private void OnDeviceCfg(string cfg)
        {
            mDeviceCfg = cfg;
        }

        private void OnDeviceCfgStatus(int status)
        {
            FirmwareRelease release = new FirmwareRelease();
            // Success needs status 0 and CFG text received before the status; otherwise the old
            // release stays here and FinishCfgQuery(false) resets it.
            bool ok = status == 0 && mDeviceCfg != null && FirmwareUtils.ParserCFGByContent(mDeviceCfg, "", ref release);
            if (ok)
            {
                mDeviceRelease = release;
            }
            FinishCfgQuery(ok);
        }

        private void FinishCfgQuery(bool ok)
        {
            // Stops the timeout so it cannot end this query a second time.
            Singleton<ClockMachine>.It.DestroyClock(CfgClockKey);
            if (ok)
            {
                mDeviceRelease.isReceiveCfg = true;
                mDeviceRelease.isValid = true;
            }
            else
            {
                mDeviceRelease.Reset();
            }
            UpdateVersionComparison();
            // Waiters are copied and the list cleared before any is called, so a waiter that asks
            // again starts a fresh request instead of queuing behind the finished one.
            List<Action<bool>> waiters = new List<Action<bool>>(mCfgWaiters);
            mCfgWaiters.Clear();
            foreach (Action<bool> waiter in waiters)
            {
                waiter(ok);
            }
        }

        private void ReportDeviceCfg(bool ok)
        {
            EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, ok ? CheckingState.CheckSuccece : CheckingState.CheckFailed, mDeviceRelease.version);
        }

        /// <summary>
        /// An enforced release the app knows of that is newer than the robot's firmware keeps the
        /// modules closed (the menu gates on it) until the robot is upgraded.
        /// </summary>
        private void UpdateVersionComparison()
        {
            // The result stays 0 unless the server release is enforced and the device release is
            // valid. Math.Min keeps only a negative comparison, so a robot at or above the server
            // version also gives 0. Example: robot 1.0 against server 1.2 keeps the negative
            // value; robot 1.3 against 1.2 is clamped to 0.
            int comparison = 0;
            if (mServerRelease != null && mServerRelease.enforce == "1" && mDeviceRelease.isValid)
            {
                comparison = Math.Min(0, FirmwareUtils.CompareVersion(mDeviceRelease.version, mServerRelease.version));
            }
            GlobeValue.VersionComparison = comparison;
        }

        private void OnGetDeviceCfg(params object[] args)
        {
            QueryDeviceCfg(ReportDeviceCfg);
        }

        private void OnConnectionChange(params object[] args)
        {
            // After a successful read, the server CFG is refreshed with forPage false, which
            // updates the version gate without touching the page.
            EventMachine.SendEvent(FUEventID.Event_DeviceConectChange, mControl.IsConnect());
            QueryDeviceCfg(ok =>
            {
                ReportDeviceCfg(ok);
                if (ok)
                {
                    LOGIC.LogicRoot.Instance.StartCoroutine(LoadServerCfg(false));
                }
            });
        }

        #endregion

        #region The upgrade

        private void ChangeState(FirmwareUpgradeState state)
        {
            mState = state;
            // The upgrading flag covers transfer and the robot's own upgrade, but not the wait for
            // reboot.
            GlobeValue.IsInUpgrading = state == FirmwareUpgradeState.UpLoadtoDevice || state == FirmwareUpgradeState.DeviceUpgradeing;
            EventMachine.SendEvent(FUEventID.Event_UIChangeState, state);
        }

        private bool IsBusy()
        {
            // States in which a new check must not start.
            return mState == FirmwareUpgradeState.LoadCheckingCfg || mState == FirmwareUpgradeState.Downloading
                || mState == FirmwareUpgradeState.UpLoadtoDevice || mState == FirmwareUpgradeState.DeviceUpgradeing
                || mState == FirmwareUpgradeState.WaitDeviceReboot;
        }

        private void OnGetCurrentState(params object[] args)
        {
            EventMachine.SendEvent(FUEventID.Event_UIChangeState, mState);
        }

        private void OnEnterFirmwareUpgrade(params object[] args)
        {
            // While work is under way, or a verified package waits to install, opening the page
            // re-shows the current state instead of restarting the check.
            if (IsBusy() || mState == FirmwareUpgradeState.WaitInstall)
            {
                OnGetCurrentState();
                return;
            }
            CheckNewVersion(true);
        }

        /// <summary>
        /// Reads the robot's CFG and compares it with the server's newest release, fetched again
        /// unless only the robot changed.
        /// </summary>
        private void CheckNewVersion(bool fetchServerCfg)
        {
            ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
            QueryDeviceCfg(ok =>
            {
                if (!ok)
                {
                    ChangeState(FirmwareUpgradeState.LoadCheckCfgFailed);
                    return;
                }
                EventMachine.SendEvent(FUEventID.Event_ReceiveDeviceCfg, mDeviceRelease.version);
                // After a reboot (fetchServerCfg false), the kept server release is reused if it
                // belongs to the same device; otherwise the server is asked again.
                if (!fetchServerCfg && mServerRelease != null && mServerRelease.deviceid == mDeviceRelease.deviceid)
                {
                    CompareWithServer();
                    return;
                }
                LOGIC.LogicRoot.Instance.StartCoroutine(LoadServerCfg(true));
            });
        }

        private static string FirmwareAddress()
        {
            return BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.FirmwareAddress);
        }

        /// <summary>
        /// Where a package of this device is unpacked: its CFG, and its modules' files under a
        /// folder named after the version.
        /// </summary>
        private static string PackageDir(string deviceid)
        {
            // Example: deviceid abc gives persistentDataPath/Firmware/abc/; the trailing slash
            // lets callers append file names.
            return Path.Combine(Application.persistentDataPath, "Firmware", deviceid) + "/";
        }

        private static string GamePadPackageDir()
        {
            // Lies under the app's streaming assets, so it ships with the build, unlike
            // PackageDir.
            return Path.Combine(Application.streamingAssetsPath, "Firmware", "GamePad") + "/";
        }

        /// <summary>
        /// The server keeps the newest release of each device as &lt;deviceid&gt;.cfg. Only the
        /// page's check (forPage) shows the outcome on the page.
        /// </summary>
        private IEnumerator LoadServerCfg(bool forPage)
        {
            // deviceid is read before the yield, so the URL and PackageDir use the same device
            // even if the robot's CFG changes while the request waits.
            string deviceid = mDeviceRelease.deviceid;
            UnityWebRequest request = UnityWebRequest.Get(FirmwareAddress() + "/" + deviceid + ".cfg");
            yield return request.SendWebRequest();

            // reached tells the page whether the server answered at all; an HTTP error still
            // counts as reached but fails the check.
            bool reached = !request.isNetworkError;
            FirmwareRelease release = null;
            bool ok = reached && !request.isHttpError
                && FirmwareUtils.ParserCFGByContent(request.downloadHandler.text, PackageDir(deviceid), ref release);
            request.Dispose();
            if (ok)
            {
                // A failed fetch keeps the previous server release.
                mServerRelease = release;
                UpdateVersionComparison();
            }
            if (!forPage)
            {
                yield break;
            }
            EventMachine.SendEvent(FUEventID.Event_GetServerConnectStatus, reached);
            EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, ok ? CheckingState.CheckSuccece : CheckingState.CheckFailed);
            if (!ok)
            {
                ChangeState(FirmwareUpgradeState.LoadCheckCfgFailed);
                yield break;
            }
            CompareWithServer();
        }

        private void CompareWithServer()
        {
            // Example: server 1.2 against robot 1.1 is positive, so the download is offered with
            // the summed module sizes; an equal or newer robot ends at LastVersion.
            if (FirmwareUtils.CompareVersion(mServerRelease.version, mDeviceRelease.version) > 0)
            {
                int size = 0;
                foreach (FirmwareModule module in mServerRelease.mModuleList)
                {
                    size += module.size;
                }
                EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownInfo, mServerRelease.version, size);
                ChangeState(FirmwareUpgradeState.HaveNewCfgDown);
            }
            else
            {
                EventMachine.SendEvent(FUEventID.Event_UILastVersionInfo, mDeviceRelease.version);
                ChangeState(FirmwareUpgradeState.LastVersion);
            }
        }

        private void OnClickDown(params object[] args)
        {
            if (mState == FirmwareUpgradeState.HaveNewCfgDown)
            {
                LOGIC.LogicRoot.Instance.StartCoroutine(Download());
            }
        }

        /// <summary>
        /// The package is &lt;deviceid&gt;_&lt;version&gt;.tar on the server. It is unpacked and each
        /// module checked against the md5 the server's CFG gives; a package that fails is dropped.
        /// </summary>
        private IEnumerator Download()
        {
            ChangeState(FirmwareUpgradeState.Downloading);
            // Progress goes from 0 straight to 100; no values in between are sent.
            EventMachine.SendEvent(FUEventID.Event_DownlaodProgress, 0);
            // Example: deviceid d and version 1.2 give d_1.2.tar, which DownloadHandlerFile writes
            // straight into the Firmware folder.
            string name = mServerRelease.deviceid + "_" + mServerRelease.version + ".tar";
            string tar = Path.Combine(Application.persistentDataPath, "Firmware", name);
            UnityWebRequest request = new UnityWebRequest(FirmwareAddress() + "/" + name, UnityWebRequest.kHttpVerbGET, new DownloadHandlerFile(tar), null);
            yield return request.SendWebRequest();

            bool ok = !request.isNetworkError && !request.isHttpError;
            request.Dispose();
            if (ok)
            {
                EventMachine.SendEvent(FUEventID.Event_DownlaodProgress, 100);
            }
            EventMachine.SendEvent(FUEventID.Event_DownloadFinih, ok);
            if (!ok)
            {
                RefuseDownload("firmware_upgrade_tips_download_failed", tar);
                yield break;
            }

            string dir = PackageDir(mServerRelease.deviceid);
            // Old unpacked files are removed first, so a module left from an earlier package
            // cannot pass CheckModules.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            ok = FirmwareUtils.UnpackTarFiles(tar, dir);
            EventMachine.SendEvent(FUEventID.Event_TarFinish, ok);
            if (!ok || !CheckModules(mServerRelease))
            {
                RefuseDownload("firmware_upgrade_tips_package_invalid", tar);
                yield break;
            }
            // The tar is deleted once the unpacked modules pass; the folder stays for
            // OnClickUpdate.
            File.Delete(tar);
            EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitInstallInfo, mServerRelease.version);
            ChangeState(FirmwareUpgradeState.WaitInstall);
        }

        private static bool CheckModules(FirmwareRelease release)
        {
            foreach (FirmwareModule module in release.mModuleList)
            {
                // A missing file or a differing md5, compared ignoring case, rejects the whole
                // release; an empty module list passes.
                if (!File.Exists(module.filename) || !string.Equals(FilesHelper.md5file(module.filename), module.md5, StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Log("固件模块校验失败: " + module.filename);
                    return false;
                }
            }
            return true;
        }

        private void RefuseDownload(string tipsKey, string tar)
        {
            if (File.Exists(tar))
            {
                File.Delete(tar);
            }
            // Both the tar and the unpacked folder are removed, so nothing half-checked is left
            // for install, and the state returns to HaveNewCfgDown for another download.
            string dir = PackageDir(mServerRelease.deviceid);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            ChangeState(FirmwareUpgradeState.HaveNewCfgDown);
            EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownTips, tipsKey);
        }

        private void OnClickUpdate(params object[] args)
        {
            // Install needs a verified package (WaitInstall) and a connected robot; otherwise the
            // click does nothing.
            if (mState != FirmwareUpgradeState.WaitInstall || !mControl.IsConnect())
            {
                return;
            }
            BRIRERELFirmwareUpgradeController controller = Firmware();
            // These callbacks are added before the start command so that transfer, upgrade and
            // reboot reports reach this system.
            controller.AddFirmwareUpgradeTransforCallback(OnUploadProgress);
            controller.AddFirmwareUpgradeTransforStatusCallback(OnUploadStatus);
            controller.AddFirmwareUpgradeProgressCallback(OnUpgradeProgress);
            controller.AddFirmwareUpgradeStatusCallback(OnUpgradeStatus);
            controller.AddFirmwareUpgradeRebootCallback(OnDeviceReboot);
            ChangeState(FirmwareUpgradeState.UpLoadtoDevice);
            controller.SendStartFirmwarmUpgrade(PackageDir(mServerRelease.deviceid));
        }

        private void OnUploadProgress(int progress)
        {
            EventMachine.SendEvent(FUEventID.Event_UploadProgress, progress);
        }

        private void OnUploadStatus(int status)
        {
            EventMachine.SendEvent(FUEventID.Event_UploadStatus, status);
            // 0 means the transfer succeeded. Any other status returns to WaitInstall with a
            // failure tip, and the unpacked package is kept for another try.
            if (status == 0)
            {
                ChangeState(FirmwareUpgradeState.DeviceUpgradeing);
            }
            else
            {
                ChangeState(FirmwareUpgradeState.WaitInstall);
                EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownTips, "firmware_upgrade_tips_upgrade_failed");
            }
        }

        private void OnUpgradeProgress(int progress)
        {
            EventMachine.SendEvent(FUEventID.Event_UpgradeProgress, progress);
        }

        private void OnUpgradeStatus(int status)
        {
            EventMachine.SendEvent(FUEventID.Event_UpgradeStatus, status);
            // Same rule as the transfer: 0 moves on to waiting for the reboot, anything else
            // allows a retry.
            if (status == 0)
            {
                ChangeState(FirmwareUpgradeState.WaitDeviceReboot);
            }
            else
            {
                ChangeState(FirmwareUpgradeState.WaitInstall);
                EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownTips, "firmware_upgrade_tips_upgrade_failed");
            }
        }

        /// <summary>The robot runs its new firmware: its CFG is read again and compared.</summary>
        private void OnDeviceReboot(int value)
        {
            EventMachine.SendEvent(FUEventID.Event_DeviceReboot, value);
            // Passing false checks the new firmware against the kept server release when the
            // device id still matches, so no server fetch is needed.
            CheckNewVersion(false);
        }

        private void OnExit(params object[] args)
        {
            // Leaving is refused while the robot is receiving, upgrading or rebooting.
            if (mState == FirmwareUpgradeState.UpLoadtoDevice || mState == FirmwareUpgradeState.DeviceUpgradeing
                || mState == FirmwareUpgradeState.WaitDeviceReboot)
            {
                return;
            }
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
        }

        #endregion

        #region The game pad's firmware

        private void OnGamePadConnection(params object[] args)
        {
            // args[0] must be a bool connection flag.
            mGamePadConnected = (bool)args[0];
            SendGamePadInfo();
        }

        private void OnGetGamePadVersion(params object[] args)
        {
            // Asking for the version also subscribes to game-pad upgrade results, each of which
            // resends the info.
            Firmware().AddGamePadFirmwareUpgradeStatusCallback(OnGamePadUpgradeStatus);
            SendGamePadInfo();
        }

        private void OnGamePadUpgradeStatus(int status)
        {
            Debug.Log("游戏手柄固件升级结果: " + status);
            SendGamePadInfo();
        }

        /// <summary>
        /// Upgrading; game pad known; its version; 1 when the app's game-pad firmware is newer;
        /// the folder of that firmware, for the upgrade.
        /// </summary>
        private void SendGamePadInfo()
        {
            bool upgrading = Firmware().mGamePadIsUpgrading;
            // A version counts only while the game pad is connected and has reported one. Example:
            // bundled 1.5 and pad 1.4 give newer, so 1 and the bundled folder are sent; pad 1.5
            // gives 0 and an empty folder.
            bool known = mGamePadConnected && !string.IsNullOrEmpty(mGamePadVersion);
            bool newer = known && mGamePadRelease != null && FirmwareUtils.CompareVersion(mGamePadRelease.version, mGamePadVersion) > 0;
            EventMachine.SendEvent(FUEventID.Event_GamePadAppFrimVersionInfo, upgrading, known, mGamePadVersion ?? "", newer ? 1 : 0, newer ? GamePadPackageDir() : "");
        }

        #endregion
    }
}
