// Stand-in for the Unity engine's event system: UIBehaviour, EventSystem, input modules, event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of every UI component. The life-cycle methods are protected virtual, as in Unity, so
    /// the engine's reflection finds them and subclasses can override them.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }

    /// <summary>Keeps the selected object; `current` is the last enabled event system.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem sCurrent;
        private GameObject mSelected;
        private bool mSelecting;

        /// <summary>
        /// Unity keeps a list of enabled event systems and current is the first of them; here one
        /// field holds only the last system set by Awake, OnEnable or this setter, and the setter
        /// takes any value, even a disabled system.
        /// </summary>
        public static EventSystem current
        {
            get { return sCurrent != null ? sCurrent : null; }
            set { sCurrent = value; }
        }

        public GameObject firstSelectedGameObject;

        public GameObject currentSelectedGameObject
        {
            get { return mSelected; }
        }

        public bool alreadySelecting
        {
            get { return mSelecting; }
        }

        /// <summary>
        /// Unity registers a system as current only when it is enabled; here Awake also sets it, so
        /// a system that starts disabled still becomes current.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            sCurrent = this;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            sCurrent = this;
        }

        /// <summary>
        /// Unity removes the system from its list so another enabled one becomes current; here
        /// current turns null even if another event system is still enabled.
        /// </summary>
        protected override void OnDisable()
        {
            if (sCurrent == this)
            {
                sCurrent = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // Unity logs an error when a selection is requested while another is in progress; here
            // the nested call just returns.
            if (mSelecting || selected == mSelected)
            {
                return;
            }
            mSelecting = true;
            ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.deselectHandler);
            mSelected = selected;
            ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.selectHandler);
            mSelecting = false;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    /// <summary>Placeholder: pointer input reaches the UI through EngineConsole's `click`.</summary>
    public class StandaloneInputModule : BaseInputModule
    {
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used
        {
            get { return m_Used; }
        }

        public virtual void Reset()
        {
            m_Used = false;
        }

        public virtual void Use()
        {
            m_Used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem mEventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            mEventSystem = eventSystem;
        }

        public BaseInputModule currentInputModule
        {
            get { return mEventSystem != null ? mEventSystem.GetComponent<BaseInputModule>() : null; }
        }

        public GameObject selectedObject
        {
            get { return mEventSystem != null ? mEventSystem.currentSelectedGameObject : null; }
            set
            {
                if (mEventSystem != null)
                {
                    mEventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            button = InputButton.Left;
        }

        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick;
        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public Vector2 scrollDelta;
        public float clickTime;
        public int clickCount;
        public bool useDragThreshold = true;
        public bool dragging;
        public InputButton button;

        public bool IsPointerMoving()
        {
            return delta.x != 0f || delta.y != 0f;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
