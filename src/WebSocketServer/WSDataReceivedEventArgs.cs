/*
 * Wraps the received packet fragments with a flag saying whether the message is already complete
 * or more packets must follow.
 */
using System.Collections.Generic;

namespace WebSocketServer
{
    public class WSDataReceivedEventArgs
    {
        List<WSPacket> packetFragments;

        /// <summary>
        /// 获取本次收到的数据包片段列表
        /// </summary>
        public List<WSPacket> PacketFragments
        {
            get
            {
                return packetFragments;
            }
        }


        /// <summary>
        /// 获取最后一个数据包片段
        /// </summary>
        public WSPacket LastPacket
        {
            get
            {
                // Indexes the last element, so an empty list throws ArgumentOutOfRangeException.
                WSPacket p = packetFragments[packetFragments.Count - 1];
                return p;
            }
        }
        /// <summary>
        /// 返回true，表示已收到完整的消息
        /// 返回false，表示需要等待后续的数据包
        /// </summary>
        public bool SinglePacket { get; private set; }


        /// <summary>
        /// The list is kept by reference, not copied, and singlePacket defaults to true when
        /// omitted.
        /// </summary>
        public WSDataReceivedEventArgs(List<WSPacket> packetFragments, bool singlePacket = true)
        {
            this.packetFragments = packetFragments;
            this.SinglePacket = singlePacket;
        }
    }
}
