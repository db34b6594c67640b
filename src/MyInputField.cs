/*
 * Exposes InputField's protected UpdateLabel so other code can refresh the displayed label on
 * demand.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyInputField : InputField
{
	public void UpdateInputLabel()
	{
		this.UpdateLabel();
	}
}
