/*
 * Calibration end results, step ids and progress states.
 */
namespace Module.GimbalAndChassisCalibrate.View
{
    public enum ECalibrateEndStatus
    {
        eSuccess  = 0,
        eFaild  = 1
    }

    /// <summary>
    /// Steps are single bits, not declared in bit order; chassis Front is 0x01 here but 2 in
    /// IMUCalibrationCurrSide.
    /// </summary>
    public enum ECalibrateStepType
    {
        //位置1
        EStepChassisHorizontal = 0x10, //左
        EStepChassisFront = 0x01,  //中
        EStepChassisLeft = 0x08,   //下
        EStepChassisBack = 0x02,  //上
        EStepChassisRight = 0x04,
        //云台调正
        EStepGimbal = 0x20
    }

    //校准进度，当前状态
    public enum ECalibrateStatus
    {
        EInit  =0,//初始化状态
        EWait ,//等待标定状态
        EProgress,//状态中
        EFinish
    }
}
