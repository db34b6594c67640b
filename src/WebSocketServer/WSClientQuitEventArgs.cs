/*
 * Carries a departing client's UID and a numeric code, both fixed at construction.
 */
namespace WebSocketServer
{
    public class WSClientQuitEventArgs
    {
        public int UID { get; private set; }
        public int Code { get; private set; }
        public WSClientQuitEventArgs(int uid,int code)
        {
            this.UID = uid;
            this.Code = code;
        }
    }
}
