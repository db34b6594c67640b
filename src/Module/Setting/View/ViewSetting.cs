/*
 * Hosts the settings screen: a left column of toggles chooses which right-hand settings page is
 * visible, and a top-bar badge shows how many bulletins in the current language are unread. Awake
 * and OnDestroy form a matched pair: Awake saves and turns off multi-touch, hides resident toasts,
 * registers event handlers, sends a function-enable flag set to false, hides the main camera and
 * sends a robot lock event, and OnDestroy undoes these and also saves settings to XML. Pages are
 * created lazily by LoadView and cached, so switching back to a page reuses its instance. Bulletin
 * updates and language changes both flow into OnBulletinUpdated, which counts unread items and
 * hands the count to the badge method.
 */
using System.Collections.Generic;
using COMMON;
using Base.CONTROL;
using BRIREREL;
using BRIREREL.Features;
using UI;
using UnityEngine;
using UnityEngine.UI;
using ControllerFactory = Base.CONTROL.ControllerFactory;

namespace Module.Setting.View
{
    /// <summary>
    /// 设置View
    /// </summary>
    public class ViewSetting : UIView
    {
        /// <summary> 设置右侧视图集合 </summary>
        private Dictionary<ESettingViewType, GameObject> mViewGameObjects = new Dictionary<ESettingViewType, GameObject>();
        
        /// <summary> 公告单个数字角标 </summary>
        private GameObject mBadageNumberSingle;
        /// <summary> 公告两个数字角标 </summary>
        private GameObject mBadageNumberDouble;
        /// <summary> 公告多个数字角标 </summary>
        private GameObject mBadageNumberMultiple;

        /// <summary>
        /// Multi-touch setting as it was before Awake turned it off, written back in OnDestroy.
        /// </summary>
        bool multiTouchEnabledValue;

        /// <summary>
        /// Controller chosen by the simulator flag; Awake uses it to disable the function and
        /// OnDestroy uses it to re-enable it, so OnDestroy relies on Awake having set it.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// The camera named "Main Camera" found in Awake and hidden while settings are open; stays
        /// null if none matched, and then OnDestroy has nothing to restore.
        /// </summary>
        private Camera mMainCamera;

        #region Unity回调
        
        private void Awake()
        {
            // The three badges are looked up once by fixed paths, so the TopBar hierarchy must
            // contain all three or .gameObject fails on the null result of Find.
            mBadageNumberSingle = transform.Find("TopBar/bulletinButton/badageNumberSingle").gameObject;
            mBadageNumberDouble = transform.Find("TopBar/bulletinButton/badageNumberDouble").gameObject;
            mBadageNumberMultiple = transform.Find("TopBar/bulletinButton/badageNumberMultiple").gameObject;
            
            // Saved before overwriting so OnDestroy restores the previous state rather than
            // forcing multi-touch back on.
            multiTouchEnabledValue = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;                    // 关闭多点触控，防止上滑刷新引起 onUp 事件执行两次
            Toast.HideResidentMessage(true);                    //打开设置页面时隐藏所有的居中常驻消息
            // Any logic state entry closes this view; both handlers registered here are removed in
            // OnDestroy.
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);    // 监听设置界面关闭
            EventMachine.Register(SettingEventID.ShowTutorialPanel, OnShowTutorialPanels);

            // The device page is shown first; other pages are created only when their toggle is
            // picked.
            LoadView(ESettingViewType.SettingView_Device);

            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator?ConnectMode.UnReal:ConnectMode.Real);
            // OffControlFunction is sent as disabled while settings are open; OnDestroy sends the
            // same flag as enabled.
            BRIRERELFunctionEnableParamValue parame = new BRIRERELFunctionEnableParamValue();
            parame.SetFunctionEnable(BRIRERELRmEnableFunctionType.OffControlFunction, false);
            mControl.SendRobomasterSystemFunctionEnable(parame);

            // Camera.allCameras lists only enabled cameras; the first one named "Main Camera" is
            // hidden and the search stops there.
            Camera[] cameras = Camera.allCameras;
            foreach (var camera in cameras)
            {
                if (camera.name == "Main Camera")
                {
                    mMainCamera = camera;
                    mMainCamera.gameObject.SetActive(false);
                    break;
                }
            }
            
            // Lock event sent with true here is paired with false in OnDestroy.
            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl,true);

            //添加公告更新监听
            Languages.mListener += this.OnLanguageChanged;
            BRIRERELBulletinManager.DefaultManager().OnBulltinUpdated += OnBulletinUpdated;
            //初始数字角标
            List<BRIRERELBulletin> list = BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType);
            // Seeds the badge immediately instead of waiting for the first bulletin update.
            OnBulletinUpdated(Languages.CurrentLanguageType, list);
        }
        
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
            EventMachine.Unregister(SettingEventID.ShowTutorialPanel, OnShowTutorialPanels);
            
            Input.multiTouchEnabled = multiTouchEnabledValue;   // 关闭设置时恢复原来是否开启多点触摸的标志。
            //把新修改的设置保存到本地
            SettingManager.SaveSettingToXML();
            //保存单机模式设置到xml
            ConfigurationManager.SaveSinglePlayerSettingToXml();
            Toast.HideResidentMessage(false);                          //关闭设置页面时恢复常驻的居中消息显示
            
            // Re-enables, through the same controller, the function disabled in Awake.
            BRIRERELFunctionEnableParamValue parame = new BRIRERELFunctionEnableParamValue();
            parame.SetFunctionEnable(BRIRERELRmEnableFunctionType.OffControlFunction, true);
            mControl.SendRobomasterSystemFunctionEnable(parame);
            if (mMainCamera != null)
            {
                mMainCamera.gameObject.SetActive(true);
            }
            
            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl,false);
            
            //移除维护监听
            Languages.mListener -= this.OnLanguageChanged;
            // Unsubscribing from the manager's event stops it from calling into this destroyed
            // view.
            BRIRERELBulletinManager.DefaultManager().OnBulltinUpdated -= OnBulletinUpdated;
        }
        #endregion

        #region 自建回调

        /// <summary>
        /// 点击关闭设置界面按钮
        /// </summary>
        public void OnCloseSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Setting);
        }

        /// <summary>
        /// 点击连接机器人按钮
        /// </summary>
        public void OnConnectRobot()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        public void OnMessageCenterButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_MessageCenter);
        }

        /// <summary>
        /// 左侧按钮值发生变化
        /// <param name="type">视图类型</param>
        /// </summary>
        public void OnToggleChange(int type)
        {
            // Every cached page is hidden first, so after LoadView activates or creates the chosen
            // page exactly one page is visible.
            foreach (var item in mViewGameObjects)
            {
                item.Value.SetActive(false);
            }
            // The toggle's int is cast straight to the enum; a value with no matching case still
            // loads the device prefab in LoadView.
            ESettingViewType viewType = (ESettingViewType) type;
            LoadView(viewType);
        }

        /// <summary>
        /// 界面状态发生变化时
        /// <param name="args">参数</param>
        /// </summary>
        private void OnLogicStateChange(params object[] args)
        {
            //关闭设置界面
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Setting);
        }
        #endregion


        #region 自定义方法

        /// <summary>
        /// 自定义事件回调
        /// </summary>
        /// <param name="param">参数</param>
        private void OnShowTutorialPanels(params object[] param)
        {
            // param[0] must be a boxed int; 1, 2 and 3 each activate one tutorial panel, and any
            // other value does nothing.
            int type = (int) param[0];
            Transform panels = transform.Find("TutorialPanels");
            if (panels == null)
            {
                Debug.LogError("OnShowTutorialPanels: TutorialPanels is null");
                return;
            }
            if (type == 1)
            {
                panels.Find("MoveAndControlTutorial/TutorialViewSingleMoveAndControl").gameObject.SetActive(true);
            }
            else if (type == 2)
            {
                panels.Find("GamePadConnectTutorial/TutorialViewGamePadConnect").gameObject.SetActive(true);
            }
            else if (type == 3)
            {
                
                panels.Find("MoveAndControlPCTutorial/TutorialViewSingleMoveAndControlPC").gameObject.SetActive(true);
            }
        }
        

        /// <summary>
        /// 加载视图资源
        /// </summary>
        /// <param name="pType">视图类型</param>
        private void LoadView(ESettingViewType pType)
        {
            // Cache hit: reactivate the existing page instead of instantiating another copy.
            if (mViewGameObjects.ContainsKey(pType))
            {
                mViewGameObjects[pType].SetActive(true);
            }
            else
            {
                string prefabPath;
                switch (pType)
                {
                    case ESettingViewType.SettingView_Device:
                        prefabPath = "Views/DeviceScrollView";
                        break;
                    case ESettingViewType.SettingView_Connect:
                        prefabPath = "Views/ConnectionScrollView";
                        break;
                    case ESettingViewType.SettingView_Display:
                        prefabPath = "Views/DisplayScrollView";
                        break;
                    case ESettingViewType.SettingView_Control:
                        prefabPath = "Views/ControlScrollView";
                        break;
                    case ESettingViewType.SettingView_System:
                        prefabPath = "Views/SystemScrollView";
                        break;
                    // Unknown types fall back to the device prefab, but the clone is still cached
                    // under the requested type, so no type is instantiated twice.
                    default:
                        prefabPath = "Views/DeviceScrollView";
                        break;
                }
                // Loaded from a Resources folder and parented under RightBar; renaming the clone
                // to the prefab name drops Unity's "(Clone)" suffix.
                GameObject prefab = Resources.Load<GameObject>(prefabPath);
                GameObject gameObject = GameObject.Instantiate(prefab, transform.Find("RightBar"));
                gameObject.name = prefab.name;
                mViewGameObjects.Add(pType, gameObject);
            }
        }

        /// <summary>
        /// 公告更新
        /// <param name="language">语言</param>
        /// <param name="bulletins">公告列表</param>
        /// </summary>
        void OnBulletinUpdated(BRIRERELLanguageType language,List<BRIRERELBulletin> bulletins)
        {
            // Updates for any other language are ignored so the badge reflects only the current
            // language's list.
            if (language!=Languages.CurrentLanguageType)
            {
                return;
            }
            // Counts items whose HasRead is false, e.g. five bulletins with two read gives 3.
            int unReadCount = 0;
            foreach (var item in bulletins)
            {
                if (item.HasRead==false)
                {
                    unReadCount++;
                }
            }

            OnUpdateBulletinBadageNumber(unReadCount);
        }
        
        /// <summary>
        /// 当语言改变的时候
        /// </summary>
        void OnLanguageChanged()
        {
            // After a language switch the list for the new language is fetched and counted, since
            // the badge must reflect that list.
            List<BRIRERELBulletin> list = BRIRERELBulletinManager.DefaultManager().GetBulletins(Languages.CurrentLanguageType);
            OnBulletinUpdated(Languages.CurrentLanguageType, list);
        }
        
        /// <summary>
        /// 点击公告按钮
        /// </summary>
        public void OnClickBulletinButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Bulletin);
        }
        
        /// <summary>
        /// 更新消息角标数字
        /// </summary>
        /// <param name="number">数字</param>
        public void OnUpdateBulletinBadageNumber(int number)
        {
            // Picks one of three badges by size: 0 hides all three, 1 to 9 uses the single badge,
            // 10 to 99 the double one (e.g. 42 shows "42"), and 100 or more shows the multiple
            // badge without writing any number.
            if (number == 0)
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(false);
            }
            else if (number <= 9 )
            {
                mBadageNumberSingle.SetActive(true);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(false);
                mBadageNumberSingle.transform.Find("Text").GetComponent<Text>().text = number.ToString();
            }
            else if (number <= 99)
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(true);
                mBadageNumberMultiple.SetActive(false);
                mBadageNumberDouble.transform.Find("Text").GetComponent<Text>().text = number.ToString();
            }
            else 
            {
                mBadageNumberSingle.SetActive(false);
                mBadageNumberDouble.SetActive(false);
                mBadageNumberMultiple.SetActive(true);
            }
        }
        
        #endregion
    }
}
