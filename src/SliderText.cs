/*
 * Shows a Slider's value on the Text of this object, formatted by the serialized NumType. Start
 * subscribes ShowNum to the slider's change event and shows the current value at once. The Text is
 * looked up on the first write.
 */
using UnityEngine;
using UnityEngine.UI;


public class SliderText : MonoBehaviour
{
    [SerializeField]
    private NumType type;
    [SerializeField]
    private Slider mSlider;

    private string mValue;
    private Text mText;

    private string Value
    {
        set
        {
            mValue = value;
            if (mText == null)
                mText = GetComponent<Text>();
            mText.text = mValue;
        }
        get { return mValue; }
    }

    public void ShowNum(float value)
    {
        switch (type)
        {
            case NumType.FLOAT:
                // For example, 0.5 becomes "0.50".
                Value = value.ToString("F2");
                break;
            case NumType.INT:
                // This uses the default format, so a fractional value such as 3.5 still shows as
                // "3.5".
                Value = value.ToString();
                break;
            case NumType.PERCENT:
                // Multiplies by 100 with one decimal, so 0.256 shows as 25.6 followed by the
                // current culture's percent sign.
                Value = value.ToString("P1");
                break;
        }
    }

    void Start()
    {
        // With no slider assigned, nothing is shown until ShowNum is called directly.
        if (mSlider  != null)
        {
            mSlider.onValueChanged.AddListener(delegate (float value)
            {
                ShowNum(value);
            });
            ShowNum(mSlider.value);
        }
    }

}
