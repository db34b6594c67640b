/*
 * Sets a dropdown item's label to a highlight colour when its Toggle is on and to white when it is
 * off. Awake applies the initial state, and OnValueChange handles later changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDropdownItemLabel : MonoBehaviour {

	public Text mLabel;

	public void Awake()
	{
		Toggle t = transform.GetComponent<Toggle> ();

		if (t != null) {
			if (t.isOn) {
				mLabel.color = new Color (0x2f/255f, 0xd3/255f, 0xeb/255f);
			} else {
				mLabel.color = new Color (1, 1, 1);
			}

		}

	}

	public void OnValueChange(bool value)
	{
		if (value)
		{
			mLabel.color = new Color(0x2f / 255f, 0xd3 / 255f, 0xeb / 255f);
		}
		else
		{
			mLabel.color = new Color(1, 1, 1);
		}
	}
}
