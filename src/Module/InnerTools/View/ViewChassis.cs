/*
 * Drives the chassis page: Awake binds sliders, a dropdown and text fields by hierarchy path,
 * Start registers four motor-controller listeners, and OnDestroy removes them. UI events call the
 * public methods: chooseViewActice switches between three sub-pages, SetCarControlMode sends the
 * dropdown index, and setCarSpeedRunning and setCarFollowRunning toggle two motion modes that
 * exclude each other. The shared flags isSpeedRunning and isFollowRunning decide which slider trio
 * sendSpeedAndFollow packs into one uint and sends. That happens on every toggle and whenever
 * updateModeSliderValue is called.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;

/// <summary>
/// 这个类是底盘模块的Manager,实际上Manager里没有什么具体的读取或者设定底盘的代码，
/// 只有底盘模块页面中UI组件的事件.
/// </summary>

namespace Module.InnerTools.View
{
    public class ViewChassis : UITool
    {
        /// <summary>
        /// 这个enum用来控制速度和跟随的读取和设定
        /// </summary>
        public enum ChassisSettingMode
        {
            speed = 0,
            follow = 1,
        }
        /// <summary>
        /// 底盘模块的title按钮,之所以不叫button是因为这是一种大按钮,需要点出功能菜单
        /// </summary>
        /// <returns>底盘模块的title按钮</returns>
        public override string GetName()
        {
            return "底盘";
        }

        /// <summary>
        /// 初始化,在场景中文件叫Chassis
        /// </summary>
        private void Awake()
        {
            // Every lookup must succeed, because transform.Find returns null for a path missing
            // from the hierarchy and the GetComponent call after it then throws, leaving later
            // fields unassigned. Awake runs before Start, so the motor Text fields exist before
            // the listeners in Start can write to them.
            FindUIComponent();
            FindParamUIComponent();
            GetParamCurrentValue();
        }

        /// <summary>
        /// 在解锁时要取消数据监听
        /// </summary>
        private void OnDestroy()
        {
            // Each StartListeningOnKey call in ListeningEscInfo passes this as the owner, and
            // StopListening is given the same object, so all four motor listeners are released
            // together.
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// 将UI中各个组件绑定到script主体中,方便管理
        /// </summary>
        private void FindUIComponent()
        {
            //模式管理
            modeNode = transform.Find("modeScrollView").gameObject;
            paramNode = transform.Find("paramScrollView").gameObject;
            electronicNode = transform.Find("electronicScrollView").gameObject;
            // These paths must match the node names under modeScrollView in the scene; renaming a
            // node breaks the lookup in Awake.
            speedXSlider = transform.Find("modeScrollView/Viewport/Content/speedXNode/speedXSlider").GetComponent<Slider>();
            speedYSlider = transform.Find("modeScrollView/Viewport/Content/speedYNode/speedYSlider").GetComponent<Slider>();
            speedZSlider = transform.Find("modeScrollView/Viewport/Content/speedZNode/speedZSlider").GetComponent<Slider>();
            followSpeedXSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedXNode/followSpeedXSlider").GetComponent<Slider>();
            followSpeedYSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedYNode/followSpeedYSlider").GetComponent<Slider>();
            followSpeedZSlider = transform.Find("modeScrollView/Viewport/Content/followSpeedZNode/followSpeedZSlider").GetComponent<Slider>();
            controlMode = transform.Find("modeScrollView/Viewport/Content/ControlCarModeNode/Dropdown").GetComponent<Dropdown>();

            //电调
            motorAngular1Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular1/Text").GetComponent<Text>();
            motorAngle1Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle1/Text").GetComponent<Text>();
            motorAngular2Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular2/Text").GetComponent<Text>();
            motorAngle2Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle2/Text").GetComponent<Text>();
            motorAngular3Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular3/Text").GetComponent<Text>();
            motorAngle3Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle3/Text").GetComponent<Text>();
            motorAngular4Text = transform.Find("electronicScrollView/Viewport/Content/motorAngular4/Text").GetComponent<Text>();
            motorAngle4Text = transform.Find("electronicScrollView/Viewport/Content/motorAngle4/Text").GetComponent<Text>();
        }

        /// <summary>
        /// 开始监听四个电调的角速度以及角度
        /// </summary>
        private void Start()
        {
            ListeningEscInfo();
        }

        /// <summary>
        /// 监听四个电调的角速度以及角度的函数，并在UI上显示
        /// </summary>
        private void ListeningEscInfo()
        {
            // All four listeners share the same shape. A failed result leaves the texts unchanged.
            // The payload must be a BRIRERELChassisEscParamValue, because the as cast gives null
            // for any other type. speed uses default formatting and degree keeps one decimal, so
            // 12.345 shows as "12.3".
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJIESCMotorInfomation1, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular1Text.text = value.speed.ToString();
                    motorAngle1Text.text = value.degree.ToString("F1");
                }
            }, true); ;
            // Same as motor 1, writing to the motor 2 texts.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJIESCMotorInfomation2, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular2Text.text = value.speed.ToString();
                    motorAngle2Text.text = value.degree.ToString("F1");
                }
            }, true); ;
            // Same as motor 1, writing to the motor 3 texts.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJIESCMotorInfomation3, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular3Text.text = value.speed.ToString();
                    motorAngle3Text.text = value.degree.ToString("F1");
                }
            }, true); ;
            // Same as motor 1, writing to the motor 4 texts.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJIESCMotorInfomation4, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELChassisEscParamValue value = result.Value as BRIRERELChassisEscParamValue;
                    motorAngular4Text.text = value.speed.ToString();
                    motorAngle4Text.text = value.degree.ToString("F1");
                }
            }, true); ;
        }

        /// <summary>
        /// 界面的点击函数,实现点击主按钮显示控制界面,如果index为0就是控制界面,为1就是参数界面,2是电调界面
        /// </summary>
        /// <param name="index">模式类型标号</param>
        public void chooseViewActice(int index)
        {
            // Indexes 0, 1 and 2 each show exactly one page. Any other index hides all three,
            // since every comparison is then false.
            modeNode.SetActive(index == 0);
            paramNode.SetActive(index == 1);
            electronicNode.SetActive(index == 2);
        }

        /// <summary>
        /// 设置底盘控制模式，这个时自动调用的函数
        /// </summary>
        public void SetCarControlMode()
        {
            // Dropdown.value is the zero-based option index, so the option order in the scene
            // defines the mode number sent. The null callback means the result is not checked.
            BRIRERELLongParamValue value = new BRIRERELLongParamValue(controlMode.value);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerChassisCarControlMode, value, null);
        }

        /// <summary>
        /// 底盘运动的开关函数,shouldRun = true时为启动底盘运动模式
        /// </summary>
        /// <param name="shouldRun">打开底盘运动模式的开关</param>
        public void setCarSpeedRunning(bool shouldRun)
        {
            // Returning when the state is unchanged keeps repeated toggle events from resending.
            // It also bounds the calls between the two setters: turning speed on calls
            // setCarFollowRunning(false), which only resets and sends follow and never calls back.
            if (shouldRun == isSpeedRunning)
            {
                return;
            }
            // Turning off zeros the speed sliders first, so the off message carries zero slider
            // values. Turning on switches follow off first, so a follow-off message goes out
            // before the speed-on message.
            if (!shouldRun)
            {
                resetSliderValue(ChassisSettingMode.speed);
            }
            else if (isFollowRunning)
            {
                setCarFollowRunning(false);
            }
            // The flag is assigned before sending because sendSpeedAndFollow copies it into bit 0
            // of the packed word.
            isSpeedRunning = shouldRun;
            sendSpeedAndFollow(ChassisSettingMode.speed);
        }

        /// <summary>
        /// 底盘运动的开关函数,shouldRun = true时为启动底盘跟随模式
        /// </summary>
        /// <param name="shouldRun">打开底盘运动模式的开关</param>
        public void setCarFollowRunning(bool shouldRun)
        {
            // Mirrors setCarSpeedRunning with the roles swapped: turning follow on first sends a
            // speed-off message through setCarSpeedRunning(false).
            if (shouldRun == isFollowRunning)
            {
                return;
            }
            if (!shouldRun)
            {
                resetSliderValue(ChassisSettingMode.follow);
            }
            else if (isSpeedRunning)
            {
                setCarSpeedRunning(false);
            }
            isFollowRunning = shouldRun;
            sendSpeedAndFollow(ChassisSettingMode.follow);
        }

        /// <summary>
        /// 选中底盘控制方式时，更新滑条值
        /// </summary>
        public void updateModeSliderValue()
        {
            // The two set methods keep at most one flag true, so only the active mode is resent.
            // With both flags off nothing is sent.
            if (isSpeedRunning)
            {
                sendSpeedAndFollow(ChassisSettingMode.speed);
            }
            else if (isFollowRunning)
            {
                sendSpeedAndFollow(ChassisSettingMode.follow);
            }
        }

        /// <summary>
        /// 根据目前模式,发送底盘的速度和跟随模式的数据.之所以写上发送函数是因为比较方便
        /// </summary>
        /// <param name="mode">底盘的速度和跟随模式</param>
        private void sendSpeedAndFollow(ChassisSettingMode mode)
        {
            if (mode == ChassisSettingMode.speed)
            {
                // Bit 0 holds the running flag and bit 1 stays zero. X fills bits 2–8 and Y bits
                // 9–15, seven bits each (0–127), and Z starts at bit 16. Each slider value is
                // multiplied by 10, truncated toward zero by the int cast, then offset. For
                // example, X = 1.57 gives (int)15.7 = 15, plus 35 = 50, shifted left 2 to 200; X =
                // 0 gives 35 << 2 = 140.
                uint value = isSpeedRunning? 1u : 0u;
                value |= (uint)((int)(speedXSlider.value * 10) + 35) << 2;
                value |= (uint)((int)(speedYSlider.value * 10) + 35) << 9;
                // Z takes a larger offset and the upper bits: Z = 0 gives 3600, shifted left 16 to
                // 235929600.
                value |= (uint)((int)(speedZSlider.value * 10) + 3600) << 16;
                // The packed word goes out through directSendValue with no callback, so nothing
                // here learns whether the send succeeded.
                BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELMainControllerChassisSpeedMode, value);
            }
            else
            {
                // Follow mode packs the follow sliders with the same layout and offsets and sends
                // them under the follow-mode key.
                uint value = isFollowRunning ? 1u : 0u;
                value |= (uint)((int)(followSpeedXSlider.value * 10) + 35) << 2;
                value |= (uint)((int)(followSpeedYSlider.value * 10) + 35) << 9;
                value |= (uint)((int)(followSpeedZSlider.value * 10) + 3600) << 16;
                BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELMainControllerChassisFollowMode, value);
            }
        }

        /// <summary>
        /// 改变底盘的速度控制/跟随控制的同时，将另外一种控制模式进行重置
        /// </summary>
        /// <param name="mode">底盘控制模式（速度模式/跟随模式）</param>
        private void resetSliderValue(ChassisSettingMode mode)
        {
            // Setting Slider.value also raises that slider's onValueChanged event, so any handler
            // bound to these sliders runs during the reset.
            if (mode == ChassisSettingMode.speed)
            {
                speedXSlider.value = 0;
                speedYSlider.value = 0;
                speedZSlider.value = 0;
            }
            else
            {
                followSpeedXSlider.value = 0;
                followSpeedYSlider.value = 0;
                followSpeedZSlider.value = 0;
            }
        }

        /// <summary>
        /// 找到底盘的参数页面的UI组件,实际上没有用到,因为底盘配置参数还没有
        /// </summary>
        private void FindParamUIComponent()
        {
            // These paths sit under paramScrollView. A missing node makes GetComponent throw
            // during Awake, before GetParamCurrentValue runs.
            paramSpeedXMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedXMaxNode/speedXSlider").GetComponent<Slider>();
            paramSpeedYMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedYMaxNode/speedYSlider").GetComponent<Slider>();
            paramSpeedZMaxSlider = transform.Find("paramScrollView/Viewport/Content/speedZMaxNode/speedZSlider").GetComponent<Slider>();
            paramSlopeXSlider = transform.Find("paramScrollView/Viewport/Content/slopeXNode/slopeXSlider").GetComponent<Slider>();
            paramSlopeYSlider = transform.Find("paramScrollView/Viewport/Content/slopeYNode/slopeYSlider").GetComponent<Slider>();
            paramSlopeZSlider = transform.Find("paramScrollView/Viewport/Content/slopeZNode/slopeZSlider").GetComponent<Slider>();
            paramSlopeBreakXSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakXNode/slopeBreakXSlider").GetComponent<Slider>();
            paramSlopeBreakYSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakYNode/slopeBreakYSlider").GetComponent<Slider>();
            paramSlopeBreakZSlider = transform.Find("paramScrollView/Viewport/Content/slopeBreakZNode/slopeBreakZSlider").GetComponent<Slider>();
        }

        /// <summary>
        /// 获取底盘参数的当前状态,实际上没有用到,因为底盘配置参数还没有
        /// </summary>
        private void GetParamCurrentValue()
        {
        }

        /// <summary>
        /// 从底盘参数页面发送所有的底盘配置参数（未完成）
        /// </summary>
        public void SendAllParam()
        {
        }

        #region 底盘控制参数
        /// <summary>
        /// 底盘运动开关
        /// </summary>
        private bool isSpeedRunning = false;
        /// <summary>
        /// 底盘跟随开关
        /// </summary>
        private bool isFollowRunning = false;
        /// <summary>
        /// 底盘速度-X
        /// </summary>
        private Slider speedXSlider;
        /// <summary>
        /// 底盘速度-Y
        /// </summary>
        private Slider speedYSlider;
        /// <summary>
        /// 底盘速度-Z
        /// </summary>
        private Slider speedZSlider;
        /// <summary>
        /// 底盘跟随-X
        /// </summary>
        private Slider followSpeedXSlider;
        /// <summary>
        /// 底盘跟随-Y
        /// </summary>
        private Slider followSpeedYSlider;
        /// <summary>
        /// 底盘跟随-Z
        /// </summary>
        private Slider followSpeedZSlider;
        /// <summary>
        /// 底盘控制模式
        /// </summary>
        private Dropdown controlMode;
        #endregion

        #region 底盘页面controller
        /// <summary>
        /// 底盘参数界面
        /// </summary>
        private GameObject modeNode;
        /// <summary>
        /// 底盘执行参数界面(实际没有用到)
        /// </summary>
        private GameObject paramNode;
        /// <summary>
        /// 底盘电调界面
        /// </summary>
        private GameObject electronicNode;
        #endregion

        #region 底盘参数界面控制参数(实际没有用到)
        /// <summary>
        /// Bound by FindParamUIComponent from the max-speed, slope and slope-break nodes of
        /// paramScrollView.
        /// </summary>
        private Slider paramSpeedXMaxSlider;
        private Slider paramSpeedYMaxSlider;
        private Slider paramSpeedZMaxSlider;
        private Slider paramSlopeXSlider;
        private Slider paramSlopeYSlider;
        private Slider paramSlopeZSlider;
        private Slider paramSlopeBreakXSlider;
        private Slider paramSlopeBreakYSlider;
        private Slider paramSlopeBreakZSlider;
        #endregion

        #region 底盘电调界面控制参数
        /// <summary>
        /// 电调-角速度1-Text
        /// </summary>
        private Text motorAngular1Text;
        /// <summary>
        /// 电调-角度1-Text
        /// </summary>
        private Text motorAngle1Text;
        /// <summary>
        /// 电调-角速度2-Text
        /// </summary>
        private Text motorAngular2Text;
        /// <summary>
        /// 电调-角度2-Text
        /// </summary>
        private Text motorAngle2Text;
        /// <summary>
        /// 电调-角速度3-Text
        /// </summary>
        private Text motorAngular3Text;
        /// <summary>
        /// 电调-角度3-Text
        /// </summary>
        private Text motorAngle3Text;
        /// <summary>
        /// 电调-角速度4-Text
        /// </summary>
        private Text motorAngular4Text;
        /// <summary>
        /// 电调-角度4-Text
        /// </summary>
        private Text motorAngle4Text;
        #endregion

    }
}
