/*
 * Drives the water gun and infrared gun test panel: choosing each gun's fire mode, firing while a
 * control is held, and counting shots. The two guns keep separate mode state and controls.
 * Handlers that take a type treat 0 as water and any other value as infrared. Mode and time-field
 * handlers update the visible controls and call SendFireModel, which maps the mode to a numeric
 * fire type plus a count or a time. Firing runs a coroutine that sends the fire value every frame
 * until a release stops all coroutines. The shot count comes from a listener on the
 * shoot-frequency key.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    /// <summary>
    /// 发射机构页面
    /// </summary>
    public class ViewGun : UITool
    {
        /// <summary>
        /// Water gun mode and the toggle id that chose it. Both start at single and 0, so choosing
        /// single first sends nothing.
        /// </summary>
        private GunFireMode currentMode = GunFireMode.single;
        private int currentModeID = 0;

        public Slider slider;
        public InputField timeField;
        public Toggle singleToggle;
        public Toggle manyToggle;
        public Toggle continuousToggle;

        /// <summary>
        /// Infrared counterpart of the water gun mode state, starting at single and 0 the same way.
        /// </summary>
        private GunFireMode insfraredCurrentMode = GunFireMode.single;
        private int insfraredCurrentModeID = 0;
        public Slider insfraredSlider;
        public InputField insfraredTimeField;
        public Toggle insfraredSingleToggle;
        public Toggle insfraredManyToggle;
        public Toggle insfraredContinuousToggle;



        /// <summary>
        /// 水弹数
        /// </summary>
        private static int mFireNum = 0;

        public override string GetName()
        {
            return "发射机构";
        }

        private void Start()
        {
            GetCurrentFireMode();

            BRIREREL.BRIRERELCommandController.Instance().StartListeningOnKey(BRIREREL.BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, this, result =>
            {
                if (result.Succeeded)
                {
                    // Each successful update on the shoot-frequency key adds one to the count,
                    // whatever its value.
                    FireNum++;
                }
            }, true);
        }

        /// <summary>
        /// The backing count is static, so all instances share it and it outlives the panel. Every
        /// set also rewrites the label.
        /// </summary>
        private int FireNum
        {
            get
            {
                return mFireNum;
            }
            set
            {
                mFireNum = value;
                transform.Find("Viewport/Content/frequencyNode/Text").GetComponent<Text>().text = mFireNum.ToString();
            }
        }

        private void OnDestroy()
        {
            BRIREREL.BRIRERELCommandController.Instance().StopListening(this);
        }

        private void GetCurrentFireMode()
        {
        }

        public void OnChangeSilder(int type)
        {
            SendFireModel(type);
        }

        public void OnTimeFiledEditEnd(int type)
        {
            int temp = 0;
            if (type == 0)
            {
                if (int.TryParse(timeField.text, out temp))
                {
                    // Times below 50, and text that does not parse as an int, are both replaced
                    // with 50. The field therefore holds a number of at least 50 when
                    // SendFireModel parses it as uint.
                    if (temp < 50)
                    {
                        timeField.text = "50";
                    }
                }
                else
                {
                    timeField.text = "50";
                }
            }
            else
            {
                if (int.TryParse(insfraredTimeField.text, out temp))
                {
                    if (temp < 50)
                    {
                        insfraredTimeField.text = "50";
                    }
                }
                else
                {
                    insfraredTimeField.text = "50";
                }
            }
            SendFireModel(type);
        }

        public void OnChangeWaterMode(int id)
        {
            // Choosing the mode already in effect returns early, so no duplicate mode is sent.
            if (id == currentModeID)
            {
                return;
            }
            currentModeID = id;
            // Ids outside 0 to 2 still update currentModeID but change nothing else.
            switch (id)
            {
                case 0:
                    currentMode = GunFireMode.single;
                    // The slider shows only in many mode and the time field only in continuous
                    // mode, matching which one SendFireModel reads.
                    slider.gameObject.SetActive(false);
                    timeField.gameObject.SetActive(false);
                    SendFireModel(0);
                    break;
                case 1:
                    currentMode = GunFireMode.many;
                    slider.gameObject.SetActive(true);
                    timeField.gameObject.SetActive(false);
                    SendFireModel(0);
                    break;
                case 2:
                    currentMode = GunFireMode.continuous;
                    slider.gameObject.SetActive(false);
                    timeField.gameObject.SetActive(true);
                    SendFireModel(0);
                    break;
            }
        }

        public void OnChangeInsfraredMode(int id)
        {
            // Same early return and mode mapping as the water handler, using the infrared controls
            // and type 1.
            if (id == insfraredCurrentModeID)
            {
                return;
            }
            insfraredCurrentModeID = id;
            switch (id)
            {
                case 0:
                    insfraredCurrentMode = GunFireMode.single;
                    insfraredSlider.gameObject.SetActive(false);
                    insfraredTimeField.gameObject.SetActive(false);
                    SendFireModel(1);
                    break;
                case 1:
                    insfraredCurrentMode = GunFireMode.many;
                    insfraredSlider.gameObject.SetActive(true);
                    insfraredTimeField.gameObject.SetActive(false);
                    SendFireModel(1);
                    break;
                case 2:
                    insfraredCurrentMode = GunFireMode.continuous;
                    insfraredSlider.gameObject.SetActive(false);
                    insfraredTimeField.gameObject.SetActive(true);
                    SendFireModel(1);
                    break;
            }
        }

        public void OnWaterFire(int fire)
        {
            // Value 1 starts the send loop. Any other value calls StopAllCoroutines, which ends
            // every loop on this component, including one started for the infrared gun.
            if (fire == 1)
            {
                StartCoroutine(SendFire(0, fire));
            }
            else
            {
                StopAllCoroutines();
            }
        }

        public void OnInfraredFire(int fire)
        {
            if (fire == 1)
            {
                // Type 1 makes the loop send on the infrared fire key. A release here stops the
                // water loop as well.
                StartCoroutine(SendFire(1, fire));
            }
            else
            {
                StopAllCoroutines();
            }
        }

        public void OnResetFrequency()
        {
            // Resets the shared shot count and, through the setter, its label.
            FireNum = 0;
        }

        /// <summary>
        /// Sends the fire value once per frame, since yield return null resumes on the next frame.
        /// The loop never ends by itself; only StopAllCoroutines halts it.
        /// </summary>
        IEnumerator SendFire(int type, int fire)
        {
            UnityEngine.Debug.LogError("--------->SendFire : " + fire);
            while (true)
            {
                if (type == 0)
                {
                    BRIREREL.BRIRERELCommandController.Instance().directSendValue(BRIREREL.BRIRERELKeys.BRIRERELRobomasterWaterGunWaterGunFire, (ulong)fire);
                }
                else
                {
                    BRIREREL.BRIRERELCommandController.Instance().directSendValue(BRIREREL.BRIRERELKeys.BRIRERELRobomasterInfraredGunInfraredGunFire, (ulong)fire);
                }
                yield return null;
            }
        }

        private void SendFireModel(int type)
        {
            // The mode maps to fire type 1 for single, 2 for many and 3 for continuous. The extra
            // parameter is the slider count in many mode (slider 3 gives 2, 3), the time text in
            // continuous mode ("200" gives 3, 200), and 0 otherwise.
            uint fireType = 0, extraParam = 0;
            if (type == 0)
            {
                if (currentMode == GunFireMode.single)
                {
                    fireType = 1;
                }
                else if (currentMode == GunFireMode.many)
                {
                    fireType = 2;
                    extraParam = (uint)slider.value;
                }
                else if (currentMode == GunFireMode.continuous)
                {
                    fireType = 3;
                    extraParam = uint.Parse(timeField.text);
                }
                // The water settings hold the fire type cast to the water gun mode enum, plus the
                // extra parameter.
                var value = new BRIREREL.BRIRERELWaterGunFireModeParamValue();
                value.mode = (BRIREREL.BRIRERELWaterGunFireMode)fireType;
                value.param = extraParam;
            }
            else
            {
                // The infrared mode maps to the same numbers, read from its own slider and time
                // field.
                if (insfraredCurrentMode == GunFireMode.single)
                {
                    fireType = 1;
                }
                else if (insfraredCurrentMode == GunFireMode.many)
                {
                    fireType = 2;
                    extraParam = (uint)insfraredSlider.value;
                }
                else if (insfraredCurrentMode == GunFireMode.continuous)
                {
                    fireType = 3;
                    extraParam = uint.Parse(insfraredTimeField.text);
                }
            }
        }
    }
}
