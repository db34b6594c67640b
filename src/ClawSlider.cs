/*
 * Draws a vertical slider's fill outward from the middle toward the handle, and snaps the value
 * back to 0 when a drag or press ends. The Slider is taken from the same object in Awake, and
 * Update reads the handle anchor each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ClawSlider : MonoBehaviour,IEndDragHandler,IPointerUpHandler
{
	[SerializeField] private RectTransform m_FillRect;
	[SerializeField] private RectTransform m_HandlRect;
	private Slider m_Slider;

	private void Awake()
	{
		m_Slider = GetComponent<Slider>();
	}

	private void Update()
	{
		if (m_FillRect == null || m_HandlRect == null || m_Slider == null)
			return;
		// With the handle above centre, the fill spans centre to handle; otherwise it spans handle
		// to centre. For example, handle anchor 0.8 gives a fill of 0.5–0.8, and 0.2 gives
		// 0.2–0.5.
		if (m_HandlRect.anchorMax.y > 0.5f)
		{
			m_FillRect.anchorMax = new Vector2 (m_FillRect.anchorMax.x, m_HandlRect.anchorMax.y);
			m_FillRect.anchorMin = new Vector2 (m_FillRect.anchorMin.x, 0.5f);
		}
		else
		{
			m_FillRect.anchorMax = new Vector2 (m_FillRect.anchorMax.x, 0.5f);
			m_FillRect.anchorMin = new Vector2 (m_FillRect.anchorMin.x, m_HandlRect.anchorMax.y);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		m_Slider.value = 0f;

	}

	public void OnPointerUp(PointerEventData eventData)
	{
		m_Slider.value = 0f;
	}
}
