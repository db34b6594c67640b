/*
 * Drives a Unity settings panel for a wireless link: it shows device values in toggles, a slider
 * and a label, and sends the user's choices back through the BRIREREL command controller. Awake
 * caches the UI components, registers value listeners and starts a coroutine that asks for a
 * config refresh every second. The listener callbacks feed UpdateUI and UpdateSlider, which read
 * the controller's cached values. The flags mIsFreq2_4G and mIsBandwidth20M are shared state: they
 * pick the span the slider-to-MHz conversions use, so they must be set before any conversion runs.
 * Moving the slider only updates the label and a pending channel, which is sent when the pointer
 * is released.
 */
namespace Module.InnerTools.View
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using DG.Tweening;
    using System;
    using BRIREREL;
    using System.Collections;
    using System.Collections.Generic;

    public class ViewSDR : UITool
    {
        public override string GetName()
        {
            return "SDR";
        }

        /// <summary>
        /// Sends the chosen channel only when the user lets go of the slider, not on every step of
        /// a drag. FreqChannel is written by OnFreqPointChanged, so it already holds the latest
        /// slider position when the release arrives.
        /// </summary>
        class BRIRERELSliderEventHandler : MonoBehaviour, IEndDragHandler, IPointerUpHandler
        {
            public int FreqChannel { get; set; }

            public void OnPointerUp(PointerEventData eventData)
            {
                // A plain click or tap raises no end-drag event, so the release commits the
                // channel here instead. When a drag did happen, OnEndDrag fires on its own, and
                // skipping it here avoids sending the channel twice.
                if (!eventData.dragging)
                {
                    OnEndDrag(eventData);
                }
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint, FreqChannel, (result) =>
                {
                });
            }
        }

        private InputField mCountryInput;
        private Text mFreqPointText;
        private Toggle mManualToggle;
        private Toggle mAutoToggle;
        private Toggle mFreq2_4Toggle;
        private Toggle mFreq5_8Toggle;
        private Toggle mFreqDualToggle;
        private Slider mSlider;
        private BRIRERELSliderEventHandler mSliderEventHandler;
        private Toggle mBandwidth20M;
        private Toggle mBandwidth10M;
        /// <summary>
        /// Starts as true together with mIsFreq2_4G, so the first label, "2410.5 MHz", matches
        /// slider value 0 in SliderValueToFreqPoint (2410.5 + 0).
        /// </summary>
        private bool mIsBandwidth20M = true;
        private bool mIsFreq2_4G = true;

        /// <summary>
        /// Cached selection mode, refreshed by UpdateUI. UpdateSlider reads it to decide whether
        /// the band toggles follow the channel.
        /// </summary>
        private DJISDRChannelSelectionMode mSelMode;

        private void OnDestroy()
        {
            // Removes the listeners that Awake registered with this object as the owner, so
            // callbacks no longer reach a destroyed view.
            BRIRERELCommandController.Instance().StopListening(this);
        }

        private void Awake()
        {
            mCountryInput = transform.Find("Viewport/Content/CountryCode/InputField").GetComponent<InputField>();

            mSlider = transform.Find("Viewport/Content/FreqPoint/Slider").GetComponent<Slider>();
            mSliderEventHandler = mSlider.gameObject.AddComponent<BRIRERELSliderEventHandler>();
            mFreqPointText = transform.Find("Viewport/Content/FreqPoint/FreqPointText").GetComponent<Text>();
            mFreqPointText.text = "2410.5 MHz";

            mManualToggle = transform.Find("Viewport/Content/SelectionMode/Toggle1").GetComponent<Toggle>();
            mAutoToggle = transform.Find("Viewport/Content/SelectionMode/Toggle2").GetComponent<Toggle>();

            mFreq2_4Toggle = transform.Find("Viewport/Content/FreqBand/Toggle1").GetComponent<Toggle>();
            mFreq5_8Toggle = transform.Find("Viewport/Content/FreqBand/Toggle2").GetComponent<Toggle>();
            mFreqDualToggle = transform.Find("Viewport/Content/FreqBand/Toggle3").GetComponent<Toggle>();

            mBandwidth20M = transform.Find("Viewport/Content/Bandwidth/Toggle1").GetComponent<Toggle>();
            mBandwidth10M = transform.Find("Viewport/Content/Bandwidth/Toggle2").GetComponent<Toggle>();

            // An integer of 0 means 20 MHz and any other value means 10 MHz. The stored flag
            // changes which span later slider conversions use.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJISDRLinkBandwidth, this, result => {
                if (result.Succeeded)
                {
                    if (result.Value.IntValue == 0)
                    {
                        Debug.Log("SDR: Bandwidth20M");
                        mBandwidth20M.isOn = true;
                        mBandwidth10M.isOn = false;

                        mIsBandwidth20M = true;
                    }
                    else
                    {
                        Debug.Log("SDR: Bandwidth10M");
                        mBandwidth20M.isOn = false;
                        mBandwidth10M.isOn = true;
                        mIsBandwidth20M = false;
                    }
                }
            }, true);
            // UpdateUI needs both the selection mode and dual-band support to be cached. Calling
            // it from both listeners means the panel redraws once the second of the two values
            // arrives.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJISDRLinkIsDualFreqSupported, this, result => {
                if (result.Succeeded)
                {
                    UpdateUI();
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJISDRLinkChannelSelectionMode, this, result => {
                if (result.Succeeded)
                {
                    UpdateUI();
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint, this, result => {
                if (result.Succeeded)
                {
                    UpdateSlider(result, true);
                }
            }, true);
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.DJISDRLinkSNR, this, result => {
                if (result.Succeeded)
                {
                    // The cast with as yields null if the value has another type, and .value would
                    // then throw inside the callback.
                    Debug.Log("SDR: SNR Updates " + (result.Value as DJISDRSNRParamValue).value.Count);
                }
            }, true);

            StartCoroutine(UpdateConfigs());
        }

        /// <summary>
        /// The loop never ends by itself. Unity stops it along with the component, so the refresh
        /// is requested once a second for the whole life of the view.
        /// </summary>
        IEnumerator UpdateConfigs()
        {
            while (true)
            {
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.DJISDRLinkUpdateConfigs, null);
                Debug.Log("SDR: UpdateConfigs");
                yield return new WaitForSeconds(1f);
            }   
        }
        
        /// <summary>
        /// Returns early until both cached values succeed. In Auto mode the band toggles show the
        /// current state but are disabled, the bandwidth toggles are hidden and the slider is
        /// locked. In Manual mode the 5.8 GHz toggle appears only when dual-band is supported, the
        /// dual toggle is hidden, and the slider is refreshed from the cached frequency point.
        /// </summary>
        private void UpdateUI()
        {
            BRIRERELResult result = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkChannelSelectionMode);
            if (!result.Succeeded)
            {
                return;
            }
            BRIRERELResult result2 = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkIsDualFreqSupported);
            if (!result2.Succeeded)
            {
                return;
            }
            // mSelMode must be set before the UpdateSlider call in the Manual branch, because
            // UpdateSlider checks it to decide whether to sync the band toggles.
            mSelMode = (DJISDRChannelSelectionMode)result.Value.IntValue;
            if (mSelMode == DJISDRChannelSelectionMode.Auto)
            {
                mAutoToggle.isOn = true;
                mManualToggle.isOn = false;
                Debug.Log("SDR: SelectionModeAuto");

                if (result2.Value.BoolValue)
                {
                    mFreq2_4Toggle.gameObject.SetActive(false);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(true);

                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = true;
                }
                else
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(false);

                    mFreq2_4Toggle.isOn = true;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = false;
                }
                mFreq2_4Toggle.enabled = false;
                mFreq5_8Toggle.enabled = false;
                mFreqDualToggle.enabled = false;

                mBandwidth20M.gameObject.SetActive(false);
                mBandwidth10M.gameObject.SetActive(false);

                mSlider.enabled = false;
            }
            else
            {
                mAutoToggle.isOn = false;
                mManualToggle.isOn = true;
                Debug.Log("SDR: SelectionModeManual");

                if (result2.Value.BoolValue)
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(true);
                    mFreqDualToggle.gameObject.SetActive(false);
                }
                else
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(false);
                }
                
                mBandwidth20M.gameObject.SetActive(true);
                mBandwidth10M.gameObject.SetActive(true);

                mFreq2_4Toggle.enabled = true;
                mFreq5_8Toggle.enabled = true;
                mFreqDualToggle.enabled = true;

                mSlider.enabled = true;

                BRIRERELResult result3 = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint);
                if (result3.Succeeded)
                {
                    UpdateSlider(result3, true);
                }
            }
        }

        /// <summary>
        /// Turns a channel number into MHz, moves the slider and writes the label. Example: channel
        /// 1042 gives 2400.5 + 41 = 2441.5 MHz, which is slider value (2441.5 - 2410.5) / 62 = 0.5
        /// at 2.4 GHz and 20 MHz.
        /// </summary>
        private void UpdateSlider(BRIRERELResult result, bool isUpdateFreqBand = false)
        {
            int channel = result.Value.IntValue;
            // Band toggles follow the channel only when the caller asks and the cached mode's
            // integer value is 0. mIsFreq2_4G is updated here before the conversion below uses it.
            if (isUpdateFreqBand && (int)mSelMode == 0)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(channel);
                if (freqBand == DJISDRFreqBand.Freq_2_4_G)
                {
                    mFreq2_4Toggle.isOn = true;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = false;

                    mIsFreq2_4G = true;

                    Debug.Log("SDR: 2.4G");
                }
                else if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = true;
                    mFreqDualToggle.isOn = false;

                    mIsFreq2_4G = false;

                    Debug.Log("SDR: 5.8G");
                }
                else
                {
                    // Channels outside every known range return Freq_Unknown, and those land here
                    // as well, selecting the dual toggle.
                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = true;

                    mIsFreq2_4G = false;

                    Debug.Log("SDR: Dual");
                }
            }

            float freqPoint = ChannelToFreqPoint(channel);
            mSlider.value = FreqPointToSliderValue(freqPoint);
            mFreqPointText.text = freqPoint.ToString("F1") + " MHz";
        }

        /// <summary>
        /// Sends Manual when the toggle is on and Auto when it is off. The panel itself is redrawn
        /// later by the selection-mode listener, not here.
        /// </summary>
        public void OnSelectionModeChanged(bool isOn)
        {
            DJISDRChannelSelectionMode mode = DJISDRChannelSelectionMode.Auto;
            if (isOn)
            {
                mode = DJISDRChannelSelectionMode.Manual;
            }
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.DJISDRLinkChannelSelectionMode, (int)mode, obj => {
            });
        }

        /// <summary>
        /// Runs on every toggle change, whether isOn is true or false. The band flag is set first
        /// so the conversions use the 2.4 GHz span. A current point in this band is kept; otherwise
        /// the slider is moved to the bottom of the span.
        /// </summary>
        public void OnFreqBand2_4Changed(bool isOn)
        {
            mIsFreq2_4G = true;
            BRIRERELResult result = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint);
            if (result.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(result.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_2_4_G)
                {
                    UpdateSlider(result);
                }
                else
                {
                    ResetSliderValue();
                }
            }
            else
            {
                ResetSliderValue();
            }
        }

        /// <summary>
        /// Works the same way for 5.8 GHz: it keeps the current point only when its channel maps to
        /// the 5.8 GHz band value and otherwise resets the slider.
        /// </summary>
        public void OnFreqBand5_8Changed(bool isOn)
        {
            mIsFreq2_4G = false;
            BRIRERELResult result = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint);
            if (result.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(result.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    UpdateSlider(result);
                }
                else
                {
                    ResetSliderValue();
                }
            }
            else
            {
                ResetSliderValue();
            }
        }

        /// <summary>
        /// Uses the 5.8 GHz span and keeps the current point only when its channel maps to the 5.8
        /// GHz band value.
        /// </summary>
        public void OnFreqBandDualChanged(bool isOn)
        {
            mIsFreq2_4G = false;
            BRIRERELResult result = BRIRERELCommandController.Instance().GetAvailableValueForKey(BRIRERELKeys.DJISDRLinkCurrentFreqPoint);
            if (result.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(result.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    UpdateSlider(result);
                }
                else
                {
                    ResetSliderValue();
                }
            }
            else
            {
                ResetSliderValue();
            }
        }

        private void ResetSliderValue()
        {
            // Assigning the value the slider already has raises no change event. When the slider
            // is already at 0, the handler is called directly so the label and pending channel
            // still reset.
            if(mSlider.value != 0)
            {
                mSlider.value = 0;
            }
            else
            {
                OnFreqPointChanged(0);
            }
        }

        /// <summary>
        /// Takes a slider value in the 0..1 range and writes the label and pending channel. Nothing
        /// is sent to the device until the nested handler sees the pointer released.
        /// </summary>
        public void OnFreqPointChanged(float value)
        {
            float freqPoint = SliderValueToFreqPoint(value);
            mFreqPointText.text = freqPoint.ToString("F1") + " MHz";

            int freqChannel = FreqPointToFreqChannel(freqPoint);
            mSliderEventHandler.FreqChannel = freqChannel;
        }

        /// <summary>
        /// Each branch maps 0..1 onto a span with whole-MHz steps; adding 0.5 and casting to int
        /// rounds to the nearest step for non-negative input. Example at 2.4 GHz and 20 MHz: 0.5
        /// gives 62 * 0.5 + 0.5 = 31.5, which casts to 31, so 2441.5 MHz. The spans are 62, 72, 104
        /// and 114 MHz.
        /// </summary>
        public float SliderValueToFreqPoint(float value)
        {
            if (mIsFreq2_4G)
            {
                if (mIsBandwidth20M)
                {
                    return 2410.5f + (int)((83-21)*value + 0.5f);
                }
                else
                {
                    return 2405.5f + (int)((88-16)*value + 0.5f);
                }
            }
            else
            {
                if (mIsBandwidth20M)
                {
                    return 5735.5f + (int)((104)*value + 0.5f);
                }
                else
                {
                    return 5730.5f + (int)((114)*value + 0.5f);
                }
            }
        }

        /// <summary>
        /// Inverse of SliderValueToFreqPoint. It uses the same base and span for each flag pair, so
        /// a point reached through the slider maps back to the same slider value.
        /// </summary>
        public float FreqPointToSliderValue(float freqPoint)
        {
            if (mIsFreq2_4G)
            {
                if (mIsBandwidth20M)
                {
                    return (freqPoint - 2410.5f) / 62.0f;
                }
                else
                {
                    return (freqPoint - 2405.5f) / 72.0f;
                }
            }
            else
            {
                if (mIsBandwidth20M)
                {
                    return (freqPoint-5735.5f) / 104.0f;
                }
                else
                {
                    return (freqPoint-5730.5f) / 114.0f;
                }
            }
        }

        /// <summary>
        /// Frequencies end in .5, so each subtraction gives a whole number and the cast loses
        /// nothing. Example: 5780.5 MHz falls to the last branch, giving 5780.5 - 5470.5 + 2284 =
        /// 2594. Any value outside the first two ranges takes the last formula.
        /// </summary>
        public int FreqPointToFreqChannel(float value)
        {
            int channel = 0; 
            if (value >= 2400.5f && value <=2599.5f)
            {
                channel = (int)(value - 2400.5f + 1001);
            }
            else if(value >= 5150.5f && value <= 5349.5f)
            {
                channel = (int)(value - 5150.5f + 2084);
            }
            else
            {
                channel = (int)(value - 5470.5f + 2284);
            }
            return channel;
        }

        /// <summary>
        /// Inverse of FreqPointToFreqChannel over three channel ranges: 901..1200 from base 2400.5
        /// at channel 1001, 2084..2283 from 5150.5, and 2284..2663 from 5470.5. Any other channel
        /// gives 0.0. Example: 2594 gives 5470.5 + 310 = 5780.5.
        /// </summary>
        private float ChannelToFreqPoint(int ch)
        {
            if (ch >= 901 && ch <= 1200)
            {
                return 2400.5f + (ch - 1001);
            }
            if (ch >= 2084 && ch <= 2283)
            {
                return 5150.5f + (ch - 2084);
            }
            if (ch >= 2284 && ch <= 2663)
            {
                return 5470.5f + (ch - 2284);
            }
            return 0.0f;
        }

        /// <summary>
        /// Uses the same ranges as ChannelToFreqPoint. Both upper ranges count as the 5.8 GHz band.
        /// </summary>
        private DJISDRFreqBand GetFreqBandFromFreqChannel(int freqChannel)
        {
            if (freqChannel >= 901 && freqChannel <= 1200)
            {
                return DJISDRFreqBand.Freq_2_4_G;
            }
            if (freqChannel >= 2084 && freqChannel <= 2283)
            {
                return DJISDRFreqBand.Freq_5_8_G;
            }
            if (freqChannel >= 2284 && freqChannel <= 2663)
            {
                return DJISDRFreqBand.Freq_5_8_G;
            }
            return DJISDRFreqBand.Freq_Unknown;
        }

        /// <summary>
        /// A checked toggle sends 20 MHz and an unchecked one sends 10 MHz. The flag used by the
        /// conversions changes only when the bandwidth listener reports the new device value.
        /// </summary>
        public void OnBandwidthChanged(bool isOn)
        {
            DJISDRBandwidth bandWidth = DJISDRBandwidth.Bandwidth20M;
            if (!isOn)
            {
                bandWidth = DJISDRBandwidth.Bandwidth10M;
            }
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.DJISDRLinkBandwidth, (int)bandWidth, obj => {
            });
        }

        public void OnCountryCodeButtonClikced()
        {
            string country = mCountryInput.text;
            // An empty entry sends nothing. Otherwise the code is sent as typed, and isSupport5G
            // is always set to true.
            if (string.IsNullOrEmpty(country))
            {
                return;
            }

            BRIRERELCountryCodeParamValue value = new BRIRERELCountryCodeParamValue();
            value.countryCode = country;
            value.isSupport5G = true;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELAirLinkCountryCode, value, obj =>
            {
            });
        }
    }
}
