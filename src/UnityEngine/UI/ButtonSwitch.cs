/*
 * An on/off switch that slides the SelectImage child between two x positions. A click flips
 * m_IsOn, animates the slide and raises onToggle. The isOn setter does the same even when the
 * value is unchanged. SetIsOnImmediately moves the image with no animation and no event, and Start
 * uses it for the serialized value. Both placements come from one formula on the switch's width
 * and pivot.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/ButtonSwitch", 30)]
    public class ButtonSwitch : Selectable, IPointerClickHandler
    {
        [SerializeField]
        private bool m_IsOn = false;
        [SerializeField]
        private RectTransform SelectImage;

        #region 事件

        [SerializeField]
        private Toggle.ToggleEvent ToggleEvent;
        #endregion

        #region 属性
        public bool isOn
        {
            get { return m_IsOn; }

            set
            {
                m_IsOn = value;
                this.onToggle.Invoke(m_IsOn);
                PlayEffect(m_IsOn);
            }
        }

        public void SetIsOnImmediately(bool isOn)
        {
            m_IsOn = isOn;
            RectTransform rect = GetComponent<RectTransform>();
            // offsetMax.x minus offsetMin.x equals sizeDelta.x, so this is a quarter of it. With
            // 100 and pivot 0.5, halfWidth is 25: on gives 25 - 50 = -25 and off gives 75 - 50 =
            // 25. With pivot 0, on is 25 and off is 75.
            var halfWidth = ((rect.offsetMax.x - rect.offsetMin.x) / 2) / 2;
            Vector3 lp = SelectImage.transform.localPosition;
            if (m_IsOn)
                SelectImage.transform.localPosition = new Vector3(halfWidth - halfWidth * rect.pivot.x * 4, lp.y, lp.z);
            else
                SelectImage.transform.localPosition = new Vector3(halfWidth * 3 - halfWidth * rect.pivot.x * 4, lp.y, lp.z);
        }

        public Toggle.ToggleEvent onToggle
        {
            get { return ToggleEvent; }
            set { ToggleEvent = value; }
        }

        #endregion
        protected override void Start()
        {
            SetIsOnImmediately(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData pointerEventData)
        {
            if (!IsInteractable())
                return;
            m_IsOn = !m_IsOn;
            PlayEffect(m_IsOn);
            this.onToggle.Invoke(m_IsOn);
        }

        public virtual void Rebuild(CanvasUpdate executing)
        {
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            this.onToggle.Invoke(m_IsOn);
        }

        private void PlayEffect(bool value)
        {
            RectTransform rect = GetComponent<RectTransform>();
            var halfWidth = ((rect.offsetMax.x - rect.offsetMin.x) / 2) / 2;
            // The direction comes from m_IsOn, not from the argument. Each tween first jumps to
            // the opposite position and then slides there over 0.1 seconds.
            if (m_IsOn)
            {
                SelectImage.DOLocalMoveX(halfWidth - halfWidth * rect.pivot.x * 4, 0.1f).ChangeStartValue(halfWidth * 3 - halfWidth * rect.pivot.x * 4);
            }
            else
            {
                SelectImage.DOLocalMoveX(halfWidth * 3 - halfWidth * rect.pivot.x * 4, 0.1f).ChangeStartValue(halfWidth - halfWidth * rect.pivot.x * 4);
            }
        }
    }
}
