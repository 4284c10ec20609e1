/*
 * Sends AGV tasks as a fixed 18-byte frame over the shared CClientTCPIP connection. It looks up
 * the device's server address in T_Base_Device before each send. Any failure returns false and
 * copies the reason into CommLayerError.
 */
using System.Data;
using System.Text;
using DBFactory;
using ICommLayer;

namespace SocketsTCPIP
{
    /// <summary>
    /// 经TCP向AGV调度服务器（设备 F_RemoteIP:F_RemotePort）下达任务。任务帧为9个16位字、低字节在前：
    ///   [1 下达任务, 任务号（监控索引）, 指令, 起点X, 起点Y, 起点Z, 终点X, 终点Y, 终点Z]
    /// 一个参数的指令放在起点X，其余为0。服务器以 [75,任务号,0]（进入队列）和 [70,任务号,车号]（完成）
    /// 作答，由 CListenAGVState 接收。
    /// </summary>
    public class CSendDeviceOrder : ISendDeviceOrder
    {
        static DBOperator dbo = new DBOperator();
        string _commLayerError = null;

        public string CommLayerError
        {
            get { return _commLayerError; }
        }

        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int ArrowAddress)
        {
            return SendDeviceOrder(MessageIndex, TaskIndex, Order, DeviceIndex, ArrowAddress, 0, 0, 0, 0, 0);
        }

        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY, int StartZ, int EndX, int EndY, int EndZ)
        {
            // Nine 16-bit words, each written low byte first, make 18 bytes. Example: task 1000
            // (0x03E8) goes out as E8 03. Bits above 16 are dropped.
            int[] words = { 1, TaskIndex, Order, StartX, StartY, StartZ, EndX, EndY, EndZ };
            byte[] frame = new byte[words.Length * 2];
            for (int i = 0; i < words.Length; i++)
            {
                frame[2 * i] = (byte)words[i];
                frame[2 * i + 1] = (byte)(words[i] >> 8);
            }
            // IP and port are read on every call but only used when CClientTCPIP has to connect.
            // An open connection is reused whatever address this device has.
            DataView dv = dbo.ExceSQL("SELECT F_RemoteIP, F_RemotePort FROM T_Base_Device WHERE F_DeviceIndex=@p0", DeviceIndex).Tables[0].DefaultView;
            if (dv.Count == 0)
            {
                _commLayerError = "设备" + DeviceIndex + "不存在";
                return false;
            }
            if (!CClientTCPIP.Send(dv[0]["F_RemoteIP"].ToString(), System.Convert.ToInt32(dv[0]["F_RemotePort"]), frame))
            {
                _commLayerError = CClientTCPIP.TcpError;
                return false;
            }
            // Clears an error left by an earlier failed send, so a successful call reports none.
            _commLayerError = null;
            return true;
        }

        /// <summary>
        /// AGV没有PLC数据块
        /// </summary>
        public bool WriteDBData(StringBuilder[] ItemNames, StringBuilder[] ItemValues, int DeviceIndex)
        {
            // Always fails, and sets the reason so callers can show it.
            _commLayerError = "设备" + DeviceIndex + "经TCP通讯，没有数据块";
            return false;
        }
    }
}
