/*
 * Drives firmware upgrades through the Unity bridge. The Send methods post FirmwareUpgrade events
 * with a sub-type and an optional path or value. OnEventCallback receives the replies, reads each
 * payload and raises the one stored callback for that sub-type on the main thread. Each callback
 * slot holds a single action, set by its Add method and cleared by its Remove method. Two flags
 * carry state between calls: one lets only the first upgrade end status through until the next
 * request resets it, and one marks a gamepad upgrade in progress so that a timeout clock can
 * report a failure.
 */
using System.Runtime.InteropServices;
using COMMON;
using BRIREREL;
using ValnoRex;
using Internal;
using System.Text;
using System;
using Base.TOOL;
using UnityEngine;

public class BRIRERELFirmwareUpgradeController : BRIRERELEventHandler
{
    /// <summary>
    /// Each slot holds at most one action; Add replaces any earlier action rather than combining
    /// with it.
    /// </summary>
    private System.Action<string> mCfgCallback;
    private System.Action<int> mCfgStatusCallback;
    private System.Action<int> mTransformCallback;
    private System.Action<int> mTransformStatusCallback;
    private System.Action<int> mUpgradeProgressCallback;
    private System.Action<int> mUpgradeStatusCallback;
    private System.Action<int> mUpgradeRebootCallback;
    private System.Action mDeviceRequestUpgradeCallback;
    private System.Action<int> mGamePadUpgradeStatusCallback;
    private System.Action<int> mBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback;

    /// <summary>
    /// Set once an end status has been passed to the status callback; later end statuses are
    /// dropped until SendStartFirmwarmUpgrade, DeviceRequestUpgradeAck or ResetReceiveUpgradeResult
    /// clears it.
    /// </summary>
    public bool mHadReceiveUpgradeResult = false;
    /// <summary>
    /// Cleared by the gamepad end status or by the timeout clock; the timeout reports -1 only while
    /// this is still set.
    /// </summary>
    public bool mGamePadIsUpgrading = false;
    public BRIRERELFirmwareUpgradeController()
    {
        // Registering for FirmwareUpgrade events is what routes the device's replies into
        // OnEventCallback.
        BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.FirmwareUpgrade);
    }

    public void AddFirmwareUpgradeCfgCallback(System.Action<string> action)
    {
        // Receives the CFG text, decoded as UTF-8, after SendGetFirmwareCfg.
        mCfgCallback = action;
    }

    public void RemoveFirmwareUpgradeCfgCallback()
    {
        mCfgCallback = null;
    }

    public void AddFirmwareUpgradeCfgStatusCallback(System.Action<int> action)
    {
        // Receives the integer end status of a CFG request.
        mCfgStatusCallback = action;
    }

    public void RemoveFirmwareUpgradeCfgStatusCallback()
    {
        mCfgStatusCallback = null;
    }

    public void AddFirmwareUpgradeTransforCallback(System.Action<int> action)
    {
        // Receives each transfer status value the device reports while the package is sent.
        mTransformCallback = action;
    }

    public void RemoveFirmwareUpgradeTransforCallback()
    {
        mTransformCallback = null;
    }

    public void AddFirmwareUpgradeTransforStatusCallback(System.Action<int> action)
    {
        mTransformStatusCallback = action;
    }

    public void RemoveFirmwareUpgradeTransforStatusCallback()
    {
        mTransformStatusCallback = null;
    }

    public void AddFirmwareUpgradeProgressCallback(System.Action<int> action)
    {
        // Fed by the upgrade status sub-type, which arrives before the end status.
        mUpgradeProgressCallback = action;
    }

    public void RemoveFirmwareUpgradeProgressCallback()
    {
        mUpgradeProgressCallback = null;
    }

    public void AddFirmwareUpgradeStatusCallback(System.Action<int> action)
    {
        // Called at most once per request, because mHadReceiveUpgradeResult blocks repeats.
        mUpgradeStatusCallback = action;
    }

    public void RemoveFirmwareUpgradeStatusCallback()
    {
        mUpgradeStatusCallback = null;
    }

    public void AddFirmwareUpgradeRebootCallback(System.Action<int> action)
    {
        mUpgradeRebootCallback = action;
    }

    public void RemoveFirmwareUpgradeRebootCallback()
    {
        mUpgradeRebootCallback = null;
    }

    /// <summary>
    /// 添加请求升级的回调
    /// </summary>
    /// <param name="action">Action.</param>
    public void AddFirmwareUpgradeDeviceRequestUpgradeCallback(System.Action action)
    {
        mDeviceRequestUpgradeCallback = action;
    }

    public void RemoveFirmwareUpgradeDeviceRequestUpgradeCallback()
    {
        mDeviceRequestUpgradeCallback = null;
    }

    public void AddGamePadFirmwareUpgradeStatusCallback(System.Action<int> action)
    {
        mGamePadUpgradeStatusCallback = action;
    }

    public void RemoveGamePadFirmwareUpgradeStatusCallback()
    {
        mGamePadUpgradeStatusCallback = null;
    }

    public void AddBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback(System.Action<int> action)
    {
        mBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback = action;
    }

    public void RemoveBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback()
    {
        mBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback = null;
    }

    public void ResetReceiveUpgradeResult()
    {
        // Lets the next end status through when the request was not made with
        // SendStartFirmwarmUpgrade or DeviceRequestUpgradeAck.
        mHadReceiveUpgradeResult = false;
    }

    /// <summary>
    /// 请求设备的固件配置(CFG), 设备以CFG字符串和获取状态回应
    /// </summary>
    public void SendGetFirmwareCfg()
    {
        // Only the sub-type is sent; there is no path or value.
        var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeFirmwareCfgString);
        BRIRERELUnityBridge.Instance().SendEvent(e);
    }

    /// <summary>
    /// 发送开始升级固件的命令
    /// </summary>
    /// <param name="path">升级包所在路径.</param>
    public void SendStartFirmwarmUpgrade(string path)
    {
        var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeRequestUpgrade);
        // The package path is sent as the payload, with a tag of 0.
        BRIRERELUnityBridge.Instance().SendEvent(e, path, 0);
        // Cleared after sending so that this run's end status is reported even if an earlier run
        // already reported one.
        mHadReceiveUpgradeResult = false;
    }

    public void DeviceRequestUpgradeAck(int pAgree)
    {
        Debug.Log("是否同意不一致升级:" + pAgree);
        var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeDeviceRequestUpgradeAck);
        // The answer travels as the numeric payload, and the result flag is reset just as for a
        // fresh upgrade request.
        BRIRERELUnityBridge.Instance().SendEvent(e, (ulong)pAgree, 0);
        mHadReceiveUpgradeResult = false;
    }

    /// <summary>
    /// 发送开始游戏手柄固件的命令
    /// </summary>
    /// <param name="path">升级包所在路径.</param>
    public void SendStartGamePadFirmwareUpgrade(string path)
    {
        // Set before sending so that a quick end status clears it; if that status comes before the
        // clock exists, the later timeout finds the flag false and stays silent.
        mGamePadIsUpgrading = true;
        Debug.Log("SendStartGamePadFirmwareUpgrade:" + path);
        var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeRequestJoyStickUpgrade);
        BRIRERELUnityBridge.Instance().SendEvent(e, path, 0);

        // The end status handler destroys this clock by the same name, so both names must match;
        // on expiry, an unfinished upgrade is reported to the gamepad callback as -1.
        Base.TOOL.Singleton<ClockMachine>.It.CreateClock("GamePadUpgradeTimeOut", 60, () =>
        {
            if (mGamePadIsUpgrading)
            {
                mGamePadIsUpgrading = false;
                if (mGamePadUpgradeStatusCallback != null)
                {
                    mGamePadUpgradeStatusCallback(-1);
                }
            }
        });

    }

    ///
    /// Event call back
    /// 
    public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
    {
        // The payload is read here, before any dispatch, so each main-thread lambda captures a
        // plain value or string rather than the data pointer.
        switch (e.Type)
        {
            case BRIRERELUnityEventType.FirmwareUpgrade:
                {

                    switch ((BRIRERELFirmwareUpgradeSubTypes)e.SubType)
                    {
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeFirmwareCfgString:
                            {
                                // Copies length bytes from the native buffer and decodes them as
                                // UTF-8.
                                var cfg = BRIRERELAudioController.GetNativeArray<byte>(data, length);
                                var cfgString = Encoding.UTF8.GetString(cfg);
                                Debug.Log("收到cfg:" + cfgString);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mCfgCallback != null)
                                    {
                                        mCfgCallback(cfgString);
                                    }
                                });
                                break;
                            }
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeTransferFirmwareStatus:
                            {
                                // Each status sub-type carries a single 32-bit integer at the
                                // start of data.
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeTransferFirmwareStatus:" + val);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mTransformCallback != null)
                                    {
                                        mTransformCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeUpgradeSatus:
                            {
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeUpgradeSatus:" + val);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mUpgradeProgressCallback != null)
                                    {
                                        mUpgradeProgressCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeEndStatus:
                            {
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeEndStatus:" + val);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    // The check runs inside the main-thread lambda, so with no
                                    // status callback set the flag stays false and a later end
                                    // status can still be delivered.
                                    if (mUpgradeStatusCallback != null && !mHadReceiveUpgradeResult)
                                    {
                                        mHadReceiveUpgradeResult = true;
                                        mUpgradeStatusCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeGetCfgEndStatus:
                            {
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeGetCfgEndStatus:" + val);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mCfgStatusCallback != null)
                                    {
                                        mCfgStatusCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeTranserFirmwareEndStatus:
                            {
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeTranserFirmwareEndStatus:" + val);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mTransformStatusCallback != null)
                                    {
                                        mTransformStatusCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeReboot:
                            {
                                Debug.Log("BRIRERELFirmwareUpgradeReboot:");
                                // Reboot carries the same single integer, read after the log line.
                                var val = Marshal.ReadInt32(data);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mUpgradeRebootCallback != null)
                                    {
                                        mUpgradeRebootCallback(val);
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeDeviceRequestUpgrade:
                            {
                                // This request carries no payload, so data is not read.
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mDeviceRequestUpgradeCallback != null)
                                    {
                                        mDeviceRequestUpgradeCallback();
                                    }
                                });
                            }
                            break;
                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeGetFirmwareLogResult:
                            {
                                Debug.Log("BRIRERELFirmwareUpgradeGetFirmwareLogResult:");
                                var val = Marshal.ReadInt32(data);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback != null)
                                    {
                                        mBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback(val);
                                    }
                                });
                            }
                            break;

                        case BRIRERELFirmwareUpgradeSubTypes.BRIRERELFirmwareUpgradeJoyStickUpgradeEndStatus:
                            {
                                var val = Marshal.ReadInt32(data);
                                Debug.Log("BRIRERELFirmwareUpgradeJoyStickUpgradeEndStatus:" + val);
                                // Cleared and the clock destroyed before dispatch, so a timeout
                                // checked afterwards sees no upgrade in progress.
                                mGamePadIsUpgrading = false;
                                Base.TOOL.Singleton<ClockMachine>.It.DestroyClock("GamePadUpgradeTimeOut");
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    if (mGamePadUpgradeStatusCallback != null)
                                    {
                                        // Delivered whether or not the timeout has already
                                        // reported -1.
                                        mGamePadUpgradeStatusCallback(val);
                                    }
                                });
                            }
                            break;
                    }
                    break;

                }
        }
    }

}
