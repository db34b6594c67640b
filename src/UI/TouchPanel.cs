/*
 * Forwards each pointer press on this element to the OnTouch event, with the press position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UI
{
    public class TouchPanel : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private TouchEvent OnTouch;

        public virtual void OnPointerDown(PointerEventData pointerEventData)
        {
            OnTouch.Invoke(pointerEventData.pressPosition);
        }

        /// <summary>
        /// A concrete serializable subclass, so the Vector2 event can be set in the Inspector.
        /// </summary>
        [System.Serializable]
        public class TouchEvent : UnityEvent<Vector2>
        {
            
        }
    }
}
