/*
 * Loads device configuration, error names and station task ownership from the scheduling database
 * into static dictionaries, and writes a device's last run state back. Each Add method fills a new
 * dictionary and then swaps the reference, so a reader sees either the old cache or the complete
 * new one. GetDeviceInfo fills the device cache on first use. SetDeviceInfo adds devices later,
 * under a lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DBFactory;

namespace Model
{
    /// <summary>
    /// 从调度数据库缓存设备信息、设备故障信息和出入库站台控制指令状态
    /// </summary>
    public static class CGetInfo
    {
        static DBOperator dbo = new DBOperator();
        static readonly object locker = new object();
        /// <summary>
        /// Keyed by device kind and error code written together as one number; filled by
        /// AddDeviceErrors.
        /// </summary>
        static Dictionary<int, MError> DeviceErrors = new Dictionary<int, MError>();
        /// <summary>
        /// Maps a station device to the monitor task that occupies it; the value is 0 when
        /// T_Base_PLC_Ask holds no task for it.
        /// </summary>
        static Dictionary<int, int> IOControlStatus = new Dictionary<int, int>();

        /// <summary>
        /// 设备索引 → 设备信息
        /// </summary>
        public static Dictionary<int, MDevice> DeviceInfo = new Dictionary<int, MDevice>();

        static int ToInt(object o, int nullValue)
        {
            // Only DBNull is mapped to the fallback. Any other non-numeric value makes Convert
            // throw, which stops the whole load.
            return o == DBNull.Value ? nullValue : Convert.ToInt32(o);
        }

        static string ToStr(object o)
        {
            return o == DBNull.Value ? null : o.ToString();
        }

        /// <summary>
        /// 初始化设备信息（T_Base_Device）；停用(F_LockedState=-1)的设备运行状态为4
        /// </summary>
        public static void AddDeviceInfo()
        {
            // The dictionary is built on the side and published only at the end, so a failure
            // part-way through leaves the previous cache in place.
            Dictionary<int, MDevice> devices = new Dictionary<int, MDevice>();
            foreach (DataRow dr in dbo.ExceSQL("SELECT * FROM T_Base_Device").Tables[0].Rows)
            {
                MDevice d = new MDevice();
                d.DeviceIndex = Convert.ToInt32(dr["F_DeviceIndex"]);
                d.DeviceName = ToStr(dr["F_DeviceName"]);
                d.DeviceKind = Convert.ToInt32(dr["F_DeviceKindIndex"]);
                d.CommType = ToStr(dr["F_CommType"]);
                d.S7Connection = ToStr(dr["F_S7Connection"]);
                d.Dbw1Address = ToInt(dr["F_DBW1Address"], -1);
                d.Dbw2Address = ToInt(dr["F_DBW2Address"], -1);
                d.Dbw2Getlength = dr["F_DBWGetLength"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["F_DBWGetLength"]);
                d.SplitByte = ToInt(dr["F_SplitByte"], -1);
                d.BindingDevice = ToStr(dr["F_BindingDevice"]);
                d.BindingDeviceOut = ToStr(dr["F_BindingDeviceOut"]);
                d.DoubleFork = ToStr(dr["F_DoubleFork"]);
                d.IfCorrelDoubleFork = ToStr(dr["F_IfCorrelDoubleFork"]);
                d.DoubleForkDetect = ToStr(dr["F_DoubleForkDetect"]);
                d.UseCommonDB = ToStr(dr["F_UseCommonDB"]);
                d.SendOutDetect = ToStr(dr["F_SendOutDetect"]);
                d.BeDetected = ToStr(dr["F_BeDetected"]);
                d.OnlyDetectIO = ToStr(dr["F_OnlyDetectIO"]);
                // Only the lock flag sets the starting state: -1 gives 4, and any other value,
                // including null, starts at 0.
                d.RunState = ToInt(dr["F_LockedState"], 0) == -1 ? 4 : 0;
                d.ErrorCode = ToInt(dr["F_ErrorCode"], 0);
                d.HaveGoods = ToInt(dr["F_HaveGoods"], 0) == 1;
                d.DeviceVisual = ToInt(dr["F_DeviceVisual"], 0);
                // Add throws on a repeated F_DeviceIndex, so duplicate rows stop the reload.
                devices.Add(d.DeviceIndex, d);
            }
            DeviceInfo = devices;
        }

        /// <summary>
        /// 缓存设备报警信息，键为设备种类与故障代码连写，如种类1故障48为148
        /// </summary>
        public static void AddDeviceErrors()
        {
            Dictionary<int, MError> errors = new Dictionary<int, MError>();
            foreach (DataRow dr in dbo.ExceSQL("SELECT F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName FROM T_Base_Device_State").Tables[0].Rows)
            {
                MError e = new MError();
                e.ErrorIndex = Convert.ToInt32(dr["F_DeviceErrorIndex"]);
                e.ErrorName = ToStr(dr["F_DeviceErrorName"]);
                // Assigning through the indexer means a later row with the same combined key
                // replaces an earlier one.
                errors[int.Parse(dr["F_DeviceKindIndex"].ToString() + e.ErrorIndex.ToString())] = e;
            }
            DeviceErrors = errors;
        }

        /// <summary>
        /// 缓存出入库站台控制指令状态：站台设备 → 占用它的监控任务号（T_Base_PLC_Ask）
        /// </summary>
        public static void AddIOControlStatus()
        {
            Dictionary<int, int> status = new Dictionary<int, int>();
            foreach (DataRow dr in dbo.ExceSQL("SELECT F_DeviceIndex, F_TaskIndex FROM T_Base_PLC_Ask").Tables[0].Rows)
            {
                // A null task becomes 0, and a device that appears twice keeps its last row.
                status[Convert.ToInt32(dr["F_DeviceIndex"])] = ToInt(dr["F_TaskIndex"], 0);
            }
            IOControlStatus = status;
        }

        /// <summary>
        /// 取设备信息，没有该设备时返回 null。静态初始化时可能先于 AddDeviceInfo 被调用，这时先读入缓存
        /// </summary>
        public static MDevice GetDeviceInfo(int deviceIndex)
        {
            MDevice d;
            // An empty cache triggers a load. If the table itself is empty, the cache stays empty
            // and every call queries again.
            if (DeviceInfo.Count == 0)
            {
                try
                {
                    AddDeviceInfo();
                }
                catch
                {
                    // A failed load reports the device as missing instead of throwing.
                    return null;
                }
            }
            DeviceInfo.TryGetValue(deviceIndex, out d);
            return d;
        }

        /// <summary>
        /// 取故障信息，未定义时返回 null
        /// </summary>
        public static MError GetErrorInfo(int kindAndError)
        {
            MError e;
            DeviceErrors.TryGetValue(kindAndError, out e);
            return e;
        }

        /// <summary>
        /// 保存设备信息到缓存。调用者在遍历 DeviceInfo.Values 时也会调用，所以已有的项不重新赋值
        /// </summary>
        public static void SetDeviceInfo(MDevice device)
        {
            lock (locker)
            {
                // Keys already present are skipped without writing, so the dictionary is not
                // modified during an enumeration in progress.
                if (!DeviceInfo.ContainsKey(device.DeviceIndex))
                {
                    DeviceInfo.Add(device.DeviceIndex, device);
                }
            }
        }

        /// <summary>
        /// 保存设备反馈信息（ReturnMessage）到缓存
        /// </summary>
        public static void SetDeviceMessage(MDevice device)
        {
            SetDeviceInfo(device);
        }

        /// <summary>
        /// 把上报的运行状态写入数据库 T_Base_Device.F_LastRunState
        /// </summary>
        public static void SetDeviceLastRunState(MDevice device)
        {
            // Writes straight to the database, outside the cache lock; only F_LastRunState of the
            // matching device row changes.
            dbo.ExceSQL("UPDATE T_Base_Device SET F_LastRunState=@p0 WHERE F_DeviceIndex=@p1", device.LastRunState, device.DeviceIndex);
        }
    }
}
