/*
 * Holds a pool name and a pooled flag on a GameObject, allowing at most one per object and hiding
 * it from the Add Component menu.
 */
using UnityEngine;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class PoolObject : MonoBehaviour
{
	public string poolName;

	public bool isPooled;
}
