using ValnoRex;
using UnityEngine;

namespace BRIREREL
{
/// <summary>
/// Left empty; it is created with new in BRIRERELControllerManager, not added as a component.
/// </summary>
public class BRIRERELDspReceiveController:MonoBehaviour
{
}

}
