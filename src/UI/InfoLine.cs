/*
 * Keeps an HP slider and an "HP / max" label in step with the current and total HP reported by the
 * controller, as a scene singleton. Each listener stores its value and then calls ShowHP.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class InfoLine : U3DSingleton<InfoLine>
    {
        /// <summary>
        /// -1 marks a value that has not been received yet.
        /// </summary>
        private int mHP = -1;
        private int mMaxHP = -1;

        private Slider mHPSlider;
        private Text mHPText;

        private IControl mController = null;

        private void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
        }

        private void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
        }

        public void OnRobomasterSystemCurrentHP(params object[] args)
        {
            // Values arrive boxed as float, so they are unboxed as float before the cast to int;
            // 80.7 becomes 80.
            mHP = (int)(float)args[0];
            Debug.Log("InfoLine----->OnRobomasterSystemCurrentHP: mHp:" + mHP);
            ShowHP();
        }

        public void OnRobomasterSystemTotalHP(params object[] args)
        {
            mMaxHP = (int)(float)args[0];
            ShowHP();
        }

        private void ShowHP()
        {
            // The slider and label are looked up on the first update rather than in Awake.
            if (mHPSlider == null || mHPText == null)
            {
                mHPSlider = transform.Find("HPLine").GetComponent<Slider>();
                mHPText = transform.Find("HPLine/Num").GetComponent<Text>();
            }


            // Until a total arrives, the current HP serves as the maximum: a current of 80 first
            // shows "80 / 80", and a later total of 100 shows "80 / 100".
            if (mMaxHP == -1)
            {
                mMaxHP = mHP;
            }

            mHPSlider.maxValue = mMaxHP;
            mHPSlider.value = mHP;
            mHPText.text = mHP + " / " + mMaxHP;
        }
    }
}
