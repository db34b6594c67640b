/*
 * Bridges a WebSocket server on port 8181 to the real robot controller. The static constructor
 * builds the server and a thread to run it, and registers two handlers; Start launches that
 * thread. When a client connects, the controller is switched to tank underpan mode under SDK
 * control and the client is sent its UID. Each text message of four numbers is parsed into the
 * stick fields, answered with the current gimbal angles and forwarded to SendPose.
 */
using System;
using System.Threading;
using WebSocketServer;

public static class WSController
{
	private static WSServer server;
	private static Thread srvThread;
	private const string MSGPATH = "messages.txt";

    public static float lv;
    public static float lh;
    public static float rv;
    public static float rh;
    public static DateTime lastMessageTime;

    public static float pitch;
    public static float yaw;
    public static float yawOpposite;

	static WSController()
	{
		server = new WSServer(8181);
		srvThread = new Thread(() =>
        {
            server.Start();
		});
        lastMessageTime = DateTime.Now;
        server.OnAvailableToTransmit += new WSServer.WSAvailableToTransmitEventHandler(server_OnAvailableToTransmit);
        server.OnMessageReceived += new WSServer.WSMsgReceivedEventHandler(server_OnMessageReceived);
    }
	
	public static void Start()
	{
        // A thread can be started only once, so the IsAlive check stops a repeated call from
        // starting the running server thread again.
        if (!srvThread.IsAlive)
        {
            srvThread.Start();
        }
	}
    static void server_OnAvailableToTransmit(object sender, WSClientConnectedEventArgs e)
    {
        Base.CONTROL.RealController.Instance.SendUnderpanMode(UnderpanMode.UnderpanModeTank);
        Base.CONTROL.RealController.Instance.SendUnderpanControlMode(ControlMode.SDK, null);
		server.Send("UID:" + e.UID.ToString(), e.UID);
    }
    static void server_OnMessageReceived(object sender, WSMsgReceivedEventArgs e)
    {
        // Exactly four space-separated tokens are required. "0.5 0 0" has three, and "0.5  0 0 0"
        // with a doubled space splits into five, so both are dropped without a reply.
        var vals = e.Msg.Split(' ');
        if (vals.Length != 4)
        {
            return;
        }
        // A token that fails to parse jumps to the catch. For "0.5 x 0 0", lv is already 0.5 when
        // "x" throws, while the lastMessageTime update, the reply and SendPose are all skipped.
        try
        {
            // The page writes a point as the decimal separator, whatever the machine's locale.
            lv = float.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture);
            lh = float.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture);
            rv = float.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture);
            rh = float.Parse(vals[3], System.Globalization.CultureInfo.InvariantCulture);
            lastMessageTime = DateTime.Now;
            server.Send(pitch.ToString() + " " + yaw.ToString() + " " + yawOpposite.ToString() + "\n", e.UID);
            
            Base.CONTROL.RealController.Instance.SendPose(lv, lh, rv, rh, true, true);
        }
        catch
        {
            return;
        }
        
    }
    public static void Broadcast(String msg)
    {
        server.Broadcast(msg);
    }
}
