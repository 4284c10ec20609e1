namespace Model
{
    /// <summary>
    /// 设备故障信息（T_Base_Device_State）
    /// </summary>
    public class MError
    {
        /// <summary>故障代码 F_DeviceErrorIndex</summary>
        public int ErrorIndex { get; set; }
        /// <summary>故障名称 F_DeviceErrorName</summary>
        public string ErrorName { get; set; }
    }
}
