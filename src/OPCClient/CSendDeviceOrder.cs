/*
 * Packs a command for a PLC device into one byte frame and writes it to DB1 of the device's S7
 * connection in a single OPC write. Both public overloads only build the parameter list and hand
 * it to Send. WriteDBData writes caller-named items one byte each instead. Every failure returns
 * false and leaves the reason in CommLayerError.
 */
using System.Text;
using ICommLayer;
using Model;

namespace OPCClient
{
    /// <summary>
    /// 经OPC向PLC设备发送指令。指令写入设备所在S7连接的DB1，从设备的 F_DBW1Address 起：
    ///   +0      报文序号（1..240，复位指令为2）
    ///   +1      指令（F_DeviceCommandIndex，0为复位）
    ///   +2..+3  任务号（监控索引），16位，高字节在前
    ///   +4..+5  设备索引，16位，高字节在前
    ///   +6..    参数，每个16位、高字节在前：一个参数的指令为目标设备/地址；
    ///           坐标指令为 起点X、Y、Z，终点X、Y、Z（+6..+17）
    /// 整条指令作为一个数据项（"DB1,byteN,长度"）一次写入。
    /// </summary>
    public class CSendDeviceOrder : ISendDeviceOrder
    {
        string _commLayerError = null;

        public string CommLayerError
        {
            get { return _commLayerError; }
        }

        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int ArrowAddress)
        {
            return Send(MessageIndex, TaskIndex, Order, DeviceIndex, new int[] { ArrowAddress });
        }

        public bool SendDeviceOrder(int MessageIndex, int TaskIndex, int Order, int DeviceIndex, int StartX, int StartY, int StartZ, int EndX, int EndY, int EndZ)
        {
            return Send(MessageIndex, TaskIndex, Order, DeviceIndex, new int[] { StartX, StartY, StartZ, EndX, EndY, EndZ });
        }

        bool Send(int messageIndex, int taskIndex, int order, int deviceIndex, int[] param)
        {
            MDevice devinfo = CGetInfo.GetDeviceInfo(deviceIndex);
            if (devinfo == null || devinfo.S7Connection == null || devinfo.Dbw1Address < 0)
            {
                _commLayerError = "设备" + deviceIndex + "没有配置S7连接或DB1地址";
                return false;
            }
            // The frame is 6 header bytes plus 2 per parameter: 8 bytes for one target address, 18
            // for the six coordinates.
            byte[] b = new byte[6 + 2 * param.Length];
            // The byte casts keep only the low 8 bits, so a value above 255 wraps (256 becomes 0).
            b[0] = (byte)messageIndex;
            b[1] = (byte)order;
            // Example: task 1000 (0x03E8) becomes b[2] = 0x03 and b[3] = 0xE8.
            b[2] = (byte)(taskIndex >> 8);
            b[3] = (byte)taskIndex;
            b[4] = (byte)(deviceIndex >> 8);
            b[5] = (byte)deviceIndex;
            for (int i = 0; i < param.Length; i++)
            {
                b[6 + 2 * i] = (byte)(param[i] >> 8);
                b[7 + 2 * i] = (byte)param[i];
            }
            // For DB1 address 20 and one parameter the item name is "DB1,byte20,8". The out
            // argument overwrites any earlier error text.
            return CCommonOPCClient.Write(devinfo.S7Connection, "DB1,byte" + devinfo.Dbw1Address + "," + b.Length, b, out _commLayerError);
        }

        public bool WriteDBData(StringBuilder[] ItemNames, StringBuilder[] ItemValues, int DeviceIndex)
        {
            MDevice devinfo = CGetInfo.GetDeviceInfo(DeviceIndex);
            if (devinfo == null || devinfo.S7Connection == null)
            {
                _commLayerError = "设备" + DeviceIndex + "没有配置S7连接";
                return false;
            }
            // Stops at the first failed item, and items written before it stay written. ItemValues
            // needs at least as many entries as ItemNames. Each value must parse as a byte
            // (0..255), otherwise byte.Parse throws.
            for (int i = 0; i < ItemNames.Length; i++)
            {
                if (!CCommonOPCClient.Write(devinfo.S7Connection, ItemNames[i].ToString(), byte.Parse(ItemValues[i].ToString()), out _commLayerError))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
