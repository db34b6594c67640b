/*
 * Abstract MonoBehaviour base for UI views, with an empty OnGUI.
 */
using UnityEngine;

namespace UI
{
    public abstract class UIView : MonoBehaviour
    {

        void OnGUI()
        {
        }
    }
}
