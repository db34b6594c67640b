/*
 * Shows a status message on the attached Text with a typewriter effect. ShowInfo picks a color
 * from words in the message and starts a coroutine. The coroutine waits the given delay, then
 * reveals the message a few characters at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;

namespace Module.Setting.View
{
	public class DeviceStateInfo : MonoBehaviour
	{
		[SerializeField]private string mInfo;
		[SerializeField]private Color mColor1;
		[SerializeField]private Color mColor2;
		[SerializeField]private Color mColor3;

		private Text mText;
		private Text text
		{
			get
			{
				if(mText == null)
				{
					mText = GetComponent<Text>();
				}
				return mText;
			}
		}
		
        void Awake()
        {
            text.text = "";
        }
		
		public void ShowInfo(string str,float clock = 0)
		{
			mInfo = str;
            // Warning is checked first, so a message containing both words gets mColor2.
            if (str.Contains("Warning"))
            {
                text.color = mColor2;
            }
            else if (str.Contains("Error"))
            {
                text.color = mColor3;
            }
            else
            {
                text.color = mColor1;
            }
			if(gameObject.activeSelf)
			{
				StartCoroutine(Checklist(clock));
			}
		}

		private IEnumerator Checklist(float clock)
		{
			while(clock > 0)
			{
				clock -= Time.deltaTime;
				yield return new WaitForSeconds(0.1f);
			}
			
			int count = 0;
			float temp = 0;
			while(text.text != mInfo)
			{
				yield return new WaitForSeconds(0.025f);
				// Each pass adds the last frame's time times 70. At 60 fps that is about 1.17, so
				// roughly one more character per pass, capped at the message length.
				temp = temp + Time.deltaTime * 70;
				count = Mathf.Min(mInfo.Length, (int)temp);
				text.text = mInfo.Substring(0, count);
			}
		}
	}

}
