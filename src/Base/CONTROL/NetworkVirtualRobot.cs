using System.Runtime.InteropServices;
using UnityEngine.Networking;

namespace Base.CONTROL
{
    /// <summary>
    /// The virtual robot of a networked battle: its player id and team count are synchronised to
    /// every client (NetworkmID / NetworkmTeamNum are the SyncVar setters, as UNet's weaver writes
    /// them).
    /// </summary>
    public class NetworkVirtualRobot : NetworkBehaviour
    {
        [SyncVar]
        protected int mID;

        [SyncVar]
        protected int mTeamNum;

        public int NetworkmID
        {
            get { return mID; }
            [param: In]
            set { SetSyncVar(value, ref mID, 1u); }
        }

        public int NetworkmTeamNum
        {
            get { return mTeamNum; }
            [param: In]
            set { SetSyncVar(value, ref mTeamNum, 2u); }
        }
    }
}
