/*
 * Listens for UDP datagrams on one port and forwards each to MessageHandler on Unity's main
 * thread. Start binds a broadcast-enabled socket on every local address and begins an asynchronous
 * receive. AsyncRecvCallback copies each datagram, posts it through
 * BRIRERELThreading.DispatchOnMainThread with code 0, and rearms the receive. Failures post Error
 * (255) with a null message. SendDataTo sends through the same socket, and Stop closes it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;


namespace ValnoRex
{

    public class DJIUDPServer
    {
        /// <summary>
        /// Carries the owning server and the 256-byte buffer through each BeginReceiveFrom, so the
        /// static callback can reach instance state.
        /// </summary>
        internal class BRIRERELStateObject
        {
            public DJIUDPServer Server;
            public byte[] RecvBuffer = new byte[ServerRecvBufferSize];

            public BRIRERELStateObject(DJIUDPServer server)
            {
                Server = server;
            }
        }

        public static int Error
        {
            get { return 255; }
        }

        const int ServerRecvBufferSize = 256;
        private Socket m_ServerSocket;

        private readonly int m_ServerPort;

        public DJIUDPServerRecvHandler MessageHandler;

        public DJIUDPServer(int port)
        {
            m_ServerPort = port;
        }

        public bool Start()
        {
            WSController.Start();
            
            try
            {
                // When a socket already exists nothing new is set up, yet Start still returns
                // true.
                if ( m_ServerSocket == null )
                {
                    m_ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    IPEndPoint ep = new IPEndPoint(IPAddress.Any, m_ServerPort);
                    m_ServerSocket.Bind(ep);
                    m_ServerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast,1);
                    m_ServerSocket.EnableBroadcast = true;
                    m_ServerSocket.ReceiveBufferSize = ServerRecvBufferSize;

                    AsyncCallback callback = new AsyncCallback(AsyncRecvCallback);
                    BRIRERELStateObject state = new BRIRERELStateObject(this);
                    EndPoint endp = new IPEndPoint(IPAddress.Any, m_ServerPort);
                    m_ServerSocket.BeginReceiveFrom(state.RecvBuffer, 0, ServerRecvBufferSize, SocketFlags.None, ref endp, callback, state);
                }
                Debug.Log("[RDK] Conn: UDP Started");
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("[RDK] Conn: UDP Start With Exception: " + e);
                m_ServerSocket = null;
                // MessageHandler learns of the failure through DispatchOnMainThread; when Start
                // runs on the main thread, the handler runs before Start returns false.
                OnRecvUDPMessage(Error, null);
                return false;
            }
        }

        public void Stop()
        {
            try
            {
                if (m_ServerSocket != null)
                {
                    // The field is cleared before Close, so a pending AsyncRecvCallback finds null
                    // and returns without rearming.
                    Socket socket = m_ServerSocket;
                    m_ServerSocket = null;
                    socket.Close();
                    Debug.Log("[RDK] Conn: UDP Stopped...");
                }
            }
            catch (Exception e)
            {
                Debug.Log("[RDK] Conn: UDP Stop With Exception: " + e);
            }
        }

        public bool SendDataTo(string targetIp, int port, byte[] buffer)
        {
            if( buffer == null || buffer.Length == 0 )
                return false;
            
            try
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(targetIp), port);
                // Before Start the socket is null, so this throws into the catch and returns
                // false; a partial send also returns false.
                var result = m_ServerSocket.SendTo(buffer, ep);
                if (result == buffer.Length)
                {
                   return  true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.Log("[RDK] Conn: UDP Send Error: " + e +" IP:"+targetIp);
                return false;
            }
        }
        
        private void OnRecvUDPMessage(int errorcode, byte[] message)
        {
            BRIRERELThreading.DispatchOnMainThread(() =>
            {
                if (MessageHandler != null)
                {
                    MessageHandler(errorcode, message);
                }
            });
        }

        private static void AsyncRecvCallback(IAsyncResult ar)
        {
            if (ar == null)
                return;
            BRIRERELStateObject state = (BRIRERELStateObject)ar.AsyncState;
            DJIUDPServer server = state.Server;

            try
            {
                Socket socket = server.m_ServerSocket;
                if (socket == null)
                    return;

                IPEndPoint ep = new IPEndPoint(IPAddress.Any, server.m_ServerPort);
                EndPoint endp = ep;
                int recvLen = socket.EndReceiveFrom(ar, ref endp);
                // A zero-length datagram is not forwarded, but the receive is still rearmed.
                if (recvLen > 0)
                {
                    byte[] recvData = new byte[recvLen];
                    // Copied out because the state's buffer is reused by the next receive.
                    Array.Copy(state.RecvBuffer, recvData, recvLen);
                    server.OnRecvUDPMessage(0, recvData);
                }
                AsyncCallback callback = new AsyncCallback(AsyncRecvCallback);
                socket.BeginReceiveFrom(state.RecvBuffer, 0, ServerRecvBufferSize, SocketFlags.None, ref endp, callback, state);
            }
            catch (Exception e)
            {
                // After an exception the receive is not rearmed, and Start does nothing while the
                // socket field is set, so Stop and then Start are needed to listen again.
                Debug.Log("[RDK] Conn: UDP AsyncRecvCallback Exception: " + e);
                server.OnRecvUDPMessage(Error, null);
            }
        }

    }
}
