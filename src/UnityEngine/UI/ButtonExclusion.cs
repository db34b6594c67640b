/*
 * Lets buttons under one ButtonGroup block each other. Each press raises the group's PressNum,
 * each release lowers it, and a click fires onClick only when the count is zero and the group is
 * not locked. A lone tap still clicks, since release lowers the count before the click arrives.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ButtonExclusion : Button, IPointerDownHandler
    {

        [HideInInspector]
        private ButtonGroup group;

        private bool mIsTouch = false;
        private void Start()
        {
            for (Transform current = transform; current != null && group == null; current = current.parent)
            {
                group = current.parent.GetComponent<ButtonGroup>();
            }
        }


        protected override void OnDisable()
        {
            // Gives back this button's count if it is disabled mid-press; otherwise the group
            // would stay above zero and block every click.
            if (mIsTouch)
            {
                mIsTouch = false;
                group.PressNum--;
            }
            base.OnDisable();
        }
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (group.PressNum == 0 && group.IsLock == false)
            {
                onClick.Invoke();
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            mIsTouch = true;
            group.PressNum += 1;
        }


        public override void OnPointerUp(PointerEventData eventData)
        {
            mIsTouch = false;
            group.PressNum -= 1;
        }


    }
}
