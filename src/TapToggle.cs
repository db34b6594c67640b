/*
 * Turns a group of Toggles into one selected index. OnTapChange, wired to the toggles, raises
 * onValueChanged with the index of the first toggle that is on, but only when that index differs
 * from the stored one. SetType selects an index in code without triggering any toggle listeners.
 */
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using UnityEngine.UI;

public class TapToggle : MonoBehaviour
{
	#region Member
	/// <summary>
	/// −1 means nothing is selected yet, so the first selection always raises the event.
	/// </summary>
	private int mType = -1;
	public List<Toggle> mToggleList;

	[SerializeField] private ValueChangedEvent m_onValueChanged;
	public ValueChangedEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }

	[System.Serializable]
	public class ValueChangedEvent: UnityEngine.Events.UnityEvent<int>
	{
	}
	#endregion

	#region OnTapChange
	public  void OnTapChange(bool isOn)
	{
		if (isOn && mToggleList != null)
		{
			for (int i = 0; i < mToggleList.Count; i++)
			{
				// The toggle being turned off also calls this with isOn false, which is ignored.
				// Only the toggle turned on is processed.
				if (mToggleList [i].isOn)
				{
					// Re-selecting the current index, for example tapping toggle 2 while mType is
					// 2, raises nothing.
					if (mType == i)
					{
						break;
					}
					mType = i;
					if (m_onValueChanged != null)
						m_onValueChanged.Invoke(mType);
					break;
				}
			}
		}
	}
	#endregion

	#region SetType
	public void SetType(int type)
	{
		if (mToggleList != null)
		{
			for (int i = 0; i < mToggleList.Count; i++)
			{
				var events = mToggleList [i].onValueChanged;
				// The toggle's listeners are swapped for an empty event while isOn changes, then
				// restored. As a result, neither OnTapChange nor onValueChanged fires, and the
				// stored index is set directly.
				mToggleList [i].onValueChanged = new Toggle.ToggleEvent (); 
				if (i == type)
				{
					mType = type;
					mToggleList [i].isOn = true; 
				}
				else
				{
					mToggleList [i].isOn = false; 
				}
				mToggleList [i].onValueChanged = events;
			}
		}
	}
	#endregion
}
