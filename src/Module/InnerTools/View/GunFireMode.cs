using UnityEngine;
using UnityEngine.UI;
using BRIREREL;

namespace Module.InnerTools.View
{
    /// <summary>
    /// single is 0 here, while BRIRERELWaterGunFireMode.Single is 1. A direct cast between them is
    /// off by one.
    /// </summary>
    enum GunFireMode
    {
        single = 0x00,
        many,
        continuous
    }
}
