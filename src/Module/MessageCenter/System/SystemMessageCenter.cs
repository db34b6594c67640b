/*
 * Turns the robot's exception code lists into toasts. start loads hex code ranges from the
 * MessageTable resource into MessageEntity.scopeValues. It subscribes to the connection, exception
 * and working-device keys and to a black-list event, all of which stop removes. Each exception
 * list is filtered by the black list and a built-in skip list. A code is toasted and reported only
 * if it was absent from the previous list. A resident error message is shown for an error-level
 * code or for fewer than 16 working devices. It is cleared only when neither holds, or when the
 * connection drops.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine;
using UnityEngineEx;

namespace Module.MessageCenter.System
{
    public class SystemMessageCenter : LOGIC.ISystem
    {
        /// <summary>
        /// The working-device count must reach this number before the resident error can be
        /// cleared.
        /// </summary>
        private static int MaxWorkingDevicesNum = 16;

        private IControl mController = null;

        /// <summary>
        /// Each pair holds a start and end code parsed from one line of MessageTable.
        /// </summary>
        List<MyTuple<int, int>> scopeValues = new List<MyTuple<int, int>>();

        /// <summary>
        /// Null or empty disables black-list filtering. OnMessageCenterBlackList sets it.
        /// </summary>
        List<int> blackList = null;

        /// <summary>
        /// 当前消息IDs
        /// </summary>
        List<int> CurrentMessageIDs = new List<int>();

        /// <summary>
        /// 默认不想显示的消息
        /// </summary>
        List<int> NotWantToShow = new List<int>() {
            // The key list names no BRIRERELDeviceTypeDDS or BRIRERELDeviceTypeSoftwareInterface.
            // BRIRERELKeys.BRIRERELDeviceTypeDDS,
            // BRIRERELKeys.BRIRERELDeviceTypeSoftwareInterface,
            (int)BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemExceptions),
            (int)BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices),
            0x1012201,//Backpack
            0x6005201,
            0x6005202,
            0x6009201,
            0x6009601,
        };

        #region Mission Message
        /// <summary>
        /// Recomputed on each exception list: true when any unfiltered code is error level. The
        /// working-device handler reads it so that a full device list does not clear an error's
        /// resident message.
        /// </summary>
        bool HasErrorMsg = false;
        /// <summary>
        /// The last device list received. It starts empty, so an exception pass before any device
        /// update cannot clear the resident message.
        /// </summary>
        List<BRIRERELRobotDeviceType> WorkingDeviceList = new List<BRIRERELRobotDeviceType>();
        #endregion Mission Message

        #region ISystem Methods
        public void start()
        {
            LoadMessageTable();
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnRobomasterSystemExceptions, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);
            EventMachine.Register(CommonEventID.Event_MessageCenterBlackList, OnMessageCenterBlackList);
        }

        public void stop()
        {
            EventMachine.Unregister(CommonEventID.Event_MessageCenterBlackList, OnMessageCenterBlackList);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnRobomasterSystemExceptions, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);
        }

        public void update()
        {
        }
        #endregion ISystem Methods

        void OnRobotIsConnect(params object[] args)
        {
            // On disconnect, forgetting the shown codes lets the same codes toast again after
            // reconnecting. The resident message is cleared too.
            if (!(bool)args[0])
            {
                CurrentMessageIDs = new List<int>();
                Toast.ClearCurrentResidentMessage();
            }
        }

        void OnRobomasterSystemExceptions(params object[] args)
        {
            var messageIds = (List<int>)args[0];

            Debug.Log("messagecenter----->:收到的消息长度:" + messageIds.Count);
            // This check runs before any filtering, so the event fires even when this code is
            // black-listed or in the skip list.
            if (messageIds.Contains(0x1000010))//Open gimbal over angle
            {
                EventMachine.SendEvent(CommonEventID.Event_NeedDeviceAction);
            }

            // The level check below comes before the already-shown check, so an error code
            // repeated from the previous list still sets this flag.
            HasErrorMsg = false;
            for (var i = 0; i < messageIds.Count; i++)
            {
                // A code in the black list or the skip list is skipped entirely. It neither counts
                // toward HasErrorMsg nor gets toasted.
                if (blackList != null && blackList.Count > 0 && blackList.Contains(messageIds[i]))
                {
                    Debug.Log("messagecenter----->黑名单:0x" + messageIds[i].ToString("X8"));
                    continue;
                }

                if (NotWantToShow.Contains(messageIds[i]))
                {
                    Debug.Log("messagecenter----->不想要的提示：0x" + messageIds[i].ToString("X8"));
                    continue;
                }

                MessageEntity messageEntity = new MessageEntity(messageIds[i]);

                if (messageEntity.MessageType == (int)MessageLevel.RM_MSG_LEVEL_OF_ERROR)
                {
                    HasErrorMsg = true;
                }

                // Codes present in the previous list count for HasErrorMsg but are not shown
                // again. For example, lists [A,B] then [B,C] show A and B, then only C.
                if (CurrentMessageIDs.Contains(messageIds[i]))
                {
                    Debug.Log("messagecenter----->提示过的0x" + messageIds[i].ToString("X8"));
                    continue;
                }
                else
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("msg_id", messageEntity.MessageId);
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_robot_exception_msg", properties);
                }

                ShowMessage(messageEntity);
                // Fires once for each newly shown code, with that code.
                EventMachine.SendEvent(CommonEventID.Event_Exception, messageIds[i]);
            }
            // The resident message is cleared only when no error code is present and the device
            // list is full. Otherwise whatever is resident stays.
            if (!HasErrorMsg && WorkingDeviceList.Count >= MaxWorkingDevicesNum)
            {
                Toast.ClearCurrentResidentMessage();
            }
            // The whole incoming list, filtered codes included, becomes the new baseline. A code
            // missing from one list that returns in the next is shown again.
            CurrentMessageIDs = (List<int>)args[0];
        }

        void OnMessageCenterBlackList(params object[] args)
        {
            // A null args array clears the black list. Otherwise args[0] replaces it.
            if (args == null)
            {
                blackList = null;
                return;
            }

            blackList = (List<int>)args[0];
        }

        #region private

        void LoadMessageTable()
        {
            var text = Resources.Load<TextAsset>("MessageTable").text;
            scopeValues = Parse(text);
            // The parsed ranges are shared with MessageEntity through its static field, which
            // every entity then sees.
            MessageEntity.scopeValues = scopeValues;
        }

        void ShowMessage(MessageEntity entity)
        {
            // During guidance nothing is toasted, yet the code still enters the baseline, so it
            // will not toast later while it keeps being reported.
            if (GlobeValue.IsInGuidanceState)
            {
                return;
            }

            if (entity != null)
            {
                Debug.Log("messagecenter----->ShowMessage: content:" + entity.Description + " msgCode:" + entity.MessageCode + " type:" + entity.ModuleId);

                // Invalid-level messages are only logged. Remind and warning make transient
                // toasts. Error shows one shared resident text instead of the code's own
                // description.
                if (entity.MessageType == (int)MessageLevel.RM_MSG_LEVEL_INVALID)
                {
                    Debug.LogWarning("messagecenter----->调试类异常消息:" + entity.Description + "  消息id:" + entity.MessageId);
                }
                else if (entity.MessageType == (int)MessageLevel.RM_MSG_LEVEL_OF_REMIND)
                {
                    // remind msg
                    Toast.MakeMessage(entity.Description, ToastSheme.Normal);
                }
                else if (entity.MessageType == (int)MessageLevel.RM_MSG_LEVEL_OF_WARNING)
                {
                    // warting 
                    Toast.MakeMessage(entity.Description, ToastSheme.Warning);
                }
                else if (entity.MessageType == (int)MessageLevel.RM_MSG_LEVEL_OF_ERROR)
                {
                    //error
                    Toast.MakeResidentMessage(Languages.GetTextByKey("exception_resident_error_msg"));
                }
                else
                {
                    Debug.LogError("wrong messageType.message id:" + entity.MessageId);
                }
            }
        }

        /// <summary>
        /// 解析文本
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        List<MyTuple<int, int>> Parse(string text)
        {
            List<MyTuple<int, int>> values = new List<MyTuple<int, int>>();
            // Each line holds one "start,end" pair of hex numbers, and blank lines or lines
            // starting with # are skipped. For example, "10,1F" gives the pair (16, 31).
            var lines = text.Split('\n');
            foreach (var line in lines)
            {
                var trimedLine = line.Trim();

                if (string.IsNullOrEmpty(trimedLine) || trimedLine.StartsWith("#"))
                {
                    continue;
                }

                var units = trimedLine.Split(',');
                // A line without exactly two fields discards everything parsed so far and returns
                // an empty list.
                if (units.Length != 2)
                {
                    Debug.LogError("format error in MessageTable");
                    return new List<MyTuple<int, int>>();
                }

                // Base-16 conversion throws on text that is not hex, which would propagate out of
                // start.
                var start = Convert.ToInt32(units[0], 16);
                var end = Convert.ToInt32(units[1], 16);
                MyTuple<int, int> scope = new MyTuple<int, int>(start, end);
                values.Add(scope);
            }

            return values;
        }

        void OnRobomasterSystemWorkingDevices(params object[] args)
        {
            WorkingDeviceList = (List<BRIRERELRobotDeviceType>)args[0];
            Debug.Log("messagecenter----->OnRobomasterSystemWorkingDevices:" + WorkingDeviceList.Count);
            // Fewer than 16 devices always shows the resident error. A full list clears it only
            // when the last exception pass found no error code.
            if (WorkingDeviceList.Count < MaxWorkingDevicesNum)
            {
                Toast.MakeResidentMessage(Languages.GetTextByKey("exception_resident_error_msg"));
            }
            else if (!HasErrorMsg)
            {
                Toast.ClearCurrentResidentMessage();
            }
        }

        #endregion
    }
}
