/*
 * Polls the PLC feedback image in CStaticClass.AllReturns, turns it into per-device state on the
 * cached MDevice records, and opens or closes database routes to match device faults. StartListen
 * runs SetDeviceState on a background thread every 200 ms until EndListen. SetStackState and
 * SetRouteStatus are similar passes with their own rules. The readers locate a device's entries
 * either through a T_Base_Device query (GetDevicePhotoelectric, GetDeviceState) or through the
 * cached CGetInfo record (the Route variants), all offset by the first address of device 65534.
 * When a device's error code changes, or a timer kept in CStaticClass.routetime runs out,
 * UpdateErrorCode stores the code in T_Base_Device and AlterRoute then recomputes every route that
 * uses the device. Errors stay inside the class: readers return -1 or null, and the passes and
 * AlterRoute leave the message in CParsePLCError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommonClassLib;
using System.Threading;
using System.Data;
using System.Diagnostics;
using Model;
using Microsoft.VisualBasic;

namespace ControlSystem
{
   /// <summary>
   /// All members are static, so the lock objects, the three database operators, the sql builder
   /// and devinfoRoute are shared by every caller and every thread that uses the class.
   /// </summary>
   public static class CParseStack
    {
        #region 内部变量

        /// <summary>
        /// 异常信息值
        /// </summary>
        static string _CParsePLCError = "";

        /// <summary>
        /// Taken by SetDeviceState for a whole pass, so two SetDeviceState passes never overlap; it
        /// is not taken by SetStackState, SetRouteStatus or AlterRoute.
        /// </summary>
        static object LockData = new object();

        /// <summary>
        /// Taken only by SetStackState, so it orders SetStackState calls among themselves and does
        /// not exclude a SetDeviceState pass holding LockData.
        /// </summary>
        static object LockStack = new object();

        /// <summary>
        /// Reused by AlterRoute for every statement it builds; each use starts with Remove(0,
        /// Length), so text from the previous query never carries into the next one.
        /// </summary>
        static StringBuilder sql = new StringBuilder();

        /// <summary>
        /// Used by the readers that query T_Base_Device, by the lock check in SetDeviceState, by
        /// the task lookups and by UpdateErrorCode.
        /// </summary>
        static DBFactory.DBOperator dbo = new DBFactory.DBOperator();

        /// <summary>
        /// Separate operator for SetRouteStatus's lock check and for all route queries and updates
        /// in AlterRoute.
        /// </summary>
        static DBFactory.DBOperator dboRoute = new DBFactory.DBOperator();

        /// <summary>
        /// Built from the "ManConnString" and "ManDBFactory" settings; it is only used to mirror
        /// route status changes into IO_CONTROL_ROUTE.
        /// </summary>
        static DBFactory.DBOperator dboMan = new DBFactory.DBOperator("ManConnString", "ManDBFactory");

        /// <summary>
        /// Loaded once, when the class is first touched. Its Dbw2Address is the base subtracted
        /// from every absolute address to get an index into CStaticClass.AllReturns, and each
        /// reader returns -1 or null unless its DeviceKind is 28.
        /// </summary>
        static Model.MDevice devinfo28 = Model.CGetInfo.GetDeviceInfo(65534);

        /// <summary>
        /// Overwritten on every call to GetDevicePhotoelectricRoute or GetDeviceStateRoute; its
        /// content only means something inside the call that just set it.
        /// </summary>
        static Model.MDevice devinfoRoute;
        static Thread mystackthread;
        /// <summary>
        /// Polled by both listen loops between passes; EndListen sets it and StartListen clears it
        /// again.
        /// </summary>
        static bool exitThread = false;

        public static string CParsePLCError
        {
            get { return CParseStack._CParsePLCError; }
            set { CParseStack._CParsePLCError = value; }
        }

        #endregion

        #region 监听线程

        /// <summary>
        /// 启动监听线程
        /// </summary>
        private static void BeginListen()
        {
            // One cycle is a full SetDeviceState pass followed by a 200 ms wait, so the gap
            // between passes is the pass time plus 200 ms. SetDeviceState already catches its own
            // failures, so the handler below only sees exceptions that escape it.
            while (!exitThread)
            {
                try
                {
                    SetDeviceState();
                }
                catch (Exception exp)
                {
                    _CParsePLCError = exp.Message;
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// 启动监听线程
        /// </summary>
        private static void BeginListenRoute()
        {
            // Runs SetRouteStatus passes back to back with no wait until exitThread is set. After
            // an exception it records the message and starts the next pass straight away.
            while (!exitThread)
            {
                try
                {
                    SetRouteStatus();
                }
                catch (Exception exp)
                {
                    _CParsePLCError = exp.Message;
                    continue;
                }
            }
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public static void EndListen()
        {
            // The flag is set before Abort, so a loop that is between passes ends on its own.
            // Abort also stops a thread that is inside a pass, and the lock statements release
            // their locks as the abort unwinds.
            exitThread = true;
            if (mystackthread != null)
            {
                mystackthread.Abort();
                mystackthread = null;
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        public static void StartListen()
        {
            // Clearing the flag first keeps the new loop from ending at once after an earlier
            // EndListen. Only BeginListen is started here.
            exitThread = false;
            mystackthread = new Thread(new ThreadStart(BeginListen));
            // A background thread does not keep the process alive once all foreground threads have
            // ended.
            mystackthread.IsBackground = true;
            mystackthread.Start();
        }

        #endregion

        /// <summary>
        /// 获取指定设备的光电状态
        /// </summary>
        /// <param name="deviceIdx">设备编号</param>
        /// <returns>光电状态(1=有信号,0=无信号,-1=错误)</returns>
        public static int GetDevicePhotoelectric(int deviceIdx)
        {
            // Reads one sensor bit. The address and bit number come from the device's
            // T_Base_Device row, and the bit itself comes from the current contents of
            // CStaticClass.AllReturns.
            try
            {
                // The address arithmetic only works against the kind-28 package device; any other
                // kind returns -1 without touching AllReturns.
                if (devinfo28.DeviceKind == 28)//PLC PKG
                {                    int DBN_DevAdr = devinfo28.Dbw2Address;//PLC PKG DB块首地址
                    if (CStaticClass.AllReturns != null)
                    {
                        // Only rows whose kind index is 14 or 18 and that have an F_DBW2Address
                        // match; any other device, or an unknown index, gives an empty view and
                        // -1.
                        DataView DV_IOadr = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceKindIndex,F_DBWGetLength, F_DBW2Address FROM T_Base_Device WHERE ((F_DeviceKindIndex = 14) OR (F_DeviceKindIndex = 18)) and (F_DBW2Address is not NULL) and F_DeviceIndex=" + deviceIdx.ToString()).Tables[0].DefaultView;
                        int channel = 0;
                        int value = 0;
                        if (DV_IOadr.Count > 0)
                        {
                            int adr = Convert.ToInt32(DV_IOadr[0]["F_DBW2Address"]) - DBN_DevAdr;
                            // F_DBWGetLength*8-1 is taken as a bit number counted from adr,
                            // rounded by Convert.ToInt32. Example: F_DBW2Address 120 with a base
                            // of 100 gives adr 20. F_DBWGetLength 0.5 gives bit 3 of entry 20.
                            // F_DBWGetLength 1.25 gives 9, which is above 7, so the read moves to
                            // entry 21, bit 1.
                            if (Convert.ToInt32(Convert.ToDecimal(DV_IOadr[0]["F_DBWGetLength"]) * 8 - 1) > 7)
                            {
                                channel = Convert.ToInt32(Convert.ToDecimal(DV_IOadr[0]["F_DBWGetLength"]) * 8 - 1) - 8;
                                adr = adr + 1;
                            }
                            else
                            {
                                channel = Convert.ToInt32(Convert.ToDecimal(DV_IOadr[0]["F_DBWGetLength"]) * 8 - 1);
                            }
                            // An address below the package base would index before AllReturns, so
                            // it returns -1 here. An index past the end throws, and the catch also
                            // returns -1.
                            if (adr < 0 ) return -1;
                            // The result is whatever CCarryConvert.GetBitFromInteger reports for
                            // that bit of the entry.
                            value = CCarryConvert.GetBitFromInteger(CStaticClass.AllReturns[adr], channel);
                            return value;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    return -1;
                }
                return -1;
            }
            catch
            {
                // Database errors, NULL columns and out-of-range indexes all return -1, the same
                // value as a device that is not configured.
                return -1;
            }
        }
        /// <summary>
        /// 获取指定设备的光电状态
        /// </summary>
        /// <param name="deviceIdx">设备编号</param>
        /// <returns>光电状态(1=有信号,0=无信号,-1=错误)</returns>
        public static int GetDevicePhotoelectric(int deviceIdx, int abit)
        {
            try
            {
                if (devinfo28.DeviceKind == 28)//PLC PKG
                {
                    int DBN_DevAdr = devinfo28.Dbw2Address;//PLC PKG DB块首地址
                    if (CStaticClass.AllReturns != null)
                    {
                        // F_SplitByte is the absolute address of the byte to read, and abit is the
                        // bit number chosen by the caller. Rows with a negative F_SplitByte are
                        // not matched and give -1.
                        DataView DV_IOadr = dbo.ExceSQL("SELECT F_SplitByte  FROM T_Base_Device WHERE  F_DeviceIndex=" + deviceIdx.ToString() + " and F_SplitByte>=0").Tables[0].DefaultView;
                        int channel = 0;
                        int value = 0;
                        if (DV_IOadr.Count > 0)
                        {
                            int adr = Convert.ToInt32(DV_IOadr[0]["F_SplitByte"]) - DBN_DevAdr;
                            // abit 0 to 7 reads entry adr directly, and 8 to 15 reads the next
                            // entry. Example: abit 10 reads entry adr+1, bit 2.
                            if (abit > 7)
                            {
                                channel = abit - 8;
                                adr = adr + 1;
                            }
                            else
                            {
                                channel = abit;
                            }
                            // An address below the package base returns -1. An index beyond
                            // AllReturns throws, and the catch below returns -1.
                            if (adr < 0) return -1;
                            value = CCarryConvert.GetBitFromInteger(CStaticClass.AllReturns[adr], channel);
                            return value;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    return -1;
                }
                return -1;
            }
            catch (Exception exp)
            {
                // Any failure returns -1, and no message is recorded.
                return -1;
            }
        }

        /// <summary>
        /// 获取指定设备的状态信息
        /// </summary>
        /// <param name="deviceIdx">设备编号</param>
        /// <returns>状态数值数组
        /// 状态数值数组[0]=设备运动状态(0=空闲,1=入库中,2=出库中,键值为错误),[1]=设备错误码
        /// 状态数值数组[2]=作业编号,状态数值数组[3]=X坐标,状态数值数组[4]=Y坐标
        /// </returns>
        public static int[] GetDeviceState(int deviceIdx)
        {
            // Returns null whenever the device cannot be read. Callers treat null as "skip this
            // device this pass", so its cached state stays as it was.
            try
            {
                if (devinfo28.DeviceKind == 28)//PLC PKG
                {
                    int DBN_DevAdr = devinfo28.Dbw2Address;//PLC PKG DB块首地址
                    if (CStaticClass.AllReturns != null)
                    {
                        // Unlike the sensor reader, any device kind with an F_DBW2Address is
                        // matched; the kind index then selects the block layout below.
                        DataView DV_IOadr = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceKindIndex,F_DBWGetLength, F_DBW2Address FROM T_Base_Device WHERE (F_DBW2Address is not NULL) and F_DeviceIndex=" + deviceIdx.ToString()).Tables[0].DefaultView;
                        if (DV_IOadr.Count > 0)
                        {
                            // adr is the first entry of the device's block in AllReturns. Kind 1
                            // reads 12 entries from it, and a block that runs past the end of the
                            // array throws, which returns null.
                            int adr = Convert.ToInt32(DV_IOadr[0]["F_DBW2Address"]) - DBN_DevAdr;
                            decimal DBWGetLength = Convert.ToDecimal(DV_IOadr[0]["F_DBWGetLength"]);
                            // Slot [5] carries the device index. A kind index with no case below
                            // returns this array with every slot 0, [5] included.
                            int[] deviceState = new int[6];

                            // Multi-entry values are big-endian. The task number is entry adr+2
                            // shifted 8 plus adr+3, so 1 and 44 give 300. X joins adr+4 to adr+7
                            // with adr+4 highest, so 0, 0, 1, 2 give 258. Y does the same with
                            // adr+8 to adr+11.
                            switch (DV_IOadr[0]["F_DeviceKindIndex"].ToString())
                            {
                                case "1"://PLC heap
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = CStaticClass.AllReturns[adr + 7] + (CStaticClass.AllReturns[adr + 6] << 8) +
                                            (CStaticClass.AllReturns[adr + 5] << 16) + (CStaticClass.AllReturns[adr + 4] << 24);
                                        //Y
                                        deviceState[4] = CStaticClass.AllReturns[adr + 11] + (CStaticClass.AllReturns[adr + 10] << 8) +
                                             (CStaticClass.AllReturns[adr + 9] << 16) + (CStaticClass.AllReturns[adr + 8] << 24);
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                                // Kinds 2 and 3 share a four-entry layout, and their X and Y are
                                // reported as 0.
                                case "3"://PLC front shuffle
                                case "2"://PLC back shuffle
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = 0;
                                        //Y
                                        deviceState[4] = 0;
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                                // Kind 4 has X in adr+4 to adr+7, and Y stays 0.
                                case "4"://PLC elevator
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = CStaticClass.AllReturns[adr + 7] + (CStaticClass.AllReturns[adr + 6] << 8) +
                                            (CStaticClass.AllReturns[adr + 5] << 16) + (CStaticClass.AllReturns[adr + 4] << 24);
                                        //Y
                                        deviceState[4] = 0;
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                                // Kind 5 reports only state and error code, and its task number is
                                // 0.
                                case "5"://PLC stand
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = 0;
                                        //X
                                        deviceState[3] = 0;
                                        //Y
                                        deviceState[4] = 0;
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                            }
                            return deviceState;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                // Query failures and index overruns both return null.
                return null;
            }
        }

        /// <summary>
        /// 获取路径中设备的光电状态
        /// </summary>
        /// <param name="deviceIdx">设备编号</param>
        /// <returns>光电状态(1=有信号,0=无信号,-1=错误)</returns>
        public static int GetDevicePhotoelectricRoute(int deviceIdx)
        {
            // Same bit arithmetic as GetDevicePhotoelectric, but the address, length and kind come
            // from the cached CGetInfo record, so no T_Base_Device query runs.
            try
            {
                if (devinfo28.DeviceKind == 28)//PLC PKG
                {
                    int DBN_DevAdr = devinfo28.Dbw2Address;//PLC PKG DB块首地址
                    if (CStaticClass.AllReturns != null)
                    {
                        // The record is kept in the shared devinfoRoute field. If the lookup
                        // throws or gives no record, the catch returns -1.
                        devinfoRoute = CGetInfo.GetDeviceInfo(deviceIdx);
                        int channel = 0;
                        int value = 0;
                        // Only sensor kinds 14 and 18 are read; every other kind returns -1.
                        if (devinfoRoute.DeviceKind == 14 || devinfoRoute.DeviceKind == 18)
                        {
                            // Example: Dbw2Address 120 with base 100 and Dbw2Getlength 1.25 gives
                            // bit 9, so the read moves to entry 21, bit 1.
                            int adr = devinfoRoute.Dbw2Address - DBN_DevAdr;
                            if (Convert.ToInt32(devinfoRoute.Dbw2Getlength * 8 - 1) > 7)
                            {
                                channel = Convert.ToInt32(devinfoRoute.Dbw2Getlength * 8 - 1) - 8;
                                adr = adr + 1;
                            }
                            else
                            {
                                channel = Convert.ToInt32(devinfoRoute.Dbw2Getlength * 8 - 1);
                            }
                            if (adr < 0) return -1;
                            value = CCarryConvert.GetBitFromInteger(CStaticClass.AllReturns[adr], channel);
                            return value;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    return -1;
                }
                return -1;
            }
            catch
            {
                // Any failure returns -1.
                return -1;
            }
        }

        /// <summary>
        /// 获取路径中设备的状态信息
        /// </summary>
        /// <param name="deviceIdx">设备编号</param>
        /// <returns>状态数值数组
        /// 状态数值数组[0]=设备运动状态(0=空闲,1=入库中,2=出库中,键值为错误),[1]=设备错误码
        /// 状态数值数组[2]=作业编号,状态数值数组[3]=X坐标,状态数值数组[4]=Y坐标
        /// </returns>
        public static int[] GetDeviceStateRoute(int deviceIdx)
        {
            // Cache-based counterpart of GetDeviceState, used by SetRouteStatus.
            try
            {
                if (devinfo28.DeviceKind == 28)//PLC PKG
                {

                    int DBN_DevAdr = devinfo28.Dbw2Address;//PLC PKG DB块首地址
                    if (CStaticClass.AllReturns != null)
                    {
                        devinfoRoute = CGetInfo.GetDeviceInfo(deviceIdx);
                        // A cached Dbw2Address of -1 means the device has no feedback block, and
                        // it returns null.
                        if (devinfoRoute.Dbw2Address != -1)
                        {
                            int adr = devinfoRoute.Dbw2Address - DBN_DevAdr;
                            decimal DBWGetLength = devinfoRoute.Dbw2Getlength;
                            int[] deviceState = new int[6];

                            // The layouts match GetDeviceState for kinds 1 to 4. There is no case
                            // for kind 5, so a kind-5 device, like any other unlisted kind, gets
                            // an array of zeros here.
                            switch (devinfoRoute.DeviceKind.ToString())
                            {
                                case "1"://PLC 堆垛机
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = CStaticClass.AllReturns[adr + 7] + (CStaticClass.AllReturns[adr + 6] << 8) +
                                            (CStaticClass.AllReturns[adr + 5] << 16) + (CStaticClass.AllReturns[adr + 4] << 24);
                                        //Y
                                        deviceState[4] = CStaticClass.AllReturns[adr + 11] + (CStaticClass.AllReturns[adr + 10] << 8) +
                                             (CStaticClass.AllReturns[adr + 9] << 16) + (CStaticClass.AllReturns[adr + 8] << 24);
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                                case "3":
                                case "2"://PLC 前穿梭车
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = 0;
                                        //Y
                                        deviceState[4] = 0;
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                                case "4"://PLC 提升机
                                    {
                                        //设备状态
                                        deviceState[0] = CStaticClass.AllReturns[adr];
                                        //错误代码
                                        deviceState[1] = CStaticClass.AllReturns[adr + 1];
                                        //任务号
                                        deviceState[2] = (CStaticClass.AllReturns[adr + 2] << 8) + CStaticClass.AllReturns[adr + 3];
                                        //X
                                        deviceState[3] = CStaticClass.AllReturns[adr + 7] + (CStaticClass.AllReturns[adr + 6] << 8) +
                                            (CStaticClass.AllReturns[adr + 5] << 16) + (CStaticClass.AllReturns[adr + 4] << 24);
                                        //Y
                                        deviceState[4] = 0;
                                        //设备索引必填
                                        deviceState[5] = deviceIdx;
                                        break;
                                    }
                            }
                            // Kinds 2 and 3 come back with X and Y at 0, and kind 4 with Y at 0.
                            return deviceState;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                // Failures return null, and the caller skips the device for this pass.
                return null;
            }
        }

        /// <summary>
        /// 设置设备的状态信息
        /// </summary>
        public static void SetStackState()
        {
            // The whole pass runs under LockStack, so the lock is held for every database query
            // made inside the loop.
            lock (LockStack)
            {
                try
                {
                    DateTime dt1 = DateTime.Now;
                    bool updaterouteerrorcode = false;
                    bool exexceRoute = true;
                    // Both branches leave updaterouteerrorcode false, so here only a changed error
                    // code leads to UpdateErrorCode and AlterRoute. Passing the 30-second mark
                    // still restamps CStaticClass.routetime, which SetDeviceState and
                    // SetRouteStatus measure their own intervals from.
                    if ((CStaticClass.routetime.AddSeconds(30) <= DateTime.Now))
                    {
                        updaterouteerrorcode = false;
                        CStaticClass.routetime = DateTime.Now;
                    }
                    foreach (MDevice devInfo in CGetInfo.DeviceInfo.Values)
                    {
                        DateTime dt0 = DateTime.Now;
                        // Only devices of kind 1 continue past this point.
                        if (devInfo.DeviceKind != 1)
                        {
                            continue;
                        }

                        //没有货的电机进行解析
                        if (devInfo.DeviceKind == 14 || devInfo.DeviceKind == 18)
                        {
                            continue;
                        }
                        //没有货的电机进行解析
                        if (devInfo.DeviceKind == 2 || devInfo.DeviceKind == 3 || devInfo.DeviceKind == 5 ||
                            devInfo.DeviceKind == 17)
                        {
                            continue;
                        }
                        //获得设备状态
                        if (devInfo.DeviceKind == 1 || devInfo.DeviceKind == 4)
                        {
                            //堆垛机 穿梭车  提升机 能够进行解析
                            int[] deviceState = GetDeviceState(devInfo.DeviceIndex);
                            // A null result means the feedback could not be read. The rest of the
                            // loop body, including the goods, task and run-state updates, is
                            // skipped for this device.
                            if (deviceState == null)
                            {
                                continue;
                            }

                            // 30 and above is the fault range, and RunState becomes 2. Comparing
                            // with the cached ErrorCode makes the write and route recalculation
                            // happen once per change: a new code 45 after 0 writes 45, and the
                            // routes close if no sub-route is clear.
                            if (deviceState[1] >= 30)
                            {
                                if (updaterouteerrorcode)
                                {
                                    UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                    AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                }
                                if (deviceState[1] == devInfo.ErrorCode)
                                { }
                                else
                                {
                                    // UpdateErrorCode must run before AlterRoute, because
                                    // AlterRoute sums F_ErrorCode from T_Base_Device and would
                                    // otherwise see the old code.
                                    UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                    AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                }
                                devInfo.ErrorCode = deviceState[1];
                                devInfo.RunState = 2;
                            }

                            else
                            {
                                // Codes 0, 1 and 2 count as normal. The stored code is reset to 0,
                                // while the raw code still goes to AlterRoute, where anything
                                // below 30 takes the reopen branch. Codes 3 to 29 match neither
                                // branch and leave ErrorCode and RunState unchanged.
                                if (deviceState[1] == 0 || deviceState[1] == 1 || deviceState[1] == 2)
                                {
                                    if (updaterouteerrorcode)
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, 0);
                                        AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                    }
                                    if (deviceState[1] == devInfo.ErrorCode)
                                    { }
                                    else
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, 0);
                                        AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                    }
                                    // RunState is taken from the error-code slot [1], not the
                                    // state slot [0]: 0 gives 0, 1 gives 1 and 2 gives 5.
                                    if (deviceState[1] == 2)
                                    {
                                        devInfo.RunState = 5;
                                    }
                                    else
                                    {
                                        devInfo.RunState = deviceState[1];
                                    }
                                    
                                    // The raw code is cached, not the 0 written to the database. A
                                    // move between normal codes, such as 1 to 2, therefore still
                                    // triggers a rewrite and a route check.
                                    devInfo.ErrorCode = deviceState[1];
                                }//end if 正常
                            }

                            // TaskNo, XCoor and YCoor are refreshed for every readable device,
                            // whatever its code; TaskNo keys the T_Monitor_Task lookup below.
                            devInfo.TaskNo = deviceState[2];
                            devInfo.XCoor = deviceState[3];
                            devInfo.YCoor = deviceState[4];

                        }//end if 堆垛机        
                        int inDevState = 0;
                        int outDevState = 0;
                        string[] arrBindingDevicce;

                        // A binding is written as "index.channel". For example, "12.3" reads bit 3
                        // of the byte at device 12's F_SplitByte.
                        char[] splitChar = { '.' };
                        int BindingDeviceIndex = 0;
                        int BindingDeviceChannel = 0;
                        //判断入库口state
                        if (devInfo.BindingDevice != null)
                        {
                            // A part that does not parse leaves 0. A string with no '.' makes
                            // index [1] throw, and the outer catch then ends the pass for all
                            // remaining devices.
                            arrBindingDevicce = devInfo.BindingDevice.Split(splitChar);
                            int.TryParse(arrBindingDevicce[0], out BindingDeviceIndex);
                            int.TryParse(arrBindingDevicce[1], out BindingDeviceChannel);
                            inDevState = GetDevicePhotoelectric(BindingDeviceIndex, BindingDeviceChannel);
                        }
                        //判断出库口state
                        if (devInfo.BindingDeviceOut != null)
                        {
                            arrBindingDevicce = devInfo.BindingDeviceOut.Split(splitChar);
                            int.TryParse(arrBindingDevicce[0], out BindingDeviceIndex);
                            int.TryParse(arrBindingDevicce[1], out BindingDeviceChannel);
                            outDevState = GetDevicePhotoelectric(BindingDeviceIndex, BindingDeviceChannel);
                        }

                        // The two readings can include -1 for errors. Goods are reported when
                        // either sensor reads 1, whatever the other one reads.
                        if (inDevState == 1 || outDevState == 1)
                        {
                            devInfo.HaveGoods = true;
                        }
                        else
                        {
                            devInfo.HaveGoods = false;
                        }
                        //关联任务
                        DataView taskInfo = dbo.ExceSQL(@"SELECT F_MonitorIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6, F_TxtParam FROM T_Monitor_Task WHERE (F_MonitorIndex = " + devInfo.TaskNo.ToString() + ")").Tables[0].DefaultView;
                        if (taskInfo.Count > 0)
                        {
                            if (devInfo.DeviceKind == 1)
                            {
                                // Kind 1 shows the location as row, column and layer text:
                                // parameters 2, 15 and 3 give "2排15列3层". Kinds 4 and 2 take one
                                // parameter as is.
                                devInfo.ArrowLocation = taskInfo[0]["F_NumParam4"].ToString() + "排" +
                                    taskInfo[0]["F_NumParam5"].ToString() + "列" + taskInfo[0]["F_NumParam6"].ToString() + "层";
                            }
                            if (devInfo.DeviceKind == 4)
                            {
                                devInfo.ArrowLocation = taskInfo[0]["F_NumParam1"].ToString();
                            }
                            if (devInfo.DeviceKind == 2)
                            {
                                devInfo.ArrowLocation = taskInfo[0]["F_NumParam4"].ToString();
                            }
                            devInfo.Barcode = taskInfo[0]["F_TxtParam"].ToString();
                        }
                        else
                        {
                            devInfo.Barcode = "";
                            devInfo.ArrowLocation = "";
                        }
                        taskInfo = null;

                        // The record is handed back to CGetInfo before the run-state report, which
                        // reads RunState and LastRunState from the same object.
                        CGetInfo.SetDeviceInfo(devInfo);

                        #region 站台 提升机 本地报警和远程报警最后一条记录

                        if (exexceRoute)
                        {
                            if (devInfo.DeviceKind == 1 || devInfo.DeviceKind == 2 || devInfo.DeviceKind == 3 ||
                                devInfo.DeviceKind == 5)
                            {
                                // For kinds 1, 2, 3 and 5 the reported state folds RunState 0 and
                                // 5 into 0 and RunState 4 into 3. For example, RunState 5 from
                                // error code 2 is reported as 0.
                                int LastRunState1 = 0;
                                if (devInfo.RunState == 0 || devInfo.RunState == 5)
                                {
                                    LastRunState1 = 0;
                                }
                                else if (devInfo.RunState == 4)
                                {
                                    LastRunState1 = 3;
                                }
                                else
                                {
                                    LastRunState1 = devInfo.RunState;
                                }
                                // SetDeviceLastRunState is only called when the folded value
                                // differs from LastRunState, so a device whose state has not
                                // changed causes no report.
                                if (devInfo.LastRunState != LastRunState1)
                                {
                                    //根据设备主键，匹配PLC，修改设备状态
                                    try
                                    {
                                        string ErrTime = DateTime.Now.ToString("u");
                                        ErrTime = ErrTime.Substring(0, ErrTime.Length - 1);
                                        devInfo.LastRunState = LastRunState1;
                                        CGetInfo.SetDeviceLastRunState(devInfo);
                                    }
                                    catch (Exception exp)
                                    {
                                        // A failed report is recorded with the device index, and
                                        // the loop goes on to the next device.
                                        _CParsePLCError = string.Format("上报设备{0}的设备状态时发生错误:{1}", devInfo.DeviceIndex, exp.Message); ;
                                    }

                                }
                            }
                        }
                        #endregion
                        DateTime dt2 = DateTime.Now;
                        // Per-device elapsed time goes to the trace listeners, followed after the
                        // loop by the time for the whole pass.
                        Trace.WriteLine(devInfo.DeviceName + "*****" + (dt2 - dt0).ToString());

                    }//设备循环结束
                    DateTime dt3 = DateTime.Now;
                    Trace.WriteLine("SetStackState" + (dt3 - dt1).ToString());
                }
                catch (Exception exp1)
                {
                    // Any exception not caught above ends the pass for the remaining devices. The
                    // lock is released when the lock block is left.
                    _CParsePLCError = "解析PLC反馈数据的记录设备状态时发生错误：" + exp1.Message;
                }
            }
        }

        /// <summary>
        /// 设置设备的状态信息
        /// </summary>
        public static void SetDeviceState()
        {
            // This pass runs on the listen thread, and any direct caller has to wait for the
            // running pass to finish.
            lock (LockData)
            {
                try
                {
                    DateTime dt1 = DateTime.Now;
                    bool updaterouteerrorcode = false;
                    bool exexceRoute = true;
                    // Every 30 seconds the current code is written and the routes recalculated
                    // even if unchanged, so T_Base_Device and route status are rewritten from the
                    // cache. SetStackState and SetRouteStatus restamp the same
                    // CStaticClass.routetime, so a pass of either restarts this interval.
                    if ((CStaticClass.routetime.AddSeconds(30) <= DateTime.Now))
                    {
                        updaterouteerrorcode = true;
                        CStaticClass.routetime = DateTime.Now;
                    }
                    foreach (MDevice devInfo in CGetInfo.DeviceInfo.Values)
                    {
                        // Only kind-1 devices are processed here; every other device is left
                        // untouched by this pass.
                        if (devInfo.DeviceKind != 1 )
                        {
                            continue;
                        }
                        // A device whose F_LockedState is -1 is treated as locked and takes code
                        // 98 in place of its PLC feedback.
                        DataView dv = dbo.ExceSQL("SELECT F_DeviceIndex FROM T_Base_Device WHERE (F_LockedState = - 1) and F_DeviceIndex=" + devInfo.DeviceIndex.ToString()).Tables[0].DefaultView;
                        if (dv.Count > 0)////判断是否锁定
                        {
                            // 98 is at or above 30, so AlterRoute takes the closing branch for
                            // every route the device is on.
                            if (updaterouteerrorcode)
                            {
                                UpdateErrorCode(devInfo.DeviceIndex, 98);
                                AlterRoute(devInfo.DeviceIndex, 98);
                            }
                            if (devInfo.ErrorCode == 98)
                            { }
                            else
                            {
                                UpdateErrorCode(devInfo.DeviceIndex, 98);
                                AlterRoute(devInfo.DeviceIndex, 98);
                                // RunState 4 is only set when the cached code first turns into 98,
                                // and the run-state report folds it into 3.
                                devInfo.RunState = 4;
                                
                            }
                            // The locked branch skips feedback, goods and task updates, but the
                            // record is still stored and its run state reported below.
                            devInfo.ErrorCode = 98;
                        }
                        else
                        {
//没有货的电机进行解析
                            if (devInfo.DeviceKind == 14 || devInfo.DeviceKind == 18)
                            {
                                continue;
                            }
                            //没有货的电机进行解析
                            if (devInfo.DeviceKind == 2 || devInfo.DeviceKind == 3 || devInfo.DeviceKind == 5 ||
                                devInfo.DeviceKind == 17)
                            {
                                if (devInfo.OnlyDetectIO == "1")
                                {
                                    devInfo.RunState = CParseStack.GetDevicePhotoelectric(System.Convert.ToInt32(devInfo.DeviceIndex.ToString() + "7"));

                                    if (updaterouteerrorcode)
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, 0);
                                        AlterRoute(devInfo.DeviceIndex, 0);
                                    }
                                    if (devInfo.ErrorCode != 0)
                                    {
                                        AlterRoute(devInfo.DeviceIndex, 0);
                                    }
                                    int errorcode = 0;
                                    if (CParseStack.GetDevicePhotoelectric(System.Convert.ToInt32(devInfo.DeviceIndex.ToString() + "6")) == 1)
                                    {

                                        if (updaterouteerrorcode)
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, 97);
                                            AlterRoute(devInfo.DeviceIndex, 97);
                                        }
                                        {
                                            devInfo.RunState = 2;
                                        }
                                        if (devInfo.ErrorCode == 97)
                                        { }
                                        else
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, 97);
                                            AlterRoute(devInfo.DeviceIndex, 97);
                                        }
                                        errorcode = 97;
                                    }

                                    if (updaterouteerrorcode)
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, errorcode);
                                        AlterRoute(devInfo.DeviceIndex, errorcode);
                                    }
                                    if (devInfo.ErrorCode == errorcode)
                                    { }
                                    else
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, errorcode);
                                        AlterRoute(devInfo.DeviceIndex, errorcode);
                                    }
                                    devInfo.ErrorCode = errorcode;


                                }
                                else
                                {
                                    int[] deviceState = GetDeviceState(devInfo.DeviceIndex);

                                    if (deviceState == null)
                                    {
                                        continue;
                                    }

                                    if (deviceState[1] >= 30)
                                    {

                                        if (updaterouteerrorcode)
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }
                                        if (deviceState[1] == devInfo.ErrorCode)
                                        { }
                                        else
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }
                                        devInfo.ErrorCode = deviceState[1];
                                        devInfo.RunState = 2;

                                    }

                                    else
                                    {
                                        if (deviceState[1] == 0 || deviceState[1] == 1 || deviceState[1] == 2)
                                        {
                                            if (updaterouteerrorcode)
                                            {
                                                UpdateErrorCode(devInfo.DeviceIndex, 0);
                                                AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                            }
                                            if (deviceState[1] == 2)
                                            {
                                                devInfo.RunState = 5;
                                            }
                                            else
                                            {
                                                devInfo.RunState = deviceState[1];
                                            }
                                            devInfo.ErrorCode = deviceState[1];
                                        }

                                    }
                                    devInfo.TaskNo = deviceState[2];
                                    if (devInfo.SplitByte != -1)
                                    {
                                        devInfo.SplitByte_0 = GetDevicePhotoelectric(devInfo.DeviceIndex, 0);
                                        devInfo.SplitByte_1 = GetDevicePhotoelectric(devInfo.DeviceIndex, 1);
                                        devInfo.SplitByte_2 = GetDevicePhotoelectric(devInfo.DeviceIndex, 2);
                                        devInfo.SplitByte_3 = GetDevicePhotoelectric(devInfo.DeviceIndex, 3);
                                    }
                                }
                            }
                            // Kinds 1 and 4 follow the same fault and normal rules as
                            // SetStackState, with the timed resend added.
                            if (devInfo.DeviceKind == 1 || devInfo.DeviceKind == 4)
                            {
                                //堆垛机 穿梭车  提升机 能够进行解析
                                int[] deviceState = GetDeviceState(devInfo.DeviceIndex);
                                if (deviceState == null)
                                {
                                    continue;
                                }

                                if (deviceState[1] >= 30)
                                {
                                    // The timed resend and the change check can both fire in one
                                    // pass and call AlterRoute twice; the second database write is
                                    // a no-op because of the WHERE clause in UpdateErrorCode.
                                    if (updaterouteerrorcode)
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                        AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                    }
                                    if (deviceState[1] == devInfo.ErrorCode)
                                    { }
                                    else
                                    {
                                        UpdateErrorCode(devInfo.DeviceIndex, deviceState[1]);
                                        AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                    }
                                    devInfo.ErrorCode = deviceState[1];
                                    devInfo.RunState = 2;
                                }

                                else
                                {
                                    // Codes 3 to 29 again leave ErrorCode and RunState unchanged,
                                    // while TaskNo and the coordinates still refresh.
                                    if (deviceState[1] == 0 || deviceState[1] == 1 || deviceState[1] == 2)
                                    {
                                        if (updaterouteerrorcode)
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, 0);
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }
                                        if (deviceState[1] == devInfo.ErrorCode)
                                        { }
                                        else
                                        {
                                            UpdateErrorCode(devInfo.DeviceIndex, 0);
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }
                                        if (deviceState[1] == 2)
                                        {
                                            devInfo.RunState = 5;
                                        }
                                        else
                                        {
                                            devInfo.RunState = deviceState[1];
                                        }
                                        devInfo.ErrorCode = deviceState[1];
                                    }//end if 正常
                                }

                                devInfo.TaskNo = deviceState[2];
                                devInfo.XCoor = deviceState[3];
                                devInfo.YCoor = deviceState[4];

                            }//end if 堆垛机        
                            int inDevState = 0;
                            int outDevState = 0;
                            string[] arrBindingDevicce;

                            char[] splitChar = { '.' };
                            int BindingDeviceIndex = 0;
                            int BindingDeviceChannel = 0;
                            //判断入库口state
                            if (devInfo.BindingDevice != null)
                            {
                                // A malformed binding string throws here and ends the pass for
                                // every device after this one.
                                arrBindingDevicce = devInfo.BindingDevice.Split(splitChar);
                                int.TryParse(arrBindingDevicce[0], out BindingDeviceIndex);
                                int.TryParse(arrBindingDevicce[1], out BindingDeviceChannel);
                                inDevState = GetDevicePhotoelectric(BindingDeviceIndex, BindingDeviceChannel);
                            }
                            //判断出库口state
                            if (devInfo.BindingDeviceOut != null)
                            {
                                arrBindingDevicce = devInfo.BindingDeviceOut.Split(splitChar);
                                int.TryParse(arrBindingDevicce[0], out BindingDeviceIndex);
                                int.TryParse(arrBindingDevicce[1], out BindingDeviceChannel);
                                outDevState = GetDevicePhotoelectric(BindingDeviceIndex, BindingDeviceChannel);
                            }

                            if (inDevState == 1 || outDevState == 1)
                            {
                                devInfo.HaveGoods = true;
                            }
                            else
                            {
                                devInfo.HaveGoods = false;
                            }
                            //关联任务
                            DataView taskInfo = dbo.ExceSQL(@"SELECT F_MonitorIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6, F_TxtParam FROM T_Monitor_Task WHERE (F_MonitorIndex = " + devInfo.TaskNo.ToString() + ")").Tables[0].DefaultView;
                            if (taskInfo.Count > 0)
                            {
                                if (devInfo.DeviceKind == 1)
                                {
                                    devInfo.ArrowLocation = taskInfo[0]["F_NumParam4"].ToString() + "排" +
                                        taskInfo[0]["F_NumParam5"].ToString() + "列" + taskInfo[0]["F_NumParam6"].ToString() + "层";
                                }
                                if (devInfo.DeviceKind == 4)
                                {
                                    devInfo.ArrowLocation = taskInfo[0]["F_NumParam1"].ToString();
                                }
                                if (devInfo.DeviceKind == 2)
                                {
                                    devInfo.ArrowLocation = taskInfo[0]["F_NumParam4"].ToString();
                                }
                                devInfo.Barcode = taskInfo[0]["F_TxtParam"].ToString();
                            }
                            else
                            {
                                devInfo.Barcode = "";
                                devInfo.ArrowLocation = "";
                            }
                            taskInfo = null;

                        }

                        // Stored for locked and unlocked devices alike, before the run-state
                        // report reads RunState.
                        CGetInfo.SetDeviceInfo(devInfo);
                        dv = null;

                        if (exexceRoute)
                        {
                            if (devInfo.DeviceKind == 1 || devInfo.DeviceKind == 2 || devInfo.DeviceKind == 3 ||
                                devInfo.DeviceKind == 5)
                            {
                                int LastRunState1 = 0;
                                if (devInfo.RunState == 0 || devInfo.RunState == 5)
                                {
                                    LastRunState1 = 0;
                                }
                                else if (devInfo.RunState == 4)
                                {
                                    LastRunState1 = 3;
                                }
                                else
                                {
                                    LastRunState1 = devInfo.RunState;
                                }
                                // A RunState of 4 set in the locked branch is reported as 3, and a
                                // later unlock back to 0 or 5 reports 0.
                                if (devInfo.LastRunState != LastRunState1)
                                {
                                    //根据设备主键，匹配PLC，修改设备状态
                                    try
                                    {
                                        string ErrTime = DateTime.Now.ToString("u");
                                        ErrTime = ErrTime.Substring(0, ErrTime.Length - 1);
                                        {
                                            devInfo.LastRunState = LastRunState1;
                                            CGetInfo.SetDeviceLastRunState(devInfo);
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        // The device index is kept in the message, and the loop
                                        // continues.
                                        _CParsePLCError = string.Format("上报设备{0}的设备状态时发生错误:{1}", devInfo.DeviceIndex, exp.Message); ;
                                    }

                                }


                            }
                        }

                    }//设备循环结束
                    DateTime dt3 = DateTime.Now;
                    // Total pass time is traced.
                    Trace.WriteLine("CPARSEStack" + (dt3 - dt1).ToString());
                }
                catch (Exception exp1)
                {
                    // Any other exception ends the pass for the remaining devices, and LockData is
                    // released.
                    _CParsePLCError = "解析PLC反馈数据的记录设备状态时发生错误：" + exp1.Message;
                }
            }
        }

        /// <summary>
        /// Recalculates route status from device feedback and cached codes. It never calls
        /// UpdateErrorCode, so the route sums depend on F_ErrorCode values written by the other
        /// passes. Unlike them, it takes no lock and covers every device kind.
        /// </summary>
        public static void SetRouteStatus()
        {
            try
            {
                bool updaterouteerrorcode = false;
                // The resend interval is 60 seconds, measured from the same CStaticClass.routetime
                // that the 30-second passes restamp.
                if ((CStaticClass.routetime.AddSeconds(60) <= DateTime.Now))
                {
                    updaterouteerrorcode = true;
                    CStaticClass.routetime = DateTime.Now;
                }
                foreach (MDevice devInfo in CGetInfo.DeviceInfo.Values)
                {
                    // Uses dboRoute, the same operator as AlterRoute, rather than dbo.
                    DataView dv = dboRoute.ExceSQL("SELECT F_DeviceIndex FROM T_Base_Device WHERE (F_LockedState = - 1) and F_DeviceIndex=" + devInfo.DeviceIndex.ToString()).Tables[0].DefaultView;
                    if (dv.Count > 0)////判断是否锁定
                    {
                        if (updaterouteerrorcode) 
                        AlterRoute(devInfo.DeviceIndex, 98);
                        devInfo.RunState = 4;

                        // This method never stores 98 in ErrorCode. The change check therefore
                        // fires on every pass until another pass caches 98 for the device.
                        if (devInfo.ErrorCode != 98)
                        {
                            AlterRoute(devInfo.DeviceIndex, 98);
                        }
                    }
                    else 
                    {
                        // Sensor kinds 14 and 18 only get their current bit stored in
                        // DeviceVisual, with -1 on a failed read, and their routes are left alone.
                        if (devInfo.DeviceKind == 14 || devInfo.DeviceKind == 18)
                        {
                            //条码回复式 放在此处
                            devInfo.DeviceVisual = CParseStack.GetDevicePhotoelectricRoute(devInfo.DeviceIndex);
                            continue;
                        }
                        else
                        {
                            if (devInfo.DeviceKind == 2 || devInfo.DeviceKind == 3)
                            {
                                if (devInfo.OnlyDetectIO == "1")
                                {
                                    // The run sensor is the device index with "4" appended as
                                    // text, so device 21 reads device 214. A failed read stores -1
                                    // in RunState.
                                    devInfo.RunState = CParseStack.GetDevicePhotoelectricRoute(System.Convert.ToInt32(devInfo.DeviceIndex.ToString() + "4"));

                                    // The cached code follows the fault sensor: 97 while it is set,
                                    // 0 once it clears, so each change alters the routes once.
                                    if (CParseStack.GetDevicePhotoelectricRoute(System.Convert.ToInt32(devInfo.DeviceIndex.ToString() + "10")) == 1)
                                    {
                                        if (updaterouteerrorcode)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, 97);
                                        }
                                        devInfo.RunState = 2;
                                        if (devInfo.ErrorCode != 97)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, 97);
                                        }
                                        devInfo.ErrorCode = 97;
                                    }
                                    else
                                    {
                                        if (updaterouteerrorcode)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, 0);
                                        }
                                        if (devInfo.ErrorCode != 0)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, 0);
                                        }
                                        devInfo.ErrorCode = 0;
                                    }

                                }
                                else
                                {
                                    // Codes are not cached for these kinds here, so the change
                                    // checks below compare with whatever ErrorCode the other
                                    // passes stored.
                                    int[] deviceState = GetDeviceStateRoute(devInfo.DeviceIndex);

                                    if (deviceState == null)
                                    {
                                        continue;
                                    }

                                    // The timed resend runs before the change check, so one pass
                                    // may call AlterRoute twice with the same code.
                                    if (updaterouteerrorcode)
                                    {
                                        AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                    }

                                    // Codes 3 to 29 fall in neither branch and reach AlterRoute
                                    // only through the timed resend.
                                    if (deviceState[1] >= 30)
                                    {
                                        if (deviceState[1] != devInfo.ErrorCode)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }

                                    }

                                    else
                                    {
                                        if (deviceState[1] == 0 || deviceState[1] == 1 || deviceState[1] == 2)
                                        {
                                            if (deviceState[1] != devInfo.ErrorCode)
                                            {
                                                AlterRoute(devInfo.DeviceIndex, deviceState[1]);

                                            }

                                        }

                                    }

                                }
                            }
                            // Kinds 1 and 4 are route-checked on any difference from the cached
                            // code, including codes 3 to 29.
                            if (devInfo.DeviceKind == 1 || devInfo.DeviceKind == 4)
                            {
                                //堆垛机 穿梭车  提升机 能够进行解析
                                int[] deviceState = GetDeviceStateRoute(devInfo.DeviceIndex);
                                if (deviceState == null)
                                {
                                    continue;
                                }

                                if (updaterouteerrorcode)
                                {
                                    AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                }

                                // An equal code triggers nothing beyond the timed resend.
                                if (deviceState[1] != devInfo.ErrorCode)
                                {
                                    AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                }
                                else
                                {
                                    if (deviceState[1] == 0 || deviceState[1] == 1 || deviceState[1] == 2)
                                    {
                                        if (deviceState[1] != devInfo.ErrorCode)
                                        {
                                            AlterRoute(devInfo.DeviceIndex, deviceState[1]);
                                        }

                                    }

                                }

                            }
                        }
                    }
                }//设备循环结束
            }
            catch (Exception exp)
            {
                // Any exception ends the pass for the remaining devices, and its message is kept.
                _CParsePLCError = "解析PLC反馈数据，修改路径时发生错误：" + exp.Message;
            }
        }

        /// <summary>
        /// 根据设备错误状态进行路径的切割
        /// </summary>
        /// <param name="devInx">设备主键</param>
        /// <param name="state">当前设备状态</param>
        /// <returns>是否成功</returns>
        public static bool AlterRoute(Int32 devInx, Int32 state)
        {
            // Every route that lists the device in T_Base_Route_Device is recalculated from the
            // codes already stored in T_Base_Device. The state argument only chooses between the
            // closing check and the reopening check.
            try
            {
                sql.Remove(0, sql.Length);
                sql.Append("select distinct F_RouteID from T_Base_Route_Device where F_DeviceIndex=").Append(devInx);
                System.Data.DataView _dtRouteID = dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                //修改当前路径状态
                //将设备状态反馈带路径 根据IO结果反馈
                for (int i = 0; i < _dtRouteID.Count; i++)
                {
                    // 30 and above is treated as a fault, so the question becomes whether any
                    // sub-route of the route is still clear.
                    if (state >= 30)
                    {
                        sql.Remove(0, sql.Length);
                        // Codes are summed per F_RouteIDSub, and a sub-route summing to 0 or less
                        // counts as clear.
                        sql.Append(" SELECT T_Base_Route_Device.F_RouteIDSub, SUM(T_Base_Device.F_ErrorCode) AS ErrorCodes ")
                            .Append(" FROM T_Base_Route_Device,T_Base_Device where T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex")
                            .Append(" and T_Base_Route_Device.F_RouteID=").Append(_dtRouteID[i]["F_RouteID"])
                            .Append(" GROUP BY T_Base_Route_Device.F_RouteIDSub ");

                        System.Data.DataView dvRoute =
                            dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        // A NULL sum makes Convert.ToInt32 throw, which ends the call with false.
                        bool flag = false;
                        for (int j = 0; j < dvRoute.Count; j++)
                        {
                            if (Convert.ToInt32(dvRoute[j]["ErrorCodes"]) <= 0)
                            {
                                flag = true;
                                break;
                            }
                        }
                        // The route closes only when no sub-route is clear. Sums of 0 and 98 keep
                        // it open, while 40 and 98 close it. A route with no joined rows also
                        // leaves flag false.
                        if (!flag)
                        {
                            sql.Remove(0, sql.Length);
                            // Only rows with F_Status 1 and F_AutoUpdate 1 are changed, so routes
                            // whose F_AutoUpdate is not 1 keep their status.
                            sql.Append("update t_base_route set F_Status=0 where f_routeid=").Append(_dtRouteID[i]["F_RouteID"])
                                .Append(" and F_Status=1 and F_AutoUpdate=1 ");
                            int iStatus = dboRoute.ExecuteSql(sql.ToString());
                            sql.Remove(0, sql.Length);
                            sql.Append("update IO_CONTROL_ROUTE set CONTROL_ROUTE_STATUS=0 where CONTROL_ROUTE_ID='")
                                .Append(_dtRouteID[i]["F_RouteID"]).Append("' and CONTROL_ROUTE_STATUS=1");

                            // IO_CONTROL_ROUTE is only touched when the t_base_route update
                            // changed a row, so it follows actual transitions. The route ID is
                            // written there as quoted text.
                            if (iStatus > 0)
                                dboMan.ExceSQL(sql.ToString());
                        }
                    }
                    else
                    {

                        sql.Remove(0, sql.Length);
                        // For states below 30 the whole route has to be fault-free: the codes of
                        // all its devices, across every sub-route, must sum to 0 or less. Codes 0,
                        // 0 and 97 keep the route closed.
                        sql.Append("SELECT SUM(T_Base_Device.F_ErrorCode) as errcode FROM T_Base_Device ,T_Base_Route_Device")
                            .Append(" where T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex and T_Base_Route_Device.F_RouteID=")
                            .Append(_dtRouteID[i]["F_RouteID"]);
                        System.Data.DataView dv = dboRoute.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {

                            int iErrCode = 0;
                            // A NULL sum is not numeric and counts as 0.
                            if (Information.IsNumeric(dv[0]["errcode"]))
                            {
                                iErrCode = System.Convert.ToInt32(dv[0]["errcode"]);
                            }
                            if (iErrCode <= 0)
                            {
                                sql.Remove(0, sql.Length);
                                // The reopen touches only rows with F_Status 0 and F_AutoUpdate 1.
                                sql.Append("update t_base_route set F_Status=1 where f_routeid=").Append(_dtRouteID[i]["F_RouteID"])
                                    .Append(" and F_Status=0 and F_AutoUpdate=1 ");
                                int iStatus = dboRoute.ExecuteSql(sql.ToString());
                                sql.Remove(0, sql.Length);
                                sql.Append("update IO_CONTROL_ROUTE set CONTROL_ROUTE_STATUS=1 where CONTROL_ROUTE_ID='")
                                    .Append(_dtRouteID[i]["F_RouteID"]).Append("' and CONTROL_ROUTE_STATUS=0");

                                // The mirror write to IO_CONTROL_ROUTE goes through only when a
                                // route actually moved from 0 to 1.
                                if (iStatus > 0)
                                    dboMan.ExceSQL(sql.ToString());
                            }
                        }

                    }
                }
                // true only means that every query ran; it is returned even when no route changed.
                return true;
            }
            catch (Exception exp)
            {
                // A failure stops at the current route, and routes already updated keep their new
                // status.
                _CParsePLCError = "解析PLC反馈数据的修改路径时发生错误：" + exp.Message;
                return false;
            }
        }

        /// <summary>
        /// 更新错误码
        /// </summary>
        /// <param name="devInx">设备主键</param>
        /// <param name="errorCode">错误代码</param>
        static void UpdateErrorCode(int devInx, int errorCode)
        {
            // The F_ErrorCode <> clause skips rows that already hold the code, so repeated calls
            // write nothing. Under SQL comparison rules, a row whose F_ErrorCode is NULL is not
            // matched either. Exceptions are not caught here and reach the calling pass's handler.
            dbo.ExceSQL("UPDATE T_Base_Device SET F_ErrorCode = "+ errorCode + " WHERE (F_DeviceIndex = "+ devInx + ")and (F_ErrorCode <> "+ errorCode + ")");
        }
    }
}
