/*
 * Root canvas singleton that persists across scenes, adapts canvas scaling and screen resolution,
 * and opens or closes UI views in answer to event-machine messages. Views are Resources prefabs
 * named "View" plus the ModuleType name without its first three characters. They are instantiated
 * under the root or under a given parent. Only the instance for which IsSingle holds registers the
 * events and unregisters them on destroy; any other copy destroys itself.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Base.TOOL;
using Base.CONTROL;
using COMMON;
using BRIREREL;


namespace UI
{
    public class UIViewRoot : U3DSingleton<UIViewRoot>
    {
        private void Awake()
        {
            if (IsSingle)
            {
                EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
                EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);

                DontDestroyOnLoad(gameObject);

                for(int i=0;i<transform.childCount;i++)
                {
                    // Destroys every child the root starts with. Destroy is deferred to the end of
                    // the frame, so the loop over childCount visits each child once.
                    Destroy(transform.GetChild(i).gameObject);
                }

                GameObject MakeEvt = new GameObject("EventSystem");
                MakeEvt.AddComponent<EventSystem>();

                StandaloneInputModule touchModule = MakeEvt.AddComponent<StandaloneInputModule>();


                // As a child of the root, the EventSystem persists with it across scenes.
                MakeEvt.transform.parent = transform;

                // ====================================================================
                Application.targetFrameRate = 30;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        // =============================================
        void Start()
        {
            {
                // A screen wider than 16:9 matches the canvas to screen height, otherwise to
                // width. Example: 2340 by 1080 is about 2.17, above 1.78, so the match is 1.
                if ((Screen.width * 1.0f / Screen.height) > (16.0f/ 9.0f))
                {
                    CanvasScaler Scaler = transform.GetComponent<CanvasScaler>();
                    if (Scaler != null)
                    {
                        Scaler.matchWidthOrHeight = 1.0f;
                    }

                }
                else
                {
                    CanvasScaler Scaler= transform.GetComponent<CanvasScaler>();
                    if (Scaler != null)
                    {
                        Scaler.matchWidthOrHeight = 0.0f; ;
                    }
                }


                // Stores the root's sizeDelta in Common.ScreenZize from a ClockMachine clock
                // created with 0.5 seconds, not directly in Start.
                Singleton<ClockMachine>.It.CreateClock(0.5f,()=> {
                    Common.ScreenZize = ((RectTransform)transform).sizeDelta; 
                });

                // 获取刘海屏高度
                GlobeValue.NotchHeight = BRIRERELControllerManager.Instance().GetNativeController().GetNotchHeight()*2;
                Debug.Log("UIVIewRoot----->NotchHeight:" + GlobeValue.NotchHeight);

                FixCurrentResolution();
            }  
        }

        private void OnDestroy()
        {
            if (!IsSingle)
                return;

            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);

        }
# region 修复分辨率
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                FixCurrentResolution();
            }
        }

        /// <summary>
        /// Acts only in fullscreen. It switches to the last entry of Screen.resolutions when the
        /// current resolution differs, and falls back to 1920 by 1080 fullscreen when the list is
        /// empty. It runs at Start and whenever the application regains focus.
        /// </summary>
        void FixCurrentResolution()
        {
            if (!Screen.fullScreen)
            {
                return;
            }
            if (Screen.resolutions.Length > 0)
            {
                int resoIndex = Screen.resolutions.Length - 1;
                if (Screen.currentResolution.width != Screen.resolutions[resoIndex].width || Screen.currentResolution.height != Screen.resolutions[resoIndex].height)
                {
                    Screen.SetResolution(Screen.resolutions[resoIndex].width, Screen.resolutions[resoIndex].height, true);
                }
            }
            else
            {
                Screen.SetResolution(1920, 1080, true);
            }
        }
#endregion
        #region Event
        void OnUIViewOpen(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            // Example: MT_Setting gives "ViewSetting". The first three characters are dropped
            // whatever they are, and OnUIViewClose and ViewIsExist use the same rule.
            string uiviewName = "View" + moduleType.ToString().Substring("MT_".Length);

            try
            {
                Type.GetType("UI.UIView");
            }
            catch
            {
                throw new ArgumentException("UIViewClose Exception : [" + uiviewName + "] class is not exist or not subclass of [UIView].");
            }

            //exist
            if (transform.Find(uiviewName) != null)
            {
                Debug.LogError("UIViewOpen Exception : [" + uiviewName + "] has Exist！");
                return;
            }

            // Find with a plain name searches only the root's direct children, so the duplicate
            // check above does not see views opened under another parent.
            GameObject prefabUI = Resources.Load<GameObject>(uiviewName);

            if (prefabUI == null)
            {
                Debug.LogError("UIViewOpen Exception : [" + uiviewName + ".prefab] not Exist，or error path");
                return;
            }
            Debug.Log("UIViewOpen : [" + uiviewName + "]");
            GameObject newUIView = GameObject.Instantiate(prefabUI, transform);
            // Naming the instance after the prefab drops the clone suffix, which lets Find by view
            // name work for closing and existence checks.
            newUIView.name = prefabUI.name;

            // An optional second argument is a GameObject that becomes the view's parent.
            if (args.Length == 2)
            {
                GameObject parentUI = (GameObject)args[1];
                newUIView.transform.SetParent(parentUI.transform);
            }
            newUIView.transform.SetAsLastSibling();
        }

        void OnUIViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            string uiviewName = "View" + moduleType.ToString().Substring("MT_".Length);

            try
            {
                Type.GetType("UI.UIView");
            }
            catch
            {
                throw new ArgumentException("UIViewClose Exception : [" + uiviewName + "] class is not exist or not subclass of [UIView].");
            }

            // With a second argument, the view is looked up under that parent instead of the root.
            Transform closeTransform = transform.Find(uiviewName);
            if (args.Length == 2)
            {
                GameObject parentUI = (GameObject)args[1];
                closeTransform = parentUI.transform.Find(uiviewName);
            }

            if (closeTransform == null)
            {
                Debug.LogError("UIViewClose Exception : [" + uiviewName + "] dose not Exist!");
                return;
            }


            // Deactivating first hides the view at once, since Destroy only takes effect at the
            // end of the frame.
            closeTransform.gameObject.SetActive(false);
            Destroy(closeTransform.gameObject);
            Debug.Log("UIViewClose : [" + uiviewName + "]");

        }
        #endregion

        /// <summary>
        /// 判断UI界面是不是存在
        /// </summary>
        public bool ViewIsExist(ModuleType Type)
        {
            // True only when the view is a direct child of the root; views placed under another
            // parent return false.
            string uiviewName = "View" + Type.ToString().Substring("MT_".Length);
            //exist
            if (transform.Find(uiviewName) != null)
            {
                return true;
            }
            return false;
        }
    }
}
