/*
 * Picks the communication classes for a device by its configured comm type; nothing connects here.
 * A device whose record says "SocketsTCPIP" gets the socket sender, any other or missing record
 * gets the OPC sender, and state reading is always OPC.
 */
using ICommLayer;
using Model;

namespace CommLayerFactory
{
    /// <summary>
    /// 按设备的通讯方式（T_Base_Device.F_CommType）创建通讯对象；创建时不建立连接
    /// </summary>
    public static class CommModeCreate
    {
        public static ISendDeviceOrder CreateSendDeviceOrder(int DeviceIndex)
        {
            MDevice devinfo = CGetInfo.GetDeviceInfo(DeviceIndex);
            if (devinfo != null && devinfo.CommType == "SocketsTCPIP")
            {
                return new SocketsTCPIP.CSendDeviceOrder();
            }
            return new OPCClient.CSendDeviceOrder();
        }

        /// <summary>
        /// 设备状态只经 OPC 读取（AGV 的状态由 CListenAGVState 接收）
        /// </summary>
        public static IGetDeviceState CreateGetDeviceState(int DeviceIndex)
        {
            return new OPCClient.CGetDeviceState();
        }
    }
}
