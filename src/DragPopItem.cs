/*
 * Passes each UI drag event to the OnDragAction callback, if one is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPopItem : MonoBehaviour, IDragHandler
{
    public Action<PointerEventData> OnDragAction;

	public void OnDrag(PointerEventData eventData)
	{
        OnDragAction?.Invoke(eventData);
    }
}
