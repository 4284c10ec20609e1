using System.Text;

namespace ICommLayer
{
    /// <summary>
    /// 向设备发送指令
    /// </summary>
    public interface ISendDeviceOrder
    {
        /// <summary>
        /// 最近一次失败的原因，成功时为 null
        /// </summary>
        string CommLayerError { get; }

        /// <summary>
        /// 发送带一个参数（目标设备/地址）的指令，成功返回 true
        /// </summary>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int ArrowAddress);

        /// <summary>
        /// 发送带起点、终点坐标的指令（堆垛机、AGV），成功返回 true
        /// </summary>
        bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY, int StartZ, int EndX, int EndY, int EndZ);

        /// <summary>
        /// 写设备所在S7连接的数据项，项名如 "DB2,byte20"，值为十进制字符串
        /// </summary>
        bool WriteDBData(StringBuilder[] ItemNames, StringBuilder[] ItemValues, int DeviceIndex);
    }

    /// <summary>
    /// 读取设备状态
    /// </summary>
    public interface IGetDeviceState
    {
        /// <summary>
        /// 最近一次失败的原因，成功时为 null
        /// </summary>
        string CommLayerError { get; }

        /// <summary>
        /// 28类设备且 TaskIndex 为0时返回该S7连接的整个DB2反馈区（每元素一个字节）；
        /// 其它设备返回 [0]标志 [1]状态 [2]任务号 [3] [4] [5]设备索引。读取失败返回 null
        /// </summary>
        int[] GetDeviceState(int DeviceIndex, int TaskIndex);
    }
}
