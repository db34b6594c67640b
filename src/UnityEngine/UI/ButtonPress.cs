/*
 * A button with separate press, long-press, release and click events. Pressing fires OnPress and
 * starts a 0.5-second countdown in mPressTime; Update counts it down, fires OnLongPress once when
 * it reaches zero, then parks the value at -1. Release fires OnUp and cancels the countdown, so a
 * release within half a second never reaches the long press. Disabling and destroying also fire
 * OnUp, so listeners can receive it without a press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/ButtonPress", 30)]
    public class ButtonPress : Selectable, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {

        // Event delegates triggered on click.
        [SerializeField]
        private ButtonPressedEvent OnPress;

        [SerializeField]
        private ButtonLongPressedEvent OnLongPress;

        [SerializeField]
        private ButtonUpEvent OnUp;

        [SerializeField]
        private Button.ButtonClickedEvent OnClick;

        [System.Serializable]
        public class ButtonPressedEvent : UnityEvent { }

        [System.Serializable]
        public class ButtonLongPressedEvent : UnityEvent { }

        [System.Serializable]
        public class ButtonUpEvent : UnityEvent { }

        /// <summary>
        /// -1 means no countdown is running, and Update checks for that exact value.
        /// </summary>
        private float mPressTime = -1.0F;


        public ButtonPressedEvent onPress
        {
            get { return OnPress; }
            set { OnPress = value; }
        }

        public ButtonLongPressedEvent onLongPress
        {
            get { return OnLongPress; }
            set { OnLongPress = value; }
        }

        public ButtonUpEvent onUp
        {
            get { return OnUp; }
            set { OnUp = value; }
        }


        public Button.ButtonClickedEvent onClick
        {
            get { return OnClick; }
            set { OnClick = value; }
        }


        public virtual void OnPointerDown(PointerEventData pointerEventData)
        {
            OnPress.Invoke();
            // At 60 frames per second this is about 30 frames before OnLongPress.
            mPressTime = 0.5F;
        }

        public virtual void OnPointerUp(PointerEventData pointerEventData)
        {
            OnUp.Invoke();
            mPressTime = -1.0F;
        }

        public virtual void OnPointerClick(PointerEventData pointerEventData)
        {
            OnClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {

        }

        private void Press()
        {

        }

        protected override void OnDisable()
        {
            OnUp.Invoke();

            mPressTime = -1.0F;

            base.OnDisable();
        }

        private void OnDestroy()
        {
            // Destroying an active component runs OnDisable and then OnDestroy, so in that case
            // OnUp fires twice.
            OnUp.Invoke();

            mPressTime = -1.0F;
        }

        private void Update()
        {
            if (mPressTime == -1.0F) return;

            if (mPressTime > 0)
            {
                mPressTime -= Time.deltaTime;
                return;
            }

            OnLongPress.Invoke();

            mPressTime = -1.0F;


        }
    }

}
