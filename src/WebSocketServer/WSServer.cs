/*
 * Accepts TCP clients and upgrades each one to WebSocket. It then reads frames on that client's
 * thread: it answers pings and close frames itself and reassembles fragmented text into one
 * message. Clients that pass the handshake are kept by UID in mClients, which Send and Broadcast
 * read from any thread. Every outgoing frame goes through WriteFrame, which locks the stream so
 * concurrent writers don't interleave bytes. When a client's loop ends, its entry is removed and
 * its socket is closed. All events fire on client threads, not on the thread that called Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace WebSocketServer
{
    /// <summary>
    /// A small WebSocket server (RFC 6455, text frames): Start listens on the port on this machine
    /// and serves each client on its own thread. Each client gets a UID; OnAvailableToTransmit is
    /// raised once its handshake is done and OnMessageReceived for each text message it sends.
    /// </summary>
    public class WSServer
    {
        /// <summary>
        /// Handlers run on the client's own background thread, so code that must run on Unity's
        /// main thread has to be passed there by the handler.
        /// </summary>
        public delegate void WSAvailableToTransmitEventHandler(object sender, WSClientConnectedEventArgs e);
        public delegate void WSMsgReceivedEventHandler(object sender, WSMsgReceivedEventArgs e);

        public event WSAvailableToTransmitEventHandler OnAvailableToTransmit;
        public event WSMsgReceivedEventHandler OnMessageReceived;

        /// <summary>
        /// RFC 6455 appends this fixed GUID to the client's Sec-WebSocket-Key before hashing it
        /// into Sec-WebSocket-Accept.
        /// </summary>
        private const string kAcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        /// <summary>
        /// These are RFC 6455 opcodes; binary frames (0x2) have no constant here, and Serve drops
        /// them.
        /// </summary>
        private const byte kOpContinuation = 0x0;
        private const byte kOpText = 0x1;
        private const byte kOpClose = 0x8;
        private const byte kOpPing = 0x9;
        private const byte kOpPong = 0xA;

        private readonly int mPort;
        /// <summary>
        /// Holds only clients that passed the handshake. Serve threads and Send/Broadcast callers
        /// run concurrently, so every access locks on the dictionary.
        /// </summary>
        private readonly Dictionary<int, NetworkStream> mClients = new Dictionary<int, NetworkStream>();
        /// <summary>
        /// Interlocked.Increment makes the first client's UID 1; a failed handshake still uses up a
        /// number.
        /// </summary>
        private int mNextUID = 0;

        public WSServer(int port)
        {
            mPort = port;
        }

        /// <summary>
        /// Listens and accepts clients until the process ends; it does not return (while the port is
        /// taken it tries again each second). The thread that runs it does not keep the process alive.
        /// </summary>
        public void Start()
        {
            Thread.CurrentThread.IsBackground = true;
            // Bound to the loopback address, so only processes on this machine can connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, mPort);
            // Only the first failed attempt is logged; the retries every second stay silent.
            bool warned = false;
            while (true)
            {
                try
                {
                    listener.Start();
                    break;
                }
                catch (SocketException e)
                {
                    if (!warned)
                    {
                        UnityEngine.Debug.LogWarning("WSServer: cannot listen on port " + mPort + ", trying again: " + e.Message);
                        warned = true;
                    }
                    Thread.Sleep(1000);
                }
            }
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                // One thread per client; each is a background thread, so nothing joins or tracks
                // it after it starts.
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// An unknown or already removed UID is ignored. The write runs outside the dictionary
        /// lock, so a slow client doesn't block other threads from registering or removing clients.
        /// </summary>
        public void Send(string msg, int uid)
        {
            NetworkStream stream;
            lock (mClients)
            {
                if (!mClients.TryGetValue(uid, out stream))
                {
                    return;
                }
            }
            WriteFrame(stream, kOpText, Encoding.UTF8.GetBytes(msg));
        }

        public void Broadcast(string msg)
        {
            List<NetworkStream> streams;
            lock (mClients)
            {
                // The snapshot lets the writes run without holding the lock. A client that
                // disconnects in between just gets a failed write, which WriteFrame swallows.
                streams = new List<NetworkStream>(mClients.Values);
            }
            byte[] data = Encoding.UTF8.GetBytes(msg);
            foreach (NetworkStream stream in streams)
            {
                WriteFrame(stream, kOpText, data);
            }
        }

        private void Serve(TcpClient client)
        {
            int uid = Interlocked.Increment(ref mNextUID);
            NetworkStream stream = client.GetStream();
            try
            {
                if (!Handshake(stream))
                {
                    return;
                }
                lock (mClients)
                {
                    mClients[uid] = stream;
                }
                // Raised only after the stream is registered, so a handler can Send to this UID at
                // once.
                if (OnAvailableToTransmit != null)
                {
                    Raise(() => OnAvailableToTransmit(this, new WSClientConnectedEventArgs(uid)));
                }

                // Collects the frames of one message until a frame arrives with Fin set.
                List<WSPacket> fragments = new List<WSPacket>();
                while (true)
                {
                    WSPacket packet = ReadPacket(stream);
                    // A null packet (stream ended, or a length too large) is treated like a Close
                    // frame: both get an empty Close frame back and end the loop.
                    if (packet == null || packet.Opcode == kOpClose)
                    {
                        WriteFrame(stream, kOpClose, new byte[0]);
                        break;
                    }
                    if (packet.Opcode == kOpPing)
                    {
                        // RFC 6455 requires the Pong to carry the Ping's payload unchanged.
                        WriteFrame(stream, kOpPong, packet.Data);
                        continue;
                    }
                    // Binary, Pong and unknown opcodes are skipped without affecting the pending
                    // fragments.
                    if (packet.Opcode != kOpText && packet.Opcode != kOpContinuation)
                    {
                        continue;
                    }
                    fragments.Add(packet);
                    WSDataReceivedEventArgs data = new WSDataReceivedEventArgs(fragments, packet.Fin);
                    if (!data.SinglePacket)
                    {
                        continue;
                    }
                    MemoryStream message = new MemoryStream();
                    foreach (WSPacket fragment in data.PacketFragments)
                    {
                        message.Write(fragment.Data, 0, fragment.Data.Length);
                    }
                    fragments = new List<WSPacket>();
                    // The first fragment's opcode decides the message type. For example, a text
                    // frame "Hel" with Fin clear followed by a continuation frame "lo" with Fin
                    // set raises "Hello". If the collected frames start with a continuation frame,
                    // they are discarded without an event.
                    if (data.PacketFragments[0].Opcode == kOpText && OnMessageReceived != null)
                    {
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        Raise(() => OnMessageReceived(this, new WSMsgReceivedEventArgs(text, uid)));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // Runs on every exit, including a failed handshake, where Remove finds nothing.
                // The two catches above treat a dropped connection as a normal end.
                lock (mClients)
                {
                    mClients.Remove(uid);
                }
                client.Close();
            }
        }

        /// <summary>A handler's error is logged; it does not end the client's connection.</summary>
        private static void Raise(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("WSServer: handler error: " + e);
            }
        }

        private static bool Handshake(NetworkStream stream)
        {
            StringBuilder request = new StringBuilder();
            // The request is read one byte at a time so that no frame bytes after the blank line
            // are consumed. Each byte becomes one char, and the request is capped at about 8 KB.
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0 || request.Length > 8192)
                {
                    return false;
                }
                request.Append((char)b);
            }
            string key = null;
            foreach (string line in request.ToString().Split("\r\n"))
            {
                int colon = line.IndexOf(':');
                // Header names are matched case-insensitively; if the key appears twice, the last
                // one wins.
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase))
                {
                    key = line.Substring(colon + 1).Trim();
                }
            }
            if (key == null)
            {
                // A request without a key gets a 400 response, and Serve then closes the
                // connection.
                byte[] refusal = Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\n\r\n");
                stream.Write(refusal, 0, refusal.Length);
                return false;
            }
            string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + kAcceptGuid)));
            byte[] response = Encoding.ASCII.GetBytes(
                "HTTP/1.1 101 Switching Protocols\r\n" +
                "Upgrade: websocket\r\n" +
                "Connection: Upgrade\r\n" +
                "Sec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(response, 0, response.Length);
            return true;
        }

        /// <summary>One frame from the client (unmasked into Data), or null when the stream ended.</summary>
        private static WSPacket ReadPacket(NetworkStream stream)
        {
            byte[] head = ReadExactly(stream, 2);
            if (head == null)
            {
                return null;
            }
            WSPacket packet = new WSPacket();
            packet.Fin = (head[0] & 0x80) != 0;
            packet.Rsv1 = (head[0] & 0x40) != 0;
            packet.Rsv2 = (head[0] & 0x20) != 0;
            packet.Rsv3 = (head[0] & 0x10) != 0;
            packet.Opcode = (byte)(head[0] & 0x0F);
            packet.MaskFlag = (head[1] & 0x80) != 0;
            // The 7-bit length is the payload size itself, unless it is 126 (a 16-bit size
            // follows) or 127 (a 64-bit size follows).
            packet.Length = (ulong)(head[1] & 0x7F);
            packet.HeadersLength = 2;
            if (packet.Length == 126 || packet.Length == 127)
            {
                int size = packet.Length == 126 ? 2 : 8;
                byte[] extended = ReadExactly(stream, size);
                if (extended == null)
                {
                    return null;
                }
                packet.Length = 0;
                foreach (byte b in extended)
                {
                    // The extended length is read big-endian. For example, the bytes 0x01 0x2C
                    // give (1 << 8) | 44 = 300.
                    packet.Length = (packet.Length << 8) | b;
                }
                packet.HeadersLength += size;
            }
            if (packet.MaskFlag)
            {
                packet.Mask = ReadExactly(stream, 4);
                if (packet.Mask == null)
                {
                    return null;
                }
                packet.HeadersLength += 4;
            }
            // A length above int.MaxValue can't be buffered, so the method returns null and the
            // connection is closed.
            if (packet.Length > int.MaxValue)
            {
                return null;
            }
            packet.Data = ReadExactly(stream, (int)packet.Length);
            if (packet.Data == null)
            {
                return null;
            }
            if (packet.MaskFlag)
            {
                for (int i = 0; i < packet.Data.Length; i++)
                {
                    // Client frames are masked: each payload byte is XORed with mask byte i % 4,
                    // so byte 5 uses Mask[1].
                    packet.Data[i] ^= packet.Mask[i % 4];
                }
            }
            return packet;
        }

        /// <summary>
        /// A loop is needed because Read may return fewer bytes than asked for; 0 means the peer
        /// closed the connection, and the method then returns null.
        /// </summary>
        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private static void WriteFrame(NetworkStream stream, byte opcode, byte[] data)
        {
            MemoryStream frame = new MemoryStream();
            // Fin is always set, so every message goes out as a single unfragmented frame; for
            // text, the first byte is 0x81.
            frame.WriteByte((byte)(0x80 | opcode));
            // Server frames are never masked, as RFC 6455 requires. For example, a 300-byte
            // payload gets the length bytes 126, 0x01, 0x2C.
            if (data.Length < 126)
            {
                frame.WriteByte((byte)data.Length);
            }
            else if (data.Length <= ushort.MaxValue)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(data.Length >> 8));
                frame.WriteByte((byte)data.Length);
            }
            else
            {
                frame.WriteByte(127);
                for (int shift = 56; shift >= 0; shift -= 8)
                {
                    frame.WriteByte((byte)((long)data.Length >> shift));
                }
            }
            frame.Write(data, 0, data.Length);
            byte[] bytes = frame.ToArray();
            try
            {
                // Locking the stream keeps Send, Broadcast and the serving thread's Pong/Close
                // frames from interleaving their bytes.
                lock (stream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
