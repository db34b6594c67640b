/*
 * Lets a ContentSizeFitter set the height once, then locks it. OnEnable turns the fitter on for
 * vertical preferred size and records the size. The first height change LateUpdate sees disables
 * the fitter and restores the recorded width.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class KeepWidgetResize : MonoBehaviour {
	float height;
	float width;
	ContentSizeFitter contentSizeFitter;
	RectTransform tableRect;
	LayoutElement layoutElement;

	void OnEnable()
	{
		tableRect = GetComponent<RectTransform>();
		contentSizeFitter = GetComponent<ContentSizeFitter>();
		contentSizeFitter.enabled = true;
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;	
		
		height = tableRect.sizeDelta.y; 
		width = tableRect.sizeDelta.x;
	}
	
	void LateUpdate()
	{
		if (tableRect.sizeDelta.y != height)
		{
			height = tableRect.sizeDelta.y;
			// The fitter stays off until the next OnEnable turns it back on.
			contentSizeFitter.enabled = false;
			tableRect.sizeDelta = new Vector2(width , height);
		}
	
	}
}
