/*
 * Its Start and Update hooks are empty, so it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using LOGIC;

public class SystemChallenger : MonoBehaviour
{
	void Start ()
	{
	}
		
	void Update ()
	{
	}	
}
