/*
 * MonoBehaviour that defines Unity's OnPreRender callback, which Unity calls on scripts attached
 * to a camera.
 */
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELCamera : MonoBehaviour
    {
        void OnPreRender()
        {
        }
    }
}
