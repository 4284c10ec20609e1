/*
 * Runs one background thread that keeps a TCP link to the peer described by device row 1001, reads
 * its replies and turns them into database changes on monitor, manage, device, cell and IO_CONTROL
 * tables. StartListen creates and starts the thread. BeginListen loops: it connects through
 * ConnectTcpIPServer when needed, receives bytes into a shared buffer, converts them to 16-bit
 * words and logs them, then passes them to DisposeReceivedMessage, which handles them as
 * three-word records keyed by their first word. A code-70 record is acknowledged back to the peer,
 * after which ActionComplete finishes the monitor task and, for the last monitor row of a manage
 * task, ReturnManageInfo updates cell states and removes the manage task. All state is static and
 * shared: the connection flag, the exit flag, the receive buffer and the last error text.
 * EndListen stops the loop by setting the exit flag, closing the client socket and aborting the
 * thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DBFactory;
using System.Data;
using System.Threading;
using Model;
using ControlSystem;

namespace ControlSystem
{
    /// <summary>
    /// Every member is static, so a process has exactly one listener, one receive buffer and one
    /// error slot.
    /// </summary>
    public static class CListenAGVState
    {

        /// <summary>
        /// Holds the most recent error text from any catch block in this class; each failure
        /// overwrites it and nothing here resets it to empty.
        /// </summary>
        public static string TcpServerError
        {
            get { return _tcpServerError; }
            set { _tcpServerError = value; }
        }
        public static string ReceiveOK
        {
            get { return _receiveOK; }
            set { _receiveOK = value; }
        }
        static ushort[] AgvActive = new ushort[4];
        private static string _tcpServerError = "";
        private static string _receiveOK = null;
        /// <summary>
        /// Loop flag read at the top of each BeginListen pass; StartListen clears it and EndListen
        /// sets it.
        /// </summary>
        private static bool exitThread = false;
        /// <summary>
        /// True once ConnectTcpIPServer succeeds; cleared after a disconnect, a zero-length receive
        /// or a socket error, so the next pass reconnects.
        /// </summary>
        private static bool ConnectedServer = false;
        /// <summary>
        /// Receive buffer shared across passes; one Receive reads at most 8192 bytes, and only the
        /// reNum bytes just read are copied out, so bytes left over from earlier reads are never
        /// parsed.
        /// </summary>
        private static byte[] _GetData = new byte[8192];
        /// <summary>
        /// Connection used for the T_Monitor_Task, T_Base_Device, T_Manage_Task, T_Base_AGV_Gate
        /// and ST_CELL queries.
        /// </summary>
        public static DBOperator dbo = new DBOperator();
        /// <summary>
        /// Separate connection, built from the "ManConnString" and "ManDBFactory" settings, used
        /// only for the IO_CONTROL / IO_Control updates.
        /// </summary>
        static DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
        static CControl cc = new CControl();
        /// <summary>
        /// Listener thread; set to null by EndListen so the next StartListen builds a fresh one.
        /// </summary>
        private static Thread mythread;
        private static Socket Localsocket;
        /// <summary>
        /// 循环侦听AGV状态量，并进行后续数据操作。
        /// </summary>
        private static void BeginListen()
        {
            // Reset at the start of each pass so that, when the client socket is not connected,
            // the value stays 0 and the pass takes the reconnect path below.
            int reNum = 0;
            while (!exitThread)
            {
                try
                {
                    reNum = 0;
                    if (!ConnectedServer)
                    {
                        // The 200 ms pause keeps a failing connection attempt from spinning the
                        // CPU.
                        if (!ConnectTcpIPServer()) { Thread.Sleep(200); continue; }
                    }
                    // The payload handled below is read from CClientTCPIP.ClientSocket, not from
                    // this local socket.
                    Localsocket.Listen(1);
                    try
                    {
                        if (SocketsTCPIP.CClientTCPIP.ClientSocket.Connected)
                        {
                            // Receive blocks until data arrives; a return of 0 means the peer
                            // closed the connection.
                            reNum = SocketsTCPIP.CClientTCPIP.ClientSocket.Receive(_GetData);
                        }
                        else
                        {
                            SocketsTCPIP.CClientTCPIP.IfInit = false; ConnectedServer = false;
                        }
                        // Both a disconnected socket and a zero-length read clear IfInit and
                        // ConnectedServer, which forces ConnectTcpIPServer to initialise the
                        // client again on the next pass.
                        if (reNum == 0)
                        {
                            SocketsTCPIP.CClientTCPIP.IfInit = false; ConnectedServer = false;
                            Thread.Sleep(200); continue;
                        }
                    }
                    catch (SocketException a)
                    {
                        _tcpServerError = "CListenAGVState.BeginListen:" + a.Message; SocketsTCPIP.CClientTCPIP.IfInit = false; ConnectedServer = false;
                        Thread.Sleep(200);
                        continue;
                    }
                    // Only the bytes received in this pass are copied, so stale data left in the
                    // shared buffer is excluded from parsing.
                    byte[] data = new byte[reNum];
                    Array.Copy(_GetData, 0, data, 0, reNum);
                    // The words are parsed from the copy, and the raw bytes are logged before any
                    // database work so that a record that later fails is still logged.
                    ushort[] words = ConvertByteToUInt16(data);
                    CCarryConvert.WriteDarkCasket("ReceiveAGV", "SocketsTCPIP.CConnectTCPIP", "Receive", "1000", data);

                    DisposeReceivedMessage(words);
                    data = null;
                }
                catch (SocketException a)
                {
                    // Only SocketException is caught at this level; any other exception type
                    // escapes the while loop and ends the thread.
                    ConnectedServer = false;  _tcpServerError = "CListenAGVState.BeginListen:" + a.Message;
                }
                // Every pass, successful or not, ends with this 200 ms pause.
                Thread.Sleep(200);
            }
            
        }

        /// <summary>
        /// Joins byte pairs into unsigned 16-bit words, low byte first; an odd trailing byte is
        /// dropped. Example: bytes 4B 00 10 27 05 have odd length 5, so only four bytes are kept,
        /// giving the words 75 and 0x2710 = 10000.
        /// </summary>
        static ushort[] ConvertByteToUInt16(byte[] srcData)
        {
            byte[] buf = null;
            if (srcData.Length % 2 == 1)
            {
                buf = new byte[srcData.Length - 1];
                Array.Copy(srcData, 0, buf, 0, srcData.Length - 1);
            }
            else
            {
                buf = new byte[srcData.Length];
                Array.Copy(srcData, 0, buf, 0, srcData.Length);
            }
            ushort[] returnUshort = new ushort[buf.Length / 2];

            int tmpPonit = 0;
            for (int i = 0; i < returnUshort.Length; i++)
            {
                // The byte at the odd offset is the high byte and the byte at the even offset is
                // the low byte.
                returnUshort[i] = (ushort)((buf[tmpPonit + 1] << 8) + (buf[tmpPonit]));
                tmpPonit += 2;
            }
            return returnUshort;
        }
        /// <summary>
        /// Walks the words as three-word records: [code, monitor index, third word]. The loop
        /// condition i + 2 &lt; Length runs only while a whole record remains, so with 7 words the
        /// records start at 0 and 3 and word 6 is ignored. Each case advances i by 3, which keeps
        /// the walk aligned only if every record is exactly three words.
        /// </summary>
        static void DisposeReceivedMessage(ushort[] message)
        {
            ushort[] tmpushort;
            try
            {
                for (int i = 0; i + 2 < message.Length;)
                {
                    switch (message[i])
                    {
                        // Code 75 sets F_Status=2 on the named monitor row and, when
                        // DoubleForkIfSync reports a synchronised partner for device 1001 kind 6,
                        // also on the partner monitor row returned in MonInfo[0].
                        case 75:
                            if (message.Length < 3) break;
                            if (message.Length <= i + 2) break;
                            try
                            {
                                dbo.ExecuteSql("UPDATE T_Monitor_Task SET F_Status=2  WHERE F_MonitorIndex = " + message[i + 1].ToString());
                                if (CGeneralFunction.DoubleForkIfSync(message[i + 1], 1001, 6) == true)
                                {
                                    string[] MonInfo = CGeneralFunction.GetDoubleForkMonitorInfo(message[i + 1], 1001);
                                    if (MonInfo != null)
                                    {
                                        dbo.ExecuteSql("UPDATE T_Monitor_Task SET F_Status=2  WHERE F_MonitorIndex = " + Convert.ToInt32(MonInfo[0]).ToString());
                                    }
                                }
                            }
                            catch (Exception es)
                            {
                                _tcpServerError = "CListenAGVState.DisposeReceivedMessage:任务进入消息队列，" + es.Message; ;
                            }
                            // The record is logged and i advanced even when the database step
                            // above failed, because the catch only records the error.
                            tmpushort = new ushort[3];
                                    Array.Copy(message, i, tmpushort, 0, 3);
                                    CCarryConvert.WriteDarkCasket("ReceiveAGV", "SocketsTCPIP.CConnectTCPIP", "Receive", "AGV任务进入消息队列", tmpushort);
                            i = i + 3;
                            

                            break;
                        case 70:  //AGV完成附加任务
                            if (message.Length < 3) break;
                            if (message.Length <= i + 2) break;
                            
                           
                            try
                            {
                                // The manage index, kind and partner info are read before
                                // ActionComplete runs, because ActionComplete deletes this monitor
                                // row from T_Monitor_Task.
                                int tIndex = GetManageTaskIndexfromMonitor(message[i + 1]);
                                int tKind = GetManageTaskKindIndexFromMonitor(message[i + 1]);
                                string[] MonInfo = CGeneralFunction.GetDoubleForkMonitorInfo(message[i + 1], 1001);
                                bool isSync = CGeneralFunction.DoubleForkIfSync(message[i + 1], 1001, 6);
                                // If device row 1001 is missing, no acknowledgement is sent and no
                                // database change is made, but the record is still logged.
                                DataView dv = dbo.ExceSQL("SELECT  F_DeviceIndex,F_DeviceKindIndex, F_LocalIP,  F_LocalPort, F_RemoteIP,  F_RemotePort  FROM T_Base_Device where F_DeviceIndex=1001").Tables[0].DefaultView;
                                if (dv.Count > 0)
                                {
                                    // Acknowledgement layout: byte 0 is 75, byte 1 is 0, bytes 2–3
                                    // are the monitor index low byte first, and bytes 4–5 are
                                    // 0xFF. Example: monitor index 10000 (0x2710) gives 75, 0,
                                    // 0x10, 0x27, 0xFF, 0xFF.
                                    byte[] ack = new byte[6];
                                    ack[0] = 75;
                                    ack[1] = 0;
                                    ack[2] = Convert.ToByte(message[i + 1] & 0x00FF);
                                    ack[3] = Convert.ToByte(message[i + 1] >> 8);
                                    ack[4] = Convert.ToByte(0xFF);
                                    ack[5] = Convert.ToByte(0xFF);
                                    // The follow-up updates run only if Send reports success;
                                    // otherwise only the error text is set.
                                    if (SocketsTCPIP.CClientTCPIP.Send(dv[0]["F_RemoteIP"].ToString(), Convert.ToInt32(dv[0]["F_RemotePort"]), ack))
                                    {
                                        // The device numbered by the third word gets this monitor
                                        // index as its lock. ActionComplete, called two lines
                                        // below, resets to 0 every device whose F_LockedState
                                        // equals that index.
                                        dbo.ExceSQL("update T_Base_device set F_LockedState=" + message[i + 1].ToString() + " where   F_DeviceIndex=" + message[i + 2].ToString());
                                        // F_AgvNo is written only on device-1001 monitor rows of
                                        // the same manage task where it is still null, so a number
                                        // already assigned is kept.
                                        int agvNoRows = dbo.ExecuteSql("UPDATE T_Monitor_Task SET F_AgvNo=" + message[i + 2].ToString() + "  WHERE F_ManageTaskIndex=" + tIndex.ToString() + " and F_ManageTaskKindIndex=" + tKind.ToString() + " and F_DeviceIndex=1001 and (F_AgvNo is null) ");
                                        // Completes the reported monitor task with ClearZero 0 and
                                        // removes its T_Monitor_Task row.
                                        ActionComplete(1001, message[i + 1], 0);
                                        if (MonInfo != null)
                                        {
                                            tIndex = GetManageTaskIndexfromMonitor(Convert.ToInt32(MonInfo[0]));
                                            tKind = GetManageTaskKindIndexFromMonitor(Convert.ToInt32(MonInfo[0]));
                                            // For the partner manage task, F_AgvNo is written on
                                            // its device-1001 rows without the null check used
                                            // above.
                                            int partnerAgvNoRows = dbo.ExecuteSql("UPDATE T_Monitor_Task SET F_AgvNo=" + message[i + 2].ToString() + "  WHERE F_ManageTaskIndex=" + tIndex.ToString() + " and F_ManageTaskKindIndex=" + tKind.ToString() + " and F_DeviceIndex=1001");

                                            // A synchronised partner is completed at once with
                                            // ClearZero 1; otherwise the partner monitor task is
                                            // handed to CControl.SendMonitorTask for sending.
                                            if (isSync == true)
                                            {
                                                ActionComplete(1001, Convert.ToInt32(MonInfo[0]), 1);
                                            }
                                            else
                                            {
                                                cc.SendMonitorTask(Convert.ToInt32(MonInfo[0]));
                                            }
                                        }
                                    }
                                    else
                                    { _tcpServerError = "向AGV反馈任务：" + message[i + 1] + "的应答时，发送失败！"; }
                                }
                                // Logging sits inside the try, so in this case an exception skips
                                // the log entry, whereas case 75 logs regardless.
                                tmpushort = new ushort[3];
                                Array.Copy(message, i, tmpushort, 0, 3);
                                CCarryConvert.WriteDarkCasket("ReceiveAGV", "SocketsTCPIP.CConnectTCPIP", "Receive", "AGV完成任务", tmpushort);
                            }
                            catch (Exception es)
                            {
                                _tcpServerError = "CListenAGVState.DisposeReceivedMessage:AGV完成任务," + es.Message;
                            }
                            i = i + 3;
                            
                            break;
                        // Code 71 sets CONTROL_STATUS=11 in IO_CONTROL for the manage task behind
                        // this monitor row, and for the partner's manage task, but only where the
                        // manage kind is 1.
                        case 71:
                            if (message.Length < 3) break;
                            if (message.Length <= i + 2) break;
                            try
                            {
                                int tIndex = GetManageTaskIndexfromMonitor(message[i + 1]);
                                int tKind = GetManageTaskKindIndexFromMonitor(message[i + 1]);
                                // When the monitor row is missing, the kind lookup returns -1, so
                                // no IO_CONTROL row is touched.
                                if (tKind == 1)
                                {
                                    dboM.ExecuteSql("update IO_CONTROL set CONTROL_STATUS=11 where CONTROL_ID=" + tIndex.ToString());
                                }
                                string[] MonInfo = CGeneralFunction.GetDoubleForkMonitorInfo(message[i + 1], 1001);
                                if (MonInfo != null)
                                {
                                    tIndex = GetManageTaskIndexfromMonitor(Convert.ToInt32(MonInfo[0]));
                                    tKind = GetManageTaskKindIndexFromMonitor(Convert.ToInt32(MonInfo[0]));
                                    if (tKind == 1)
                                    {
                                        dboM.ExecuteSql("update IO_CONTROL set CONTROL_STATUS=11 where CONTROL_ID=" + tIndex.ToString());
                                    }
                                }
                            }
                            catch (Exception es)
                            {
                                _tcpServerError = "CListenAGVState.DisposeReceivedMessage:AGV控制台开始分配AGV车号," + es.Message;
                            }
                            tmpushort = new ushort[3];
                            Array.Copy(message, i, tmpushort, 0, 3);
                            CCarryConvert.WriteDarkCasket("ReceiveAGV", "SocketsTCPIP.CConnectTCPIP", "Receive", "AGV控制台开始分配AGV车号", tmpushort);
                            i = i + 3;
                            break;
                        // Unknown codes are skipped as whole three-word records.
                        default:
                            i = i + 3;
                            break;
                    }
                }
            }
            catch (Exception dispo)
            {
                // An exception that reaches here abandons the rest of the batch; records after the
                // failing one are not processed.
                _tcpServerError = "CConnectTCPIP.DisposeReceiveMessage:" + dispo.Message;
            }
            finally
            {
                tmpushort = null;
            }
        }
        /// <summary>
        /// 根据AGV出入口设备号查询该出入口对道岔次序
        /// </summary>
        /// <param name="agvGate">传送带出入口设备</param>
        /// <returns>传送带出入口对应轨道次序</returns>
        public static int GetAgvSquence(int agvGate)
        {
            // Returns the F_Sequence of the gate row matching agvGate, or -1 when GetSingle
            // returns null.
            object so = dbo.GetSingle("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + agvGate.ToString() + ")");
            if (so != null)
            {
                return Convert.ToInt32(so);
            }
            else
            {
                return -1;
            }

        }

        public static int GetUseAwayFork(int taskno)
        {
            // A "-" value in F_UseAwayFork maps to 0; any other value is parsed as an integer, so
            // non-numeric text throws from Convert.ToInt32.
            string so = dbo.GetSingle("SELECT F_UseAwayFork FROM T_Monitor_Task WHERE (F_MonitorIndex = " + taskno.ToString() + ")").ToString();
            if (so == "-")
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(so);
            }
        }
        /// <summary>
        /// 根据任务类型索引和调度任务值，查找对应附加任务控制类型
        /// </summary>
        /// <param name="taskKindIndex">任务类型</param>
        /// <param name="Managefid">调度任务ID</param>
        /// <returns>附加任务控制类型，0：对应路载车运行，1：对应传送带装车，2：对应传送带下车，3：既对应传送带下车也对应传送带上车。</returns>
        public static int GetFCONTROLTASKTYPEFromManageTask(int taskKindIndex, int Managefid)
        {
            // Returns -1 both when no manage row matches and when FCONTROLTASKTYPE is DBNull;
            // query errors are rethrown to the caller.
            DataView dv;
            try
            {
                dv = dbo.ExceSQL("SELECT FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FID = " + Managefid.ToString() + ") AND (F_ManageTaskKindIndex = " + taskKindIndex.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (dv[0]["FCONTROLTASKTYPE"] == System.DBNull.Value) return -1;
                    return Convert.ToInt32(dv[0]["FCONTROLTASKTYPE"]);
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// Reads the local and remote endpoints from device row 1001 of kind 6, binds the local
        /// socket and initialises the client connection if needed. Returns true only when every
        /// step succeeds; each failure leaves its reason in TcpServerError.
        /// </summary>
        public static bool ConnectTcpIPServer()  //连接服务器
        {
            string tcpIp;  int tcpPort; string TCPhost; int TCPlocapPort;
            DataView dv;
            IPAddress myhost;
            IPEndPoint mypoint;
            try
            {
                dv = dbo.ExceSQL("SELECT  F_DeviceIndex,F_DeviceKindIndex, F_LocalIP,  F_LocalPort, F_RemoteIP,  F_RemotePort  FROM T_Base_Device where F_DeviceIndex=1001 and F_DeviceKindIndex=6").Tables[0].DefaultView;
                // A missing device row returns false without setting any error text.
                if (dv.Count == 0) { return false; }
                tcpIp = dv[0]["F_RemoteIP"].ToString();
                TCPhost = dv[0]["F_LocalIP"].ToString();
                tcpPort = Convert.ToInt32(dv[0]["F_RemotePort"]);
                TCPlocapPort = Convert.ToInt32(dv[0]["F_LocalPort"]);
                myhost = IPAddress.Parse(TCPhost);
                mypoint = new IPEndPoint(myhost, TCPlocapPort);
                // The local socket is created once and reused across reconnects. It is bound
                // until a bind succeeds, so a port briefly in use is bound on a later pass.
                if (Localsocket == null)
                {
                    Localsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                if (!Localsocket.IsBound)
                {
                    Localsocket.Bind(mypoint);  //绑定端口号和IP 
                }
                // IfInit is cleared by BeginListen after a disconnect, so this re-runs
                // InitClientTCPIP with the remote IP and port from the table.
                if (!SocketsTCPIP.CClientTCPIP.IfInit)
                {
                    if (!SocketsTCPIP.CClientTCPIP.InitClientTCPIP(tcpIp, tcpPort))
                    {
                        _tcpServerError = SocketsTCPIP.CClientTCPIP.TcpError;
                        return false;
                    };                       //初始化TCP/IP
                }
                ConnectedServer = true;
            }
            catch (Exception a)
            {
                _tcpServerError = "CConnectTCPIP.ConnectTcpIPServer:" + a.Message;
                return false;
            }
            finally
            {
                dv = null;
                myhost = null;
                mypoint = null;
                tcpIp = null;
                TCPhost = null;
            }
            // Reaching this line means ConnectedServer was set to true above.
            return ConnectedServer;
        }
        /// <summary>
        /// 终止线程。  
        /// </summary>
        public static void EndListen()
        {


            // The flag is set first so that the loop exits at its next check. Closing the client
            // socket makes a blocked Receive return or throw, which lets the loop reach that
            // check.
            exitThread = true;

            if (SocketsTCPIP.CClientTCPIP.ClientSocket != null)
            {

                SocketsTCPIP.CClientTCPIP.ClientSocket.Close();//这里会导致线程的挂起
            }

            if (mythread != null)
            {
                // After the abort the field is cleared so that StartListen creates a new thread
                // instead of reusing a finished one.
                mythread.Abort();

                mythread = null;
            }

        }

        /// <summary>
        /// 打开线程。   
        /// </summary>
        public static void StartListen()
        {
            // Clearing the flag first lets a new thread run its loop after an earlier EndListen.
            exitThread = false;


            if (mythread == null)
            {
                mythread = new Thread(BeginListen);

                mythread.IsBackground = true;
            }

            // Start runs only on a thread that has not been started, so calling StartListen while
            // the listener is running has no effect.
            if ((mythread.ThreadState & ThreadState.Unstarted) != 0)
            {
                mythread.Start();
            }

        }
        #region 任务操作
       /// <summary>
       /// Finishes one monitor task. Everything needed is looked up before the try, and the row
       /// itself is deleted last, so these lookups still find it. Exceptions from these lookups are
       /// not caught here and reach the caller; errors inside the try only set TcpServerError.
       /// </summary>
       public static void ActionComplete(int DeviceIdx, int TaskIdx,int ClearZero) //若ClearZero==1,不删除，置零；==0，删除
        {
            int  DevKindIdx =GetDeviceKindIdx(DeviceIdx); //获取任务完成的设备类型

            int DeviceOrder = GetDeviceOrderFromMonitor(TaskIdx); //获取任务完成的优先级

            int FID = GetManageTaskIndexfromMonitor(TaskIdx);
            int TKIdx = GetManageTaskKindIndexFromMonitor(TaskIdx);
            int devIndex = 0;
            // F_NumParam5 counts as a device index only when that device's kind is 2; devIndex is
            // used below to mark the device as holding goods.
            object so = dbo.GetSingle("SELECT F_NumParam5 FROM T_Monitor_Task WHERE (F_MonitorIndex = " + TaskIdx.ToString() + ") ");
            if (so != null)
            {
                if (GetDeviceKindIdx(Convert.ToInt32(so)) == 2)
                {
                    devIndex = Convert.ToInt32(so);
                }
            }
            string TKTYPE ;
            // An FExceptionNO above 900 overrides the normal outcome. Example: 950 writes
            // Control_STATUS=950 whatever ClearZero is.
            int ManFinishStatus = GetExceptionNOFromManageTask(FID, TKIdx);
            DataView dv=null;
            try
            {
                // The count still includes this monitor row, because the delete happens at the end
                // of the method, so a count of 1 means this is the manage task's last monitor row.
                dv = dbo.ExceSQL("select count(F_MonitorIndex) as counts from T_Monitor_Task  where F_ManageTaskIndex =" + FID.ToString() + " and F_ManageTaskKindIndex= " + TKIdx.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // Only then, and only when RouteSearchMode is "0", is the manage task closed
                    // through IO_Control and ReturnManageInfo.
                    if (Convert.ToInt32(dv[0]["counts"]) == 1&&CStaticClass.RouteSearchMode=="0")
                    {
                        if (TKIdx == 1)
                        {
                            TKTYPE = "调度任务";
                            if (ManFinishStatus > 900)
                            {
                                dboM.ExceSQL("update IO_Control set Control_STATUS=" + ManFinishStatus.ToString() + " where Control_ID=" + FID.ToString());
                            }
                            else if (ClearZero == CGeneralFunction.TASKDELETE)
                            {

                                dboM.ExceSQL("update IO_Control set Control_STATUS=" + CGeneralFunction.TASKDELETE.ToString() + " where Control_ID=" + FID.ToString());
                            }
                            else
                            {

                                dboM.ExceSQL("update IO_Control set Control_STATUS=" + CGeneralFunction.TASKFINISH.ToString() + " where Control_ID=" + FID.ToString());
                            }
                        }
                        else if (TKIdx == 4)
                        {
                            TKTYPE = "手工任务";
                        }
                        else
                        {
                            TKTYPE = "临时任务";
                        }
                        // The final argument is false when ClearZero equals TASKDELETE and true
                        // otherwise.
                        if (ClearZero == CGeneralFunction.TASKDELETE)
                        {
                            ReturnManageInfo(FID, TKIdx, TKTYPE, false);
                        }
                        else
                        {
                            ReturnManageInfo(FID, TKIdx, TKTYPE, true);
                        }
                    }
                }
                // F_HaveGoods is set only when F_NumParam5 named a kind-2 device and the
                // F_DeviceCommandIndex value read by GetDeviceOrderFromMonitor is 2.
                if (devIndex > 0 && DeviceOrder == 2)
                {
                    dbo.ExceSQL("update T_Base_Device set F_HaveGoods=1 where F_DeviceIndex=" + devIndex.ToString() + " ");
                }
                // Releases every device whose lock value equals this monitor index, including the
                // lock set in the code-70 case.
                dbo.ExceSQL("update T_Base_Device set F_LockedState=0 where F_LockedState=" + TaskIdx.ToString());   //解锁相应设备
                dbo.ExceSQL("update T_Base_Device set F_CreateLock='0' where F_DeviceIndex=" + DeviceIdx.ToString());




                // With ClearZero 1, a kind-1 task that is not in an exception state (status below
                // 900) has its ERROR_TEXT cleared.
                if (ClearZero == 1)
                {
                    if (TKIdx == 1)
                    {
                        dboM.ExceSQL("UPDATE IO_CONTROL  SET  ERROR_TEXT =''  WHERE Control_ID=" + FID.ToString() + " and Control_STATUS<900");
                    }
                }
                // The delete comes last so that every earlier query in this method can still read
                // the monitor row.
                dbo.ExceSQL("delete from T_Monitor_Task   where F_MonitorIndex=" + TaskIdx.ToString()); //移除监控任务
            }
            catch (Exception ex)
            {
                _tcpServerError = "CListenAGVState.ActionComplete:" + ex.Message;
            }
            finally
            {
                dv = null;
            }
        }
        /// <summary>
        /// Applies the cell-status change chosen by FCONTROLTASKTYPE, then marks the manage task
        /// FSTATUS=999 with an end time and deletes it. The update and delete run even when no
        /// manage row was found. Exceptions are rethrown to ActionComplete.
        /// </summary>
        private static void ReturnManageInfo(int fid, int mti, string cap, bool IFOK)  //反馈主体任务完成信息
        {
            DataView dv;
            try
            {
                dv= dbo.ExceSQL("SELECT FID, F_ManageTaskKindIndex,FCONTROLTASKTYPE, FSTARTDEVICE,FSTARTCELL, FENDDEVICE,FENDCELL FROM T_Manage_Task where F_ManageTaskKindIndex=" + mti.ToString() + " and FID=" + fid.ToString()).Tables[0].DefaultView;
                
                if (dv.Count > 0)
                {
                    // Type "1" sets the end cell to status 1, type "2" sets the start cell to 0,
                    // and type "3" does both. Any other value leaves ST_CELL unchanged.
                    switch (dv[0]["FCONTROLTASKTYPE"].ToString())
                    {
                        case "1": //对路载车取货
                            // Single quotes in the cell code are doubled so the value stays inside
                            // its SQL string literal.
                            dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS = 1 WHERE (FLaneWay=" + 
                                (dv[0]["FENDDEVICE"] == null?null: dv[0]["FENDDEVICE"].ToString()) + " and FCELLCODE = '" + dv[0]["FENDCELL"]?.ToString()?.Replace("'", "''") + "')");
                            break;
                        case "2": //对路载车卸货
                            dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS =0 WHERE (FLaneWay=" + 
                               (dv[0]["FSTARTDEVICE"] == null ? null : dv[0]["FSTARTDEVICE"].ToString()) + " and FCELLCODE = '" + dv[0]["FSTARTCELL"]?.ToString()?.Replace("'", "''") + "')");
                            break;
                        case "3": //对送取车任务
                            dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS = 1 WHERE (FLaneWay=" + 
                                (dv[0]["FENDDEVICE"] == null ? null : dv[0]["FENDDEVICE"].ToString()) + " and FCELLCODE = '" + dv[0]["FENDCELL"]?.ToString()?.Replace("'", "''") + "')");
                            dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS =0 WHERE (FLaneWay=" +
                                dv[0]["FSTARTDEVICE"]?.ToString() + " and FCELLCODE = '" + dv[0]["FSTARTCELL"]?.ToString()?.Replace("'", "''") + "')");
                            break;
                        default:
                            break;
                    }
                }
                // The "u" format gives local time as "yyyy-MM-dd HH:mm:ssZ"; cutting the last
                // character removes the trailing Z.
                string endTime = System.DateTime.Now.ToString("u");
                endTime = endTime.Substring(0, endTime.Length - 1);
                dbo.ExceSQL("update T_Manage_Task set FSTATUS=999,FENDTIME='" + endTime + "'  where  FID=" + fid.ToString() + " and F_ManageTaskKindIndex= " + mti.ToString());
                dbo.ExceSQL("delete from T_Manage_Task   where  FID=" + fid.ToString() + " and F_ManageTaskKindIndex= " + mti.ToString());
            }
            catch (Exception ec)
            {
                throw ec;
            }
            finally
            {
                dv = null;
            }
        }
        #endregion

        #region 获取设备索引的相关值
        /// <summary>
        /// 根据设备索引返回该设备的设备种类
        /// </summary>
        /// <param name="devIdx">设备索引</param>
        /// <returns>设备种类索引</returns>
        public static int GetDeviceKindIdx(int devIdx)
        {
            // Returns the device's F_DeviceKindIndex, or 0 when no device row matches; query
            // errors are rethrown.
            try
            {
                string strSql = "SELECT F_DeviceIndex, F_DeviceKindIndex FROM T_Base_Device WHERE F_DeviceIndex=" + devIdx.ToString();
                DataSet ds = dbo.ExceSQL(strSql);
                DataView myView = ds.Tables[0].DefaultView;
                if (myView.Count > 0)
                {
                    return Convert.ToInt32(myView[0]["F_DeviceKindIndex"]);
                }
                else
                { return 0; }
            }
            catch (Exception ec)
            {
                throw ec;
            }
        }
        public static int GetManageTaskIndexfromMonitor(int monitorIdx)
        {
            DataView dv;
            try
            {
                // Returns the manage task index of the monitor row, or -1 when the row does not
                // exist; callers pass -1 on into later queries as the FID.
                dv = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_ManageTaskIndex"]);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }
        /// <summary>
        /// 根据监控任务索引返回该任务对应的调度种类值
        /// </summary>
        /// <param name="monitorIdx">监控任务索引值</param>
        /// <returns>调度任务类型值</returns>
        public static int GetManageTaskKindIndexFromMonitor(int monitorIdx)
        {
            DataView dv;
            try
            {
                // Returns the monitor row's manage task kind, or -1 when the row does not exist;
                // the callers here compare it with 1.
                dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_ManageTaskKindIndex"]);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 根据监控任务值获取该监控任务设备的任务优先级
        /// </summary>
        /// <param name="MonitorIndex">监控任务索引</param>
        /// <returns>优先级</returns>
        public static int GetDeviceOrderFromMonitor(int MonitorIndex)
        {
            DataView dv;
            try
            {
                // Rows with a null F_DeviceCommandIndex are filtered out, so both a missing row
                // and a null value give -1.
                string strSql = "select F_DeviceCommandIndex from T_Monitor_Task where (F_DeviceCommandIndex IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
    
                dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_DeviceCommandIndex"]);
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ec)
            {
                throw ec;
            }
            finally
            {
                dv = null;
            }
        }

        /// <summary>
        /// 根据调度任务索引，返回该任务完成后的状态
        /// </summary>
        /// <param name="FID">调度任务对应ID</param>
        /// <param name="ManTaskKind">调度任务类型</param>
        /// <returns>任务完成后的状态值（大于900则为空状态）</returns>
        public static int GetExceptionNOFromManageTask(int FID, int ManTaskKind)
        {
            DataTable dv;
            try
            {
                // Returns FExceptionNO for the manage task, or -1 when the row is missing or the
                // value is DBNull; ActionComplete treats only values above 900 as an exception
                // outcome.
                string strSql = "SELECT FID, F_ManageTaskKindIndex, FExceptionNO FROM T_Manage_Task WHERE (FID = " + FID.ToString() + ") "
                    + "AND (F_ManageTaskKindIndex = " + ManTaskKind.ToString() + ") ";

                dv = dbo.ExceSQL(strSql).Tables[0];

 

                if (dv.Rows.Count > 0)
                {
                    if (dv.Rows[0]["FExceptionNO"] == System.DBNull.Value)
                    {
                        return -1;
                    }
                    else
                    {
                        return Convert.ToInt32(dv.Rows[0]["FExceptionNO"]);
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ec)
            {
                throw ec;
            }
            finally
            {
                dv = null;
            }
        }

        private static int GetDeviceIndexFromAgvActive(int AgvActive)
        {
            DataView dv;
            try
            {
                // Returns the gate device index of the first gate row whose F_Active matches, or 0
                // when none does.
                dv = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex,F_Active, F_Address FROM T_Base_AGV_Gate WHERE (F_Active = " + AgvActive.ToString()
                    + ") ").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_AGVGateDeviceIndex"]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ec)
            {
                throw ec;
            }
            finally
            {
                dv = null;
            }
        }
        private static int GetDeviceIndexFromAgvAddress(int AgvAddress)
        {
            DataView dv;
            try
            {
                // Returns the gate device index of the first gate row whose F_Address matches, or
                // 0 when none does.
                dv = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex,F_Active, F_Address FROM T_Base_AGV_Gate WHERE (F_Address = " + AgvAddress.ToString()
                   + ") ").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                     return Convert.ToInt32(dv[0]["F_AGVGateDeviceIndex"]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { dv = null; }
        }

        #endregion
    }
}
