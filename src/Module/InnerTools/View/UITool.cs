using UnityEngine;

namespace Module.InnerTools.View
{
    /// <summary>
    /// One page of the engineering tools; its name is the page's menu entry.
    /// </summary>
    public class UITool : MonoBehaviour
    {
        public virtual string GetName()
        {
            return name;
        }
    }
}
