/*
 * Opens the serialized Path with Application.OpenURL when a pointer is pressed on this object's UI
 * element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextURL : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
	[SerializeField]
	private string Path;

	public virtual void OnPointerDown(PointerEventData pointerEventData)
	{
		UnityEngine.Application.OpenURL(this.Path); 
	}
}
