/*
 * Pressing Space sends a fixed test host string as a room-info update event.
 */
using UnityEngine;

using COMMON;
using Module.Battle;

public class DiscoverTest : MonoBehaviour
{
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Space)) {
			string host = "1.1.1.1@@@IAMTEST@@@";
			EventMachine.SendEvent (BattleEventID.EventID_UpdateRoomInfo, host);
		}
	}
}
