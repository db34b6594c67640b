// Stand-in for the Unity engine's UI: Graphic, Image, RawImage, Text, masks, canvas helpers and the vertex helper (nothing is drawn; values are kept).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unity's UIVertex also carries tangent, uv2 and uv3, while this stub has only position,
    /// normal, color, uv0 and uv1.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero,
            uv1 = Vector2.zero
        };
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    /// <summary>
    /// Base of what the UI draws. Keeps color and material; "dirty" calls only run the registered
    /// callbacks (Unity runs the vertices callback at once when vertices are marked dirty).
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private UnityAction mOnDirtyVertsCallback;
        private UnityAction mOnDirtyLayoutCallback;
        private UnityAction mOnDirtyMaterialCallback;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color.Equals(value))
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            // Returns null until a material is set, whereas Unity's getter falls back to the
            // graphic's default material.
            get { return m_Material; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>
        /// This runs the callback even on an inactive graphic, as do the vertices and material
        /// calls below, whereas Unity's dirty calls return at once when the graphic is not active.
        /// </summary>
        public virtual void SetLayoutDirty()
        {
            mOnDirtyLayoutCallback?.Invoke();
        }

        public virtual void SetVerticesDirty()
        {
            mOnDirtyVertsCallback?.Invoke();
        }

        public virtual void SetMaterialDirty()
        {
            mOnDirtyMaterialCallback?.Invoke();
        }

        public void RegisterDirtyLayoutCallback(UnityAction action)
        {
            mOnDirtyLayoutCallback += action;
        }

        public void UnregisterDirtyLayoutCallback(UnityAction action)
        {
            mOnDirtyLayoutCallback -= action;
        }

        public void RegisterDirtyVerticesCallback(UnityAction action)
        {
            mOnDirtyVertsCallback += action;
        }

        public void UnregisterDirtyVerticesCallback(UnityAction action)
        {
            mOnDirtyVertsCallback -= action;
        }

        public void RegisterDirtyMaterialCallback(UnityAction action)
        {
            mOnDirtyMaterialCallback += action;
        }

        public void UnregisterDirtyMaterialCallback(UnityAction action)
        {
            mOnDirtyMaterialCallback -= action;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                {
                    return;
                }
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        /// <summary>No-op: sizes come from sprites, which are blank here.</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                {
                    return;
                }
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            // Fires the vertices callback on every set, even when the rect is unchanged, whereas
            // Unity returns early when the value is the same.
            set { m_UVRect = value; SetVerticesDirty(); }
        }
    }

    /// <summary>
    /// Keeps its text. Preferred sizes are estimates: half the font size per Latin character,
    /// the full size per wide (CJK) character, 1.2 times the font size per line, long lines
    /// wrapped at the rect's width when it has one.
    /// </summary>
    public class Text : MaskableGraphic
    {
        private const float LineHeightFactor = 1.2f;

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text))
                    {
                        return;
                    }
                    m_Text = string.Empty;
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public Font font
        {
            get
            {
                // A placeholder's text stands for a prefab's, which has a font: it gets a blank one.
                if (m_Font == null && gameObject != null && gameObject.mPlaceholder)
                {
                    m_Font = new Font();
                }
                return m_Font;
            }
            set
            {
                if (m_Font == value)
                {
                    return;
                }
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                {
                    return;
                }
                m_FontSize = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set
            {
                if (m_FontStyle == value)
                {
                    return;
                }
                m_FontStyle = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set
            {
                if (m_Alignment == value)
                {
                    return;
                }
                m_Alignment = value;
                SetVerticesDirty();
            }
        }

        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in Lines())
                {
                    widest = Math.Max(widest, LineWidth(line));
                }
                return widest;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                float wrapWidth = rectTransform.rect.width;
                int count = 0;
                foreach (string line in Lines())
                {
                    float width = LineWidth(line);
                    // Unity measures with the font's glyphs, and this stub uses the estimate
                    // instead. With fontSize 14, "Hello" is 5 × 7 = 35 wide, so in a 20-wide rect
                    // it counts as ceil(35 / 20) = 2 lines, and that one line gives a height of 2
                    // × 14 × 1.2 = 33.6. A rect width of 0 or less turns wrapping off.
                    count += wrapWidth > 0f && width > wrapWidth ? (int)Math.Ceiling(width / wrapWidth) : 1;
                }
                return count * m_FontSize * LineHeightFactor;
            }
        }

        private string[] Lines()
        {
            return string.IsNullOrEmpty(m_Text) ? new string[0] : m_Text.Replace("\r\n", "\n").Split('\n');
        }

        private float LineWidth(string line)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += c < 0x1100 ? m_FontSize * 0.5f : m_FontSize;
            }
            return width;
        }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic
        {
            get { return m_ShowMaskGraphic; }
            set { m_ShowMaskGraphic = value; }
        }
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }

    /// <summary>Holds a mesh as a vertex list plus triangle indices.</summary>
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> mVerts = new List<UIVertex>();
        private readonly List<int> mIndices = new List<int>();

        public int currentVertCount
        {
            get { return mVerts.Count; }
        }

        public int currentIndexCount
        {
            get { return mIndices.Count; }
        }

        public void Clear()
        {
            mVerts.Clear();
            mIndices.Clear();
        }

        public void AddVert(UIVertex v)
        {
            mVerts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            mIndices.Add(idx0);
            mIndices.Add(idx1);
            mIndices.Add(idx2);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null)
            {
                return;
            }
            int start = mVerts.Count;
            for (int i = 0; i < verts.Count; i++)
            {
                mVerts.Add(verts[i]);
                mIndices.Add(start + i);
            }
        }

        /// <summary>Fills the list with one vertex per triangle corner.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null)
            {
                return;
            }
            stream.Clear();
            foreach (int index in mIndices)
            {
                stream.Add(mVerts[index]);
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }

    /// <summary>
    /// Unlike Unity's BaseMeshEffect, enabling or disabling this component does not mark the
    /// graphic's vertices dirty.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        private Graphic mGraphic;

        protected Graphic graphic
        {
            get
            {
                if (mGraphic == null)
                {
                    mGraphic = GetComponent<Graphic>();
                }
                return mGraphic;
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
