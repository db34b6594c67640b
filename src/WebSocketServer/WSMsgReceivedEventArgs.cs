/*
 * Carries a received text message and its sender's UID; WSController splits Msg and replies to
 * UID.
 */
namespace WebSocketServer
{
    public class WSMsgReceivedEventArgs
    {
        public string Msg { get; private set; }
        public int UID { get; private set; }
        public WSMsgReceivedEventArgs(string msg,int uid)
        {
            this.UID = uid;
            this.Msg = msg;
        }
    }
}
