using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// A GameObject of its own that runs coroutines for code that is not a MonoBehaviour.
    /// </summary>
    public class CoroutineTool : MonoBehaviour
    {
        public static CoroutineTool CreateCoroutineTool(string name)
        {
            GameObject obj = new GameObject(name);
            DontDestroyOnLoad(obj);
            return obj.AddComponent<CoroutineTool>();
        }

        public static void DeleteCoroutineTool(CoroutineTool tool)
        {
            if (tool == null)
            {
                return;
            }
            tool.StopAllCoroutines();
            Destroy(tool.gameObject);
        }
    }
}
