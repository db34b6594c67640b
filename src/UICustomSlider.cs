using UnityEngine.UI;

/// <summary>
/// A settings slider whose value is also set from the robot's answers: SetValue moves it without
/// calling the handlers that send the value back to the robot.
/// </summary>
public class UICustomSlider : Slider
{
    public void SetValue(float value)
    {
        SetValueWithoutNotify(value);
    }
}
