/*
 * Carries one device's configuration, read from T_Base_Device by CGetInfo.AddDeviceInfo, together
 * with live state that other code updates. String flags keep the database text, so null means the
 * column was empty and values such as "1" are compared as text. Members that AddDeviceInfo does
 * not read start at their defaults of 0, null or false.
 */
namespace Model
{
    /// <summary>
    /// 设备信息：配置取自 T_Base_Device，运行状态由解析PLC反馈的线程填写
    /// </summary>
    public class MDevice
    {
        /// <summary>设备索引 F_DeviceIndex</summary>
        public int DeviceIndex { get; set; }
        /// <summary>设备名称 F_DeviceName</summary>
        public string DeviceName { get; set; }
        /// <summary>设备种类 F_DeviceKindIndex</summary>
        public int DeviceKind { get; set; }
        /// <summary>通讯方式 F_CommType：OPCClient、SocketsTCPIP</summary>
        public string CommType { get; set; }
        /// <summary>S7连接名 F_S7Connection</summary>
        public string S7Connection { get; set; }
        /// <summary>DB1（指令）地址 F_DBW1Address，-1 表示没有</summary>
        public int Dbw1Address { get; set; }
        /// <summary>DB2（反馈）地址 F_DBW2Address，-1 表示没有</summary>
        public int Dbw2Address { get; set; }
        /// <summary>F_DBWGetLength：光电开关为位号，28类设备为读取的DB2字节数</summary>
        public decimal Dbw2Getlength { get; set; }
        /// <summary>光电信号所在的DB2字节 F_SplitByte，-1 表示没有</summary>
        public int SplitByte { get; set; }
        /// <summary>
        /// AddDeviceInfo does not fill these from the database, so they start at 0.
        /// </summary>
        public int SplitByte_0 { get; set; }
        public int SplitByte_1 { get; set; }
        public int SplitByte_2 { get; set; }
        public int SplitByte_3 { get; set; }
        /// <summary>绑定的有物检测 "设备.位"</summary>
        public string BindingDevice { get; set; }
        /// <summary>绑定的离去检测 "设备.位"</summary>
        public string BindingDeviceOut { get; set; }
        /// <summary>货叉："1"单伸，"2"双伸</summary>
        public string DoubleFork { get; set; }
        /// <summary>"1"：有同动的双伸叉</summary>
        public string IfCorrelDoubleFork { get; set; }
        /// <summary>
        /// Read from F_DoubleForkDetect; null when the column is empty.
        /// </summary>
        public string DoubleForkDetect { get; set; }
        /// <summary>"1"：使用程序启动模块的数据库</summary>
        public string UseCommonDB { get; set; }
        /// <summary>避行检测设备</summary>
        public string SendOutDetect { get; set; }
        /// <summary>被避行的设备</summary>
        public string BeDetected { get; set; }
        /// <summary>"1"：只检测IO</summary>
        public string OnlyDetectIO { get; set; }

        /// <summary>运行状态：0空闲，1运行，2故障，4停用，5完成</summary>
        public int RunState { get; set; }
        /// <summary>上次上报的运行状态（由 CGetInfo.SetDeviceLastRunState 写入 F_LastRunState）</summary>
        public int LastRunState { get; set; }
        /// <summary>
        /// Loaded from F_ErrorCode, or 0 when empty. With DeviceKind written in front, it forms the
        /// key GetErrorInfo expects; for example, kind 2 with code 5 gives 25.
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// AddDeviceInfo does not set this, so it starts at 0.
        /// </summary>
        public int TaskNo { get; set; }
        public int XCoor { get; set; }
        public int YCoor { get; set; }
        public string ArrowLocation { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// True only when F_HaveGoods is exactly 1.
        /// </summary>
        public bool HaveGoods { get; set; }
        /// <summary>
        /// Loaded from F_DeviceVisual, or 0 when empty.
        /// </summary>
        public int DeviceVisual { get; set; }
        /// <summary>最近一次的设备反馈</summary>
        public int[] ReturnMessage { get; set; }
    }
}
