/*
 * HTTP error kinds, with None 0 as default, and a UDP receive callback.
 */
namespace ValnoRex {
    public enum BRIRERELHttpError
    {
        None,
        NetworkError,
        HttpError,
        ServerError,
        RequestCanceled,
        Unknown
    }

    public delegate void DJIUDPServerRecvHandler(int error, byte[] message);
}
