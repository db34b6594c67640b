/*
 * A press-and-hold button. Pressing fires OnPress at once and swaps the Image sprite to mDown;
 * Update then waits mDeltaTime seconds and fires OnPress again on every frame until release. The
 * pointer handlers and Update share mIsPress and mPressTime. Releasing or disabling clears
 * mIsPress, and releasing also restores mUp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/ButtonLongPress", 30)]
    public class ButtonDeltaPress : Selectable, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {

        // Event delegates triggered on press.
        [SerializeField]
        private ButtonPress.ButtonPressedEvent OnPress;

        [System.Serializable]
        public class ButtonPressedEvent : UnityEvent { }


        public Sprite mUp = null;
        public Sprite mDown = null;
        /// <summary>
        /// Seconds of hold before repeating starts. With 1.0, the event fires on press and then,
        /// about one second later, once per frame.
        /// </summary>
        public float mDeltaTime = 1.0f;

        /// <summary>
        /// Remaining delay. It is reset only on press, so once it drops to zero or below it stays
        /// there and Update fires every frame.
        /// </summary>
        private float mPressTime = -1.0f;
        private bool mIsPress = false;

        public ButtonPress.ButtonPressedEvent onPress
        {
            get { return OnPress; }
            set { OnPress = value; }
        }


        public virtual void OnPointerDown(PointerEventData pointerEventData)
        {
            mIsPress = true;
            mPressTime = mDeltaTime;
            OnPress.Invoke();

            Image image = transform.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = mDown;
            }
        }

        public virtual void OnPointerUp(PointerEventData pointerEventData)
        {
            mIsPress = false;

            Image image = transform.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = mUp;
            }
        }

        public virtual void OnPointerClick(PointerEventData pointerEventData)
        {

        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stops the per-frame repeat when the object is disabled while held, so the repeat
            // ends even without a release.
            mIsPress = false;
        }

        private void Update()
        {
            if (mIsPress == false) return;

            if (mPressTime > 0)
            {
                mPressTime -= Time.deltaTime;
                return;
            }

            OnPress.Invoke();
        }
    }

}
