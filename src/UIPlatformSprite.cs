/*
 * Checks that all four platform sprites are assigned and then puts the Windows sprite on the
 * required Image.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIPlatformSprite : MonoBehaviour
{
	public Sprite iOS_Sprite;

	public Sprite Android_Sprite;

	public Sprite Windows_Sprite;

	public Sprite Mac_Sprite;

	private void Awake()
	{
		// If any one of the four is missing, an error is logged and the Image keeps the sprite it
		// already had.
		if (iOS_Sprite == null || Android_Sprite == null || Windows_Sprite == null || Mac_Sprite == null)
		{
			Debug.LogError("UIPlatformSprite---->any sprite can not be null");
		}
		else
		{
			base.transform.GetComponent<Image>().sprite = Windows_Sprite;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
