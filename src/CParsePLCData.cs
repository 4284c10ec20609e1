/*
 * Reads PLC feedback bytes held per S7 connection in CStaticClass.MutiS7ConnReturns and turns them
 * into cached device state. StartListen runs a background thread that calls SetDeviceState every
 * 200 ms until EndListen stops it. For each cached device, SetDeviceState reads the device's
 * settings from T_Base_Device and picks bytes and bits out of the returns array through
 * GetDevicePhotoelectric and GetDeviceState. It then stores run state, error code, task,
 * coordinates, goods flag, location and barcode in the MDevice. Addresses are made relative to the
 * kind-28 device on the same connection, whose Dbw2Address is taken as array index 0. Error code
 * changes go to the database through UpdateErrorCode and then to AlterRoute, which opens or closes
 * the routes that contain the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonClassLib;
using Microsoft.VisualBasic;
using System.Data;
using Model;

using DBFactory;
using System.Threading;

namespace ControlSystem
{
    /// <summary>
    /// 解析PLC反馈信号的静态（Shared）类
    /// </summary>
    public static class CParsePLCData
    {
        /// <summary>
        /// Query buffer shared by every method here. Each use starts with sql.Remove(0,
        /// sql.Length), so no earlier query text is carried into the next statement.
        /// </summary>
        static private StringBuilder sql = new StringBuilder();
        /// <summary>
        /// Separator for the "deviceIndex.bit" strings taken by the string overload of
        /// GetDevicePhotoelectric.
        /// </summary>
        static private char[] bitSeparator = new char[] { '.' };

        /// <summary>
        /// Backing field for CParsePLCError. It holds the message of the latest exception caught by
        /// the listen loop, SetDeviceState or AlterRoute, and stays empty until the first failure.
        /// </summary>
        static private string _CParsePLCError = "";
        /// <summary>
        /// Used for device lookups and error code writes. Route queries go through dboRoute.
        /// </summary>
        static private DBOperator dbo = new DBOperator();

        static private DBOperator dboRoute = new DBOperator();
        /// <summary>
        /// Opened from the "ManConnString" and "ManDBFactory" settings and used only to mirror
        /// route status into IO_CONTROL_ROUTE.
        /// </summary>
        static DBOperator dboMan = new DBOperator("ManConnString", "ManDBFactory"); 
        /// <summary>
        /// Base device for address offsets. It starts as the device with index 65534 and is
        /// replaced by GetDevice28AllDB1Data on every address lookup below.
        /// </summary>
        static private MDevice devinfo28 = CGetInfo.GetDeviceInfo(65534);
        /// <summary>
        /// Set by EndListen. BeginListen checks it before each pass.
        /// </summary>
        static private bool exitThread = false;

        /// <summary>
        /// Finds the kind-28 device whose F_S7Connection equals the given text, with quotes doubled
        /// for the SQL literal. It returns that device's cached info, or null when no such row
        /// exists. Callers subtract its Dbw2Address from a device address to get an index into that
        /// connection's returns array.
        /// </summary>
        static public MDevice GetDevice28AllDB1Data(StringBuilder sb)
        {
            DataView dv = dbo.ExceSQL("SELECT F_DeviceIndex  FROM T_Base_Device WHERE (F_DeviceKindIndex = 28 and F_S7Connection='" + sb.ToString().Replace("'", "''") + "')").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
            }
            return null;
        }
        /// <summary>
        /// 最近一次解析出错时的出错原因
        /// </summary>
        static public string CParsePLCError
        {
            get { return CParsePLCData._CParsePLCError; }
            set { CParsePLCData._CParsePLCError = value; }
        }

        private static void BeginListen()
        {
            // The loop ends only when exitThread is set. A failing pass does not stop it.
            while (!exitThread)
            {

                try
                {
                    SetDeviceState();
                }
                catch (Exception ex)
                {
                  // Only the message is kept. The next pass still runs after the pause below.
                  _CParsePLCError=ex.Message;
                }
                // 200 ms pause between passes, so device state is refreshed about five times a
                // second plus the time each pass takes.
                Thread.Sleep(200);
            }
        }
        public static void EndListen()
        {
            // The flag is set before the abort, so a loop that is between passes also exits on its
            // next check.
            exitThread = true;
            if (mythread != null)
            {
                mythread.Abort();
                mythread = null;
            }
        }
        public static void StartListen()
        {
            // The flag is cleared first so the new loop does not exit at once after an earlier
            // EndListen. IsBackground lets the process end without EndListen.
            exitThread = false;
            mythread = new Thread(BeginListen);
            mythread.IsBackground = true;
            mythread.Start();
        }
        /// <summary>
        /// Feedback bytes of the connection looked up most recently. Every read method overwrites
        /// it.
        /// </summary>
        private static int[] AllReturns;
        /// <summary>
        /// Parts of the last "deviceIndex.bit" string split by the string overload.
        /// </summary>
        private static string[] sp;
        static  Thread mythread;
        /// <summary>
        /// 取得指定光电开关的信号值
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns>
        ///     指定光电开关的信号值，为0表示光电开关没有遮挡信号；
        ///     为非0表示光电开关被遮挡；为-1表示光电开关的信息无效；
        /// </returns>
        static public int GetDevicePhotoelectric(int deviceIdx)
        {
            try
            {
                // Only devices of kind 14 or 18 that have an F_DBW2Address give a value. Any other
                // index returns -1. So do a missing kind-28 base device and an offset past the end
                // of the array, because the resulting exceptions reach the catch below.
                AllReturns = CStaticClass.MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                if (AllReturns != null)
                {
                    //取得PLC对应地址的信号值

                    sql.Remove(0, sql.Length);
                    sql.Append("SELECT F_DeviceIndex, F_DeviceKindIndex,F_DBWGetLength,")
                        .Append(" F_DBW2Address,F_S7Connection FROM T_Base_Device WHERE ((F_DeviceKindIndex = 14)")
                        .Append(" OR (F_DeviceKindIndex = 18)) and (F_DBW2Address is not NULL) and F_DeviceIndex=").Append(deviceIdx);

                    DataView dv = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                    int returnbitindex = 0;
                    int returnbit = 0;
                    if (dv.Count > 0)
                    {
                        // The base device is looked up on the same S7 connection as this device,
                        // since each connection has its own returns array.
                        devinfo28 = GetDevice28AllDB1Data(new StringBuilder(dv[0]["F_S7Connection"].ToString()));
                        //指定设备在PLC反馈字中的偏移地址
                        Int32 iHIWordNumber = Convert.ToInt32(dv[0]["F_DBW2Address"]) - devinfo28.Dbw2Address;
                        //指定设备的光电开关在某个指定的反馈字节中的哪一位（Bit）
                        if (Convert.ToInt32(Convert.ToDecimal(dv[0]["F_DBWGetLength"]) * 8 - 1) > 7)
                        {
                            returnbitindex = Convert.ToInt32(Convert.ToDecimal(dv[0]["F_DBWGetLength"]) * 8 - 1) - 8;
                            iHIWordNumber += 1;
                        }
                        else
                        {
                            returnbitindex = Convert.ToInt32(Convert.ToDecimal(dv[0]["F_DBWGetLength"]) * 8 - 1);
                        }
                        // Example: F_DBW2Address 120, base Dbw2Address 100 and length 1.5 read bit
                        // 3 of AllReturns[21]. An address below the base returns -1 instead of
                        // reading.
                        if (iHIWordNumber >= 0)
                        {
                            returnbit = CCarryConvert.GetBitFromInteger(AllReturns[iHIWordNumber], returnbitindex);
                            return returnbit;
                        }
                        else { return -1; }
                    }
                    else { return -1; }
                }
                else { return -1; }
            }
            catch
            { return -1; }
        }
        /// <summary>
        /// Same byte and bit lookup as above, but for any device with F_SplitByte of 0 or more. The
        /// byte comes from F_SplitByte and the bit from abit. Bits 8 to 15 select the following
        /// byte, so abit 9 reads bit 1 of the next byte.
        /// </summary>
        static public int GetDevicePhotoelectric(int deviceIdx, int abit)
        {
            try
            {
                AllReturns = CStaticClass.MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                if (AllReturns != null)
                {
                    //取得PLC对应地址的信号值

                    sql.Remove(0, sql.Length);
                    // Devices with a negative or null F_SplitByte give no row and so return -1.
                    sql.Append("SELECT F_SplitByte,F_S7Connection  FROM T_Base_Device WHERE  F_DeviceIndex=").Append(deviceIdx).Append(" and F_SplitByte>=0");

                    DataView dv = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                    int returnbitindex = 0;
                    int returnbit = 0;
                    if (dv.Count > 0)
                    {
                        devinfo28 = GetDevice28AllDB1Data(new StringBuilder(dv[0]["F_S7Connection"].ToString()));
                        //指定设备在PLC反馈字中的偏移地址
                        Int32 iHIWordNumber = Convert.ToInt32(dv[0]["F_SplitByte"]) - devinfo28.Dbw2Address;
                        //指定设备的光电开关在某个指定的反馈字节中的哪一位（Bit）
                        if (abit > 7)
                        {
                            returnbitindex = abit - 8;
                            iHIWordNumber += 1;
                        }
                        else
                        {
                            returnbitindex = abit;
                        }
                        if (iHIWordNumber >= 0)
                        {
                            returnbit = CCarryConvert.GetBitFromInteger(AllReturns[iHIWordNumber], returnbitindex);
                            return returnbit;
                        }
                        else { return -1; }
                    }
                    else { return -1; }
                }
                else { return -1; }
            }
            catch
            { return -1; }
        }

        static public int GetDevicePhotoelectric(string devicebit)
        {
            // Expects "deviceIndex.bit". For example, "1203.9" reads bit 1 of the byte after
            // device 1203's F_SplitByte. Text without a dot returns -1, and anything after the
            // second part is ignored.
            sp = devicebit.Split(bitSeparator);
            if (sp.GetLength(0) <= 1)
                return -1;
            else
            {
                int deviceIdx;
                // A part that fails to parse leaves its value at 0 rather than returning -1.
                int.TryParse(sp[0], out deviceIdx);
                int abit;
                int.TryParse(sp[1], out abit);

                try
                {
                    AllReturns = CStaticClass.MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    if (AllReturns != null)
                    {
                        //取得PLC对应地址的信号值

                        sql.Remove(0, sql.Length);
                        sql.Append("SELECT F_SplitByte,F_S7Connection  FROM T_Base_Device WHERE  F_DeviceIndex=").Append(deviceIdx).Append(" and F_SplitByte>=0");

                        DataView dv = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        int returnbitindex = 0;
                        int returnbit = 0;
                        if (dv.Count > 0)
                        {
                            devinfo28 = GetDevice28AllDB1Data(new StringBuilder(dv[0]["F_S7Connection"].ToString()));
                            //指定设备在PLC反馈字中的偏移地址
                            Int32 iHIWordNumber = Convert.ToInt32(dv[0]["F_SplitByte"]) - devinfo28.Dbw2Address;
                            //指定设备的光电开关在某个指定的反馈字节中的哪一位（Bit）
                            if (abit > 7)
                            {
                                returnbitindex = abit - 8;
                                iHIWordNumber += 1;
                            }
                            else
                            {
                                returnbitindex = abit;
                            }
                            if (iHIWordNumber >= 0)
                            {
                                returnbit = CCarryConvert.GetBitFromInteger(AllReturns[iHIWordNumber], returnbitindex);
                                return returnbit;
                            }
                            else { return -1; }
                        }
                        else { return -1; }
                    }
                    else { return -1; }
                }
                catch (Exception e1)
                {
                    // The error is shown in the monitor status panel only when the panel text does
                    // not already contain this exact message, so the same failure is not flashed
                    // again on every pass.
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得指定光电开关的信号时：" + e1.Message) < 0)
                    {
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得指定光电开关的信号时：" + e1.Message, true);
                    }

                    return -1;
                }
            }
        }
        /// <summary>
        /// 取得指定设备的运行状态
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns>
        ///     指定设备的运行状态及其它信息组成的整形数组；
        ///     其中，运行状态在返回数组的第0位，第1位为机器手的错误代码，
        ///     第2位为设备正在执行的任务号，第3位为设备正在执行作业的X方向坐标，
        ///     第4位为设备正在执行作业的Y方向坐标，第5位为设备索引。
        /// </returns>
        static public int[] GetDeviceState(int deviceIdx)
        {
            // Needs a T_Base_Device row with F_DBW2Address, and returns null when there is none.
            // The six values are filled only for kinds 1, 2 and 4. Any other kind gets an array of
            // zeros, index 5 included.
            try
            {
                AllReturns = CStaticClass.MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                if (AllReturns != null)
                {
                    int[] returnState;
                    sql.Remove(0, sql.Length);

                    sql.Append("SELECT F_DeviceIndex, F_DeviceKindIndex,F_DBWGetLength,")
                        .Append(" F_DBW2Address,F_S7Connection FROM T_Base_Device WHERE (F_DBW2Address is not NULL) and F_DeviceIndex=").Append(deviceIdx);

                    DataView dv = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;

                    if (dv.Count > 0)
                    {
                        devinfo28 = GetDevice28AllDB1Data(new StringBuilder(dv[0]["F_S7Connection"].ToString()));
                        // Offset of the device's first feedback byte in the connection's array.
                        // The layout below is read from there and the following bytes.
                        Int32 iHIWordNumber = Convert.ToInt32(dv[0]["F_DBW2Address"]) - devinfo28.Dbw2Address;
                        decimal iHIWordLength = Convert.ToDecimal(dv[0]["F_DBWGetLength"]);
                        returnState = new int[6];

                        switch (dv[0]["F_DeviceKindIndex"].ToString())
                        {
                            case "1":
                                {
                                    returnState[0] = AllReturns[iHIWordNumber];
                                    returnState[1] = AllReturns[iHIWordNumber + 1];
                                    // The task number is two bytes, high byte first. Bytes 0x01
                                    // and 0x2C give 256+44 = 300.
                                    returnState[2] = (AllReturns[iHIWordNumber + 2] << 8) + AllReturns[iHIWordNumber + 3];
                                    // X and Y are four bytes each, high byte first: byte +7 is
                                    // the low byte of X, +4 is shifted 24 bits; likewise +11 to +8.
                                    returnState[3] = (AllReturns[iHIWordNumber + 7]) + (AllReturns[iHIWordNumber + 6] << 8) + (AllReturns[iHIWordNumber + 5] << 16) + (AllReturns[iHIWordNumber + 4] << 24);  //返回堆垛机X方向坐标
                                    returnState[4] = (AllReturns[iHIWordNumber + 11]) + (AllReturns[iHIWordNumber + 10] << 8) + (AllReturns[iHIWordNumber + 9] << 16) + (AllReturns[iHIWordNumber + 8] << 24);  //返回堆垛机Y方向坐标
                                    returnState[5] = deviceIdx;
                                }
                                break;
                            case "2":
                                returnState[0] = AllReturns[iHIWordNumber];
                                returnState[1] = AllReturns[iHIWordNumber + 1];
                                returnState[2] = (AllReturns[iHIWordNumber + 2] << 8) + AllReturns[iHIWordNumber + 3];
                                returnState[3] = 0; //DB修改 返回机器手X和Y坐标为 0
                                returnState[4] = 0;
                                returnState[5] = deviceIdx;
                                break;
                            case "4":
                                returnState[0] = AllReturns[iHIWordNumber];
                                returnState[1] = AllReturns[iHIWordNumber + 1];
                                // Kind 4 uses the same layout as kind 1 up to X, and its Y is
                                // fixed at 0.
                                returnState[2] = (AllReturns[iHIWordNumber + 2] << 8) + AllReturns[iHIWordNumber + 3];
                                returnState[3] = (AllReturns[iHIWordNumber + 7]) + (AllReturns[iHIWordNumber + 6] << 8) + (AllReturns[iHIWordNumber + 5] << 16) + (AllReturns[iHIWordNumber + 4] << 24);  //返回堆垛机X方向坐标
                                returnState[4] = 0;
                                returnState[5] = deviceIdx;
                                break;
                            default:
                                break;
                        }
                        return returnState;
                    }
                    else return null;
                }
                else { return null; }
            }
            catch { return null; }
        }

        /// <summary>
        /// 解析各个特定监控类设备的监控数据
        /// </summary>
        static public void SetDeviceState()
        {
            try
            {
                //30秒校正一次
                bool ctime = false;
                // Every 30 seconds ctime is set and routetime is reset. On that pass, error codes
                // and routes are rewritten even when nothing changed. Other passes write them only
                // when the new code differs from the cached ErrorCode.
                if (CStaticClass.routetime.AddSeconds(30) <= DateTime.Now)
                {
                    ctime = true;
                    CStaticClass.routetime = DateTime.Now;
                }
                foreach (MDevice devinfo in CGetInfo.DeviceInfo.Values)
                {
                    /*
                    PLC异常断开则报警
                     */
                    sql.Remove(0, sql.Length);
                    // A device whose row has F_LockedState -1 is handled only by this branch. Its
                    // feedback is not read at all.
                    sql.Append("SELECT F_DeviceIndex FROM T_Base_Device WHERE (F_LockedState = - 1) and F_DeviceIndex=").Append(devinfo.DeviceIndex);

                    DataView dvsql = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                    if (dvsql.Count > 0)
                    {
                        if(ctime)
                        {
                            UpdateErrorCode(devinfo.DeviceIndex, 98);
                            AlterRoute(devinfo.DeviceIndex, 98);
                        }
                        // Error 98 and RunState 4 are written only on a change. Setting the cached
                        // ErrorCode to 98 below keeps later passes from repeating the writes until
                        // the next 30-second pass.
                        if (devinfo.ErrorCode != 98)
                        {
                            UpdateErrorCode(devinfo.DeviceIndex, 98);
                            AlterRoute(devinfo.DeviceIndex, 98);
                            devinfo.RunState = 4;
                        }
                        devinfo.ErrorCode = 98;
                    }
                    else
                    {
                        // Kinds 14 and 18 refresh only DeviceVisual. The continue skips the
                        // binding sensors, the task lookup and SetDeviceInfo for them.
                        if (devinfo.DeviceKind == 14 || devinfo.DeviceKind == 18)
                        {
                            devinfo.DeviceVisual = GetDevicePhotoelectric(devinfo.DeviceIndex);
                            continue;
                        }
                        if (devinfo.DeviceKind == 2 || devinfo.DeviceKind == 3 || devinfo.DeviceKind == 5 || devinfo.DeviceKind == 17)
                        {
                            // Devices flagged OnlyDetectIO take their state from companion
                            // photoelectric devices whose index is this index with a digit
                            // appended. For device 1203, device 12037 gives RunState, and device
                            // 12036 reading 1 sets error 97.
                            if (devinfo.OnlyDetectIO == "1")
                            {
                                devinfo.RunState = GetDevicePhotoelectric(Convert.ToInt32(devinfo.DeviceIndex + "7"));
                                if (ctime)
                                {
                                    // On a 30-second pass, 0 is written here first. The later
                                    // write with errorCode runs after it, so the database ends up
                                    // holding the computed code.
                                    UpdateErrorCode(devinfo.DeviceIndex, 0);
                                    AlterRoute(devinfo.DeviceIndex, 0);
                                }
                                if (devinfo.ErrorCode != 0)
                                {
                                    AlterRoute(devinfo.DeviceIndex, 0);
                                }
                                // Starts at 0 and becomes 97 only when the fault sensor reads
                                // exactly 1. A -1 from an unreadable sensor counts as no fault.
                                int errorCode = 0;
                                if (GetDevicePhotoelectric(Convert.ToInt32(devinfo.DeviceIndex + "6")) == 1)
                                {
                                    if(ctime)
                                    {
                                        UpdateErrorCode(devinfo.DeviceIndex, 97);
                                        AlterRoute(devinfo.DeviceIndex, 97); 
                                    }
                                    devinfo.RunState = 2;
                                    if (devinfo.ErrorCode != 97)
                                    {
                                        UpdateErrorCode(devinfo.DeviceIndex, 97);
                                        AlterRoute(devinfo.DeviceIndex, 97);
                                    }
                                    errorCode = 97;
                                }
                                if (ctime)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, errorCode);
                                    AlterRoute(devinfo.DeviceIndex, errorCode);
                                }
                                // Compared with the cached code from the previous pass, so the
                                // database and routes are touched only when the fault appears or
                                // clears.
                                if (devinfo.ErrorCode != errorCode)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, errorCode);
                                    AlterRoute(devinfo.DeviceIndex, errorCode);
                                }
                                devinfo.ErrorCode = errorCode;
                            }
                            else
                            {
                                // Otherwise state comes from the device's own feedback bytes. A
                                // null result skips the device entirely, SetDeviceInfo included.
                                int[] returnState = GetDeviceState(devinfo.DeviceIndex);
                                if (returnState == null) { continue; }
                                // Codes of 30 or more count as faults: stored as read, RunState 2,
                                // and passed to AlterRoute, which may close routes. Codes 3 to 29
                                // fall through both branches and change neither ErrorCode nor
                                // RunState.
                                if (returnState[1] >= 30)
                                {
                                    if(ctime)
                                    {
                                        // The database code is updated before AlterRoute is
                                        // called, because AlterRoute sums F_ErrorCode of the
                                        // route's devices from T_Base_Device.
                                        UpdateErrorCode(devinfo.DeviceIndex, returnState[1]);
                                        AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                    }
                                    if (returnState[1] != devinfo.ErrorCode)
                                    {
                                        UpdateErrorCode(devinfo.DeviceIndex, returnState[1]);
                                        AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                    }
                                    devinfo.ErrorCode = returnState[1];
                                    devinfo.RunState = 2;
                                }
                                else if (returnState[1] == 0 || returnState[1] == 1 || returnState[1] == 2)
                                {
                                    // Codes 0, 1 and 2 set the database error to 0 but pass the
                                    // raw value to AlterRoute, which treats any value under 30 as
                                    // healthy. Code 2 maps to RunState 5; 0 and 1 are used as the
                                    // run state directly.
                                    if(ctime)
                                    {
                                        UpdateErrorCode(devinfo.DeviceIndex, 0);
                                        AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                    }
                                    if (returnState[1] != devinfo.ErrorCode)
                                    {
                                        UpdateErrorCode(devinfo.DeviceIndex, 0);
                                        AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                    }
                                    if (returnState[1] == 2)
                                    {
                                        devinfo.RunState = 5;
                                    }
                                    else
                                        devinfo.RunState = returnState[1];
                                    devinfo.ErrorCode = returnState[1];
                                }
                                // Taken on every read, whatever the error code, and used below to
                                // find the monitor task.
                                devinfo.TaskNo = returnState[2];
                                // A SplitByte of -1 means the device has no extra byte. Otherwise
                                // bits 0 to 3 of that byte are read through the two-argument
                                // overload.
                                if (devinfo.SplitByte != -1)
                                {
                                    devinfo.SplitByte_0 = GetDevicePhotoelectric(devinfo.DeviceIndex, 0);
                                    devinfo.SplitByte_1 = GetDevicePhotoelectric(devinfo.DeviceIndex, 1);
                                    devinfo.SplitByte_2 = GetDevicePhotoelectric(devinfo.DeviceIndex, 2);
                                    devinfo.SplitByte_3 = GetDevicePhotoelectric(devinfo.DeviceIndex, 3);
                                }
                            }
                        }
                        // Kinds 1 and 4 follow the same error rules as above and also take
                        // coordinates. Kinds 2, 3, 5 and 17 never reach this block, because its
                        // kind test excludes them.
                        if (devinfo.DeviceKind == 1|| devinfo.DeviceKind ==4)
                        {
                            int[] returnState = GetDeviceState(devinfo.DeviceIndex);
                            if (returnState == null) { continue; }

                            if (returnState[1] >= 30)
                            {
                                if(ctime)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, returnState[1]);
                                    AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                }
                                if (returnState[1] != devinfo.ErrorCode)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, returnState[1]);
                                    AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                }
                                devinfo.ErrorCode = returnState[1];
                                devinfo.RunState = 2;
                            }
                            else if (returnState[1] == 0 || returnState[1] == 1 || returnState[1] == 2)
                            {
                                if(ctime)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, 0);
                                    AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                }
                                if (returnState[1] != devinfo.ErrorCode)
                                {
                                    UpdateErrorCode(devinfo.DeviceIndex, 0);
                                    AlterRoute(devinfo.DeviceIndex, returnState[1]);
                                }
                                if (returnState[1] == 2)
                                {
                                    devinfo.RunState = 5;
                                }
                                else
                                    devinfo.RunState = returnState[1];
                                devinfo.ErrorCode = returnState[1];
                            }
                            devinfo.TaskNo = returnState[2];
                            // X values above 880888 are replaced by 40. Y is stored as read.
                            if (returnState[3] > 880888) devinfo.XCoor = 40; else devinfo.XCoor = returnState[3];
                            devinfo.YCoor = returnState[4];
                        }

                        // An unreadable binding sensor returns -1. Goods are reported when either
                        // sensor reads 1, whatever the other one reads.
                        int bindingDeviceValuein = 0, bindingDeviceValueout = 0;
                        if (devinfo.BindingDevice != null)
                        {
                            // Binding devices are given as "deviceIndex.bit" strings, so the
                            // string overload reads them.
                            bindingDeviceValuein = GetDevicePhotoelectric(devinfo.BindingDevice);
                        }
                        if (devinfo.BindingDeviceOut != null)
                        {
                            bindingDeviceValueout = GetDevicePhotoelectric(devinfo.BindingDeviceOut);
                        }

                        if (bindingDeviceValuein == 1 || bindingDeviceValueout == 1)
                        {
                            devinfo.HaveGoods = true;
                        }
                        else
                        {
                            devinfo.HaveGoods = false;
                        }

                        sql.Remove(0, sql.Length);
                        // The PLC task number is looked up as F_MonitorIndex. Devices that set no
                        // TaskNo on this pass keep the cached one from earlier passes.
                        sql.Append("SELECT F_MonitorIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6, F_TxtParam FROM T_Monitor_Task WHERE (F_MonitorIndex = ").Append(devinfo.TaskNo).Append(")");

                        DataView dv1 = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        if (dv1.Count > 0)
                        {
                            if (devinfo.DeviceKind == 1)
                            {
                                // For kind 1 the location is built as row, column and layer from
                                // F_NumParam4 to F_NumParam6. For example, 3, 12 and 5 give
                                // "3排12列5层".
                                devinfo.ArrowLocation = string.Format("{0}排{1}列{2}层", dv1[0]["F_NumParam4"].ToString(),dv1[0]["F_NumParam5"].ToString(), dv1[0]["F_NumParam6"].ToString());
                            }
                            if (devinfo.DeviceKind == 4)
                            {
                                devinfo.ArrowLocation = dv1[0]["F_NumParam1"].ToString();
                            }
                            if (devinfo.DeviceKind == 2)
                            {
                                devinfo.ArrowLocation = dv1[0]["F_NumParam4"].ToString();
                            }
                            devinfo.Barcode = dv1[0]["F_TxtParam"].ToString();  //条码信息取TxtParam的值
                        }
                        else
                        {
                            // Without a matching task row, the barcode and location are cleared so
                            // stale values are not shown.
                            devinfo.Barcode = "";
                            devinfo.ArrowLocation = "";
                        }
                        dv1 = null;
                    }
                    // Reached by locked devices and by every other device that did not take one of
                    // the continue paths above.
                    CGetInfo.SetDeviceInfo(devinfo);
                    dvsql = null;
                }
            }

            catch (Exception e)
            {
                // One failing device ends the whole pass. The remaining devices are picked up
                // again on the next pass.
                CParsePLCData._CParsePLCError = "解析PLC反馈数据的记录设备状态时发生错误：" + e.Message;
            }
        }
        /// <summary>
        /// 链路切换功能
        /// </summary>
        /// <param name="devInx">设备索引</param>
        /// <param name="state">设备状态</param>
        public static bool AlterRoute(int devInx, int state) 
        {
            // Re-evaluates every route that contains the device. Only rows with F_AutoUpdate=1 and
            // the opposite F_Status are changed, so calling this again with the same state changes
            // nothing.
            try
            {
                sql.Remove(0, sql.Length);
                sql.Append("select distinct T_Base_Route.F_RouteID as F_RouteID , F_StartDevice ,F_EndDevice  from T_Base_Route_Device ,T_Base_Route "
                            + "  where T_Base_Route_Device.F_RouteID =T_Base_Route .F_RouteID and  F_DeviceIndex=").Append(devInx);
                DataView dvPriority = dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                for (int i = 0; i < dvPriority.Count; ++i)
                {
                    // A state of 30 or more can only close routes. A lower state can only reopen
                    // them.
                    if (state >= 30)
                    {
                        sql.Remove(0, sql.Length);
                        sql.Append(" SELECT T_Base_Route_Device.F_RouteIDSub, SUM(T_Base_Device.F_ErrorCode) AS ErrorCodes ")
                        .Append(" FROM T_Base_Route_Device,T_Base_Device where T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex")
                            .Append(" and T_Base_Route_Device.F_RouteID=").Append(dvPriority[i]["F_RouteID"])
                            .Append(" GROUP BY T_Base_Route_Device.F_RouteIDSub ");
                        DataView dv = dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        bool isON = false;

                        for (int j = 0; j < dv.Count; j++)
                        {
                            // The route stays open while at least one of its sub-routes sums to 0
                            // or less. For example, sub-routes summing 0 and 98 leave the route
                            // open, and sums of 98 and 35 close it.
                            if (Convert.ToInt32(dv[j]["ErrorCodes"]) <= 0)
                            {
                                isON = true;
                                break;
                            }
                        }
                        if (!isON)
                        {
                            sql.Remove(0, sql.Length);
                            sql.Append("update t_base_route set F_Status=0 where f_routeid=").Append(dvPriority[i]["F_RouteID"]
                                ).Append(" and F_Status=1 and F_AutoUpdate=1 ");
                            int res = dboRoute.ExecuteSql(sql.ToString());
                            sql.Remove(0, sql.Length);
                            sql.Append("update IO_CONTROL_ROUTE set CONTROL_ROUTE_STATUS=0 where START_DEVICE='")
                                .Append(dvPriority[i]["F_StartDevice"].ToString().Replace("'", "''")).Append("' and End_Device = '").Append(dvPriority[i]["F_EndDevice"].ToString().Replace("'", "''"))
                                .Append("' and CONTROL_ROUTE_STATUS=1");
                            // IO_CONTROL_ROUTE on the other database is updated only when this
                            // update changed a row. The match uses the same start and end devices,
                            // and start and end text has its quotes doubled.
                            if (res > 0) dboMan.ExceSQL(sql.ToString());
                        }
                    }
                    else//state<30 正常状态
                    {
                        sql.Remove(0, sql.Length);
                        // Reopening needs the whole route to be clear, not just one sub-route. The
                        // sum runs over every device row of the route.
                        sql.Append("SELECT SUM(T_Base_Device.F_ErrorCode) as errcode FROM T_Base_Device ,T_Base_Route_Device")
                            .Append(" where T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex and T_Base_Route_Device.F_RouteID=").Append(dvPriority[i]["F_RouteID"]);
                        DataView dv = dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            int ierror = 0;
                            // SUM over no rows is NULL, so IsNumeric fails and ierror stays 0. A
                            // route whose device rows are missing is therefore treated as clear.
                            if (Information.IsNumeric(dv[0]["errcode"]))
                            {
                                ierror = Convert.ToInt32(dv[0]["errcode"]);
                            }
                            if (ierror <= 0)
                            {
                                sql.Remove(0, sql.Length);
                                sql.Append("update t_base_route set F_Status=1 where f_routeid=").Append(dvPriority[i]["F_RouteID"]
                                    ).Append(" and F_Status=0 and F_AutoUpdate=1 ");
                                int res = dboRoute.ExecuteSql(sql.ToString());
                                sql.Remove(0, sql.Length);
                                sql.Append("update IO_CONTROL_ROUTE set CONTROL_ROUTE_STATUS=1 where START_DEVICE='")
                                    .Append(dvPriority[i]["F_StartDevice"].ToString().Replace("'", "''")).Append("' and End_Device = '").Append(dvPriority[i]["F_EndDevice"].ToString().Replace("'", "''"))
                                    .Append("' and CONTROL_ROUTE_STATUS=0");
                                if (res > 0) dboMan.ExceSQL(sql.ToString());
                            }
                        }
                    }
                }
                // Returns true whenever no exception occurred, including when no route changed.
                return true;
            }
            catch (Exception e)
            {
                // On failure, routes handled before the error keep their new status and the rest
                // are left as they were.
                CParsePLCData._CParsePLCError = "解析PLC反馈数据的修改路径时发生错误：" + e.Message;
                return false;
            }
        }

        private static void UpdateErrorCode(int devInx, int errorCode)
        {
            sql.Remove(0, sql.Length);
            // The F_ErrorCode <> condition means writing the current value changes no row.
            sql.Append("UPDATE T_Base_Device SET F_ErrorCode = ")
                .Append(errorCode)
                .Append(" WHERE (F_DeviceIndex = ")
                .Append(devInx).Append(")and (F_ErrorCode <> ")
                    .Append(errorCode).Append(")");
            dbo.ExceSQL(sql.ToString());
        }
        /// <summary>
        /// 根据设备索引取得对应的PLC通讯地址
        /// </summary>
        /// <param name="deviceindex">设备索引</param>
        /// <returns>PLC通讯地址</returns>
        private static string GetDeviceS7Connection(int deviceindex)
        {
            // Returns the device's connection text, or null when the index has no row. Callers use
            // it as the key into CStaticClass.MutiS7ConnReturns.
            DataView dv = dbo.ExceSQL("SELECT F_S7Connection FROM T_Base_Device WHERE (F_DeviceIndex = " + deviceindex.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
                return dv[0]["F_S7Connection"].ToString();
            else
                return null;
        }
    }
}
