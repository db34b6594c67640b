/*
 * Installs and uploads scratch projects to the robot through command keys and relays the results
 * as LAB events. When a connection-true notification arrives, or device-activation guidance
 * reaches step 2, it uninstalls slots 10 and 0 and then raises an install event for every skill
 * project, which InstallSkillWithGuid turns into an upload command carrying a slot index. Install
 * callbacks wait in two parallel queues, guid and callback, and are matched against
 * scratch-callback notifications in arrival order. Uploads with slot -1 report straight through
 * the command's own reply. start and stop add and remove the same listeners and event handlers.
 */
using System;
using System.Collections.Generic;

using Base.TOOL;

using COMMON;
using UnityEngine;
using BRIREREL;
namespace Module.LAB.System
{
    public class SystemUploadDsp : LOGIC.ISystem
    {
        /// <summary>
        /// Holds install callbacks in request order; entries are added together with
        /// installAPMKeyQueue so the two stay aligned position for position.
        /// </summary>
        private Queue<Action<bool>> installAPMResultCallBackQueue = new Queue<Action<bool>>();
        private Queue<string> installAPMKeyQueue = new Queue<string>();

        private bool mIsConnection = false;
        public void start()
        {
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this, (result) =>
            {
                if (result.Succeeded)
                {
                    // Assumes the value is a BRIRERELBoolParamValue; for any other type the
                    // as-cast yields null and reading BoolValue throws.
                    mIsConnection = (result.Value as BRIRERELBoolParamValue).BoolValue;
                    if (mIsConnection)
                    {
                        AutoInstallSkill();
                    }
                }
            });
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchCallback, this, (result) =>
           {
               if (result.Succeeded)
               {
                   var callbackResult = result.Value as BRIRERELScratchCallbackParamValue;
                   this.OnUploadScratchCallback(callbackResult);
               }
           });
            EventMachine.Register(LABEventID.Event_UploadScratch, UploadProjectWithGuid);
            EventMachine.Register(LABEventID.Event_UploadScratchWithProject, UploadProject);
            EventMachine.Register(LABEventID.Event_InstallSkill, InstallSkillWithGuid);
            EventMachine.Register(LABEventID.Event_UninstallSkill, UninstallSkillWithSkillIndex);
            EventMachine.Register(CommonEventID.Event_GuidanceStep, OnDeviceActivationSucess);
        }

        public void update()
        {

        }

        public void stop()
        {
            BRIRERELCommandController.Instance().StopListening(this);
            EventMachine.Unregister(LABEventID.Event_UploadScratch, UploadProjectWithGuid);
            EventMachine.Unregister(LABEventID.Event_UploadScratchWithProject, UploadProject);
            EventMachine.Unregister(LABEventID.Event_InstallSkill, InstallSkillWithGuid);
            EventMachine.Unregister(LABEventID.Event_UninstallSkill, UninstallSkillWithSkillIndex);
            EventMachine.Unregister(CommonEventID.Event_GuidanceStep, OnDeviceActivationSucess);
        }

        /// <summary>
        /// Both uninstalls go out as separate commands with no callback, and the installs are sent
        /// right after without waiting for their replies.
        /// </summary>
        void AutoInstallSkill()
        {
            //先卸载插入到第10个位置的造型，然后卸载第0个位置的造型

            this.UninstallSkillWithSkillIndex(10, null);
            this.UninstallSkillWithSkillIndex(0, null);

            //然后开始安装

            foreach (var tempItem in Singleton<BRIRERELLabManager>.Instance.SkillProjects)
            {
                var temp = tempItem.Value;
                // temp is captured per iteration so each callback logs its own project's title.
                Action<bool> tempCallBack = (b1) =>
                {
                    if (b1)
                    {
                        Debug.Log("SystemUploadDsp:install skill sucess:" + temp.Title);
                    }
                    else
                    {
                        Debug.Log("SystemUploadDsp:install skill fail:" + temp.Title);
                    }
                };
                // 安装
                EventMachine.SendEvent(LABEventID.Event_InstallSkill, tempItem.Value.GuidNum, int.Parse(tempItem.Key),
                    tempCallBack);
            }
        }

        private void OnDeviceActivationSucess(params object[] args)
        {
            // Expects args[0] to be the guidance node name and args[1] the step number; only the
            // DeviceActivation node at step 2 triggers installing.
            var guidancenode = (string)args[0];
            var guidanceStep = (int)args[1];

            if (guidancenode == ("DeviceActivation") && guidanceStep == 2)
            {
                AutoInstallSkill();
            }
        }



        private void OnInitScratchState()
        {
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
        }

        private void OnUploadScratchCallback(BRIRERELScratchCallbackParamValue value)
        {
            if (value == null)
            {
                Debug.Log("set mIsUploaded to false , callback null");
                Debug.Log("OnUploadScratchCallback: value  = null");
                return;
            }
            Debug.Log("OnUploadScratchCallback: " + value.resultCode);

            // Only Success counts as success for the upload event; install outcomes are reported
            // separately below.
            var success = value.resultCode == BRIRERELScratchResult.Success;
            EventMachine.SendEvent(LABEventID.Event_DidUploadedScratch, success, value.key);
            var project = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(value.key);
            // index is the project's position in ScratchProjects, or -1 when IndexOf finds no
            // match, and that value goes out with Event_UpdateScratch.
            int index = Singleton<BRIRERELLabManager>.Instance.ScratchProjects.IndexOf(project);
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, index);

            // Any of these codes ends one install attempt, so it consumes the oldest queued
            // request.
            if (value.resultCode == BRIRERELScratchResult.InstallSkillFailed
                || value.resultCode == BRIRERELScratchResult.InstallSkillTimeout
                || value.resultCode == BRIRERELScratchResult.InstallSkillSucceed || value.resultCode == BRIRERELScratchResult.Fail
                || value.resultCode == BRIRERELScratchResult.Timeout)
            {
                Action<bool> callBack = null;
                string callBackGuid = null;
                // Both queues are dequeued together to keep each guid paired with its callback; if
                // either is empty, nothing is consumed.
                if (installAPMResultCallBackQueue.Count > 0 &&
                    installAPMKeyQueue.Count > 0)
                {
                    callBack = installAPMResultCallBackQueue.Dequeue();
                    callBackGuid = installAPMKeyQueue.Dequeue();
                }

                // The callback runs only if the dequeued guid equals value.key; otherwise the pair
                // is dropped without a call. For example, with A then B queued and B's result
                // arriving first, A's pair is dequeued, does not match and is not called.
                if (callBack != null && !string.IsNullOrEmpty(callBackGuid) && callBackGuid.Equals(value.key))
                {
                    // Only InstallSkillSucceed reports true; Fail, Timeout and both install
                    // failure codes report false.
                    if (value.resultCode == BRIRERELScratchResult.InstallSkillSucceed)
                    {
                        callBack(true);
                    }
                    else
                    {
                        callBack(false);
                    }

                    callBack = null;
                    callBackGuid = null;
                }

            }
        }

        /// <summary>
        /// args[0] is the guid and args[1] an Action&lt;bool&gt; or null. A guid with no project
        /// makes dspProject null, and reading RawContent then throws.
        /// </summary>
        private void UploadProjectWithGuid(params object[] args)
        {
            var guid = (string)args[0];
            Debug.Log("upload dsp :" + guid);

            var uploadCallBack = (Action<bool>)args[1];

            var value = new BRIRERELUploadScratchParamValue();

            var dspProject = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);

            value.guid = guid;
            value.SkillIndex = -1; //-1当做只上传dsp.apm的assets
            value.rawContent = dspProject.RawContent;
            value.sign = dspProject.Sign;
            Debug.Log("upload DSP: guid:" + value.guid + "    sign:" + value.sign + "    rawContent:" + value.rawContent);
            // The caller's callback gets the command reply's Succeeded flag, not the later
            // scratch-callback result code.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemUploadScratch, value, (result) =>
            {

                if (uploadCallBack != null)
                {
                    uploadCallBack(result.Succeeded);
                }



            });
        }

        /// <summary>
        /// Works like UploadProjectWithGuid but takes the project object itself in args[0], so no
        /// lookup by guid is done.
        /// </summary>
        void UploadProject(params object[] args)
        {
            var dspProject = (BRIRERELScratchProject)args[0];

            var uploadCallBack = (Action<bool>)args[1];
            Debug.Log("upload dsp project: " + dspProject.GuidNum);

            var value = new BRIRERELUploadScratchParamValue();

            value.guid = dspProject.GuidNum;
            value.SkillIndex = -1; //-1当做只上传dsp.apm的assets
            value.rawContent = dspProject.RawContent;
            value.sign = dspProject.Sign;

            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemUploadScratch, value, (result) =>
            {

                if (uploadCallBack != null)
                {
                    uploadCallBack(result.Succeeded);
                }



            });
        }



        /// <summary>
        /// Sends the install as an upload with a real slot index and no reply handler; the outcome
        /// arrives later through the scratch-callback listener, which is why the callback is queued
        /// rather than passed to the command.
        /// </summary>
        private void InstallSkillWithGuid(params object[] args)
        {
            if (args.Length >= 3)
            {
                var guid = (string)args[0];
                var index = (int)args[1];
                var callBack = (Action<bool>)args[2];
                Debug.Log("install dsp :" + guid + " at index : " + index);

                var project = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);

                // A missing project returns before anything is queued, so the caller's callback is
                // never called.
                if (project == null)
                {
                    Debug.LogError("install skill failed : cannot find project , project guid : " + guid);
                    return;
                }

                var value = new BRIRERELUploadScratchParamValue();


                value.guid = guid;
                value.SkillIndex = index; //install skill on index
                value.sign = project.Sign;
                value.rawContent = project.RawContent;

                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemUploadScratch, value, null);

                // A null callback queues nothing, so only installs that someone waits on occupy
                // the queues.
                if (callBack != null)
                {
                    installAPMKeyQueue.Enqueue(guid);
                    installAPMResultCallBackQueue.Enqueue(callBack);
                }
            }
            else
            {
                Debug.LogError("install skill failed : lack of parameter ");
            }

        }
        /// <summary>
        /// args[0] is the slot index as an int and args[1], if present, an Action&lt;bool&gt; that
        /// receives the reply's Succeeded flag; with no args nothing is sent.
        /// </summary>
        private void UninstallSkillWithSkillIndex(params object[] args)
        {
            if (args.Length < 1)
            {
                return;
            }
            var skillIndex = (int)args[0];
            var callback = args.Length > 1 ? (Action<bool>)args[1] : null;
            var value = new BRIRERELLongParamValue(skillIndex);
            BRIRERELCommandController.Instance().performAction(
                BRIRERELKeys.BRIRERELRobomasterSystemUninstallScratchSkill, value, (result) =>
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
        }

    }
}
