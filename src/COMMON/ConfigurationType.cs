/*
 * Numbers the three play configurations from 1, so zero names none.
 */
using UnityEngine;

using Base.TOOL;

namespace COMMON
{
    public enum ConfigurationType
    {
        SinglePlayer = 1,
        MultiPlayer = 2,
        LAB = 3
    }
}
