namespace WebSocketServer
{
    public class WSPacket
    {
        /// <summary>
        /// 指示此数据包是否为消息片段(FIN)
        /// 如果消息不分段，则为true
        /// 若消息分段，则当前数据包为消息最后一个数据包时为true
        /// </summary>
        public bool Fin
        {
            get;
            set;
        }
        /// <summary>
        /// 对消息数据进行扩展时使用(RSV1)
        /// </summary>
        public bool Rsv1
        {
            get;
            set;
        }
        /// <summary>
        /// 对消息数据进行扩展时使用(RSV2)
        /// </summary>
        public bool Rsv2
        {
            get;
            set;
        }
        /// <summary>
        /// 对消息数据进行扩展时使用(RSV3)
        /// </summary>
        public bool Rsv3
        {
            get;
            set;
        }
        /// <summary>
        /// 操作类型(OPCODE)。0x8(连接关闭)、0x9(ping)、0xA(pong)
        /// </summary>
        public byte Opcode
        {
            get;
            set;
        }
        /// <summary>
        /// 是否有掩码(MASK)
        /// </summary>
        public bool MaskFlag
        {
            get;
            set;
        }
        /// <summary>
        /// 数据部分的长度
        /// </summary>
        public ulong Length
        {
            get;
            set;
        }
        /// <summary>
        /// 掩码密钥
        /// </summary>
        public byte[] Mask
        {
            get;
            set;
        }
        /// <summary>
        /// 负载数据
        /// </summary>
        public byte[] Data
        {
            get;
            set;
        }

        public int HeadersLength
        {
            get;
            set;
        }

    }
}
