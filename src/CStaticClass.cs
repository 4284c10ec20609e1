/*
 * Keeps process-wide state for the control system in static members: run flags, range-checked
 * configuration strings, database operators and a cache of raw PLC data. StartListenReturn runs a
 * background loop that calls GetAllReturns and sleeps 600 ms between calls. Each pass reads every
 * unlocked kind-28 device and stores its array in MutiS7ConnReturns under that device's S7
 * connection. Readers such as GetDevicePhotoelectric, GetDeviceState and GetStringData copy their
 * connection's array into the shared AllReturns field. They then index it by the device's address
 * minus the base kind-28 device's address. Each call overwrites the shared scratch fields the
 * previous call used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBFactory;
using System.Data;
using CommonClassLib;
using CommLayerFactory;
using ICommLayer;
using Model;
using SocketsTCPIP;
using System.IO.Ports;
using System.Threading;

namespace ControlSystem
{
    /// <summary>
    /// 全局静态类
    /// </summary>
    public static class CStaticClass
    {
        //定义分隔符
        private static string[] sp;
        #region //属性区域
      
        //登录人员账号
        private static string _userID;

        /// <summary>
        /// 登录人员账号
        /// </summary>
        public static string UserID
        {
            get { return CStaticClass._userID; }
            set { CStaticClass._userID = value; }
        }

        //消息序列
        private static int _MessageIndex;

        //控制器启停标记
        private static bool _Order;

        //库存状态标记
        private static bool _InvStatus;

        //控制器是否获取任务
        private static bool _ObtainManageTask;

        /// <summary>
        /// These run flags are plain static fields with no locking, so a value one thread writes is
        /// simply what every later reader sees. _autoOrder and _handOrder start false because they
        /// have no initializer.
        /// </summary>
        private static bool _autoOrder;//通过任务管理界面手动或自动
        private static bool _handOrder;//参照自动操作
        private static bool _tempOrder = false;//暂停条件，最开始处点暂停（区别端口锁定）
        private static bool _tempStopObtainTask = false;//暂停下发任务
        /// <summary>
        /// Kept as text, not a number; nothing in this class parses or checks it, so any string
        /// assigned here is stored unchanged.
        /// </summary>
        public static string SaveDays = "30";
        public static bool isDisassembleTask = false;
        public static int gcCount = 0;//记录垃圾回收的次数
        /// <summary>
        /// Shared command sender and state reader. GetAllReturns, GetDeviceState and
        /// SetInLightOnOff reassign them from CommModeCreate for the device they are working on, so
        /// their value always reflects the last device handled.
        /// </summary>
        private static ISendDeviceOrder sdo;
        private static IGetDeviceState gds;

        public static string CameraIP = "1";
        public static string CameraUsername = "1";
        public static string CameraPassword = "1";
        public static bool IfRemind = false;
        public static DateTime routetime = DateTime.Now;
        public static bool StopTestLane = true;
        public static bool LIKUSTATUS = true;
        public static string BarcodeNull = "11111111111";
        public static int LambDB2Add = 2016;


        /// <summary>
        /// Stored as the text "0" or "1" rather than a bool, so callers compare strings. The
        /// property setter below keeps it to those two values.
        /// </summary>
        private static string _movedDeviceAheadTrigger="1";/*堆垛机搬运前可以触发系统； 0代表不可以，1代表可以 2018-12-11 */
        /// <summary>
        /// 堆垛机搬运前可以触发系统
        /// </summary>
        public static string MovedDeviceAheadTrigger
        {
            get{return _movedDeviceAheadTrigger;}
            set{
                // Only the exact strings "0" and "1" are kept. Any other input, including "", "
                // 1", "true" or null, is replaced by the default "1" instead of raising an error.
                // For example, assigning "2" leaves "1" stored.
                if(value=="0"||value=="1")
                _movedDeviceAheadTrigger = value;
                else
                _movedDeviceAheadTrigger = "1";
            }
        }

        /// <summary>
        /// Same two-value text scheme as above, with "1" as the starting value.
        /// </summary>
        private static string _outDetectArrowIdleGoods = "1";/*堆垛机是否控制空位；0代表不控制，1代表控制 2018-12-11*/
        /// <summary>
        /// 堆垛机是否控制空位
        /// </summary>
        public static string OutDetectArrowIdleGoods
        {
            get { return _outDetectArrowIdleGoods; }
            set
            {
                // Exact "0" or "1" is kept; anything else, such as "yes" or null, falls back to
                // "1", matching the field's initial value.
                if(value=="0"||value=="1")
                _outDetectArrowIdleGoods = value;
                else
                _outDetectArrowIdleGoods = "1";
            }
        }


        /// <summary>
        /// Unlike the two flags above, this one starts at "0" and its setter also falls back to
        /// "0".
        /// </summary>
        private static string _deviceErrorAutoModifyRoutePath = "0";/*设备错误时是否由系统修改路径0代表不是1代表是；2018-12-11*/
        /// <summary>
        /// 设备错误时是否由系统修改路径
        /// </summary>
        public static string DeviceErrorAutoModifyRoutePath {
            get { return _deviceErrorAutoModifyRoutePath; }
            set
            {
                // The fallback here is "0", not "1". Assigning an unexpected value such as "Y"
                // therefore gives the same result as assigning "0".
                if(value=="0"||value=="1")
                _deviceErrorAutoModifyRoutePath = value;
                else
                _deviceErrorAutoModifyRoutePath = "0";
            }
        }
            
        /// <summary>
        /// Seconds, held as text; readers must parse it themselves.
        /// </summary>
        private static string _doubleForkWaitTime="120";/*2016-04-19AGV设定的叉车动作超时等待时间,以秒计算*/
        /// <summary>
        /// AGV设定的叉车动作超时等待时间,以秒计算
        /// </summary>
        public static string DoubleForkWaitTime
        {
            get{return _doubleForkWaitTime;}
            set{
                // Information.IsNumeric decides validity. It also accepts decimal text such as
                // "1.5", so the stored text is not guaranteed to be a whole number. Non-numeric
                // input such as "abc" or "" restores "120", while "90" is kept as given.
                if(Microsoft.VisualBasic.Information.IsNumeric(value))
                _doubleForkWaitTime = value;
                else
                _doubleForkWaitTime = "120";
            }
        }

        /// <summary>
        /// Minutes, held as text, with the same IsNumeric check as DoubleForkWaitTime but a default
        /// of "5".
        /// </summary>
        private static string _transportTimeout="5";/*2016-04-19输送机设定的动作超时等待时间,以分钟计算*/
        /// <summary>
        ///  输送机设定的动作超时等待时间,以分钟计算
        /// </summary>
        public static string TransportTimeout
        {
            get{return _transportTimeout;}
            set{
                // For example, "10" is stored as-is, while "ten" resets the value to "5".
                if(Microsoft.VisualBasic.Information.IsNumeric(value))
                _transportTimeout = value;
                else
                _transportTimeout = "5";
            }
        }

        /// <summary>
        /// Minutes, held as text; the setter below applies the same numeric check and "5" default
        /// as TransportTimeout.
        /// </summary>
        private static string _stackTimeout = "5";/*2016-04-19堆垛机设定的动作超时等待时间,以分钟计算*/
        /// <summary>
        /// 堆垛机设定的动作超时等待时间,以分钟计算
        /// </summary>
        public static string StackTimeout
        {
            get { return _stackTimeout; }
            set
            {
                // A non-numeric value such as "" becomes "5", so this property never stores text
                // that IsNumeric rejects.
                if (Microsoft.VisualBasic.Information.IsNumeric(value))
                    _stackTimeout = value;
                else
                    _stackTimeout = "5";
            }
        }

        /// <summary>
        /// Text flag starting at "0". As with DeviceErrorAutoModifyRoutePath, any value other than
        /// "0" or "1" falls back to "0".
        /// </summary>
        private static string _agvAllowSingleFork = "0";/*AGV是否允许单叉模式0代表不允许1代表允许2016-1-16*/
        /// <summary>
        /// AGV是否允许单叉模式
        /// </summary>
        public static string AGVAllowSingleFork
        {
            get { return _agvAllowSingleFork; }
            set
            {
                // For example, assigning "2" or null stores "0".
                if(value=="0"||value=="1")
                _agvAllowSingleFork = value;
                else
                _agvAllowSingleFork = "0";
            }
        }

        /// <summary>
        /// Using the scale in the comment, where 6 is one placement position, the default of 12
        /// spans two positions.
        /// </summary>
        private static int _stackSafeDistance = 12;/*堆垛机安全距离，6代表一个放货位距离 */
        /// <summary>
        /// 堆垛机安全距离，6代表一个放货位距离
        /// </summary>
        public static int StackSafeDistance {
            get { return _stackSafeDistance; }
            // Unlike the text settings above, this setter accepts any int, including 0 or negative
            // values, with no range check.
            set { _stackSafeDistance = value; }
        }

        /// <summary>
        /// Every query this class issues, including the cache lookups, the touch-screen checks and
        /// the light control, goes through dbo.
        /// </summary>
        public static DBOperator dbo = new DBOperator();
        public static DBOperator dbo1 = new DBOperator();
        /// <summary>
        /// dboM is built from the named connection and factory settings. It must be declared before
        /// _manDBFactory, because static field initializers run in textual order and
        /// _manDBFactory's initializer calls dboM.GetValue.
        /// </summary>
        public static DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");

        /// <summary>
        /// 通用库连接字符串
        /// </summary>
        private static StringBuilder manZWhere = new StringBuilder();

        public static StringBuilder ManZWhere
        {
            get { return manZWhere; }
            set { manZWhere = value; }
        }

        /// <summary>
        /// Read directly from configuration without passing through the ManDBFactory setter, so the
        /// starting value is whatever GetValue returns. Only later assignments through the property
        /// are limited to the three factory names.
        /// </summary>
        private static string _manDBFactory = dboM.GetValue("ManDBFactory");
        /// <summary>
        /// 是否上传管理数据库方式
        /// </summary>
        public static string ManDBFactory
        {
            get { return CStaticClass._manDBFactory; }
            set
            {
                // Only these three factory names are accepted. Any other string, including a
                // differently cased one such as "sqlserverdbfactory", is replaced by
                // "SQLServerDBFactory".
                if (value == "SQLServerDBFactory" || value == "OracleDBFactory" || value == "OleDBFactory")
                    _manDBFactory = value;
                else
                    _manDBFactory = "SQLServerDBFactory";
            }
        }

        /// <summary>
        /// A WHERE-clause fragment with spaces on both sides so it can be pasted between other SQL
        /// terms. The property setter below stores any text unchanged.
        /// </summary>
        private static string _manstatus = " F_Status<>-1 ";
        /// <summary>
        /// 任务表查看条件
        /// </summary>
        public static string Manstatus
        {
            get { return CStaticClass._manstatus; }
            set { CStaticClass._manstatus = value; }
        }

        /// <summary>
        /// Same default fragment as _manstatus, kept separately so the monitor-task view's
        /// condition can change on its own.
        /// </summary>
        private static string _monstatus = " F_Status<>-1 ";
        /// <summary>
        /// 监控任务查看条件
        /// </summary>
        public static string Monstatus
        {
            get { return CStaticClass._monstatus; }
            set { CStaticClass._monstatus = value; }
        }

        /// <summary>
        /// Starts true; the property setter below performs no checks.
        /// </summary>
        private static bool _realRefresh = true;
        /// <summary>
        /// 实时刷新
        /// </summary>
        public static bool RealRefresh
        {
            get { return CStaticClass._realRefresh; }
            set { CStaticClass._realRefresh = value; }
        }

        /// <summary>
        /// 与堆垛机连接通讯失败信息数组
        /// </summary>
        public static int[] AllReturns=null;

        /// <summary>
        /// Text setting starting at "0". The setter keeps only "0" or "1", and any other value
        /// returns it to "0".
        /// </summary>
        private static string _routeSearchMode = "0";/*2015-01-04 <生成路径选择方式>  1=减少转弯  */
        /// <summary>
        /// 路径规划方式
        /// </summary>
        public static string RouteSearchMode
        {
            get { return CStaticClass._routeSearchMode; }
            set {
                // For example, assigning "2" or "" stores "0", while "1" is kept.
                if (value == "0" || value == "1")
                    _routeSearchMode = value;
                else
                    _routeSearchMode = "0";
            }
        }

        /// <summary>
        /// 通过任务管理界面手动或自动
        /// </summary>
        public static bool AutoOrder
        {
            get { return CStaticClass._autoOrder; }
            set { CStaticClass._autoOrder = value; }
        }

        /// <summary>
        /// 参照自动操作
        /// </summary>
        public static bool HandOrder
        {
            get { return CStaticClass._handOrder; }
            set { CStaticClass._handOrder = value; }
        }

        /// <summary>
        /// 暂停条件，最开始处点暂停（区别端口锁定）
        /// </summary>
        public static bool TempOrder
        {
            get { return CStaticClass._tempOrder; }
            set { CStaticClass._tempOrder = value; }
        }


        /// <summary>
        /// 消息序列赋值保护
        /// </summary>
        public static int MessageIndex
        {
            // _MessageIndex has no initializer, so it reads 0 until it is first assigned.
            get { return CStaticClass._MessageIndex; }
            set
            {
                // Values above 240 wrap to 1, so a caller that keeps adding one cycles through 1
                // to 240. For example, 240 is stored as 240 and 241 becomes 1. Zero and negative
                // values are not adjusted.
                if (value > 240)
                {
                    value = 1;
                }

                CStaticClass._MessageIndex = value;
            }
        }

        /// <summary>
        /// 控制器启动状态，真为启动，默认为启动
        /// </summary>
        public static bool Order
        {
            get { return CStaticClass._Order; }
            set { CStaticClass._Order = value; }
        }

        /// <summary>
        /// 库存变化状态,默认为真
        /// </summary>
        public static bool InvStatus
        {
            get { return CStaticClass._InvStatus; }
            set { CStaticClass._InvStatus = value; }
        }

        /// <summary>
        /// 是否获取运输（搬运）任务
        /// </summary>
        public static bool ObtainManageTask
        {
            get { return CStaticClass._ObtainManageTask; }
            set { CStaticClass._ObtainManageTask = value; }
        }

        /// <summary>
        /// 暂停下发任务
        /// </summary>
        public static bool TempStopObtainTask
        {
            get { return CStaticClass._tempStopObtainTask; }
            set { CStaticClass._tempStopObtainTask = value; }
        }


        /// <summary>
        /// 重新连接网络
        /// </summary>
        public static void ReConnect()
        {
            // Nothing is connected here. The method only resets shared counters in the TCP/IP and
            // OPC client layers so their retry logic starts over.
            CClientTCPIP.TcpIPInitCount = 0;
            OPCClient.CCommonOPCClient.ConnectCount = 0;
            // A new array of 11 zeros replaces the old one instead of clearing it in place, so any
            // code still holding the old array reference keeps seeing the old counts.
            OPCClient.CCommonOPCClient.ErrorCount = new int[11];
        }


        /// <summary>
        /// Starts false; the DeviceInit property below reads and writes it with no checks.
        /// </summary>
        private static bool _deviceInit = false;

        public static bool DeviceInit
        {
            get { return CStaticClass._deviceInit; }
            set { CStaticClass._deviceInit = value; }
        }

        #endregion


        #region //方法区域

        /// <summary>
        /// Scratch buffer for log text and assembled characters, shared by GetDeviceState,
        /// GetStringData and GetPackBoxBarcodes. Each of them clears it before use, so its content
        /// is only meaningful within the current call.
        /// </summary>
        private static StringBuilder textBuilder = new StringBuilder();
        /// <summary>
        /// One-element value array handed to WriteDBData. GetDeviceState resets it to "2" at the
        /// start of each read and replaces it with a reply code such as "32" or "37" before writing
        /// a refusal back to the touch screen.
        /// </summary>
        private static StringBuilder[] wv = new StringBuilder[] { new StringBuilder("2") };
        /// <summary>
        /// One-element item-name array paired with wv. GetDeviceState rebuilds it as "DB2,byte"
        /// plus the device's Dbw2Address, so an address of 120 gives "DB2,byte120".
        /// </summary>
        private static StringBuilder[] witemnames = new StringBuilder[] { new StringBuilder("") };
        /// <summary>
        /// Reused SQL builder for the touch-screen queries in GetDeviceState; each query clears it
        /// first with Remove.
        /// </summary>
        private static StringBuilder sql = new StringBuilder();

        /// <summary>
        /// Splits "device.bit" strings such as "12605.2" in the string overload of
        /// GetDevicePhotoelectric.
        /// </summary>
        private static char[] bitSeparator = new char[] { '.' };

        /// <summary>
        /// The base kind-28 device of the last connection read. Each reader refreshes it from the
        /// current device's S7Connection. GetOverlapStatus, GetRobotStatus, GetPackBoxBarcodes and
        /// GetRobotUnpack test its DeviceKind before refreshing it, so they depend on an earlier
        /// read having set it.
        /// </summary>
        public static Model.MDevice devinfo28;
        /// <summary>
        /// The device looked up by the most recent reader call; every reader overwrites it.
        /// </summary>
        private static Model.MDevice devinfo;
        public static System.Windows.Forms.Form FormMonitor = null;

        /// <summary>
        /// 各S7连接读取的设备返回信息
        /// </summary>
        public static Dictionary<string, int[]> MutiS7ConnReturns = new Dictionary<string, int[]>();

        /// <summary>
        /// 根据设备索引取得设备的S7Connection
        /// </summary>
        /// <param name="deviceindex"></param>
        /// <returns></returns>
        private static string GetDeviceS7Connection(int deviceindex)
        {
            // The device index is an int, so the concatenated SQL holds only digits. Only the
            // first row is used, and null is returned when the index matches no device.
            DataView dvdeviceInfo = dbo.ExceSQL("SELECT F_S7Connection FROM T_Base_Device WHERE (F_DeviceIndex = " + deviceindex + ")").Tables[0].DefaultView;
            if (dvdeviceInfo.Count > 0)
            {
                // Callers use this text as the MutiS7ConnReturns key. An unknown key makes the
                // Dictionary indexer throw KeyNotFoundException and a null key throws
                // ArgumentNullException, and the callers' catch blocks report either one.
                return dvdeviceInfo[0]["F_S7Connection"].ToString();
            }
            else
            {
                return null;
            }
        }
        /*自动下载 */
        public static Dictionary<int, SerialPort> serialports = new Dictionary<int, SerialPort>();

        /// <summary>
        /// 自动下载个设备与堆垛机的通信
        /// </summary>
        public static void GetAllReturns()
        {
            try
            {
                // Only kind-28 devices are polled here. Every other device is read later by
                // slicing the array of the kind-28 device that shares its S7 connection.
                DataView dvDevices = dbo.ExceSQL("SELECT F_DeviceIndex,F_S7Connection, F_LockedState FROM T_Base_Device WHERE (F_DeviceKindIndex = 28)").Tables[0].DefaultView;
                if (dvDevices.Count > 0)
                {
                    for (int i = 0; i < dvDevices.Count; i++)
                    {

                        // A locked device (-1) is skipped without removing its old entry, so
                        // readers keep seeing the last array stored for that connection.
                        if (Convert.ToInt32(dvDevices[i]["F_LockedState"]) == -1)
                            continue;
                        // A fresh state reader is created for each device, so gds ends up holding
                        // the reader for the last row processed.
                        gds = CommModeCreate.CreateGetDeviceState(Convert.ToInt32(dvDevices[i]["F_DeviceIndex"]));
                        // Writing through the indexer adds or replaces the entry. If two kind-28
                        // rows share one S7 connection, the later row's reading wins.
                        MutiS7ConnReturns[dvDevices[i]["F_S7Connection"].ToString()] = gds.GetDeviceState(Convert.ToInt32(dvDevices[i]["F_DeviceIndex"]), 0);
                        if (gds.CommLayerError != null)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    // When no kind-28 device exists, the dictionary is emptied.
                    MutiS7ConnReturns = new Dictionary<string, int[]>();

                }
            }
            catch (Exception err)
            {
                // The message is flashed only when the status bar does not already contain it.
                // Because the listener calls this method every cycle, a persisting error is shown
                // once rather than re-flashed each pass.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得所有光电开关的信号时：" + err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得所有光电开关的信号时：" + err.Message, true);
                }
                // Errors are swallowed after reporting, so the cache keeps whatever entries were
                // stored before the failure.
                return;
            }
        }

        /// <summary>
        /// 根据设备索引取得设备的光电开关信号.失败返回-1,成功返回1,如开关未检测到物品,返回0
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns></returns>
        public static int GetDevicePhotoelectric(int deviceIdx)
        {
            try
            {
                // When the cache is empty the lookup is skipped and AllReturns keeps the array
                // from the previous call, whichever device that call was for.
                if (MutiS7ConnReturns.Count > 0)
                {
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                }
                //委托堆垛机publicAPI
                if (AllReturns != null)
                {
                    // From here on devinfo describes the requested device; the same field is
                    // shared with every other reader in this class.
                    devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                    int bitindex = 0;
                    // Only kinds 14 and 18 are decoded. Every other kind returns -1 even when data
                    // is present.
                    if (devinfo.DeviceKind == 14 || devinfo.DeviceKind == 18)//RGV
                    {
                        // The base kind-28 device of the same S7 connection; its Dbw2Address marks
                        // where AllReturns starts, so subtracting it turns an absolute address
                        // into an array index.
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        //现场控制器的光电是和堆垛机的相连的，取得高位和低位的返回信息
                        int dbw2relative = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        // The bit read is the highest bit of the device's field: Dbw2Getlength
                        // times 8, minus 1. A length of 1 gives bit 7 of the first element. A
                        // length of 2 gives 15, which is past 7, so the code reads bit 7 of the
                        // next element instead. Each AllReturns element therefore carries 8 bits.
                        if (Convert.ToInt32(devinfo.Dbw2Getlength * 8 - 1) > 7)
                        {
                            bitindex = Convert.ToInt32(devinfo.Dbw2Getlength * 8 - 1) - 8;
                            dbw2relative += 1;
                        }
                        else
                        {
                            bitindex = Convert.ToInt32(devinfo.Dbw2Getlength * 8 - 1);
                        }
                        // A negative offset means the device's address lies before the
                        // connection's base address; this returns -1 instead of indexing below
                        // zero.
                        if (dbw2relative >= 0)
                        {
                            // Per the summary above, the result is 1 when the switch sees goods
                            // and 0 when it does not.
                            return CCarryConvert.GetBitFromInteger(AllReturns[dbw2relative], bitindex);
                        }
                        else
                        {
                            return -1;
                        }

                    }
                    else//非堆垛机
                    {
                        // The same -1 as a failed read, so callers cannot tell an unsupported kind
                        // from a read failure.
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception Err)
            {
                // Same show-once check as GetAllReturns. All three overloads share this message
                // text, so one overload's error also suppresses an identical one from another.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得指定光电开关的信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得指定光电开关的信号时：" + Err.Message, true);
                }
                return -1;
            }
        }

        /// <summary>
        /// 取得指定设备的指定光电开关信号.失败返回-1,成功返回1,如开关未检测到物品,返回0
        /// </summary>
        /// <param name="deviceIdx"></param>
        /// <param name="abit"></param>
        /// <returns></returns>
        public static int GetDevicePhotoelectric(int deviceIdx, int abit)
        {
            try
            {
                // As in the first overload, an empty cache leaves AllReturns as the previous call
                // left it.
                if (MutiS7ConnReturns.Count > 0)
                {
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                }
                if (AllReturns != null)
                {
                    // Here the bit is addressed through the device's SplitByte instead of
                    // Dbw2Address, and the caller chooses the bit.
                    devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                    int bitindex = 0;
                    // SplitByte -1 means the device has no split byte, and the call returns -1.
                    if (devinfo.SplitByte != -1)
                    {
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        int arrayrelative = devinfo.SplitByte - devinfo28.Dbw2Address;

                        // Bits 8 to 15 sit in the following element. For example, with SplitByte
                        // 30, a base address of 20 and abit 10, the element is 11 and the bit is
                        // 2.
                        if (abit > 7)
                        {
                            bitindex = abit - 8;
                            arrayrelative += 1;
                        }
                        else
                        {
                            bitindex = abit;
                        }
                        // A negative offset returns -1 rather than indexing below zero.
                        if (arrayrelative >= 0)
                        {
                            // The bit's value comes back as the result, 1 or 0 per the summary
                            // above.
                            return CCarryConvert.GetBitFromInteger(AllReturns[arrayrelative], bitindex);
                        }
                        else
                        {
                            return -1;
                        }

                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }

            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得指定光电开关的信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得指定光电开关的信号时：" + Err.Message, true);
                }
                // Errors return -1, the same value as a missing split byte or empty data.
                return -1;
            }
        }

        /// <summary>
        /// Takes a "device.bit" string, for example "12605.2" for bit 2 of device 12605, and
        /// otherwise follows the two-int overload. Text without a '.' returns -1. An exception
        /// returns -2 instead of -1, so callers can tell a thrown error from a plain failure.
        /// </summary>
        public static int GetDevicePhotoelectric(string devicebit)
        {
            // sp is a shared static, so concurrent callers share the parts array.
            sp = devicebit.Split(bitSeparator);
            if (sp.GetLength(0) > 1)
            {
                int deviceIdx;
                // TryParse leaves 0 when the text is not a number, so "x.2" reads device 0 and
                // normally fails the later lookup rather than returning early.
                int.TryParse(sp[0], out deviceIdx);

                int abit;
                // A non-numeric bit such as "12605.a" parses as bit 0.
                int.TryParse(sp[1], out abit);
                try
                {
                    if (MutiS7ConnReturns.Count > 0)
                    {
                        // An empty cache leaves AllReturns unchanged, as in the other overloads.
                        AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    }
                    if (AllReturns != null)
                    {
                        devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                        int bitindex = 0;
                        if (devinfo.SplitByte != -1)
                        {
                            devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                            int arrayrelative = devinfo.SplitByte - devinfo28.Dbw2Address;

                            // Same split as the int overload: bit 9 becomes bit 1 of the next
                            // element.
                            if (abit > 7)
                            {
                                bitindex = abit - 8;
                                arrayrelative += 1;
                            }
                            else
                            {
                                bitindex = abit;
                            }
                            if (arrayrelative >= 0)
                            {
                                return CCarryConvert.GetBitFromInteger(AllReturns[arrayrelative], bitindex);
                            }
                            else
                            {
                                return -1;
                            }

                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        return -1;
                    }

                }
                catch (Exception Err)
                {
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得指定光电开关的信号时：" + Err.Message) < 0)
                    {
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得指定光电开关的信号时：" + Err.Message, true);
                    }
                    // -2 marks a thrown error. SetInLightOnOff treats every negative result as "no
                    // reading".
                    return -2;
                }

            }
            // Reached only when the text had no '.' separator.
            return -1;
        }

        /// <summary>
        /// 取得指定设备的状态信息
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns>null代表读取失败</returns>
        public static Int32[] GetDeviceState(int deviceIdx)
        {
            // Returns a per-kind status array decoded from the cached bytes. For touch screens
            // (kind 22) it also checks the request against T_Monitor_Task and writes a reply code
            // back to the device on refusal. null means no data, an unset flag or a refused
            // request.
            Model.MDevice mdevice;
            DataView dviewer;
            try
            {
                // As in the other readers, an empty cache leaves AllReturns from the previous
                // call.
                if (MutiS7ConnReturns.Count > 0)
                {
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                }
                //委托堆垛机publicAPI
                if (AllReturns != null)
                {
                    devinfo = CGetInfo.GetDeviceInfo(deviceIdx);

                    // A device without a Dbw2Address (-1) has no status bytes and returns null.
                    if (devinfo.Dbw2Address != -1)
                    {
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        // Index of this device's first status byte within its connection's array;
                        // later reads add fixed offsets to it.
                        int dbw2Address = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        decimal dbw2getlength = devinfo.Dbw2Getlength;
                        // Default six-slot result. Kinds 2 and 8 fill this array, and any kind not
                        // in the switch returns it still all zeros.
                        var currentstatus = new Int32[6];
                        // wv and the item name are rebuilt on every call so that the reply writes
                        // below target this device's DB2 byte and start from "2".
                        wv[0].Remove(0, wv[0].Length);
                        wv[0].Append("2");
                        witemnames[0].Remove(0, witemnames[0].Length);
                        witemnames[0].Append("DB2").Append(",byte").Append(Convert.ToString(devinfo.Dbw2Address));
                        // The sender is created for every device, even when the branch taken never
                        // writes.
                        sdo = CommModeCreate.CreateSendDeviceOrder(deviceIdx);
                        // The switch compares the kind as text, so each case label is a string.
                        switch (devinfo.DeviceKind.ToString())
                        {
                            case "22"://现场控制触摸屏
                                // Byte 0 is the request flag; anything other than 1 means there is
                                // no new request, and null is returned.
                                if (AllReturns[dbw2Address] != 1)
                                {
                                    return null;
                                }
                                // Slots 0 to 4 are the header and slots 5 to 14 the ten barcode
                                // bytes; slot 15 is left at 0.
                                currentstatus = new Int32[16];
                                currentstatus[0] = 0;
                                currentstatus[1] = deviceIdx;
                                currentstatus[2] = AllReturns[dbw2Address + 1];

                                // The requested device index is two bytes, big-endian: bytes 0x01
                                // and 0x2C give 256 + 44 = 300.
                                currentstatus[3] = ((AllReturns[dbw2Address + 2]) << 8) + (AllReturns[dbw2Address + 3]);

                                // The task number uses the same two-byte big-endian form, from
                                // bytes 4 and 5. A task number of 0 means the request carries a
                                // barcode instead.
                                currentstatus[4] = ((AllReturns[dbw2Address + 4]) << 8) + (AllReturns[dbw2Address + 5]);

                                // The requested device must exist in the device table. Otherwise
                                // reply 37 is written to the screen and null is returned, before
                                // any command is examined.
                                mdevice = CGetInfo.GetDeviceInfo(currentstatus[3]);
                                if (mdevice == null)
                                {
                                    wv[0].Remove(0, wv[0].Length);
                                    wv[0].Append("37");
                                    sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                    CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "37申请的设备号不存在");
                                    return null;
                                }
                                var barcodeSum = 0;
                                var barcode = new StringBuilder();
                                // Bytes 6 to 15 are copied both as upper-case characters and into
                                // slots 5 to 14. barcodeSum sums them, so 0 means all ten barcode bytes
                                // are zero.
                                for (var i = 6; i < 16; i++)
                                {
                                    barcodeSum = barcodeSum + AllReturns[dbw2Address + i];
                                    // Convert.ToChar turns each byte into its character code, so a
                                    // zero byte places a '\0' character in the barcode text used
                                    // in the SQL below.
                                    barcode.Append(Convert.ToChar(AllReturns[dbw2Address + i]).ToString().ToUpper());
                                    currentstatus[i - 1] = AllReturns[dbw2Address + i];
                                }
                                // Only slots 0 to 4 are compared. A change limited to the barcode
                                // bytes neither refreshes the stored ReturnMessage nor writes a
                                // log entry.
                                if (!IsEquals(devinfo.ReturnMessage, currentstatus, 5))
                                {
                                    devinfo.ReturnMessage = currentstatus;
                                    CGetInfo.SetDeviceMessage(devinfo);
                                    textBuilder.Remove(0, textBuilder.Length);
                                    textBuilder.Append("**触摸屏设备索引" + currentstatus[1].ToString()).Append("**命令字" + currentstatus[2].ToString()).Append("**申请的设备索引" + currentstatus[3].ToString()).Append("**申请的任务号" + currentstatus[4].ToString()).Append("**申请的条码" + (barcode == null ? null : barcode.ToString()));

                                    CCarryConvert.WriteDarkCasket("OPCClient", "收到现场控制触摸屏申请信息", deviceIdx.ToString(), textBuilder.ToString());
                                }
                                // Command 1 looks the request up by barcode or task number and,
                                // when found, returns the status array so the caller can act on
                                // it.
                                if (currentstatus[2] == 1)//申请取出
                                {
                                    if (currentstatus[4] == 0)//用条形码
                                    {
                                        // A task number of 0 with a barcode sum of 0 means neither
                                        // key was sent, and reply 32 is written back.
                                        if (barcodeSum == 0)
                                        {
                                            wv[0].Remove(0, wv[0].Length);
                                            wv[0].Append("32");
                                            sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                            CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "32申请的任务号和条形码都不存在");
                                            return null;
                                        }
                                        if (mdevice.UseCommonDB == "1")
                                        {
                                            sql.Remove(0, sql.Length);
                                            // Single quotes in the barcode are doubled so the text
                                            // stays inside the SQL literal; for example, AB'1
                                            // becomes AB''1.
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_TxtParam = '")
                                                .Append(barcode.ToString().Replace("'", "''"))
                                                .Append("'  order by F_MonitorIndex asc");
                                        }
                                        else
                                        {
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_TxtParam = '")
                                                .Append(barcode.ToString().Replace("'", "''"))
                                                .Append("' order by F_MonitorIndex asc");
                                        }
                                        // The rows come back in ascending F_MonitorIndex order, so
                                        // row 0 is the lowest matching monitor index.
                                        dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;

                                        if (dviewer.Count > 0)
                                        {
                                            // With UseCommonDB "1", the lowest matching monitor
                                            // task has F_AheadDetect cleared and is reassigned to
                                            // the requested device before the array is returned.
                                            if (mdevice.UseCommonDB == "1")
                                            {
                                                sql.Remove(0, sql.Length);
                                                sql.Append("update T_Monitor_Task set ")
                                                    .Append(" F_AheadDetect='',F_DeviceIndex=")
                                                    .Append(currentstatus[3])
                                                    .Append(" where F_MonitorIndex=")
                                                    .Append(dviewer[0]["F_MonitorIndex"])
                                                    .Append("");
                                                // The update result is not checked; the array is
                                                // returned whether or not a row changed.
                                                dbo.ExceSQL(sql.ToString());
                                            }
                                            return currentstatus;
                                        }
                                        else
                                        {
                                            // No monitor task carries this barcode, so reply 35 is
                                            // written back and null returned.
                                            wv[0].Remove(0, wv[0].Length);
                                            wv[0].Append("35");
                                            sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                            CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "35申请的设备号和条形码不匹配");
                                            return null;
                                        }
                                    }
                                    else//用任务号
                                    {
                                        // This branch is used when a non-zero task number was
                                        // sent; it is matched against F_MonitorIndex, so the
                                        // barcode bytes are ignored.
                                        if (mdevice.UseCommonDB == "1")
                                        {
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_MonitorIndex = '")
                                                .Append(currentstatus[4])
                                                .Append("' order by F_MonitorIndex asc");
                                        }
                                        else
                                        {
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_MonitorIndex = '")
                                                .Append(currentstatus[4])
                                                .Append("' order by F_MonitorIndex asc");
                                        }
                                        // Same lookup as the barcode branch, keyed on the task
                                        // number instead.
                                        dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;

                                        if (dviewer.Count > 0)
                                        {
                                            // As in the barcode branch, the task is reassigned
                                            // only when UseCommonDB is "1".
                                            if (mdevice.UseCommonDB == "1")
                                            {
                                                sql.Remove(0, sql.Length);
                                                sql.Append("update T_Monitor_Task set ")
                                                    .Append("F_AheadDetect='',F_DeviceIndex=")
                                                    .Append(currentstatus[3])
                                                    .Append(" where F_MonitorIndex=")
                                                    .Append(dviewer[0]["F_MonitorIndex"]);
                                                dbo.ExceSQL(sql.ToString());
                                            }
                                            return currentstatus;
                                        }
                                        else
                                        {
                                            // No monitor task has this number, so reply 36 is
                                            // written back.
                                            wv[0].Remove(0, wv[0].Length);
                                            wv[0].Append("36");
                                            sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                            CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "36申请的设备号和任务号不匹配");
                                            return null;
                                        }
                                    }
                                }
                                else//申请取消或申请容器条码查询
                                {
                                    #region"申请取消"
                                    // Command 2 is returned at once, with no database check.
                                    if (currentstatus[2] == 2)//申请取消
                                    {
                                        return currentstatus;
                                    }
                                    #endregion
                                    #region"容器查询"
                                    // Command 3 only checks that the barcode or task exists.
                                    // Replies are 32 when neither was sent, 30 for an unknown
                                    // barcode and 31 for an unknown task number, and no row is
                                    // updated.
                                    if (currentstatus[2] == 3)//存储容器查询
                                    {
                                        if (currentstatus[4] == 0)//用条形码申请存储容器查询
                                        {
                                            // Same "neither key sent" check as command 1.
                                            if (barcodeSum == 0)
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("32");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "32申请的任务号和条形码都不存在");
                                                return null;
                                            }
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_TxtParam = '")
                                                .Append(barcode.ToString().Replace("'", "''"))
                                                .Append("'  order by F_MonitorIndex asc");
                                            // Only the row count matters here; no column of the
                                            // result is read.
                                            dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                                            if (dviewer.Count > 0)
                                            {
                                                return currentstatus;
                                            }
                                            else
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("30");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "30申请的条码号不存在");
                                                return null;
                                            }
                                        }
                                        else//用任务号申请容器查询
                                        {
                                            // A non-zero task number is checked against
                                            // F_MonitorIndex.
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_MonitorIndex = '")
                                                .Append(currentstatus[4])
                                                .Append("'  order by F_MonitorIndex asc");
                                            dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;

                                            if (dviewer.Count > 0)
                                            {
                                                return currentstatus;
                                            }
                                            else
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("31");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "31申请的任务号不存在");
                                                return null;
                                            }
                                        }
                                    }
                                    #endregion
                                    #region"零件条码查询"
                                    // Command 4 performs the same existence checks and reply codes
                                    // as command 3.
                                    if (currentstatus[2] == 4)//零件条码申请条码查询
                                    {
                                        if (currentstatus[4] == 0)//用条形码
                                        {
                                            if (barcodeSum == 0)
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("32");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "32申请的任务号和条形码都不存在");
                                                return null;
                                            }
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_TxtParam = '")
                                                .Append(barcode.ToString().Replace("'", "''"))
                                                .Append("'  order by F_MonitorIndex asc");
                                            dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                                            if (dviewer.Count > 0)
                                            {
                                                return currentstatus;
                                            }
                                            else
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("30");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "30申请的条码号不存在");
                                                return null;
                                            }
                                        }
                                        else//用任务号
                                        {
                                            sql.Remove(0, sql.Length);
                                            sql.Append("SELECT F_MonitorIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,")
                                                .Append("F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task ")
                                                .Append("WHERE F_MonitorIndex = '")
                                                .Append(currentstatus[4])
                                                .Append("' order by F_MonitorIndex asc");
                                            dviewer = dbo.ExceSQL(sql.ToString()).Tables[0].DefaultView;
                                            if (dviewer.Count > 0)
                                            {
                                                return currentstatus;
                                            }
                                            else
                                            {
                                                wv[0].Remove(0, wv[0].Length);
                                                wv[0].Append("31");
                                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                                CCarryConvert.WriteDarkCasket("OPCClient", "发送现场控制触摸屏申请的反馈信息", deviceIdx.ToString(), "31申请的任务号不存在");
                                                return null;
                                            }
                                        }
                                    }
                                    #endregion
                                    // Any other command value leaves the switch and returns the
                                    // filled array without a database check.
                                    break;
                                }

                            case "24":
                                // Kind 24 uses only the flag and two data bytes. Slots 4 and 5
                                // stay 0 from the default array.
                                if (AllReturns[dbw2Address] == 1)
                                {
                                    currentstatus[0] = 0;
                                    currentstatus[1] = deviceIdx;
                                    currentstatus[2] = AllReturns[dbw2Address + 1];
                                    currentstatus[3] = AllReturns[dbw2Address + 2];
                                    // ReturnMessage is replaced on every successful read with no
                                    // change check, and nothing is logged for this kind.
                                    devinfo.ReturnMessage = currentstatus;
                                    CGetInfo.SetDeviceMessage(devinfo);
                                }
                                else
                                {
                                    return null;
                                }
                                break;

                            // Stacker layout: [0]=read flag, [1]=state, [2]=task (two bytes
                            // big-endian), [3]=column from bytes 4-7, [4]=layer from bytes 8-11
                            // (both big-endian), [5]=device.
                            case "1"://堆垛机
                                currentstatus = new Int32[6];
                                // Slot 0 is the raw read flag, not a success marker, so callers
                                // must inspect it themselves.
                                currentstatus[0] = AllReturns[dbw2Address];
                                currentstatus[1] = AllReturns[dbw2Address + 1];
                                currentstatus[2] = ((AllReturns[dbw2Address + 2]) << 8) + (AllReturns[dbw2Address + 3]);
                                // Bytes 7, 6, 5 and 4 are weighted 1, 256, 65536 and 16777216,
                                // and bytes 11 to 8 likewise.
                                currentstatus[3] = AllReturns[dbw2Address + 7] + ((AllReturns[dbw2Address + 6]) << 8) + ((AllReturns[dbw2Address + 5]) << 16) + ((AllReturns[dbw2Address + 4]) << 24);
                                // For example, bytes 8 to 11 equal to 0, 0, 1, 2 give 256 + 2 =
                                // 258 as the layer.
                                currentstatus[4] = (AllReturns[dbw2Address + 11]) + ((AllReturns[dbw2Address + 10]) << 8) + ((AllReturns[dbw2Address + 9]) << 16) + ((AllReturns[dbw2Address + 8]) << 24);
                                currentstatus[5] = deviceIdx;
                                // Only the flag, state and task slots are compared. A move that
                                // changes just the coordinates neither updates ReturnMessage nor
                                // logs, so the stored copy can hold older coordinates.
                                if (!IsEquals(devinfo.ReturnMessage, currentstatus, 3))
                                {
                                    devinfo.ReturnMessage = currentstatus;
                                    CGetInfo.SetDeviceMessage(devinfo);
                                    textBuilder.Remove(0, textBuilder.Length);
                                    textBuilder.Append("**读标志" + currentstatus[0].ToString()).Append("**状态" + currentstatus[1].ToString()).Append("**任务号" + currentstatus[2].ToString()).Append("**列坐标" + currentstatus[3].ToString()).Append("**层坐标" + currentstatus[4].ToString());
                                    CCarryConvert.WriteDarkCasket("OPCClient", "收到堆垛机状态", deviceIdx.ToString(), textBuilder.ToString());

                                }
                                break;

                            case "2"://输送机
                                // Kind 2 reuses the default six-slot array. Bytes 4 and 5 are
                                // copied as single bytes, not combined.
                                currentstatus[0] = AllReturns[dbw2Address];
                                currentstatus[1] = AllReturns[dbw2Address + 1];
                                currentstatus[2] = ((AllReturns[dbw2Address + 2]) << 8) + (AllReturns[dbw2Address + 3]);
                                currentstatus[3] = AllReturns[dbw2Address + 4];
                                currentstatus[4] = AllReturns[dbw2Address + 5];
                                currentstatus[5] = deviceIdx;
                                // As with kind 1, only the first three slots decide whether the
                                // status is stored and logged.
                                if (!IsEquals(devinfo.ReturnMessage, currentstatus, 3))
                                {
                                    devinfo.ReturnMessage = currentstatus;
                                    CGetInfo.SetDeviceMessage(devinfo);
                                    textBuilder.Remove(0, textBuilder.Length);
                                    textBuilder.Append("**读标志" + currentstatus[0].ToString()).Append("**状态" + currentstatus[1].ToString()).Append("**任务号" + currentstatus[2].ToString());
                                    CCarryConvert.WriteDarkCasket("OPCClient", "收到输送机状态", deviceIdx.ToString(), textBuilder.ToString());
                                }
                                break;

                            case "4":
                                currentstatus = new Int32[6];
                                currentstatus[0] = AllReturns[dbw2Address];
                                currentstatus[1] = AllReturns[dbw2Address + 1];
                                currentstatus[2] = ((AllReturns[dbw2Address + 2]) << 8) + (AllReturns[dbw2Address + 3]);
                                // The X coordinate uses the same four-byte big-endian weighting as
                                // the stacker column. Kind 4 has no second coordinate, so slot 4
                                // is fixed at 0.
                                currentstatus[3] = AllReturns[dbw2Address + 7] + ((AllReturns[dbw2Address + 6]) << 8) + ((AllReturns[dbw2Address + 5]) << 16) + ((AllReturns[dbw2Address + 4]) << 24);
                                currentstatus[4] = 0;
                                currentstatus[5] = deviceIdx;
                                // A change in the X coordinate alone is not stored, because only
                                // three slots are compared.
                                if (!IsEquals(devinfo.ReturnMessage, currentstatus, 3))
                                {
                                    devinfo.ReturnMessage = currentstatus;
                                    CGetInfo.SetDeviceMessage(devinfo);
                                    textBuilder.Remove(0, textBuilder.Length);
                                    textBuilder.Append("**读标志" + currentstatus[0].ToString()).Append("**状态" + currentstatus[1].ToString()).Append("**任务号" + currentstatus[2].ToString()).Append("**X坐标" + currentstatus[3].ToString());
                                    CCarryConvert.WriteDarkCasket("OPCClient", "CGetDeviceState", deviceIdx.ToString(), textBuilder.ToString());
                                }
                                break;

                            case "8":
                                currentstatus[0] = AllReturns[dbw2Address];
                                // Flags 0 and 2 return null; any other flag is decoded, logged and
                                // answered.
                                if (currentstatus[0] == 2 || currentstatus[0] == 0)
                                {
                                    return null;
                                }
                                currentstatus[1] = AllReturns[dbw2Address + 1];
                                currentstatus[2] = 0;
                                currentstatus[3] = 0;
                                currentstatus[4] = 0;
                                currentstatus[5] = deviceIdx;
                                // The log line is built each time and holds all six slots,
                                // separated by "***".
                                var statusText = "";
                                for (var i = 0; i <= 5; i++)
                                {
                                    statusText = statusText + "***" + currentstatus[i].ToString();
                                }
                                CCarryConvert.WriteDarkCasket("OPCClient", "CGetDeviceState", deviceIdx.ToString(), statusText);
                                // wv still holds "2" from the reset above, so each decoded kind-8
                                // read writes 2 back to the device's DB2 byte.
                                sdo.WriteDBData(witemnames, wv, devinfo.DeviceIndex);
                                break;


                        }
                        // Touch-screen commands other than 1 to 4, and kinds with no case, also
                        // end here. An unknown kind returns six zeros rather than null.
                        return currentstatus;

                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("CStaticClass取得指定设备状态时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "CStaticClass取得指定设备状态时：" + Err.Message + deviceIdx.ToString(), true);
                }
                return null;

            }
            finally
            {
                mdevice = null;
                dviewer = null;
            }
        }

        /// <summary>
        /// 取得设备的字符串信息，如设备条码
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns></returns>
        public static string GetStringData(int deviceIdx)
        {

            // Reads a text field from the cached bytes; only kinds 7 and 21 decode characters.
            try
            {
                if (MutiS7ConnReturns.Count > 0)
                {
                    // As in the other readers, an empty cache leaves AllReturns from the previous
                    // call.
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                }
                //委托堆垛机publicAPI
                if (AllReturns != null)
                {
                    devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                    // A device without a Dbw2Address returns null.
                    if (devinfo.Dbw2Address != -1)
                    {
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        // The text starts 4 bytes after the flag. Both are indexed from the
                        // connection's base device, as AllReturns starts there.
                        var dbw2Address = devinfo.Dbw2Address - devinfo28.Dbw2Address + 4;
                        decimal dbw2getlength = devinfo.Dbw2Getlength;
                        // The flag is converted to text and must be exactly "2". Any other value,
                        // including 1, returns null without logging.
                        string readstate = AllReturns[dbw2Address - 4].ToString();
                        String returnstatus = String.Empty;
                        if (readstate != "2")
                        {
                            return null;
                        }
                        // A flag of 2 with a kind other than 7 or 21 returns an empty string
                        // rather than null.
                        switch (devinfo.DeviceKind.ToString())
                        {
                            case "7":
                                textBuilder.Remove(0, textBuilder.Length);
                                for (var i = 0; i < 6; i++)
                                {
                                    // Six bytes are read as characters, one byte per character.
                                    textBuilder.Append(Convert.ToChar(AllReturns[dbw2Address + i]));
                                }
                                // Trailing '/' characters are removed, so "AB12//" becomes "AB12";
                                // a '/' inside the text is kept.
                                returnstatus = textBuilder.ToString().TrimEnd(new char[] { '/' });
                                CCarryConvert.WriteDarkCasket("OPCClient", "读PLC条码", deviceIdx.ToString(), "读标志1**条码：" + returnstatus);
                                break;

                            case "21":
                                textBuilder.Remove(0, textBuilder.Length);
                                // Kind 21 reads 116 characters starting at offset +1 and returns
                                // them in upper case.
                                for (var i = 1; i <= 116; i++)
                                {
                                    textBuilder.Append(Convert.ToChar(AllReturns[dbw2Address + i]));
                                }
                                // Upper-casing happens after all 116 characters are joined, so
                                // "ab" becomes "AB".
                                returnstatus = textBuilder.ToString().ToUpper();
                                CCarryConvert.WriteDarkCasket("OPCClient", "读PLC群读条码", deviceIdx.ToString(), "读标志1**条码：" + returnstatus);
                                break;

                        }


                        // The result is null for no data or an unset flag, and an empty string
                        // when no case matched.
                        return returnstatus;
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("CStaticClass取得设备字符串信息时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "CStaticClass取得设备字符串信息时：" + Err.Message, true);
                }
                return null;

            }

        }


        /// <summary>
        /// Compares only the first arraylength elements. Both arrays must be non-null, of the same
        /// runtime type and of equal length. Elements are compared as boxed values, so [0,1,5,9]
        /// and [0,1,5,7] are equal for a length of 3 but not 4. A length above the array size makes
        /// GetValue throw IndexOutOfRangeException.
        /// </summary>
        public static bool IsEquals(Array array1, Array array2, int arraylength)
        {
            if (array1 == null || array2 == null)
                return false;
            // For example, an int[] and a long[] holding the same numbers are never equal.
            if (array1.GetType() != array2.GetType())
                return false;
            if (array1.GetLength(0) != array2.GetLength(0))
                return false;
            for (int i = 0; i < arraylength; i++)
            {
                ValueType s1 = (ValueType)array1.GetValue(i);
                ValueType s2 = (ValueType)array2.GetValue(i);
                if (s1.Equals(s2) == false)
                    return false;
            }
            return true;
        }

        #region"自动监控读取所有设备返回"

        //是否应当强制终止本函数的执行
        private static bool exitThread = false;

        /// <summary>
        /// 开始标志侦听线程
        /// </summary>
        private static void BeginListenAllReturns()
        {
            // The flag is checked once per pass, so stopping takes effect only after the current
            // read and sleep finish.
            while (!exitThread)
            {
                try
                {
                    // Any exception is swallowed so that one failed pass does not end the loop.
                    GetAllReturns();
                }
                catch (Exception)
                {
                }
                // Sets the polling interval: readers see data that is at most about one pass plus
                // 600 ms old.
                Thread.Sleep(600);
            }
        }
        private static Thread mythread;

        public static void StartListenReturn()
        {
            // The flag is cleared before the thread starts, so a previous EndListenReturn does not
            // stop the new loop. Each call starts a new thread.
            exitThread = false;
            mythread = new Thread(new ThreadStart(BeginListenAllReturns));
            // As a background thread, it does not keep the process alive when the application
            // exits.
            mythread.IsBackground = true;
            mythread.Start();
        }
        public static void EndListenReturn()
        {
            // Only signals the loop and drops the reference. The thread is not joined, so it may
            // finish one more pass after this returns.
            exitThread = true;
            mythread = null;
        }
        #endregion

        //2013-07-02新增/取得设备运行状态0停止,1正常,2暂停,3锁定
        /// <summary>
        /// 取得设备运行状态0停止,1正常,2暂停,3锁定
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns></returns>
        public static int GetDeviceRunState(int deviceIdx)
        {
            // This runs the full GetDeviceState, including its database checks and reply writes
            // for touch screens, only to read slot 1.
            var deviceState = GetDeviceState(deviceIdx);
            if (deviceState == null)
            {
                return -1;
            }
            else
            {
                // Slot 1 holds the state byte for kinds 1, 2 and 8, but the device index for kinds
                // 22 and 24, so the result is a run state only for kinds that put the state there.
                return deviceState[1];
            }
        }

        //2014-12-03新增/叠盘机结果读取
        /// <summary>
        /// 叠盘机结果读取
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns>返回1代表动作成功读取，返回0代表动作中，其它代表动作失败</returns>
        public static int GetOverlapStatus(int deviceIdx)
        {
            try
            {
                // devinfo28 must have been set by an earlier reader call; it is refreshed below
                // only for the requested device's connection.
                if (devinfo28.DeviceKind == 28)
                {
                    if (MutiS7ConnReturns.Count > 0)
                    {
                        AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    }
                    if (AllReturns != null)
                    {
                        devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        int dbw2listaddress = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        // The flag byte is returned as the result, per the summary: 1 means done,
                        // 0 means in progress.
                        var readstate = AllReturns[dbw2listaddress];
                        var palletCount = AllReturns[dbw2listaddress + 1];

                        // Both branches return the flag; a flag of 1 also logs the pallet count
                        // from the next byte.
                        if (readstate != 1)
                        {
                            return readstate;
                        }
                        else
                        {
                            CCarryConvert.WriteDarkCasket("OPCClient", "读叠盘完成", deviceIdx.ToString(), "读标志1**叠盘数量：" + palletCount);
                            return readstate;
                        }
                    }
                    else
                    {
                        // No data and thrown errors both return 0, the same value as "in
                        // progress".
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得叠盘完成信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得叠盘完成信号时：" + Err.Message, true);
                }
                return 0;

            }
        }

        //2014-12-29新增/机械手码垛结果读
        /// <summary>
        /// 机械手码垛结果读
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <param name="boxsum">箱数，读值小于等于0为异常</param>
        /// <returns></returns>
        public static int GetRobotStatus(int deviceIdx, out int boxsum)
        {
            // boxsum is set to 0 first, so it has a value even when the method returns early or
            // throws.
            boxsum = 0;
            try
            {
                if (devinfo28.DeviceKind == 28)
                {

                    // Unlike GetOverlapStatus, there is no empty-cache check. An empty cache or an
                    // unknown connection throws, and the catch returns 0.
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    if (AllReturns != null)
                    {
                        devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        int dbw2listaddress = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        var readstate = AllReturns[dbw2listaddress];

                        //读取箱数
                        boxsum = AllReturns[dbw2listaddress + 1];
                        // boxsum is read before the flag is checked, so it is filled even when the
                        // flag is not 1.
                        if (readstate != 1)
                        {
                            return readstate;
                        }
                        else
                        {
                            CCarryConvert.WriteDarkCasket("OPCClient", "码垛完成", deviceIdx.ToString(), "读标志1**箱数" + boxsum.ToString());
                            return readstate;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得码垛完成信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得码垛完成信号时：" + Err.Message, true);
                }
                return 0;
            }
        }

        //2015-01-03新增/取得码箱完成读
        /// <summary>
        /// 取得码箱完成读
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <param name="packbarcodes">码箱的条码信息</param>
        /// <returns></returns>
        public static int GetPackBoxBarcodes(int deviceIdx, out string packbarcodes)
        {
            // packbarcodes starts empty and stays empty on every path except a flag of 1.
            packbarcodes = string.Empty;
            try
            {
                if (devinfo28.DeviceKind == 28)
                {
                    // There is no empty-cache check here either; a missing connection key ends in
                    // the catch and returns 0.
                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    if (AllReturns != null)
                    {
                        devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        int dbw2listaddress = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        var readstate = AllReturns[dbw2listaddress];
                        // Any flag other than 1 is returned at once, without reading barcodes.
                        if (readstate != 1)
                        {
                            return readstate;
                        }

                        //0无意义；1标准23个数，2标准15个数；
                        int barcodenum = Convert.ToInt32(devinfo.Dbw2Getlength);
                        // A count byte of 1 fixes the read end at 25. Any other count keeps
                        // Dbw2Getlength as the end.
                        var readgetlength = AllReturns[dbw2listaddress + 1];
                        var length = AllReturns[dbw2listaddress + 2];
                        if (readgetlength == 1)
                        {
                            barcodenum = 25;
                        }
                        // Each barcode is assembled in textBuilder, which is cleared first so no
                        // text from another reader's earlier use leaks in.
                        textBuilder.Remove(0, textBuilder.ToString().Length);
                        var barcodeList = new StringBuilder();
                        // Characters are read from byte 3 up to barcodenum - 1. An end of 25 gives
                        // 22 bytes, exactly one barcode; an end of 47 gives 44 bytes, which become
                        // two barcodes joined as "A|B".
                        for (var i = 3; i < barcodenum; i++)
                        {
                            textBuilder.Append(Convert.ToChar(AllReturns[dbw2listaddress + i]));
                            // A barcode is emitted only when 22 characters have built up; a
                            // shorter remainder left at the end of the loop is not added to the
                            // list.
                            if (textBuilder.Length == 22)
                            {
                                barcodeList.Append(textBuilder.ToString()).Append("|");
                                textBuilder.Remove(0, textBuilder.Length);
                            }
                        }
                        // Removes the final '|' separator, so a single barcode comes back without
                        // one.
                        packbarcodes = barcodeList.ToString().TrimEnd(new char[] { '|' });
                        CCarryConvert.WriteDarkCasket("OPCClient", "码箱完成", deviceIdx.ToString(), "读标志1**箱数" + readgetlength.ToString() + "**条码长度" + length.ToString() + "**条码值" + packbarcodes);
                        // Reached only with a flag of 1, so a successful read always returns 1.
                        return readstate;

                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得码箱完成信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得码箱完成信号时：" + Err.Message, true);
                }
                return 0;
            }
        }

        //2015-01-03新增/取得机械手拆垛完成读
        /// <summary>
        /// 取得机械手拆垛完成读
        /// </summary>
        /// <param name="deviceIdx">设备索引</param>
        /// <returns></returns>
        public static int GetRobotUnpack(int deviceIdx)
        {
            try
            {
                // As with the other robot readers, devinfo28 must already hold a device from an
                // earlier read.
                if (devinfo28.DeviceKind == 28)
                {

                    AllReturns = MutiS7ConnReturns[GetDeviceS7Connection(deviceIdx)];
                    if (AllReturns != null)
                    {
                        devinfo = CGetInfo.GetDeviceInfo(deviceIdx);
                        devinfo28 = CParsePLCData.GetDevice28AllDB1Data(new StringBuilder(devinfo.S7Connection));
                        int dbw2listaddress = devinfo.Dbw2Address - devinfo28.Dbw2Address;

                        var readstate = AllReturns[dbw2listaddress];

                        // Only the flag matters here; a flag of 1 is also logged before being
                        // returned.
                        if (readstate != 1)
                        {
                            return readstate;
                        }
                        else
                        {
                            CCarryConvert.WriteDarkCasket("OPCClient", "拆垛完成", deviceIdx.ToString(), "读标志1");
                            return readstate;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception Err)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得码垛完成信号时：" + Err.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得码垛完成信号时：" + Err.Message, true);
                }
                return 0;
            }
        }

        #region "指定光电如有开关及指令，执行之"
        /// <summary>
        /// Switches the in-bound port light through device 12605, but only when an ask row of kind
        /// 44 exists for device 16004. Bit 2 of 12605 is read as the light's current state. An open
        /// outbound manage task ending at 12604 means the light should be off (order 8); otherwise
        /// it should be on (order 7).
        /// </summary>
        public static bool SetInLightOnOff()
        {
            DataView dataViewer;//数据视图
            DataView dataViewerTask;//2018-06-04入库口光电灯
            string sqlString = string.Empty; //操作字符串

            int askKind = 44;//请求类型为44的申请表
            int deviceIndex = 16004;//包装机入库处的设备索引

            char[] chrautoGrouping = new[] { ';' };
            string[] strauto;

            try
            {
                // The kind and device are fixed values, so the formatted SQL contains only these
                // numbers.
                sqlString = string.Format("select F_DeviceIndex  from T_Base_PLC_Ask  WHERE F_Askkind = {0} and F_DeviceIndex={1}", askKind, deviceIndex);
                dataViewer = dbo.ExceSQL(sqlString).Tables[0].DefaultView;
                // With no matching ask row, nothing is read or sent and the method still returns
                // true.
                if (dataViewer.Count > 0)
                {
                    int IntInLightOnOffDeviceIndex = 12605;//入库口光电
                    int IntOutLightOnOffDeviceIndex = 12604;//出库口光电
                    string strOutLightOnOffSignal = "12605.2";//出库口的光电信号
                    string strintMessageTemp = "12604";//堆垛机出库口的光电的替代设备索引
                    // The string overload returns -1 or -2 on failure, which the check below
                    // treats as "no reading".
                    int openlightsignal = GetDevicePhotoelectric(strOutLightOnOffSignal);
                    // Only the row count matters: any active manage task of type 2 ending at 12604
                    // selects the "off" state.
                    sqlString = string.Format("select FID from T_Manage_Task where  FENDDEVICE ={0} and  FCONTROLTASKTYPE=2 and FSTATUS>0 ", IntOutLightOnOffDeviceIndex);
                    dataViewerTask = dbo.ExceSQL(sqlString).Tables[0].DefaultView;
                    int wantedSignal, lightOrder;
                    // An open task wants signal 0 with order 8; no task wants signal 1 with order
                    // 7.
                    if (dataViewerTask.Count > 0)
                    {
                        wantedSignal = 0;
                        lightOrder = 8;//关
                    }
                    else
                    {
                        wantedSignal = 1;
                        lightOrder = 7;//开
                    }
                    // The command is sent only when the signal was read (-1 and -2 are failures)
                    // and differs from the wanted state, so a light already in that state is not
                    // commanded again.
                    if (openlightsignal >= 0 && wantedSignal != openlightsignal)
                    {
                        sdo = CommModeCreate.CreateSendDeviceOrder(IntInLightOnOffDeviceIndex);
                        // The order goes to device 12605. Because it is sent only when the read
                        // signal differs from the wanted one, repeated calls do not resend the
                        // same order.
                        sdo.SendDeviceOrder(1, 30001, lightOrder, IntInLightOnOffDeviceIndex, 0);
                    }
                }
                // True means only that no exception occurred, not that an order was sent.
                return true;
            }
            catch (Exception err)
            {
                // Unlike the readers, this method passes exceptions to its caller instead of
                // showing them in the status bar.
                throw err;
            }
        }
        #endregion
        #endregion
    }

}
