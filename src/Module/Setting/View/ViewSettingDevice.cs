/*
 * Shows a rotatable 3D robot model beside a list of device warnings and errors, and tints each
 * model part by the state the control interface reports. Awake hooks control, event-machine and
 * growth-manager callbacks, then starts a coroutine that loads the model. GetWorkingDevice does
 * nothing until that model exists. Each refresh rebuilds mMessageList from the reported codes,
 * sorts it, fills pooled list items, then recolors every part and appends offline entries. Update
 * and OnDrag share the yaw fields, so the model spins slowly until a drag takes over for two
 * seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using COMMON;
using BRIREREL;
using Base.CONTROL;
using Base.TOOL;
using Module.Account;

namespace Module.Setting.View
{
    /// <summary>
    /// One entry for the list: a parsed code plus the device whose model part it belongs to.
    /// </summary>
    class Message
    {
        /// <summary>
        /// Parsed from the raw code; its MessageType drives both the sort order and the red tint
        /// when it equals 3.
        /// </summary>
        public MessageEntity messageEntity;
        /// <summary>
        /// Usually the device the code was reported under, but for Chassis codes it can be
        /// re-targeted from bits 8 to 13 of the code.
        /// </summary>
        public BRIRERELRobotDeviceType devicetype;

    }

    /// <summary>
    /// IDragHandler lets the UI event system pass pointer drags on this object to OnDrag, which
    /// turns the model.
    /// </summary>
    public class ViewSettingDevice : MonoBehaviour,IDragHandler
    {
        [SerializeField]
        private Transform mRobot;
        [SerializeField]
        private Transform mCamera;
        [SerializeField]
        private Transform mRobotRoot;

        private Base.CONTROL.IControl mControl;
        /// <summary>
        /// Default tint for a part with no problem; its alpha is 137/255, so the part stays partly
        /// see-through.
        /// </summary>
        private Color mPrimitColor = new Color(0,76.0f/255,137.0f/255,137.0f/255);
        /// <summary>
        /// Tint for a part that is offline or has a MessageType 3 entry. ChangeRenderColor compares
        /// against this exact value to decide on extra transparency.
        /// </summary>
        private Color mRedColor = new Color(1,0,0,1);
        private Color mRedColorAlpha = new Color(255.0f/255, 0, 0, 30.0f/255);// alpha30
        private StringBuilder mInfoTextBuilder;
        /// <summary>
        /// Set only once GetRobot has loaded the model. Until then GetWorkingDevice logs and
        /// returns, so events that arrive early change nothing.
        /// </summary>
        private DeviceModule mDeviceModule;
        /// <summary>
        /// Template list item. It sits under mMessageParent, so ClearItemList deactivates and pools
        /// it along with the clones, and GetWorkingDevice reads its active flag.
        /// </summary>
        private GameObject mMessageObj;
        private Transform mMessageParent;
        /// <summary>
        /// Displayed yaw in degrees, eased toward mTargetYaw each frame.
        /// </summary>
        private float mCurrYaw;
        private float mTargetYaw;
        /// <summary>
        /// Seconds left before auto-rotation resumes. OnDrag sets it to 2 and Update counts it
        /// down.
        /// </summary>
        private float mLockClock;
        /// <summary>
        /// Raw codes dropped from the list before the level check. They never appear as entries and
        /// never turn a part red.
        /// </summary>
        private List<int> NotWantToShow=new List<int>{
                50364930,
                16777232,
                16809988,
                16826373,
                16826382,
                16826383,
                403013633,
                403079169
          };

        /// <summary>
        /// Finds the list template and parent by path, subscribes to the device and exception keys
        /// and the connection event, and pushes the current totals through the same handlers that
        /// later receive changes.
        /// </summary>
        void Awake()
        {
            mMessageObj = transform.Find("StateInfoView/Viewport/Content/Item").gameObject;
            mMessageParent = transform.Find("StateInfoView/Viewport/Content").transform;
            // The simulator flag picks which control implementation feeds every state query in
            // this view.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnGetSysteExceptions, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, OnGetWorkingDevices, this);
            COMMON.EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);

            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveMileageChange += OnRobomasterSystemTotalMileage;
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveDurationChange += OnRobomasterSystemTotalDrivingTime;

            // Called directly so the panel shows the current totals before any change event fires.
            OnRobomasterSystemTotalMileage(BRIRERELUserGrowthManger.defaultManager().GetRobotDriveMileage());
            OnRobomasterSystemTotalDrivingTime(BRIRERELUserGrowthManger.defaultManager().GetRobotDriveDuration());

            StartCoroutine(GetRobot());
        }

        /// <summary>
        /// Refreshes on each activation, because OnGetWorkingDevices and OnGetSysteExceptions skip
        /// work while the object is inactive.
        /// </summary>
        void OnEnable()
        {
            GetWorkingDevice();
        }

        /// <summary>
        /// Waits one frame, loads the robot prefab asynchronously, places it under mRobotRoot, and
        /// then runs the first real refresh.
        /// </summary>
        IEnumerator GetRobot()
        {
            yield return null;

            var request = Resources.LoadAsync<GameObject>("xw0607");
            yield return request;
            // If the asset is missing, mDeviceModule stays null and every later refresh only logs.
            if (request.isDone && (request.asset != null))
            {
                var robotObj = Instantiate<GameObject>(request.asset as GameObject, mRobotRoot);
                mDeviceModule = robotObj.GetComponent<DeviceModule>();

                transform.Find("RobotShow").GetComponent<Image>().enabled = true;

                // Detaching the camera moves it out of this object's hierarchy. That is why
                // OnDestroy must destroy it explicitly.
                mCamera.transform.parent = null;
                mCamera.transform.position = new Vector3(472, 447, 0);
                mCamera.transform.localScale = Vector3.one;
                GetWorkingDevice();

            }
        }

        /// <summary>
        /// Removes the same listeners and handlers Awake added, so no callback reaches a destroyed
        /// view.
        /// </summary>
        void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, OnGetWorkingDevices, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnGetSysteExceptions, this);
            COMMON.EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveMileageChange -= OnRobomasterSystemTotalMileage;
            BRIRERELUserGrowthManger.defaultManager().OnRobotDriveDurationChange -= OnRobomasterSystemTotalDrivingTime;

            if (mCamera != null)
            {
                GameObject.Destroy(mCamera.gameObject);
            }
        }

        /// <summary>
        /// While mLockClock is positive the target holds still. After that it grows by 2 degrees
        /// per second. Lerping with 5 × deltaTime closes roughly that fraction of the gap each
        /// frame, so a drag's jump eases in.
        /// </summary>
        void Update()
        {
            if (mLockClock > 0)
            {
                mLockClock -= Time.deltaTime;
            }
            else
            {
                mTargetYaw += Time.deltaTime * 2; 
            }

            mCurrYaw = Mathf.Lerp(mCurrYaw, mTargetYaw, Time.deltaTime * 5);
            mRobot.rotation = Quaternion.Euler(0, mCurrYaw, 0);
        }

        /// <summary>
        /// A drag of 30 pixels to the right lowers the target yaw by 30 degrees and pauses
        /// auto-rotation for 2 seconds.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            mTargetYaw -= data.delta.x;
            mLockClock = 2;
        }

        /// <summary>
        /// Acts only when the robot is no longer connected. The refresh then lists nothing and
        /// paints every part in the default tint, and both totals read "0", while their unit titles
        /// stay as they were.
        /// </summary>
        private void  OnRobomasterConnection(params object[] args)
        {
            if (!mControl.IsConnect())
            {

                GetWorkingDevice();

                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = "0";
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = "0";
            }
         }


        /// <summary>
        /// Skipped while inactive. OnEnable performs the refresh on the next activation instead.
        /// </summary>
        private void OnGetWorkingDevices(params object[] args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            GetWorkingDevice();

        }

        private void OnGetSysteExceptions(params object[] args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            GetWorkingDevice();
        }

        /// <summary>
        /// Values of 10000 or less are shown as whole meters. Anything larger is shown in
        /// kilometers with two decimals, for example 25000 becomes "25.00". Negative input is shown
        /// as 0.
        /// </summary>
        private void OnRobomasterSystemTotalMileage(long value)
        {
            if (value<0)
            {
                value = 0;
            }

            if (value<=10000L)
            {
                transform.Find("RobotDataPanel/MileageData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_mileage") + "(" + Languages.GetTextByKey("growth_masterboard_meter") + ")";
                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = value.ToString();
            }
            else
            {
                transform.Find("RobotDataPanel/MileageData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_mileage") + "(" + Languages.GetTextByKey("growth_masterboard_kilometer") + ")";

                float kilometerValue = (value * 1.0f) / 1000.0f;

                string kilometerSrting = kilometerValue.ToString("0.00");
                transform.Find("RobotDataPanel/MileageData/NumText").GetComponent<Text>().text = kilometerSrting;
            }
        }

        /// <summary>
        /// The value is divided by 60 for minutes and by 3600 for hours, so it is treated as
        /// seconds. Zero shows "0" minutes, and 7200 shows "120.00" minutes. Above 36000, which is
        /// 600 minutes, it switches to hours, so 54000 shows "15.00".
        /// </summary>
        private void OnRobomasterSystemTotalDrivingTime(long value)
        {
            if (value<0)
            {
                value = 0;
            }

            if (value == 0)
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";
               
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = "0";

            }
            else if (value <= 36000L)
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_minute") + ")";

                float minuteValue = (value * 1.0f)/60.0f;

                string minuteString = minuteValue.ToString("0.00");

                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = minuteString;
            }
            else
            {
                transform.Find("RobotDataPanel/DrivingTimeData/TittleText").GetComponent<Text>().text = Languages.GetTextByKey("growth_masterboard_robot_drive_duration") + "(" + Languages.GetTextByKey("growth_masterboard_hour") + ")";

                float hourValue = (value * 1.0f) / 3600.0f;

                string hourString = hourValue.ToString("0.00");
                transform.Find("RobotDataPanel/DrivingTimeData/NumText").GetComponent<Text>().text = hourString;
            }

        }

        /// <summary>
        /// The order matters. The sorted messages are laid out first, then coloring appends offline
        /// items after them, and only then is the Normal indicator decided.
        /// </summary>
        void GetWorkingDevice()
        {
            if (mDeviceModule == null)
            {
                 Debug.Log("模型加载失败");
                return;
            }

          
            // Cleared here because ProcessMessagelist only appends, and UpdateModuleTransColor
            // searches this list for MessageType 3 entries.
            mMessageList.Clear();
            ProcessMessagelist();

           

            //检测异常信息并将异常信息进行组合
            foreach (BRIRERELRobotDeviceType moduleId in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
            {
                // Every enum value is visited, but GetTranByModuleId yields null for values
                // without a model part. UpdateModuleTransColor then returns early, so those
                // devices are neither recolored nor reported offline.
                UpdateModuleTransColor(moduleId, GetTranByModuleId(moduleId));
            }

            // The template item is active only when GetItem has handed it out again. "Normal"
            // therefore shows only when connected and that pooled item was not needed for any
            // entry.
            transform.Find("RobotShow/Normal").gameObject.SetActive(!mMessageObj.activeSelf && mControl.IsConnect());

        }

        /// <summary>
        /// Rebuilt on every refresh and shared with UpdateModuleTransColor, which reads it after
        /// ProcessMessagelist fills it.
        /// </summary>
        private List<Message> mMessageList = new List<Message>();
        /// <summary>
        /// Pool of inactive list items, refilled from mMessageParent's children by ClearItemList
        /// and drained from the front by GetItem.
        /// </summary>
        private List<GameObject> mGoList = new List<GameObject>();
        private void ProcessMessagelist()
        {
            //信息列表的消息来源于返回的数据(只显示级别为warning和error)
            if (mControl.IsConnect())
            {
                foreach (BRIRERELRobotDeviceType moduleId in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
                {
                    // The state is fetched again for each device type. Indexing with moduleId
                    // requires the dictionary to hold an entry for every enum value.
                    Dictionary<BRIRERELRobotDeviceType, List<int>> data = mControl.GetWorkingDeviceState();
                    if (data[moduleId].Count > 0)
                    {
                        for (int i = 0; i < data[moduleId].Count; i++)
                        {

                            if(NotWantToShow.Contains(data[moduleId][i]))
                            {
                                continue;
                            }

                            // Bits 14 and 15 hold the level, from 0 to 3. For example, a code with
                            // 0x8000 set and 0x4000 clear gives level 2, which is kept, while
                            // levels 0 and 1 are skipped.
                            int level = (data[moduleId][i] & 0xC000) >> 14;
                            if (level == 0 || level == 1)
                            {
                                continue;
                            }
                           
                            Message msg = new Message();
                            msg.messageEntity = new MessageEntity(data[moduleId][i]);
                            if (moduleId == BRIRERELRobotDeviceType.Chassis)
                            {
                                // Chassis codes carry a sub-module in bits 8 to 13. For example,
                                // 0x0200 in those bits gives 2 and moves the entry to Battery, and
                                // 11 to 14 map to ESC0 to ESC3. Values other than 0, 1, 2, 5 and
                                // 11 to 14 stay on Chassis.
                                int moduleFlag = (data[moduleId][i] & 0x3F00) >> 8;
                                if (moduleFlag == 0 || moduleFlag == 1)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.Chassis;
                                }

                                else if (moduleFlag == 2)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.Battery;
                                }
                                else if (moduleFlag == 5)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.Gimbal;
                                }
                                else if (moduleFlag == 11)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.ESC0;
                                }
                                else if (moduleFlag == 12)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.ESC1;
                                }
                                else if (moduleFlag == 13)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.ESC2;
                                }
                                else if (moduleFlag == 14)
                                {
                                    msg.devicetype = BRIRERELRobotDeviceType.ESC3;
                                }
                                else
                                {
                                    msg.devicetype = moduleId;
                                }

                            }
                            else
                            {
                                msg.devicetype = moduleId;
                            }
                            mMessageList.Add(msg);

                            Debug.Log("消息列表---->MessageId:" + msg.messageEntity.MessageId + " MessageType:Devicetype: " + msg.devicetype);
                        }

                    }
                }

               
            }
            //将消息列表按等级从高到低进行排序
            mMessageList.Sort((s1, s2) => {
                if( s1.messageEntity.MessageType>s2.messageEntity.MessageType)
                {
                    return -1;
                }
                else if (s1.messageEntity.MessageType < s2.messageEntity.MessageType)
                { return 1; }

                return 0;
            });
            // Hides every existing item and pools it before laying out the new list, so leftovers
            // from an earlier refresh stay hidden unless reused.
            ClearItemList();
            Debug.Log("显示的列表:"+mMessageList.Count);
            //显示消息列表中的信息
            for (int i = 0; i < mMessageList.Count; i++)
            {
                DeviceMessageItem item = GetItem().GetComponent<DeviceMessageItem>();

                if (item!=null)
                {
                    // Builds the localization key from the device value as 8 lowercase hex digits.
                    // For example, an enum value of 1 gives "robot_device_type_0x00000001".
                    string str = "0x" + ((uint)(int)mMessageList[i].devicetype).ToString("X8").ToLower();

                    string key = "robot_device_type_" + str;
                    string message = Languages.GetTextByKey(key);

                    item.SetInfo(mMessageList[i].messageEntity.MessageType, message, mMessageList[i].messageEntity.Description);
                    Debug.Log("显示消息:"+ message);
                }
               
            }
        }



        /// <summary>
        /// Starts from the default tint. A connected device turns red if any entry for it has
        /// MessageType 3 or if it is absent from the working-device list. Only the absent case also
        /// adds a list item.
        /// </summary>
        private void UpdateModuleTransColor(BRIRERELRobotDeviceType id, Transform pTran)
        {
            if (pTran == null)
            {
                return;
            }

            Color pColor = mPrimitColor;
            if (mControl.IsConnect())
            {
               

                // Devices present in this list count as online. Missing ones get an extra item
                // with MessageType 3 and the offline text, placed after the sorted messages.
                List<BRIRERELRobotDeviceType> data = mControl.GetWorkingDeviceIDList();

                Message message = mMessageList.Find(s=> {
                    if(s.devicetype==id&&s.messageEntity.MessageType==3)
                    {
                        return true;
                    }
                    return false;
                });

                if(message!=null)
                {
                    pColor = mRedColor;
                }
                
                if (!data.Contains(id))
                {
                   
                    pColor = mRedColor;

                    DeviceMessageItem item = GetItem().GetComponent<DeviceMessageItem>();

                    if (item!=null)
                    {
                        string str = "0x"+((uint)(int)id).ToString("X8").ToLower();

                        string key = "robot_device_type_" + str;
                        string text = Languages.GetTextByKey(key);
                        item.SetInfo(3, text, Languages.GetTextByKey("setting_device_offline"));
                        Debug.Log("显示消息:" + text);
                    }

                }
            }

            // Armor parts are tinted through every MeshRenderer under them, while other parts tint
            // only the renderer on their own transform.
            if (id == BRIRERELRobotDeviceType.BackArmor || id == BRIRERELRobotDeviceType.FrontArmor || id == BRIRERELRobotDeviceType.LeftArmor
            || id == BRIRERELRobotDeviceType.RightArmor || id == BRIRERELRobotDeviceType.LeftHeadArmor || id == BRIRERELRobotDeviceType.RightHeadArmor)
            {
                ChangeRenderColor(pTran, pColor, true);
            }
            else
            {
                ChangeRenderColor(pTran, pColor);
            }


        }

        /// <summary>
        /// When the colour is exactly mRedColor, materials whose name contains "nolook" get alpha
        /// 20/200 = 0.1 instead of full opacity. Every other renderer gets the colour as given.
        /// Reading .material gives each renderer its own material instance.
        /// </summary>
        private void ChangeRenderColor(Transform pTran, Color color, bool changeChild = false)
        {
            if (pTran == null)
            {
                return;
            }

            if (changeChild)
            {
                MeshRenderer[] meterials = pTran.GetComponentsInChildren<MeshRenderer>();
                foreach (var item in meterials)
                {
                    if (item.material.name.Contains("nolook")&&color==mRedColor)
                    {
                        item.material.SetColor("_Color", new Color(color.r, color.g, color.b, 20/200.0f));
                    }
                    else
                    {
                        item.material.SetColor("_Color", color);
                    }
                }
            }
            else
            {
                // The non-child branch expects a MeshRenderer on the part itself. The last
                // SetColor below is the one that takes effect.
                MeshRenderer mesh = pTran.GetComponent<MeshRenderer>();
                mesh.material.SetColor("_Color", color);

                
                if (mesh.material.name.Contains("nolook")&&color==mRedColor)
                {
                    mesh.material.SetColor("_Color", new Color(color.r, color.g, color.b, 20 / 200.0f));
                }
                else
                {
                    mesh.material.SetColor("_Color", color);
                }
            }
        }


        /// <summary>
        /// Maps a device type to its part on the loaded model. ImageTransmission and unlisted
        /// values return null, which makes callers skip the device. Callers must only use this once
        /// mDeviceModule is set.
        /// </summary>
        private Transform GetTranByModuleId(BRIRERELRobotDeviceType id)
        {
            Transform robotTransform = null;
            switch (id)
            {
                case BRIRERELRobotDeviceType.Camera:
                    robotTransform = mDeviceModule.mDeviceCamera;
                    break;
                case BRIRERELRobotDeviceType.Chassis:
                    robotTransform = mDeviceModule.mDeviceChassis;
                    break;
                case BRIRERELRobotDeviceType.Battery:
                    robotTransform = mDeviceModule.mDeviceBattery;
                    break;
                case BRIRERELRobotDeviceType.ESC0:
                    robotTransform = mDeviceModule.mDeviceESC0;
                    break;
                case BRIRERELRobotDeviceType.ESC1:
                    robotTransform = mDeviceModule.mDeviceESC1;
                    break;
                case BRIRERELRobotDeviceType.ESC2:
                    robotTransform = mDeviceModule.mDeviceESC2;
                    break;
                case BRIRERELRobotDeviceType.ESC3:
                    robotTransform = mDeviceModule.mDeviceESC3;
                    break;
                case BRIRERELRobotDeviceType.Gimbal:
                    robotTransform = mDeviceModule.mDeviceGimbal;
                    break;
                case BRIRERELRobotDeviceType.WaterGun:
                    robotTransform = mDeviceModule.mDeviceWaterGun;
                    break;
                case BRIRERELRobotDeviceType.BackArmor:
                    robotTransform = mDeviceModule.mDeviceBackArmor;
                    break;
                case BRIRERELRobotDeviceType.FrontArmor:
                    robotTransform = mDeviceModule.mDeviceFrontArmor;
                    break;
                case BRIRERELRobotDeviceType.LeftArmor:
                    robotTransform = mDeviceModule.mDeviceLeftArmor;
                    break;
                case BRIRERELRobotDeviceType.RightArmor:
                    robotTransform = mDeviceModule.mDeviceRightArmor;
                    break;
                case BRIRERELRobotDeviceType.LeftHeadArmor:
                    robotTransform = mDeviceModule.mDeviceLeftHeadArmor;
                    break;
                case BRIRERELRobotDeviceType.RightHeadArmor:
                    robotTransform = mDeviceModule.mDeviceRightHeadArmor;
                    break;
                case BRIRERELRobotDeviceType.ImageTransmission:
                    break;
                default:
                    robotTransform = null;
                    break;
            }

            return robotTransform;
        }


        /// <summary>
        /// Reuses the oldest pooled item when one exists. Otherwise it clones the template under
        /// the list parent and resets its scale, because the clone may not come out at unit scale.
        /// </summary>
        private GameObject GetItem()
        {
            if(mGoList.Count>0)
            {
                GameObject item = mGoList[0];
                mGoList.RemoveAt(0);
                item.SetActive(true);
                return item;
            }

            GameObject go = Instantiate<GameObject>(mMessageObj,mMessageParent);
            go.transform.localScale = Vector3.one;
            go.name = "Message";
            go.SetActive(true);
            return go;
        }


        /// <summary>
        /// Each child of mMessageParent, the template included, is deactivated and queued in child
        /// order. Items not taken back by GetItem stay hidden.
        /// </summary>
        private void ClearItemList()
        {
            mGoList.Clear();
            for (int i = 0; i < mMessageParent.childCount; i++)
            {
                mMessageParent.GetChild(i).gameObject.SetActive(false);
                mGoList.Add(mMessageParent.GetChild(i).gameObject);
            }
        }


    }
}
