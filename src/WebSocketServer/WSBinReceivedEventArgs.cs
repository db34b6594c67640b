/*
 * Carries a received binary payload and its sender's UID, both set once in the constructor.
 */
namespace WebSocketServer
{
    public class WSBinReceivedEventArgs
    {
        public byte[] Data { get; private set; }
        public int UID { get; private set; }
        public WSBinReceivedEventArgs(byte[] data, int uid)
        {
            this.UID = uid;
            this.Data = data;
        }
    }
}
