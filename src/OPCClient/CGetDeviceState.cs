/*
 * Reads a device's feedback bytes from DB2 of its S7 connection through the OPC client and returns
 * them as ints. A missing configuration or a failed read gives null, with the reason in
 * CommLayerError.
 */
using System;
using ICommLayer;
using Model;

namespace OPCClient
{
    /// <summary>
    /// 经OPC读取设备在其S7连接DB2中的反馈
    /// </summary>
    public class CGetDeviceState : IGetDeviceState
    {
        string _commLayerError = null;

        public string CommLayerError
        {
            get { return _commLayerError; }
        }

        /// <summary>
        /// 28类设备且 TaskIndex 为0：从其 F_DBW2Address 起读 F_DBWGetLength 个字节，即该连接的整个反馈区；
        /// 其它：读设备反馈的前6个字节，返回 [0]标志 [1]状态 [2]任务号(+2高,+3低) [3]+4 [4]+5 [5]设备索引
        /// </summary>
        public int[] GetDeviceState(int DeviceIndex, int TaskIndex)
        {
            MDevice devinfo = CGetInfo.GetDeviceInfo(DeviceIndex);
            if (devinfo == null || devinfo.S7Connection == null || devinfo.Dbw2Address < 0)
            {
                _commLayerError = "设备" + DeviceIndex + "没有配置S7连接或DB2地址";
                return null;
            }
            // Only the full-area read (kind 28 with task 0) returns the raw bytes unchanged. Every
            // other call reads exactly six bytes.
            bool all = devinfo.DeviceKind == 28 && TaskIndex == 0;
            int length = all ? (int)devinfo.Dbw2Getlength : 6;
            byte[] b = CCommonOPCClient.Read(devinfo.S7Connection, "DB2,byte" + devinfo.Dbw2Address + "," + length, out _commLayerError);
            if (b == null) return null;
            if (all) return Array.ConvertAll(b, x => (int)x);
            // Example: bytes 01 02 03 E8 00 05 give the task number (3 << 8) + 0xE8 = 1000, and
            // the result is {1, 2, 1000, 0, 5, DeviceIndex}.
            return new int[] { b[0], b[1], (b[2] << 8) + b[3], b[4], b[5], DeviceIndex };
        }
    }
}
