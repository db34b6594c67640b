/*
 * Wraps platform-native functions behind a single event type. Outgoing calls build a
 * NativeFunctions event with a subtype and either send it or read a string or int back through the
 * BRIRERELUnityBridge singleton. Replies arrive in OnEventCallback, which the constructor
 * registers with the bridge. That method branches on the subtype, reads the payload from the
 * native pointer, and raises the matching C# event on the main thread through
 * DispatchOnMainThread. File dialogs hide the window before they open, and their reply branches
 * show it again. Open-file replies deliver one path per callback, which mOpenFiles collects until
 * a Succeeded word hands them over.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

namespace BRIREREL
{
    public class BRIRERELNativeController : BRIRERELEventHandler
    {
        /* Private data */
        private readonly string kResultSucceeded = "Succeeded";
        /// <summary>
        /// Result words compared with the strings that native replies carry;
        /// GetNativeResultFromString maps them to BRIRERELNativeResult.
        /// </summary>
        private readonly string kResultFailed = "Failed";
        private readonly string kResultCanceled = "Canceled";
        private readonly string kResultNoPermission = "NoPermission";
        /// <summary>
        /// Collects paths from successive ShowOpenFileDialog replies until a Succeeded reply
        /// delivers them. It is cleared only inside that delivery.
        /// </summary>
        private List<string> mOpenFiles = new List<string>();

        /// <summary>
        /// All of these events are raised from lambdas queued with DispatchOnMainThread, so
        /// subscribers run on the main thread.
        /// </summary>
        public event System.Action AppDidEnterBackground;
        public event System.Action AppDidEnterForeground;
        public event System.Action AppWillBecomeActive;
        public event System.Action AppWillBecomeInactive;
        public event System.Action<int> OnWLANWiFiSelectedCallback;
        public event System.Action<List<BRIRERELWiFiSSIDInfo>> OnWLANWiFiListUpdated;
        public event System.Action<List<string>> OnOpenFiles;
        public event System.Action<BRIRERELNativeResult> OnSaveFileResult;
        public event System.Action<BRIRERELNativeResult> OnShareFileResult;
        public event System.Action<bool> OnRequestMicroPhonePermissionCallback;
        public event System.Action OnUserTakeScreenshot;

        public BRIRERELNativeController()
        {
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.NativeFunctions);
        }

        /// <summary>
        /// Every branch except the raw reads turns the payload into a managed value before
        /// dispatching. Only that copy is captured by the queued lambda.
        /// </summary>
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            if (e.Type == BRIRERELUnityEventType.NativeFunctions)
            {
                if (e.SubType == (uint)BRIRERELNativeFunctionKeys.APPStatus)
                {
                    // Reads a 32-bit status from data without a zero check, so this subtype needs
                    // a valid pointer.
                    BRIRERELAppStatus status = (BRIRERELAppStatus)(int)Marshal.ReadInt32(data);
                    switch (status)
                    {
                        case BRIRERELAppStatus.EnterBackground:
                            Debug.Log("[RDK] App Enter Background ...");
                            // The null check runs when the queued lambda executes, so the
                            // subscribers called are those present at that moment.
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { if (AppDidEnterBackground != null) { AppDidEnterBackground(); } });
                            break;

                        case BRIRERELAppStatus.EnterForeground:
                            Debug.Log("[RDK] App Enter Foreground ...");
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { if (AppDidEnterForeground != null) { AppDidEnterForeground(); } });
                            break;

                        case BRIRERELAppStatus.BecomeActivate:
                            Debug.Log("[RDK] App Become Activate ...");
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { if (AppWillBecomeActive != null) { AppWillBecomeActive(); } });
                            break;

                        case BRIRERELAppStatus.BecomdInactivate:
                            Debug.Log("[RDK] App Become Inactivate ...");
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { if (AppWillBecomeInactive != null) { AppWillBecomeInactive(); } });
                            break;

                        // Status values not listed above are ignored.
                        default:
                            break;
                    }
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.MobileNetworkType)
                {

                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.RefreshWiFiList)
                {
                    // Stays empty when no payload pointer is given, but the update is still
                    // dispatched below.
                    var ssidList = "";
                    if (data != IntPtr.Zero)
                    {
                        ssidList = BRIRERELTextCoding.StringFromPtr(data);
                        Debug.Log("WiFiSSIDList: " + ssidList);
                    }
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        if (OnWLANWiFiListUpdated != null)
                        {
                            // Parsing and the subscriber call share one try block. A parse error,
                            // or an exception thrown inside a subscriber, is logged with the raw
                            // text and swallowed.
                            try
                            {
                                BRIRERELWifiSSIDListData listData = JsonUtility.FromJson<BRIRERELWifiSSIDListData>(ssidList);
                                OnWLANWiFiListUpdated(listData.list);
                            }
                            catch (Exception)
                            {
                                Debug.Log("[RDK] Windows WiFi List Error: " + ssidList);
                            }
                        }
                    });
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.WLANWiFiSelection)
                {
                    if (data != IntPtr.Zero)
                    {
                        var result = BRIRERELTextCoding.StringFromPtr(data);
                        Debug.Log("ConnectWiFi Ret: " + result);
                        ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                        {
                            if (OnWLANWiFiSelectedCallback != null)
                            {
                                // The reply text is parsed on the main thread. Non-numeric text
                                // makes int.Parse throw inside the queued lambda, and no catch
                                // here handles it.
                                int index = int.Parse(result);
                                OnWLANWiFiSelectedCallback(index);
                            }
                        });
                    }
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.ShowOpenFileDialog)
                {
                    // Each reply carries either one selected path or a result word. Paths are
                    // added and keep the window hidden. Succeeded delivers the list and shows the
                    // window. Canceled, Failed or empty text only show the window. For example,
                    // replies "a.txt", "b.txt" and "Succeeded" add two paths, then deliver [a.txt,
                    // b.txt] and show the window.
                    if (data != IntPtr.Zero)
                    {
                        var mustShowWindow = true;
                        var openFile = BRIRERELTextCoding.StringFromPtr(data);
                        if (!string.IsNullOrEmpty(openFile))
                        {
                            Debug.Log("[RDK]: Open File Dialog: " + openFile);
                            if (openFile == kResultSucceeded)
                            {
                                if (OnOpenFiles != null)
                                {
                                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                                    {
                                        // The same list object is passed and then cleared, so a
                                        // subscriber that keeps the reference finds it empty
                                        // afterwards. Copy it to keep the paths.
                                        OnOpenFiles(mOpenFiles);
                                        mOpenFiles.Clear();
                                    });
                                }
                            }
                            else if (openFile != kResultCanceled && openFile != kResultFailed)
                            {
                                mOpenFiles.Add(openFile);
                                // The window stays hidden because more replies for the same dialog
                                // are expected.
                                mustShowWindow = false;
                            }
                        }
                        if (mustShowWindow)
                        {
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { ShowWindow(); });
                        }
                    }
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.ShowSaveFileDialog ||
                    e.SubType == (uint)BRIRERELNativeFunctionKeys.SaveToLocalAlbum)
                {
                    // Save-dialog and album-save replies share this branch and both report through
                    // OnSaveFileResult. The window is shown for any non-zero payload, even when
                    // nobody subscribes.
                    if (data != IntPtr.Zero)
                    {
                        if (OnSaveFileResult != null)
                        {
                            var result = BRIRERELTextCoding.StringFromPtr(data);
                            if (!string.IsNullOrEmpty(result))
                            {
                                var nativeResult = GetNativeResultFromString(result);
                                ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { OnSaveFileResult(nativeResult); });
                            }
                        }
                        ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { ShowWindow(); });
                    }
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.ShareFile)
                {
                    // Nothing is shown here, since ShowShareFile does not hide the window.
                    if (data != IntPtr.Zero && OnShareFileResult != null)
                    {
                        var result = BRIRERELTextCoding.StringFromPtr(data);
                        if (!string.IsNullOrEmpty(result))
                        {
                            var nativeResult = GetNativeResultFromString(result);
                            ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { OnShareFileResult(nativeResult); });
                        }
                    }
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.RequestMicroPhonePermission)
                {
                    // Reads the reply without a zero check. Only the value 1 counts as granted;
                    // any other value reports false.
                    int granted = Marshal.ReadInt32(data);
                    Debug.Log("RequestMicroPhonePermission:" + granted);
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        OnRequestMicroPhonePermissionCallback?.Invoke(granted == 1);
                    });
                }
                else if (e.SubType == (uint)BRIRERELNativeFunctionKeys.ListenUserTakeScreenshot)
                {
                    Debug.Log("[RDK]: Recv User Take Screenshot");
                    if (OnUserTakeScreenshot != null)
                    {
                        ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { OnUserTakeScreenshot(); });
                    }
                }
            }
        }

        /// <summary>
        /// Any string other than the four known words falls back to Succeeded; for example,
        /// "Unknown" maps to Succeeded.
        /// </summary>
        private BRIRERELNativeResult GetNativeResultFromString(string value)
        {
            var result = BRIRERELNativeResult.Succeeded;
            if (value == kResultSucceeded)
            {
                result = BRIRERELNativeResult.Succeeded;
            }
            else if (value == kResultCanceled)
            {
                result = BRIRERELNativeResult.Canceled;
            }
            else if (value == kResultFailed)
            {
                result = BRIRERELNativeResult.Failed;
            }
            else if (value == kResultNoPermission)
            {
                result = BRIRERELNativeResult.NoPermission;
            }
            return result;
        }

        /// <summary>
        /// GetStringValueWithEvent returns the native answer directly, unlike the SendEvent calls,
        /// whose replies come back through OnEventCallback.
        /// </summary>
        public string GetWebviewUserAgent()
        {
            BRIRERELUnityEvent eventGetUA = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.UserAgent);
            return BRIRERELUnityBridge.Instance().GetStringValueWithEvent(eventGetUA);
        }

        public string GetBuildVersion()
        {
            BRIRERELUnityEvent eventGetBuildVersion = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.BuildVersion);
            return BRIRERELUnityBridge.Instance().GetStringValueWithEvent(eventGetBuildVersion);
        }

        public string GetCountryCodeFromSIM()
        {
            BRIRERELUnityEvent eventGetCountry = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.CountryCodeFromSIM);
            return BRIRERELUnityBridge.Instance().GetStringValueWithEvent(eventGetCountry);
        }

        public bool GetIsMobileSupport5G()
        {
            BRIRERELUnityEvent eventGetIs5G = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.IsSurports5G);
            var result = BRIRERELUnityBridge.Instance().GetStringValueWithEvent(eventGetIs5G);
            // Any positive number means supported, so "1" gives true and "0" gives false. A null
            // or non-numeric reply makes int.Parse throw.
            return int.Parse(result) > 0 ? true : false;
        }

        public void PerformVibrate(BRIRERELSystemSoundID soundId)
        {

        }

        public void OpenSettingsView(BRIRERELOpenAppSettingPage pPage)
        {

        }

        public int GetNotchHeight()
        {
            return 0;
        }

        public int GetBrightness()
        {
            return 0;
        }

        public void SetBrightness(int brightness)
        {
            BRIRERELUnityEvent evSetBrightness = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.SetBrightness);
            // The int is widened to ulong, so a negative brightness wraps; for example, -1 becomes
            // 0xFFFFFFFFFFFFFFFF.
            BRIRERELUnityBridge.Instance().SendEvent(evSetBrightness, (ulong)brightness, 0);
        }

        public void PerformWiFiSelection(string strInfo)
        {
            BRIRERELUnityEvent evPerformWiFiSelection = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.WLANWiFiSelection);
            // The choice is sent as a string. The native side's answer arrives later as a
            // WLANWiFiSelection reply, which raises OnWLANWiFiSelectedCallback with an index.
            BRIRERELUnityBridge.Instance().SendEvent(evPerformWiFiSelection, strInfo, 0);
        }

        public bool GetEthernetConnectivity()
        {
            BRIRERELUnityEvent evGetEthernetConnectivity = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.EthernetConnectivity);
            // Only a reply of exactly 1 counts as connected.
            return BRIRERELUnityBridge.Instance().GetIntValueWithEvent(evGetEthernetConnectivity) == 1;
        }

        public void RefreshWiFiList()
        {
            BRIRERELUnityEvent eventGetSSIDList = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.RefreshWiFiList);
            // Sends the request without waiting. The list arrives later through the
            // RefreshWiFiList branch of OnEventCallback and OnWLANWiFiListUpdated.
            BRIRERELUnityBridge.Instance().SendEvent(eventGetSSIDList);
        }

        public List<BRIRERELWiFiSSIDInfo> GetCurrentAvailableWiFiList()
        {
            BRIRERELUnityEvent eventGetCurSSIDList = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.GetWiFiList);
            var jsonResult = BRIRERELUnityBridge.Instance().GetStringValueWithEvent(eventGetCurSSIDList);
            // This is a synchronous read. A null or empty reply gives a new empty list rather than
            // null.
            if (!string.IsNullOrEmpty(jsonResult))
            {
                var data = JsonUtility.FromJson<BRIRERELWifiSSIDListData>(jsonResult);
                return data.list;
            }
            return new List<BRIRERELWiFiSSIDInfo>(); // empty
        }

        public void ShowWindow()
        {
            BRIRERELUnityEvent eventShowWindow = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.ShowWindow);
            BRIRERELUnityBridge.Instance().SendEvent(eventShowWindow);
        }

        public void HideWindow()
        {
            BRIRERELUnityEvent eventHideWindow = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.HideWindow);
            BRIRERELUnityBridge.Instance().SendEvent(eventHideWindow);
        }

        public string GetBrand()
        {
            // Comes from Unity's SystemInfo rather than from a native query.
            return SystemInfo.deviceModel;
        }

        public void ShowOpenFileDialog(string fileType)
        {
            // The window is hidden first; the ShowOpenFileDialog reply branch shows it again once
            // the dialog ends.
            HideWindow();
            BRIRERELUnityEvent eventShowOpenFile = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.ShowOpenFileDialog);
            BRIRERELUnityBridge.Instance().SendEvent(eventShowOpenFile, fileType, 0);
        }

        public void ShowSaveFileDialog(string filePath)
        {
            // Hidden here and shown again by the ShowSaveFileDialog reply branch.
            HideWindow();
            BRIRERELUnityEvent eventShowSaveFile = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.ShowSaveFileDialog);
            BRIRERELUnityBridge.Instance().SendEvent(eventShowSaveFile, filePath, 0);
        }

        public void ShowShareFile(string filePath)
        {
            BRIRERELUnityEvent eventShowShareFile = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.ShareFile);
            BRIRERELUnityBridge.Instance().SendEvent(eventShowShareFile, filePath, 0);
        }

        public void SaveToLocalAlbum(string filePath)
        {
            BRIRERELUnityEvent eventShowSaveAlbum = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.SaveToLocalAlbum);
            BRIRERELUnityBridge.Instance().SendEvent(eventShowSaveAlbum, filePath, 0);
        }

        public bool GetLocationServiceEnbled()
        {
            return false;
        }

        public bool GetMicroPhoneEnabled()
        {
            return true;
        }

        public void RequestMicroPhonePermission()
        {
            BRIRERELUnityEvent eventRequestMic = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.RequestMicroPhonePermission);
            BRIRERELUnityBridge.Instance().SendEvent(eventRequestMic);
        }

        public void ListenUserTakeScreenshot(bool listen)
        {
            // The bool is sent as 1 or 0 in the numeric event argument.
            ulong isListen = listen ? 1UL : 0UL;
            BRIRERELUnityEvent eventListenScreenshot = new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)BRIRERELNativeFunctionKeys.ListenUserTakeScreenshot);
            BRIRERELUnityBridge.Instance().SendEvent(eventListenScreenshot, isListen, 0);
        }

    }
}
