/*
 * Opens the ViewInnerTools prefab under the UI root after four clicks inside a 200 by 200 pixel
 * area starting at the bottom centre of the screen, all within one second of the first click.
 */
using UnityEngine;
using System;
using System.Collections;

namespace COMMON
{
    public class InnerLinistener : MonoBehaviour
    {
        void Start()
        {
            // Input.mousePosition is measured from the bottom-left corner, so the area reaches 200
            // pixels right of the horizontal centre and 200 pixels up.
            mTouchRect = new Rect(new Vector2(Screen.width * 0.5f, 0), new Vector2(200, 200));
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (mTouchRect.Contains(Input.mousePosition))
                {
                    ++mTouchCount;
                    if (mTouchCount == 1)
                    {
                        // The first click starts a one-second window. CountDown resets the count
                        // when the window ends, whether or not the tools were opened.
                        StartCoroutine(CountDown());
                    }
                    if (mTouchCount == 4)
                    {
                        mTouchCount = 0;
                        Instantiate(Resources.Load<GameObject>("ViewInnerTools"), UI.UIViewRoot.Instance.transform);
                    }
                }
            }
        }

        IEnumerator CountDown()
        {
            yield return new WaitForSeconds(1);
            mTouchCount = 0;
        }

        private Rect mTouchRect;
        private int mTouchCount;
    }

}
