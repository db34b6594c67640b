// Stand-in for the Unity engine's UI layout: ScrollRect, layout groups and elements, ContentSizeFitter, LayoutRebuilder (values kept; fitting follows a Text's estimated size).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public float scrollSensitivity
        {
            get { return m_ScrollSensitivity; }
            set { m_ScrollSensitivity = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>0..1 on each axis (y = 1 is the top); onValueChanged fires when it changes.</summary>
        public Vector2 normalizedPosition
        {
            // Unity computes this from where the content sits in the viewport and moves the
            // content when it is set, whereas this stub stores the value and fires onValueChanged
            // inside the setter.
            get { return m_NormalizedPosition; }
            set
            {
                var clamped = new Vector2(Math.Clamp(value.x, 0f, 1f), Math.Clamp(value.y, 0f, 1f));
                if (clamped.x == m_NormalizedPosition.x && clamped.y == m_NormalizedPosition.y)
                {
                    return;
                }
                m_NormalizedPosition = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        /// <summary>
        /// This is empty because the stub keeps no scroll velocity, whereas Unity sets the velocity
        /// to zero here.
        /// </summary>
        public void StopMovement()
        {
        }
    }

    public class LayoutElement : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    /// <summary>
    /// With PreferredSize, sets the rect's size on that axis to the preferred size of a Text on
    /// the same object (the only layout source estimated here); otherwise leaves the size alone.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }

        public FitMode verticalFit
        {
            get { return m_VerticalFit; }
            set { m_VerticalFit = value; }
        }

        public virtual void SetLayoutHorizontal()
        {
            Text text = OwnText();
            if (m_HorizontalFit == FitMode.PreferredSize && text != null)
            {
                var rect = (RectTransform)transform;
                rect.sizeDelta = new Vector2(text.preferredWidth, rect.sizeDelta.y);
            }
        }

        public virtual void SetLayoutVertical()
        {
            Text text = OwnText();
            if (m_VerticalFit == FitMode.PreferredSize && text != null)
            {
                var rect = (RectTransform)transform;
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, text.preferredHeight);
            }
        }

        private Text OwnText()
        {
            Text[] texts = GetComponents<Text>();
            return texts.Length > 0 ? texts[0] : null;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Runs the enabled ContentSizeFitters in the rect's subtree, children first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                ForceRebuildLayoutImmediate(layoutRoot.GetChild(i) as RectTransform);
            }
            foreach (ContentSizeFitter fitter in layoutRoot.GetComponents<ContentSizeFitter>())
            {
                if (fitter.isActiveAndEnabled)
                {
                    fitter.SetLayoutHorizontal();
                    fitter.SetLayoutVertical();
                }
            }
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            // Rebuilds at once, whereas Unity only queues the rect for the next layout pass.
            ForceRebuildLayoutImmediate(rect);
        }
    }
}
