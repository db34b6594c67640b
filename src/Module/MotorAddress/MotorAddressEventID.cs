namespace Module.MotorAddress
{
    /// <summary>
    /// Implicit values run 0 to 3, with SendUnderpanControlMode as 3.
    /// </summary>
    public enum MotorAddressEventID{
        /// <summary>
        /// 发送请求拨码开关的值
        /// </summary>
        SendAddressFlag = 0,
        /// <summary>
        /// 发送指卷计算出的电机地址进度
        /// </summary>
        AddressProgress,
        /// <summary>
        /// 发送电机反馈的数据
        /// </summary>
        SendMotorTest,
        /// <summary>
        /// 设置备模式
        /// </summary>
        SendUnderpanControlMode,// 底盘控制模式
    }
}
