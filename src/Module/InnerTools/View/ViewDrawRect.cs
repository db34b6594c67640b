/*
 * Shows one debug rectangle whose normalized center, size and color arrive through the vision
 * debug listener. The callback only stores values in public fields, and Update applies them to the
 * Rect child every frame, scaled by the current screen size.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;

namespace Module.InnerTools.View
{
    public class ViewDrawRect : U3DSingleton<ViewDrawRect>
    {
        public enum DrawType
        {
            Rect = 0,
            Circle = 1
        }

        /// <summary>
        /// On a 1920×1080 screen the default position maps to (960, -540) and the default size to
        /// 96×54 pixels.
        /// </summary>
        public Vector2 mPos = Vector2.one * 0.5f;
        public Vector2 mSize = Vector2.one * 0.05f;
        public Color mColor = Color.red;
        private RectTransform mRect;
        private Image mImage;

        private void Awake()
        {
            // Bound in Awake so that Update and the listener registered in Start both find the
            // child.
            mRect = transform.Find("Rect").GetComponent<RectTransform>();
            mImage = mRect.GetComponent<Image>();
        }

        private void Start()
        {
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionDebugRect, this, (result) =>
             {
                 if (result.Succeeded)
                 {
                     BRIRERELVisionDebugRectParamValue value = result.Value as BRIRERELVisionDebugRectParamValue;
                     mPos.x = value.X;
                     mPos.y = value.Y;
                     mSize.x = value.Width;
                     mSize.y = value.Height;
                     mColor.r = value.R;
                     mColor.g = value.G;
                     mColor.b = value.B;
                     mColor.a = value.A;
                     Debug.Log("Center : (" + value.X + "," + value.Y + ")" + "\tRect : (" + value.Width + "," + value.Height + ")");
                 }
             }, true);
        }

        private void OnDestroy()
        {
            BRIRERELCommandController.Instance().StopListening(this);
        }

        private void Update()
        {
            // Normalized values become pixels, and y is negated because anchored y grows upward.
            // For example, mPos (0.25, 0.5) on 1920×1080 gives (480, -540).
            mRect.anchoredPosition = new Vector2(mPos.x * Screen.width, -mPos.y * Screen.height);
            mRect.sizeDelta = new Vector2(mSize.x * Screen.width, mSize.y * Screen.height);
            mImage.color = mColor;
        }
    }
}
