/*
 * Broadcasts a password to a UDP multicast group by encoding it in datagram lengths, not payload.
 * StartBoardcast joins the group and starts SendRunloop on a coroutine host. SendRunloop turns the
 * message into a list of sizes once, then sends one datagram per size every 25 ms. This continues
 * until StopBoardcast stops the coroutine, deletes the host and leaves the group. Running reports
 * whether a send loop exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;



namespace BRIREREL
{
    public class BRIRERELMulticastServer
    {
        private enum BRIRERELSendMessageType
        {
            SSID = 0x01,
            Password = 0x02,
            MultiCastIP = 0x04,
            LocalIP = 0x08,
        }
        const string MULTICAST_IP_ADDR = "224.2.2.2";
        const int REMOTE_PORT = 20607;
        const int LOCAL_PORT = 30607;
        const int ENCODE_START_OFFSET = 20;//根据协议

        Coroutine mSendCoroutine;
        string mPsk;//广播设置的WIFI密码
        readonly UdpClient mUdpClient;
        readonly IPEndPoint mMultiCastEndPoint;
        Base.TOOL.CoroutineTool mCoroutineTool;

        public bool Running
        {
            get { return mSendCoroutine != null; }
        }

        /// <summary>
        /// The local port is bound here at construction, so a second instance created while the
        /// port is held fails in the UdpClient constructor.
        /// </summary>
        public BRIRERELMulticastServer()
        {
            mUdpClient = new UdpClient(LOCAL_PORT);
            mMultiCastEndPoint = new IPEndPoint(IPAddress.Parse(MULTICAST_IP_ADDR), REMOTE_PORT);
            
        }

        public void StartBoardcast(string pwd)
        {
            // A call made while already sending is ignored, including its new password;
            // StopBoardcast must run first to change it.
            if (mSendCoroutine == null)
            {
                mPsk = pwd;
                //pwd:指新使用的网络密码
                mUdpClient.JoinMulticastGroup(IPAddress.Parse(MULTICAST_IP_ADDR));
                if (mCoroutineTool == null)
                {
                    mCoroutineTool = Base.TOOL.CoroutineTool.CreateCoroutineTool("BRIRERELBroadcastServer");
                }
                mSendCoroutine = mCoroutineTool.StartCoroutine(SendRunloop());
            }
        }

        public void StopBoardcast()
        {
            if (mSendCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(mSendCoroutine);
                Base.TOOL.CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
                mSendCoroutine = null;
                mUdpClient.DropMulticastGroup(IPAddress.Parse(MULTICAST_IP_ADDR));
            }
        }

        private IEnumerator SendRunloop()
        {
            int[] pskSendSize = GetSendSizeOfMessage(BRIRERELSendMessageType.Password, mPsk);
            //根据指定类型的指定消息(密码）生成一系列数字，将来作为广播发送的包，多个包需要发送才能完整发送一条消息

            PrintSendSize(pskSendSize);

            // Only datagram sizes carry data; the buffer's contents are never set. The buffer
            // grows when a size exceeds 512 bytes, since encoded sizes reach 558.
            byte[] buffer = new byte[512];
            while (true)
            {

                //实际需要循环（Repeat）发送数据包，而不是发送一段时间的数据包后停止，要保持持续发送，以免搜索到会话后，会话提前过期
                foreach (var size in pskSendSize)
                {
                    if (size > buffer.Length)
                    {
                        buffer = new byte[size];
                    }
                    mUdpClient.Send(buffer, size, mMultiCastEndPoint);//发送字节数组 buffer ，长度为 size ，到 mMultiCastEndPoint 指定的端口
                }
                //当前间隔设置为25ms ，能稳定更换WIFI Config成功
                yield return new WaitForSeconds(0.025f);
            }
        }

        /// <summary>
        /// Gets the size of the send.
        /// </summary>
        /// <returns>The send size.</returns>
        /// <param name="type">Type.</param>
        /// <param name="message">Message.</param>
        private int[] GetSendSizeOfMessage(BRIRERELSendMessageType type, string message)
        {
            if (string.IsNullOrEmpty(message))
                message = "";

            int i = 0;
            // Layout: four fixed header sizes, the type, the message length, one size per char and
            // a checksum, which fills all message.Length + 7 slots. Each char and the length are
            // cast to byte, keeping only their low 8 bits.
            int[] sendSize = new int[message.Length + 7];
            sendSize[i++] = 23; //0x17
            sendSize[i++] = 43; //0x2B
            sendSize[i++] = 23; //0x17 
            sendSize[i++] = 43; //0x2B
            sendSize[i++] = Encode((byte)type);
            sendSize[i++] = Encode((byte)message.Length);
            foreach (var c in message)
            {
                sendSize[i++] = Encode((byte)c);
            }

            sendSize[i++] = Encode(GetChecksum(message));
            return sendSize;
        }

        /// <summary>
        /// Encode the specified b.编码
        /// </summary>
        /// <param name="b">The byte to encode.</param>
        private int Encode(byte b)
        {
            // Maps a byte to a datagram size of at least 63, placing the quotient and remainder by
            // 20 forty apart. For example, 45 gives 63 + 2*40 + 5 = 148, and 255 gives the largest
            // size, 558.
            return 0x3F + ((b / ENCODE_START_OFFSET) * 40+ b % ENCODE_START_OFFSET);
        }

        private byte GetChecksum(string data)
        {
            // Sums the bitwise complement of each char, wrapping modulo 256; for example, 'A' (65)
            // adds 190.
            byte result = 0x0;
            foreach (var c in data)
            {
                result += (byte)~c;
            }
            return result;
        }

        private void PrintSendSize(IEnumerable<int> sendSize)
        {
            string msg = sendSize.Aggregate("", (current, size) => (current + ("  " + size)));
            Debug.Log("SendSize: " + msg);
        }
    }
}
