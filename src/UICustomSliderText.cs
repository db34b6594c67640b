using UnityEngine;
using UnityEngine.UI;


public class UICustomSliderText : MonoBehaviour
{
    [SerializeField]
    private NumType type;
    [SerializeField]
    private UICustomSlider mSlider;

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
                // F2 gives 0.5 as "0.50". P1 multiplies by 100, so 0.5 is shown as "50.0 %".
                Value = value.ToString("F2");
                break;
            case NumType.INT:
                // INT uses plain ToString with no rounding, so a fractional value shows its
                // decimals.
                Value = value.ToString();
                break;
            case NumType.PERCENT:
                Value = value.ToString("P1");
                break;
        }
    }

    void Start()
    {
        if (mSlider  != null)
        {
            // The listener is added once and never removed. The immediate ShowNum call fills the
            // label before any change.
            mSlider.onValueChanged.AddListener(delegate (float value)
            {
                ShowNum(value);
            });
            ShowNum(mSlider.value);
        }
    }

}
