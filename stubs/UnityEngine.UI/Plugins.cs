// Stand-in for UI plug-ins the app names: UI Extensions' UILineRenderer, LoopScrollRect (makes its cells), RockVR's VideoCaptureCtrl, Firebase Crashlytics (values kept, nothing drawn or sent).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                if (m_points == value)
                {
                    return;
                }
                m_points = value;
                SetAllDirty();
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll list that recycles its cells; here it keeps the count and the first shown cell, and a
    /// refill makes totalCount cells under content from the cell prefab named by prefabName (kept for
    /// later refills, the ones over the count inactive), sending each its index (ScrollCellIndex).
    /// </summary>
    public class LoopScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public int totalCount;
        public RectTransform content;
        public string prefabName;

        private readonly List<GameObject> mCells = new List<GameObject>();

        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;

        protected int itemTypeStart;

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public void RefillCells(int offset = 0)
        {
            itemTypeStart = totalCount > 0 ? Math.Clamp(offset, 0, totalCount - 1) : 0;
            for (int i = 0; !string.IsNullOrEmpty(prefabName) && i < Math.Max(totalCount, mCells.Count); i++)
            {
                if (i == mCells.Count)
                {
                    mCells.Add(Instantiate(Resources.Load<GameObject>(prefabName), content, false));
                }
                mCells[i].SetActive(i < totalCount);
                if (i < totalCount)
                {
                    mCells[i].SendToBehaviours("ScrollCellIndex", i);
                }
            }
        }

        /// <summary>(sic) the plug-in's own spelling.</summary>
        public void SrollToCell(int index, float speed)
        {
            if (totalCount >= 0 && (index < 0 || index >= totalCount))
            {
                return;
            }
            itemTypeStart = index;
        }
    }
}

namespace RockVR.Video
{
    public class VideoCaptureCtrl : UnityEngine.MonoBehaviour
    {
    }
}

namespace Firebase.Crashlytics
{
    /// <summary>Crash reporting is not available here: every call is a no-op.</summary>
    public static class Crashlytics
    {
        public static void Log(string message)
        {
        }

        public static void LogException(Exception exception)
        {
        }

        public static void SetCustomKey(string key, string value)
        {
        }

        public static void SetUserId(string identifier)
        {
        }
    }
}
