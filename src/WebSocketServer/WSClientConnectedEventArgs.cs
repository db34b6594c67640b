/*
 * Carries a client's UID; WSController reads it to address its reply to that client.
 */
namespace WebSocketServer
{
    public class WSClientConnectedEventArgs
    {
        public int UID { get; private set; }
        public WSClientConnectedEventArgs(int uid)
        {
            this.UID = uid;
        }
    }
}
