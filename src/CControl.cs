/*
 * Decides whether each waiting device command in T_Monitor_Task may go to its device now, and if
 * so sends it through a sender chosen per device. StartOrder walks manage tasks in priority order
 * and passes each task's lowest-numbered waiting command to SendMonitorTask. SendMonitorTask loads
 * the command into instance fields with GetSendInfo and then asks GetFirstDeviceIFLocked, or
 * AheadDetectOK alone for manage kind 4, whether the command is held. Those checks read and write
 * the local database through dbo and the IO_Control tables through dboM, and they can reroute a
 * task, link two tasks for a double fork, or pick a palletizer before any send. Because command
 * data lives in shared fields, GetSendInfo must run first, and any nested GetSendInfo call
 * overwrites what the caller loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Model;
using DBFactory;
using ICommLayer;

using CommLayerFactory;
using ModuleAPI;

namespace ControlSystem
{
    /// <summary>
    /// An instance keeps one command's routing and parameter data in private fields between calls,
    /// so it is stateful. SendMonitorTask serialises its work through thisLock. The other public
    /// methods take no lock, yet they read and write the same fields.
    /// </summary>
    public class CControl
    {
        /// <summary>
        /// Error description looked up from the device kind and the PLC fault code when
        /// AheadDetectOK reports a fault. Only its ErrorName is shown, in the status bar, the tray
        /// balloon and the task error columns.
        /// </summary>
        private MError errs;
        /// <summary>
        /// Scratch device record shared by most methods. Nested calls replace it freely, so readers
        /// here fetch it again just before use instead of trusting an earlier value.
        /// </summary>
        private MDevice devinfo;
        /// <summary>
        /// Sender created by CommModeCreate for the command's device just before each send. After a
        /// failed send, its CommLayerError text is flashed in the status bar.
        /// </summary>
        private ISendDeviceOrder sdo;
        /// <summary>
        /// Error text collected during dispatch. StartOrder flashes it in the status bar when
        /// automatic dispatch is off or no task qualifies. Catch blocks in this class replace it,
        /// while one path appends to it.
        /// </summary>
        public string CControlError
        {
            get
            {
                return _CControlError;
            }
            set
            {
                _CControlError = value;
            }
        }
        #region ========= Variable Define ==========================
        /// <summary>
        /// Held for the whole of SendMonitorTask, so two callers on the same instance cannot
        /// interleave loading the fields with sending from them.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// dbo is the local control database: monitor tasks, devices, routes and PLC wait rows.
        /// dboM is the outer database holding IO_Control, IO_CONTROL_APPLY and the item stations.
        /// Both are the shared instances from CStaticClass.
        /// </summary>
        private DBOperator dbo = CStaticClass.dbo;
        private DBOperator dboM = CStaticClass.dboM;
        private CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// The fields from here through _AgvNo hold the current command's data, as filled by
        /// GetSendInfo. When a nullable column is null, GetSendInfo falls back to the same initial
        /// value written here.
        /// </summary>
        private int _DeviceIdx = 0;
        private int _routeID = 0;
        private int _serialNumber = 0;
        private int _ManageTaskIdx = 0;
        private int _ManageKindIdx = 0;
        private int _DeviceOrder = 0;
        private int _LockedState = 0;
        private int _Associate = 0;
        private int _ManTaskReserve = 0;
        /// <summary>
        /// The ';'-separated precondition list of the loaded command. Its letter-coded entries are
        /// evaluated by AheadDetectOK. It is empty when the column is null.
        /// </summary>
        private string _AheadDetect = "";
        private int _NumParam1 = 0;
        private int _NumParam2 = 0;
        private int _NumParam3 = 0;
        private int _NumParam4 = 0;
        private int _NumParam5 = 0;
        private int _NumParam6 = 0;
        private string _TxtParam = "-";
        private int _DeviceKind = 0;
        private int _OutsideAltDevice = 0;
        private int _InsideAltDevice = 0;
        private int _StartDevice = 0;
        private int _EndDevice = 0;
        private int _RouteKind = 0;
        private int _CorrelDoubleFork = -1;
        /// <summary>
        /// 65535 marks "no AGV number". GetFirstDeviceIFLocked skips the AGV station lock lookup
        /// only when the field holds exactly this value.
        /// </summary>
        private int _AgvNo = 65535;

        private string _CControlError = "";

        /// <summary>
        /// Palletizer picked for the previous order that ended at 18007. It is 0 until the first
        /// such order, then alternates between 12049 and 12054 for the life of this instance, since
        /// nothing resets it.
        /// </summary>
        private int LastMachine = 0;

        private int RightUseTimes = 0;
        private int LeftUseTimes = 0;

        #endregion

        public CControl()
        {
     
        }
       
        /// <summary>
        /// Runs one dispatch pass over manage kinds 1, 2 and 4. Tasks are ordered by kind
        /// descending, then monitor level descending, then manage index ascending, so every kind 4
        /// task is tried before kind 2 and kind 1. Each task offers at most one command per pass:
        /// its lowest-numbered command, sent only when that command's status is 0.
        /// </summary>
        public void StartOrder()
        {
            string sql = string.Empty;
            try
            {
                
                // With automatic dispatch off, nothing is sent and the pending error text is only
                // displayed. The status bar is written only when it doesn't already contain that
                // text, so repeated passes don't keep re-flashing the same message.
                if (CStaticClass.AutoOrder)      //开启自动派单判断
                {
                    // The same filter text is used in both queries below, so the task list and the
                    // per-task command lookup agree on which manage kinds count.
                    sql = " (F_ManageTaskKindIndex = 1 or F_ManageTaskKindIndex = 2 or F_ManageTaskKindIndex = 4) ";
                }
                else
                {
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf(_CControlError) < 0)
                    {
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", _CControlError, true);
                    }
                    return;
                }
                //根据生产线能力处理JOB。
                DataView dv = new DataView();
                string sqlDv = "";
                char[] cTemp = new char[] { '-' };
                string MS = DateTime.Now.Second.ToString() + "-" + DateTime.Now.Millisecond.ToString();
                // DISTINCT runs over index, level and kind together. A task whose commands carry
                // different levels therefore yields several rows and is looked at again on each of
                // them within the same pass.
                string sqlt = "SELECT DISTINCT F_ManageTaskIndex AS MIndex,F_MonitorTaskLevel,F_ManageTaskKindIndex FROM T_Monitor_Task where " + sql + " order by F_ManageTaskKindIndex desc, F_MonitorTaskLevel desc, F_ManageTaskIndex asc";
                DataView dvt_Task = dbo.ExceSQL(sqlt).Tables[0].DefaultView;
                if (dvt_Task.Count > 0)
                {
                    for (int ri = 0; ri < dvt_Task.Count; ri++)
                    {
                        try
                        {
                            // Grouping by index and status, with TOP 1 ordered by index, returns
                            // the task's lowest monitor index with its own status. For example,
                            // commands 501 at status 1 and 502 at status 0 give 501 with status 1.
                            // The task then waits instead of skipping ahead to 502.
                            sqlDv = "select top 1  min(F_MonitorIndex) as minMidx,f_status from T_Monitor_Task where " + sql + " and F_ManageTaskIndex = " + dvt_Task[ri]["MIndex"].ToString() + " GROUP BY F_MonitorIndex, F_Status ORDER BY F_MonitorIndex";
                            dv = dbo.ExceSQL(sqlDv).Tables[0].DefaultView;
                            // A task with no remaining commands gives no row or a null minimum and
                            // is skipped.
                            if (dv.Count > 0 && dv[0]["minMidx"] != System.DBNull.Value)
                            {
                                if (dv[0]["F_Status"].ToString() == "0")
                                {
                                    // The boolean result is discarded. A held or failed command
                                    // simply stays queued for a later pass.
                                    SendMonitorTask(System.Convert.ToInt32(dv[0]["minMidx"]));
                                }
                                else
                                {  // 此任务还有未执行完的设备任务   
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure for one task is recorded rather than thrown, so the
                            // remaining tasks are still tried. Each assignment replaces the text,
                            // so only the last failure of the pass survives.
                            _CControlError = "发送命令时：" + ex.Message;
                        }
                    }
                    dvt_Task = null;
                    dv = null;
                    return;
                }
                else
                {
                    dvt_Task = null;
                    dv = null;
                    // Reached when no task of the filtered kinds exists. The last recorded error
                    // is shown once so it stays visible while nothing is dispatched.
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf(_CControlError) < 0)
                    {
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", _CControlError, true);
                    }
                }   
            }
            catch (Exception er)
            {
                
                // The exception goes to the caller. 'throw er' restarts its stack trace at this
                // point.
                throw er;
            }
        }
        /// <summary>
        /// Returns true when the command must be held and false when it may be sent; it loads the
        /// command into the fields with GetSendInfo first. On false, the fields hold this command's
        /// data for the caller's send; on true they may be partly changed or hold an associate's
        /// data. A false checkLockedstate ignores F_LockedState, which the recursive call for an
        /// associated command relies on. Some held outcomes also have effects: a reroute request, a
        /// palletizer choice, or the database writes made by AheadDetectOK.
        /// </summary>
        public bool GetFirstDeviceIFLocked(int minMidx, bool checkLockedstate)
        {
            char[] chartmp = new char[] { '-' };
            int num = 0;
            int assoMidx = 0;
            DataView dvStatus;
            try
            {
                // A missing command row counts as held, so the caller sends nothing.
                if (!GetSendInfo(minMidx))
                {
                    return true;
                }
                 // Snapshot of every field GetSendInfo fills. The recursive call for the
                 // associated command below overwrites them, and the copies are written back
                 // before returning false, so the caller sends with this command's own data.
                 int tempDevice = _DeviceIdx;
                 int temprouteID = _routeID;
                 int tempserialNumber = _serialNumber;
                 int tempManagetaskIdx = _ManageTaskIdx;
                 int tempManageKindidx = _ManageKindIdx;
                 int tempOrder = _DeviceOrder;
                 int temlockedstate = _LockedState;
                 int tempassociate = _Associate;
                 int tempmantaskreserve = _ManTaskReserve;
                 string tempaheaddetect = _AheadDetect;
                 int tempnumParam1 = _NumParam1;
                 int tempnumParam2 = _NumParam2;
                 int tempnumParam3 = _NumParam3;
                 int tempnumParam4 = _NumParam4;
                 int tempnumParam5 = _NumParam5;
                 int tempnumParam6 =_NumParam6;
                 string temptxtParam = _TxtParam;
                 int tempdeviceKind = _DeviceKind;
                 int tempoutsideAltDevice = _OutsideAltDevice;
                 int tempinsideAltDevice = _InsideAltDevice;
                 int tempstartDevice = _StartDevice;
                 int tempendDevice = _EndDevice;
                 int temprouteKind = _RouteKind;
                int tempAgvNo = _AgvNo;

                // Automatic rerouting runs only when the setting is the exact string "1". It
                // covers device kind 4, and kind 2 running order 3 on a route whose kind isn't 3.
                if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                {   //修改路径前要判断这个任务是否可以修改
                    if (_DeviceKind == 4 || (_DeviceKind == 2 && _DeviceOrder == 3 && (temprouteKind != 3)))
                    {  //对于立体库和输送机的取命令可修改
                        bool bRodoDevice = false;
                        bool bUsePriDevice = false;
                        // Order 7 on kind 4 takes this branch when the command's device comes
                        // after the NumParam1 device on the route. It is then rerouted only if it
                        // is the task's lowest-numbered kind-1 command. When the route positions
                        // don't satisfy the test, order 7 drops to the final else and qualifies
                        // anyway.
                        if (_DeviceKind == 4 && _DeviceOrder == 7 && ccf.GetSerialNumberFromRouteDevice(_routeID, _DeviceIdx) > ccf.GetSerialNumberFromRouteDevice(_routeID, _NumParam1))
                        {
                            //为防止出现自动入库时用备用扫码串口把料架先扫码到终点造成系统混乱
                            dvStatus = dbo.ExceSQL("SELECT MIN(F_MonitorIndex) AS mmi FROM dbo.T_Monitor_Task WHERE (F_ManageTaskIndex = " + _ManageTaskIdx.ToString() + ") AND (F_ManageTASKKINDINDEX = 1)")
                                .Tables[0].DefaultView;
                            if (dvStatus.Count > 0)
                            {
                                if (dvStatus[0]["mmi"] != System.DBNull.Value && dvStatus[0]["mmi"].ToString() == minMidx.ToString()) //只能最小序号的来做这个操作
                                {
                                    bRodoDevice = true;
                                    bUsePriDevice = true;
                                }
                            }
                        }
                        else if (_DeviceKind == 4 && (_DeviceOrder == 3 || _DeviceOrder == 5)) //如果是执行堆垛机取货（小车还载货的）的判断
                        {
                            devinfo = CGetInfo.DeviceInfo[tempDevice];
                            if (devinfo.RunState == 0 && devinfo.HaveGoods)
                            {
                                bRodoDevice = true;
                                bUsePriDevice = false;
                            }
                            devinfo = null;
                        }
                        else
                        {
                            // Kind 2 with order 3, and kind 4 with any order not caught above,
                            // always take the rerouting checks, with negative gate entries
                            // allowed.
                            bRodoDevice = true;
                            bUsePriDevice = true;
                        }
                        if (bRodoDevice)
                        {
                            // A faulty device counts only if it lies beyond both the current step
                            // and the outside alternate device on this sub-route, and only if its
                            // error level is 2. Faults at or before either position are ignored.
                            int nSerFromMaxID = ccf.GetSerialNumberFromRouteDevice(_routeID, _OutsideAltDevice);
                            //检查是否有有备用任务
                            string sql = "SELECT F_SerialNumber FROM T_Base_Device,T_Base_Route_Device,T_Base_Device_State where " +
                                            " T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex and F_ErrorCode =F_DeviceErrorIndex " +
                                            " and  T_Base_Device_State.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex AND " +
                                           " T_Base_Device.F_ErrorCode > 0 AND  T_Base_Route_Device.F_SerialNumber > " + _serialNumber.ToString() +
                                             " AND T_Base_Route_Device.F_SerialNumber > " + nSerFromMaxID.ToString() +
                                            " AND T_Base_Route_Device.F_RouteIDSub = " + _routeID.ToString() +
                                            " and F_ErrorLevel=2 ";
                            dvStatus = dbo.ExceSQL(sql).Tables[0].DefaultView;
                            if (dvStatus.Count > 0)
                            {
                                //按异常点进行处理
                                if (GetUsableDestination(_ManageTaskIdx, _ManageKindIdx))
                                {
                                    return true;
                                }
                            }
                            devinfo = null;
                            // For kind 4, the device right after this step is tested. For kind 2
                            // the lookup is chained twice, so the device two steps ahead is
                            // tested. When the first lookup finds nothing, the second starts from
                            // serial 0.
                            if (_DeviceKind == 4)
                            {
                                devinfo = CGetInfo.GetDeviceInfo(CDisassembleTask.GetNextDevice(_routeID, _serialNumber)[0]);
                            }
                            else
                            {
                                devinfo = CGetInfo.GetDeviceInfo(CDisassembleTask.GetNextDevice(_routeID, _serialNumber)[0]);
                                int nTempSerial = 0;
                                if (devinfo != null)
                                {
                                    nTempSerial = ccf.GetSerialNumberFromRouteDevice(_routeID, devinfo.DeviceIndex);
                                }
                                devinfo = CGetInfo.GetDeviceInfo(CDisassembleTask.GetNextDevice(_routeID, nTempSerial)[0]);
                            }
                            if (devinfo != null)
                            {
                                // An occupied next device starts a search for an idle RGV gate
                                // destination. A committed request holds the command.
                                if (devinfo.HaveGoods)
                                {
                                    if (GetRGVIdleDestination(_ManageTaskIdx, _ManageKindIdx, devinfo.DeviceIndex, bUsePriDevice))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                // Device 1001 commands are decided entirely inside this block. They never reach
                // the reservation, palletizer or associate checks below.
                if (_DeviceIdx == 1001) //AGV任务先判断对应的起始站台是否被锁定
                {
                    if (tempAgvNo!=65535)
                    {
                        // The station device is 1001 plus the AGV number, so AGV 3 reads device
                        // 1004. Any positive lock state holds the command before its preconditions
                        // are even evaluated.
                        temlockedstate = System.Convert.ToInt32(dbo.GetSingle("SELECT F_LockedState FROM T_Base_Device where F_DeviceIndex=" + (1001 + tempAgvNo)));
                        if (temlockedstate > 0) return true;
                    }
                    if (AheadDetectOK(minMidx, _AheadDetect))
                    {
                        devinfo = CGetInfo.GetDeviceInfo(_DeviceIdx);
                        // When both forks move together, the partner's precondition list must pass
                        // too. The partner must also be the first remaining command of its own
                        // manage task, or this command waits for the partner's earlier steps.
                        if (devinfo.IfCorrelDoubleFork == "1") //AGV小车需要同动双伸叉
                        {
                            if (CGeneralFunction.DoubleForkIfSync(minMidx, _DeviceIdx, _DeviceKind))
                            {
                                string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(minMidx, _DeviceIdx);
                                if (strDoubleForkInfo != null)
                                {
                                    // AheadDetectOK takes the device from the fields. The
                                    // partner's conditions are therefore judged against this
                                    // command's device, with only the monitor index and
                                    // precondition list taken from the partner.
                                    if (!AheadDetectOK(Convert.ToInt32(strDoubleForkInfo[0]), strDoubleForkInfo[1]))
                                    {
                                        return true;
                                    }
                                    int ntaskkindidx = ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                    int ntask = ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                    //在个状态的，对应的设备任务的状态置为不进行
                                    dvStatus = dbo.ExceSQL("SELECT MIN(F_MonitorIndex) AS mmi FROM dbo.T_Monitor_Task WHERE (F_ManageTaskIndex = " + ntask.ToString() + ") AND (F_ManageTASKKINDINDEX = " + ntaskkindidx + ")")
             .Tables[0].DefaultView;
                                    if (dvStatus.Count > 0)
                                    {
                                        if (dvStatus[0]["mmi"] != System.DBNull.Value && dvStatus[0]["mmi"].ToString() != strDoubleForkInfo[0])
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        // AGV commands have no associate handling: once the checks pass, the
                        // command is free at once and the fields still hold its own data.
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                // A locked command is held unless the caller asked to ignore the lock. The
                // recursive associate check passes false to skip it.
                if (_LockedState == 0 || checkLockedstate == false) //没有锁定去看相关的任务容器等条件
                {
                    // A nonzero reserve is a key made by writing the manage kind and manage index
                    // together as text; kind 1 with index 235 gives 1235. The command may run only
                    // when the key names this task or, on a double-fork device, its partner or
                    // linked task.
                    if (_ManTaskReserve > 0)
                    {     //此参数是为堆垛机送入库检测码垛机分配用的
                        //如果目的地是有同动双伸叉，在设备库中配置对应数据，主要内容参考显示控制和控制配置相关数据；以便处理
                        devinfo = CGetInfo.GetDeviceInfo(_DeviceIdx);
                        if (devinfo.IfCorrelDoubleFork == "1")
                        {   //如果是有同动的双伸叉。
                            //这个需要判断这个是不是同动双伸叉启动的任务，如果是要将系统导入控制对应任务启动
                            string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(minMidx, _DeviceIdx);
                            if (strDoubleForkInfo != null)
                            {   //做作备用设备的任务处理
                                // The partner's key is its manage kind followed by its manage
                                // index, as for the task itself.
                                int ntask = ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                int ntaskkindidx = ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                if (_ManTaskReserve.ToString() != _ManageKindIdx.ToString()+_ManageTaskIdx.ToString() //查看是否是任务自身
                                   && (_ManTaskReserve.ToString() != ntaskkindidx.ToString() + ntask.ToString()) //查看是否是同动双伸叉
                                    )
                                {
                                    return true;
                                }
                            }
                            else
                            {  //先判断是否有挂在这个任务下面的。
                                // Without partner data, the linked task comes from
                                // F_RELATIVECONTORLID. The method first takes the task this one
                                // points to, then any task that points back at this one. If
                                // neither exists, TempStr stays empty and only the task's own key
                                // passes.
                                object oMtest = dbo.GetSingle("SELECT F_RELATIVECONTORLID FROM T_Manage_Task WHERE (F_ManageTaskKindIndex = " + _ManageKindIdx.ToString() + ") AND (FID = " + _ManageTaskIdx.ToString() + ") AND (F_RELATIVECONTORLID <> - 1)");
                                string TempStr=string.Empty;
                                if (oMtest != null)
                                {
                                    TempStr = _ManageKindIdx.ToString() + oMtest.ToString();
                                }
                                else
                                {
                                    oMtest = dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE (F_ManageTaskKindIndex = " + _ManageKindIdx.ToString() + ") AND (F_RELATIVECONTORLID = " + _ManageTaskIdx.ToString() + ") ");
                                    if (oMtest != null)
                                    {
                                        TempStr = _ManageKindIdx.ToString() + oMtest.ToString(); //获得这个任务的挂接任务
                                    }
                                }
                                if (_ManTaskReserve.ToString() != _ManageKindIdx.ToString() + _ManageTaskIdx.ToString() //查看是否是任务自身
                   && (_ManTaskReserve.ToString() != TempStr) //查看是否是同动双伸叉
                    ) //这个要看谁先谁后，如果是非同动这个就不启动，如果到最后一个设备了，意味着自动挂接到后面了
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // On a device without a synchronized fork, only the task's own key
                            // lets the command run.
                            if (_ManTaskReserve.ToString() != _ManageKindIdx.ToString() + _ManageTaskIdx.ToString())
                            {
                                return true;
                            }
                        }
                    }

                    #region <---物流中心任务优化--->
                    // An order ending at 18007 gets a concrete palletizer instead: 12049 first,
                    // then 12054, then 12049 again. The command's NumParam4 and the task's end
                    // device are rewritten, and the command is held this pass. When reloaded,
                    // NumParam4 no longer equals 18007, so this branch doesn't repeat for it.
                    if (18007 == tempnumParam4) //终点是码垛机
                    {
                        if (LastMachine == 0) //0表示任务执行前为初始状态
                        {
                            LastMachine = 12049; //设置为右码垛机
                            RightUseTimes = 1;
                        }
                        else
                        {
                            if (LastMachine == 12049) //上一个任务执行右码垛机
                            {
                                LastMachine = 12054; //设置为左码垛机
                                LeftUseTimes = 1;
                            }
                            else
                            {
                                LastMachine = 12049; //设置为右码垛机
                                RightUseTimes = 1;
                            }
                        }
                        // Only the command minMidx is updated. The manage task's FENDDEVICE is
                        // changed through the snapshot keys, which match the loaded command.
                        dbo.ExceSQL("update T_Monitor_Task set F_NumParam4= " + LastMachine.ToString() + " where F_MonitorIndex= " + minMidx.ToString());
                        dbo.ExceSQL("UPDATE T_Manage_Task SET FENDDEVICE=" + LastMachine.ToString() + " where FID=" + tempManagetaskIdx.ToString() + " and F_ManageTaskKindIndex=" + tempManageKindidx.ToString());
                        return true;
                    }
                    #endregion

                    // A failed ahead-detect holds the command.
                    if (AheadDetectOK(minMidx, _AheadDetect))
                    {
                        // Same synchronized-fork requirement as in the AGV block: the partner's
                        // preconditions must pass, and the partner must be first in its own task.
                        devinfo = CGetInfo.GetDeviceInfo(_DeviceIdx);
                        if (devinfo.IfCorrelDoubleFork == "1") //如果是有同动的双伸叉
                        {
                            //这个需要判断这个是不是同动双伸叉启动的任务，如果是要将系统导入控制对应任务启动
                            if (CGeneralFunction.DoubleForkIfSync(minMidx, _DeviceIdx, _DeviceKind))
                            {
                                string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(minMidx, _DeviceIdx);
                                if (strDoubleForkInfo != null)
                                {
                                    if (!AheadDetectOK(Convert.ToInt32(strDoubleForkInfo[0]), strDoubleForkInfo[1]))
                                    {
                                        return true;
                                    }
                                    int ntaskkindidx = ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                    int ntask = ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                                    //在个状态的，对应的设备任务的状态置为不进行
                                    dvStatus = dbo.ExceSQL("SELECT MIN(F_MonitorIndex) AS mmi FROM dbo.T_Monitor_Task WHERE (F_ManageTaskIndex = " + ntask.ToString() + ") AND (F_ManageTASKKINDINDEX = " + ntaskkindidx + ")")
             .Tables[0].DefaultView;
                                    if (dvStatus.Count > 0)
                                    {
                                        if (dvStatus[0]["mmi"] != System.DBNull.Value && dvStatus[0]["mmi"].ToString() != strDoubleForkInfo[0])
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }  //只处理双伸叉输送机里面的双工位机
                        // An associated command must go out with this one. It is checked with the
                        // lock ignored and, if free, sent right here. This command is then
                        // reported as free so that the caller sends it as well.
                        if (_Associate != 0) //搬运命令且双工位机应进行同步配合;有关联命令
                        {
                            assoMidx = _Associate;
                            if (assoMidx != 0)
                            {
                                // GetAssociateMonitor must also find an associate for minMidx.
                                // When it returns 0 the pair can't be formed, so the command is
                                // held and a status-bar message naming both indexes is shown once.
                                if (ccf.GetAssociateMonitor(minMidx) == 0)
                                {
                                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("设备指令：" + minMidx.ToString() + "无法获得关联任务" + assoMidx.ToString() + "，不能发送此类命令！") < 0)
                                    {
                                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "设备指令：" + minMidx.ToString() + "无法获得关联任务" + assoMidx.ToString() + "，不能发送此类命令！", true);
                                    }
                                    return true;
                                }
                                //尽量不能让双伸叉动作，不然太麻烦
                                if (!GetFirstDeviceIFLocked(assoMidx, false))
                                {
                                    // MessageIndex is set to 1 and read back as the message number
                                    // handed to the sender.
                                    CStaticClass.MessageIndex = 1;
                                    num = CStaticClass.MessageIndex;
                                    sdo = CommModeCreate.CreateSendDeviceOrder(_DeviceIdx);
                                    bool rd;
                                    // The sender gets parameters in the order NumParam2,
                                    // NumParam3, NumParam1, NumParam5, NumParam6, NumParam4. Kinds
                                    // 1 and 6 receive all six; kind 4 receives only NumParam1
                                    // (element 2); any other kind receives only NumParam4 (element
                                    // 5).
                                    int[] tempParams = new int[6] { _NumParam2, _NumParam3, _NumParam1, _NumParam5, _NumParam6, _NumParam4 };
                                    // For kinds 1 and 6, a device that NeedOptimize selects gets a
                                    // child task from InsertMonitorOptimizeChildTask instead. That
                                    // counts as a successful send even though no order goes out.
                                    if (_DeviceKind == 1 || _DeviceKind == 6)
                                    {
                                        if (ccf.NeedOptimize(_DeviceIdx))
                                        {
                                            ccf.InsertMonitorOptimizeChildTask(assoMidx);
                                            rd = true;
                                        }
                                        else
                                        {
                                            rd = sdo.SendDeviceOrder(num, assoMidx, _DeviceOrder, _DeviceIdx,
                                                tempParams[0], tempParams[1],
                                                tempParams[2], tempParams[3], tempParams[4], tempParams[5]);
                                        }
                                    }
                                    else if (_DeviceKind == 4)
                                    {
                                        if (ccf.NeedOptimize(_DeviceIdx))
                                        {
                                            ccf.InsertMonitorOptimizeChildTask(assoMidx);
                                            rd = true;
                                        }
                                        else
                                        {
                                            rd = sdo.SendDeviceOrder(num, assoMidx, _DeviceOrder, _DeviceIdx,
                                                tempParams[2]);

                                        }
                                    }
                                    else
                                    {
                                        rd = sdo.SendDeviceOrder(num, assoMidx, _DeviceOrder, _DeviceIdx, tempParams[5]);
                                    }
                                    // If the associate's send fails, this command is held too, and
                                    // the fields are left holding the associate's data.
                                    if (!rd)
                                    {
                                        return true;
                                    }
                                    // Only the associate is marked as started here, with status 1
                                    // and the current time. This command is marked by the caller's
                                    // send and its SendOrderSuccess call.
                                    dbo.ExceSQL("update T_Monitor_Task set F_StartTime='" + DateTime.Now.ToString("u") + "',F_Status='1' where F_MonitorIndex=" + assoMidx.ToString());
                                    // The snapshot is written back, so the caller sends this
                                    // command with its own data rather than the associate's.
                                    _DeviceIdx = tempDevice;
                                    _routeID = temprouteID;
                                    _serialNumber = tempserialNumber;
                                    _ManageTaskIdx = tempManagetaskIdx;
                                    _ManageKindIdx = tempManageKindidx;
                                    _DeviceOrder = tempOrder;
                                    _LockedState = temlockedstate;
                                    _Associate = tempassociate;
                                    _ManTaskReserve = tempmantaskreserve;
                                    _AheadDetect = tempaheaddetect;
                                    _NumParam1 = tempnumParam1;
                                    _NumParam2 = tempnumParam2;
                                    _NumParam3 = tempnumParam3;
                                    _NumParam4 = tempnumParam4;
                                    _NumParam5 = tempnumParam5;
                                    _NumParam6 = tempnumParam6;
                                    _TxtParam = temptxtParam;
                                    _DeviceKind = tempdeviceKind;
                                    _OutsideAltDevice = tempoutsideAltDevice;
                                    _InsideAltDevice = tempinsideAltDevice;
                                    _StartDevice = tempstartDevice;
                                    _EndDevice = tempendDevice;
                                    _RouteKind = temprouteKind;
                                    _AgvNo = tempAgvNo;
                                    return false;

                                }
                                else
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                _DeviceIdx = tempDevice;
                                _routeID = temprouteID;
                                _serialNumber = tempserialNumber;
                                _ManageTaskIdx = tempManagetaskIdx;
                                _ManageKindIdx = tempManageKindidx;
                                _DeviceOrder = tempOrder;
                                _LockedState = temlockedstate;
                                _Associate = tempassociate;
                                _ManTaskReserve = tempmantaskreserve;
                                _AheadDetect = tempaheaddetect;
                                _NumParam1 = tempnumParam1;
                                _NumParam2 = tempnumParam2;
                                _NumParam3 = tempnumParam3;
                                _NumParam4 = tempnumParam4;
                                _NumParam5 = tempnumParam5;
                                _NumParam6 = tempnumParam6;
                                _TxtParam = temptxtParam;
                                _DeviceKind = tempdeviceKind;
                                _OutsideAltDevice = tempoutsideAltDevice;
                                _InsideAltDevice = tempinsideAltDevice;
                                _StartDevice = tempstartDevice;
                                _EndDevice = tempendDevice;
                                _RouteKind = temprouteKind;
                                _CControlError = "拆分调度任务得到的设备指令与详细路径的检索到的关联设备指令不匹配，系统作为没有关联设备指令处理！";
                                return false;
                            }
                        }
                        else
                        {
                            // No associate: the snapshot is written back and the command may be
                            // sent.
                            _DeviceIdx = tempDevice;
                            _routeID = temprouteID;
                            _serialNumber = tempserialNumber;
                            _ManageTaskIdx = tempManagetaskIdx;
                            _ManageKindIdx = tempManageKindidx;
                            _DeviceOrder = tempOrder;
                            _LockedState = temlockedstate;
                            _Associate = tempassociate;
                            _ManTaskReserve = tempmantaskreserve;
                            _AheadDetect = tempaheaddetect;
                            _NumParam1 = tempnumParam1;
                            _NumParam2 = tempnumParam2;
                            _NumParam3 = tempnumParam3;
                            _NumParam4 = tempnumParam4;
                            _NumParam5 = tempnumParam5;
                            _NumParam6 = tempnumParam6;
                            _TxtParam = temptxtParam;
                            _DeviceKind = tempdeviceKind;
                            _OutsideAltDevice = tempoutsideAltDevice;
                            _InsideAltDevice = tempinsideAltDevice;
                            _StartDevice = tempstartDevice;
                            _EndDevice = tempendDevice;
                            _RouteKind = temprouteKind;
                            return false;
                        }
                    }
                    else
                    {
                        // A failed precondition check holds the command; AheadDetectOK may already
                        // have updated task or wait rows.
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dvStatus = null;
            }
        }
        /// <summary>
        /// Returns true when the command's preconditions hold. The device, its kind, order and end
        /// device come from the fields, while the manage task comes from minMidx. The _AheadDetect
        /// parameter hides the field of the same name, so the list passed in is the one evaluated.
        /// Besides deciding, several branches claim or release a wait row in T_Base_PLC_Ask, set
        /// the fork side, rebuild a route or link two tasks.
        /// </summary>
        public bool AheadDetectOK(int minMidx, string _AheadDetect)
        {
            DataView dv, dv1;
            DataTable dt;
            try
            {
                int[] plcState;
                int tempDevice = _DeviceIdx;
                int tempMonitor = minMidx;
                int tempManagetaskIdx = ccf.GetManageTaskIndexfromMonitor(tempMonitor);
                int tempManageKindidx = ccf.GetManageTaskKindIndexFromMonitor(tempMonitor);
                int tempetdevicekind = ccf.GetDeviceKindIdx(tempDevice);
                #region    检查状态
                devinfo = CGetInfo.GetDeviceInfo(tempDevice);
                // PLC status is read only for devices whose comm type is OPCClient. Other devices
                // go straight to the correlation and precondition checks.
                if (devinfo.CommType == "OPCClient")
                {
                    try
                    {
                        // A read exception and a null result both hold the command. Each shows its
                        // message in the status bar only if that text isn't already there.
                        plcState = CStaticClass.GetDeviceState(tempDevice);
                    }
                    catch (Exception er)
                    {
                        if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("获取状态时：" + er.Message) < 0)
                        {
                            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "获取状态时：" + er.Message, true);
                        }
                        return false;
                    }
                    if (plcState == null)
                    {
                        if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("发送命令时，提前检测没收到PLC数据！") < 0)
                        {
                            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "发送命令时，提前检测没收到PLC数据！", true);
                        }
                        return false;
                    }
                    // Element 1 of the PLC state decides fault handling: 1 and any value from 30
                    // up hold the command. Only values from 30 up are registered and reported.
                    if (plcState[1] == 1 || plcState[1] >= 30)  //设备出现故障，错误代码不少于30时登记并显示
                    {
                        if (plcState[1] >= 30)
                        {
                            devinfo = CGetInfo.GetDeviceInfo(tempDevice);
                            //判断错误码是不是已经登记了，避免重复，在这张表中的一定是当前任务触发的，因为每个任务你都把这个停止了，不可能有2个现象产生的错误。。
                            int tempint = plcState[1];
                            // F_ErrorTaskNo records which command a fault was reported for. When
                            // it already equals this monitor index, the function returns quietly,
                            // so each fault is reported once per command however often dispatch
                            // retries.
                            string strSql = "SELECT F_DeviceIndex FROM T_Base_Device where F_DeviceIndex=" + tempDevice.ToString() + " and F_ErrorTaskNo=" + tempMonitor.ToString();
                            dt = dbo.ExceSQL(strSql).Tables[0];
                            if (dt.Rows.Count < 1)
                            {
                                //登记
                                dbo.ExceSQL("update T_Base_Device set F_ErrorTaskNo= " + tempMonitor.ToString() + "  where F_DeviceIndex= " + tempDevice.ToString());
                            }
                            else
                            {
                                return false; //已经登记了，就不再显示了
                            }
                            // The error key is the device kind followed by the fault code as text;
                            // kind 4 with code 35 looks up 435.
                            errs = CGetInfo.GetErrorInfo(Convert.ToInt32(_DeviceKind.ToString() + plcState[1].ToString()));
                            if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("设备索引" + tempDevice.ToString() + "有故障：" + errs.ErrorName) < 0)
                            {
                                FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "设备索引" + tempDevice.ToString() + "有故障：" + errs.ErrorName, true);
                            }
                            FrmMain.FormInstance.notifyIcon1.BalloonTipText = "警告:" + devinfo.DeviceName + "," + tempDevice.ToString() + "发生故障：" + errs.ErrorName;
                            // The balloon stays for 10000 ms. The same text goes to IO_Control
                            // only for manage kind 1, but to the manage task's FERRORCODE for
                            // every kind.
                            FrmMain.FormInstance.notifyIcon1.ShowBalloonTip(10000, "警告", devinfo.DeviceName + "," + tempDevice.ToString() + "发生故障：" + errs.ErrorName, System.Windows.Forms.ToolTipIcon.Warning);
                            if (tempManageKindidx == 1)
                            {
                                dboM.ExceSQL("update IO_Control set ERROR_TEXT='准备执行管理任务时：" + devinfo.DeviceName + "," + tempDevice.ToString() + errs.ErrorName + "' where Control_ID=" + tempManagetaskIdx.ToString());
                            }
                            dbo.ExceSQL("update T_Manage_Task set FERRORCODE='准备执行管理任务时：" + devinfo.DeviceName + "," + tempDevice.ToString() + errs.ErrorName + "' where F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                        }
                        return false;
                    }
                    else
                    {

                        // For a kind-1 device that passes the fault test, element 3 of the PLC
                        // state must be nonzero.
                        if (devinfo.DeviceKind == 1 && plcState[3] == 0)
                        {
                            return false;
                        }
                    }
                }

                #endregion

                // tasktype is the manage task's FCONTROLTASKTYPE. The correlation and fork
                // branches below act only on the values 1 and 2.
                int tasktype = ccf.GetFCONTROLTASKTYPEFromManageTask(tempManageKindidx, tempManagetaskIdx);

                #region 交叉设备的下给料
                string[] strDoubleForkInfo;
                // The block applies when GetCorrel_DeviceIndex reports 0 for the device. Entries
                // 5, 6 and 1 of the correlation data are read as photoelectric inputs, and entry 4
                // as the device whose run state is checked.
                if (ccf.GetCorrel_DeviceIndex(devinfo.DeviceIndex, true) == 0)
                {
                    strDoubleForkInfo = ccf.GetCorrel_DeviceInfo(devinfo.DeviceIndex, true);
                    // Without correlation data the command waits.
                    if (strDoubleForkInfo == null) return false;
                    // For type 1, a load on input 5 starts a wait-and-pair protocol that uses this
                    // device's T_Base_PLC_Ask row as a lock. The first command claims the row with
                    // its monitor index and a timestamp. Later checks either pair it with a
                    // partner task or, once the wait has passed, release the row and run single.
                    if (tasktype == 1) //入库
                    {
                        if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[5]) == 1) //是否有料
                        {
                            dv = dbo.ExceSQL("SELECT F_TaskIndex,F_DeviceIndex,F_Remark FROM T_Base_PLC_Ask WHERE (F_TaskIndex =" + tempMonitor.ToString() + ") AND (F_Remark <> '') AND (F_DeviceIndex=" + devinfo.DeviceIndex.ToString() + ")").Tables[0].DefaultView;
                            if (dv.Count > 0) //有锁定
                            {
                                // The lock is still waiting while its timestamp plus
                                // DoubleForkWaitTime seconds lies in the future; with a wait of
                                // 30, a lock stamped 10 seconds ago still waits. The partner-ready
                                // state (input 6 set and device 4 at run state 0) enters this
                                // branch regardless of time.
                                if (Convert.ToDateTime(dv[0]["F_Remark"]).AddSeconds(Convert.ToInt32(CStaticClass.DoubleForkWaitTime)) > DateTime.Now || (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[6]) == 1 && CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo[4])) == 0))
                                //新增输送机运行状态判断，防止有锁定后，由于未知原因造成配合叉无法输送空料架。
                                {
                                    // Pairing also needs input 1 set. Without it, or without the
                                    // ready state, the command keeps waiting.
                                    if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[6]) == 1 && CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo[4])) == 0 && CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[1]) == 1)
                                    {
                                        // The partner is another type-1 task whose lowest
                                        // remaining command is on this device. Both tasks are
                                        // linked through F_RELATIVECONTORLID, and the partner and
                                        // its commands get side '0'. The partner's route is
                                        // rebuilt for that side, and this command may go.
                                        int nManageIdxCollid = GetEnableDoubleForkManageTask(1, devinfo.DeviceIndex, tempManagetaskIdx); //获取对方的任务
                                        if (nManageIdxCollid > 0)
                                        {
                                            //双向锁定
                                            dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + nManageIdxCollid.ToString() + " where F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                            dbo.ExecuteSql("update T_Manage_Task set FUseAwayFork='0',F_RELATIVECONTORLID=" + tempManagetaskIdx.ToString() + " where F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + nManageIdxCollid.ToString());
                                            dbo.ExecuteSql("update T_Monitor_Task set F_UseAwayFork='0' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and F_ManageTaskIndex=" + nManageIdxCollid.ToString());
                                            AlterRoutePath(tempManageKindidx, nManageIdxCollid, tasktype, '0', devinfo.DeviceIndex);
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Wait expired while the other device still runs: the
                                    // timestamp is refreshed so the wait restarts, and the task is
                                    // kept on side '1'.
                                    if (CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo[4])) == 1) //如果另外一个输送机在执行任务待把栈板送过来，就要延长清除时间重新计时
                                    {
                                        // Format "u" ends with a 'Z'. Cutting the last character
                                        // leaves a plain date and time for the text columns; the
                                        // same trimming is repeated wherever a timestamp is
                                        // written in this class.
                                        string ntime = DateTime.Now.ToString("u");
                                        ntime = ntime.Substring(0, ntime.Length - 1);
                                        dbo.ExecuteSql("update T_Base_PLC_Ask set F_Remark='" + ntime + "' where (F_DeviceIndex=" + devinfo.DeviceIndex.ToString() + ")");
                                        dbo.ExecuteSql("update T_Monitor_Task set F_UseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and F_ManageTaskIndex=" + tempManagetaskIdx.ToString());
                                        dbo.ExecuteSql("update T_Manage_Task set FUseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                        return false;
                                    }
                                    else
                                    {
                                        //把任务清除掉，启动时间
                                        dbo.ExecuteSql("update T_Base_PLC_Ask set F_TaskIndex=0,F_Remark='' where (F_DeviceIndex=" + devinfo.DeviceIndex.ToString() + ")");
                                        dbo.ExecuteSql("update T_Monitor_Task set F_UseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and F_ManageTaskIndex=" + tempManagetaskIdx.ToString());
                                        dbo.ExecuteSql("update T_Manage_Task set FUseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                        dboM.ExceSQL("update IO_Control set CONTROL_STATUS=" + CGeneralFunction.TASKSINGLEFORKRUN + " where CONTROL_ID=" + tempManagetaskIdx.ToString());
                                        return true;
                                    }
                                }
                            }
                            else
                            { //先看是否有别人锁定了，没锁定就锁定，有锁定，管理任务的请求，双工位机的信息，在现在流转叉前开始运行情况下如何区分。
                                // The row doesn't hold this command. A free row (task 0, empty
                                // remark) is claimed, the task is set to side '1' with its route
                                // rebuilt from this device, and the command waits out the pairing
                                // window.
                                dv = dbo.ExceSQL("SELECT F_TaskIndex,F_DeviceIndex,F_Remark FROM T_Base_PLC_Ask WHERE (F_TaskIndex =0) AND (F_Remark = '') AND (F_DeviceIndex=" + devinfo.DeviceIndex.ToString() + ")").Tables[0].DefaultView;
                                if (dv.Count > 0)
                                {
                                    string ntime = DateTime.Now.ToString("u"); //转换格式保证返回的时候数据库可以接受
                                    ntime = ntime.Substring(0, ntime.Length - 1);
                                    dbo.ExecuteSql("update T_Base_PLC_Ask set F_TaskIndex=" + tempMonitor.ToString() + ",F_Remark='" + ntime + "' where (F_DeviceIndex=" + devinfo.DeviceIndex.ToString() + ")");
                                    dbo.ExecuteSql("update T_Monitor_Task set F_UseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and F_ManageTaskIndex=" + tempManagetaskIdx.ToString());
                                    dbo.ExecuteSql("update T_Manage_Task set FUseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                    AlterRoutePath(tempManageKindidx, tempManagetaskIdx, tasktype, '1', devinfo.DeviceIndex);
                                    return false;
                                }
                                else
                                {
                                    // The row is held by another command. If this task has no
                                    // linked task (F_RELATIVECONTORLID -1) and input 6 is set, it
                                    // waits; otherwise the later checks decide.
                                    dv = dbo.ExceSQL("SELECT FID,F_RELATIVECONTORLID FROM T_Manage_Task where F_RELATIVECONTORLID=-1 and F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString()).Tables[0].DefaultView;
                                    if (dv.Count > 0)  //特殊处理无锁定的时候，也就是锁定场合的优先级表
                                    {
                                        if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[6]) == 1)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Type 1 with no load on input 5 waits.
                            return false;
                        }
                    }
                    else if (tasktype == 2) //出库
                    {
                        // For type 2, the command waits until input 5 or input 6 reports a load.
                        if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[5]) == 0 && CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo[6]) == 0)//如果双工机没有料且人工置位光电没有被安装
                        {
                            return false;
                        }
                    }
                }
                #endregion
                //备用判断，终点设备和使用业务类型请先设定对应侧的监听，job管理任务中出库就是监听，出，入库出监听，入
                // 读取配置“N14”意横向监听，无料/“H14”意前项监听有料，“N-坐标.端口号”，“H-坐标.端口号
                if (_AheadDetect != "" && _AheadDetect != null)
                {
                    string[] strAheadsBe = _AheadDetect.Split(new char[] { ';' });
                    char[] cTemp1 = new char[] { '.' };
                    string[] ss;
                    int lstAhead1 = 0;
                    int lstAhead0 = 1;
                    for (int i = strAheadsBe.GetLowerBound(0); i <= strAheadsBe.GetUpperBound(0); i++)
                    {
                        if (strAheadsBe[i].Trim().Length > 0)
                        {
                            if (strAheadsBe[i].Trim().Substring(0, 1).ToUpper() == "H")
                            {
                                tempetdevicekind = ccf.GetDeviceKindIdx(Convert.ToInt32(strAheadsBe[i].Trim().Substring(1)));
                                if (tempetdevicekind == 9)
                                {
                                    // Kind-9 H entries are checked against T_ITEMDEVICESTATION in
                                    // the outer database by code, not against the device table.
                                    if (dboM.ExceSQL("SELECT FID FROM T_ITEMDEVICESTATION WHERE (FCODE = '" + strAheadsBe[i].Trim().Substring(1) + "') AND (FSTATUS = '1002')")
                                                                                    .Tables[0].DefaultView.Count > 0)
                                    {
                                        lstAhead0 &= 1;
                                    }
                                    else
                                    {
                                        lstAhead0 &= 0;
                                    }
                                }
                                else
                                {
                                    // Device rows that don't exist add nothing, so a missing H
                                    // device doesn't block.
                                    dv = dbo.ExceSQL("SELECT F_DeviceIndex, F_HaveGoods FROM T_Base_Device where F_DeviceIndex=" + Convert.ToInt32(strAheadsBe[i].Trim().Substring(1)).ToString()).Tables[0].DefaultView;
                                    if (dv.Count > 0)
                                    {
                                        lstAhead0 &= System.Convert.ToInt32(dv[0]["F_HaveGoods"]);
                                    }
                                }
                            }
                            else if (strAheadsBe[i].Trim().Substring(0, 1).ToUpper() == "N")
                            {
                                tempetdevicekind = ccf.GetDeviceKindIdx(Convert.ToInt32(strAheadsBe[i].Trim().Substring(1)));
                                // N entries that name a kind-9 device add nothing, so they never
                                // block.
                                if (tempetdevicekind == 9)
                                {
                                }
                                else
                                {
                                    dv = dbo.ExceSQL("SELECT F_DeviceIndex, F_HaveGoods FROM T_Base_Device where  F_DeviceIndex=" + Convert.ToInt32(strAheadsBe[i].Trim().Substring(1)).ToString()).Tables[0].DefaultView;
                                    if (dv.Count > 0)
                                    {
                                        lstAhead1 += System.Convert.ToInt32(dv[0]["F_HaveGoods"]);
                                    }
                                }
                            }
                            else if (strAheadsBe[i].Trim().Substring(0, 1).ToUpper() == "I")
                            {
                                plcState = CStaticClass.GetDeviceState(Convert.ToInt32(strAheadsBe[i].Trim().Substring(1)));
                                if (plcState != null)
                                {
                                    lstAhead1 += plcState[1];
                                }
                            }
                            else if (strAheadsBe[i].Trim().Substring(0, 1).ToUpper() == "D")//查新空料架计数机的返馈信号；即托盘计数器的信号
                            {
                                // The D entry is split on '.' into device and bit. TryParse leaves
                                // 0 for a part that doesn't parse.
                                ss = strAheadsBe[i].Trim().Substring(1).Split(cTemp1);
                                int nDevIdx = 0;
                                int nBitIdx = 0;
                                int.TryParse(ss[0], out nDevIdx);
                                int.TryParse(ss[1], out nBitIdx);
                                if (nDevIdx < 0)
                                {
                                    // A bit read of -1 means no data, and it holds the command
                                    // outright instead of counting as 0 or 1.
                                    int nT = CStaticClass.GetDevicePhotoelectric(-nDevIdx, nBitIdx);
                                    if (nT == -1)//如果没有获取到
                                        return false;
                                    lstAhead0 &= nT;
                                }
                                else
                                {
                                    int nT = CStaticClass.GetDevicePhotoelectric(nDevIdx, nBitIdx);
                                    if (nT == -1)
                                        return false;
                                    lstAhead1 += nT;
                                }

                            }
                        }
                    }
                    if (lstAhead1 == 0 && lstAhead0 == 1)
                    {
                    }
                    else
                    {
                        return false;
                    }
                }
                //如果是同动双伸叉启动，那么有料、空料架计数器信号是需要以输送机为首要的，所以这边说明了
                if (devinfo.DeviceKind == 1 && devinfo.IfCorrelDoubleFork == "1"
                    && ccf.GetDeviceOrderFromMonitor(minMidx) == 4 && tasktype==1) //输送机，存在同动双工位机，动作为下库
                {   
                    //先判断一个此任务是单发还是同动双伸叉
                    string[] strDoubleForkInfo2 = ccf.GetCorrel_DeviceInfo(minMidx);
                    // Without correlation data for this command, it waits.
                    if (strDoubleForkInfo2 == null) return false;
                    // A null result means this command is not part of a synchronized pair. A
                    // non-null one names the partner command in element 0.
                    strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(minMidx, devinfo.DeviceIndex); //是不是同动
                    if (strDoubleForkInfo == null)
                    {   //说明不是同动双伸叉
                        // GetCorrel_DeviceIndex(minMidx) picks the case. At 0, the command
                        // proceeds only when input 6 is clear, and its task is then set to side
                        // '1'. A positive value starts the wait-and-pair protocol with the
                        // correlated device's own T_Base_PLC_Ask row, named by element 0.
                        int iChaDevIdx = ccf.GetCorrel_DeviceIndex(minMidx);  //看看有没有后面的交叉设备
                        if (iChaDevIdx == 0)
                        {
                            if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo2[6]) != 0) //双工机没有料料架的时候，backward光电开关动作
                            {
                                return false;
                            }
                            else
                            {
                                dbo.ExecuteSql("update T_Monitor_Task set F_UseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and F_ManageTaskIndex=" + tempManagetaskIdx.ToString());
                                dbo.ExecuteSql("update T_Manage_Task set FUseAwayFork='1' where F_ManageTASKKINDINDEX=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                string strLC = IfLimitCellChangeFork(minMidx);
                                if (strLC != "-")
                                {
                                    ChangeEndCellCode(minMidx, strLC, devinfo.DeviceIndex);
                                }
                            }
                        }
                        else if (iChaDevIdx > 0) //看这个任务对应的另外一个交叉设备有没有
                        {
                            // Without a load on the correlated device's input 5, this protocol is
                            // skipped and only the station checks further down decide.
                            if (CStaticClass.GetDevicePhotoelectric(Int32.Parse(strDoubleForkInfo2[5])) == 1) //看是否是有料
                            {
                                //先判断任务是否请求被锁定，等于说是挂接
                                dv = dbo.ExceSQL("SELECT F_TaskIndex,F_DeviceIndex,F_Remark FROM T_Base_PLC_Ask WHERE (F_TaskIndex =" + tempMonitor.ToString() + ") AND (F_Remark <> '') AND (F_DeviceIndex=" + strDoubleForkInfo2[0] + ")").Tables[0].DefaultView;
                                if (dv.Count > 0)
                                {
                                    // With its lock held, the opposite device's data is loaded
                                    // from element 8. The outer branch is taken when the task
                                    // isn't in single-fork run or the opposite device is loaded
                                    // and idle; the inner test then pairs only in the
                                    // loaded-and-idle case.
                                    strDoubleForkInfo2 = ccf.GetCorrelOther_DeviceInfo(Convert.ToInt32(strDoubleForkInfo2[8]));
                                    if (GetIOControlStatus(tempMonitor) != CGeneralFunction.TASKSINGLEFORKRUN || (CStaticClass.GetDevicePhotoelectric(Int32.Parse(strDoubleForkInfo2[5])) == 1 && CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo2[4])) == 0))//如果后面的交叉设备有料的话就不启动,当然这个时候也不能做一个仲裁机制，还是需要才有一个挂接的机制。
                                    {
                                        //先判断是否有挂在这个任务下面的。
                                        if (CStaticClass.GetDevicePhotoelectric(Int32.Parse(strDoubleForkInfo2[5])) == 1 && CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo2[4])) == 0)//如果动作输送机，而且对面交叉设备有料则启动，避免不动作，永远走挂接的循环定时器
                                        {
                                            #region 将对面的设备关闭，执行本次任务  以及挂接
                                            // The partner is a task of the same type whose stacker
                                            // command targets the lane-gate cell of the station in
                                            // element 0 and is first in its task. Both tasks are
                                            // linked and this command waits; with no partner it
                                            // also waits.
                                            int nManageIdxCollid = GetEnableDoubleForkManageTask(tasktype, devinfo.DeviceIndex, Int32.Parse(strDoubleForkInfo2[0]), tempManagetaskIdx); //找对方 设备索引， 本任务的ID
                                            if (nManageIdxCollid > 0) //如果有对面的设备需要本次任务执行的话，将本次任务挂在对面设备上，配合的机制
                                            {
                                                if (IfInSameLimitX(tempManagetaskIdx, nManageIdxCollid, tempManageKindidx) && tempManageKindidx == 1)   //判断是否过后，限制性任务分配
                                                { //如果返回值为真，那么立即执行这个命令
                                                    //双向锁定
                                                    dboM.ExecuteSql(" update IO_CONTROL set CONTROL_STATUS=" + CGeneralFunction.TASKSINGLEFORKRUN + " WHERE (CONTROL_ID = " + tempManagetaskIdx + ")");
                                                    dboM.ExecuteSql(" update IO_CONTROL set CONTROL_STATUS=" + CGeneralFunction.TASKSINGLEFORKRUN + " WHERE (CONTROL_ID = " + nManageIdxCollid + ")");
                                                    return true;
                                                }//否则就先给挂起来
                                                else
                                                {
                                                    //双向锁定
                                                    dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + nManageIdxCollid.ToString() + " where F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + tempManagetaskIdx.ToString());
                                                    dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + tempManagetaskIdx.ToString() + " where F_ManageTaskKindIndex=" + tempManageKindidx.ToString() + " and FID=" + nManageIdxCollid.ToString());
                                                    return false;
                                                }
                                            }
                                            else //如果没有挂起的任务则继续动作
                                            {
                                                return false;
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            return false; //启动侧有料
                                        }
                                    }
                                    else
                                    {
                                        //查看对面是否有挂载的任务，有的话挂起该任务启动配合，没有的话继续判断启动侧有无料，单发 
                                        if (CStaticClass.GetDeviceRunState(int.Parse(strDoubleForkInfo2[4])) == 1) //如果另外一个输送机在执行任务待把栈板送过来，就要延长清除时间重新计时
                                        {
                                            string ntime = DateTime.Now.ToString("u");
                                            ntime = ntime.Substring(0, ntime.Length - 1);
                                            dbo.ExecuteSql("update T_Base_PLC_Ask set F_Remark='" + ntime + "' where (F_DeviceIndex=" + Int32.Parse(strDoubleForkInfo2[0]).ToString() + ")");
                                            return false;
                                        }
                                        else
                                        {
                                            //把任务清除掉，启动时间
                                            dbo.ExecuteSql("update T_Base_PLC_Ask set F_TaskIndex=0,F_Remark='' where (F_DeviceIndex=" + Int32.Parse(strDoubleForkInfo2[0]).ToString() + ")");
                                            return true;
                                        }
                                    }
                                }
                                else
                                {   //先看是否有别人锁定了，没锁定就锁定
                                    // Not locked by this command: the correlated device's row is
                                    // claimed when free and the command waits. If another command
                                    // holds the row, the checks below decide.
                                    dv = dbo.ExceSQL("SELECT F_TaskIndex,F_DeviceIndex,F_Remark FROM T_Base_PLC_Ask WHERE (F_TaskIndex =0) AND (F_Remark = '') AND (F_DeviceIndex=" + Int32.Parse(strDoubleForkInfo2[0]).ToString() + ")").Tables[0].DefaultView;
                                    if (dv.Count > 0)
                                    {
                                        string ntime = DateTime.Now.ToString("u"); //转换格式保证返回的时候数据库可以接受
                                        ntime = ntime.Substring(0, ntime.Length - 1);
                                        dbo.ExecuteSql("update T_Base_PLC_Ask set F_TaskIndex=" + tempMonitor.ToString() + ",F_Remark='" + ntime + "' where (F_DeviceIndex=" + Int32.Parse(strDoubleForkInfo2[0]).ToString() + ")");
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    { //如果对面有料,一个同动双伸叉启动就必须将两边的工作情况关联
                        // Synchronized pair: the command waits until input 6 shows a load.
                        if (CStaticClass.GetDevicePhotoelectric(strDoubleForkInfo2[6]) == 0) //双工机没有料
                        {
                            return false;
                        }
                        else
                        {   //对面设备是否为交叉站台  
                            string strLC = IfLimitCellChangeFork(minMidx);
                            string strLCother = IfLimitCellChangeFork(Int32.Parse(strDoubleForkInfo[0]));
                            if (strLC != "-" && strLCother != "-")
                            {   //同动双伸叉，两边都是一起动，不会动作单独的
                            }
                            else if (strLC != "-" && strLCother == "-")
                            {
                                ChangeEndCellCode(minMidx, strLC, devinfo.DeviceIndex);
                            }
                            else if (strLCother != "-" && strLC == "-")
                            {
                                ChangeEndCellCode(Int32.Parse(strDoubleForkInfo[0]), strLCother, devinfo.DeviceIndex);
                            }
                        }
                    }
                }
                int tempstartDevice = _StartDevice;
                int tempendDevice = _EndDevice;
                int tempOrder = _DeviceOrder;
                // Two checks at station 12604. An order 4 on device 11005 for a type-2 task ending
                // at 12604 waits while 12603 or 12604 holds goods, or while any type-1 task starts
                // at 12604. An order 6 on 12604 for a type-1 task waits while any started type-2
                // task ends there.
                int scanDevice = 12604;
                string tempSQl = string.Empty;
                if (tempDevice == 11005 && tempOrder == 4 && tasktype == 2 && tempendDevice == scanDevice)   //取货之前先判断一下扫码机是否空闲
                {
                    string strdeviceIndex = "12603;12604"; //扫码机对应的列表
                    int count = ccf.GetTransDeviceGoodsCounts(strdeviceIndex);
                    if (count > 0)  // 如果扫码机有料，等扫码机空了再启动
                    {
                        return false;
                    }

                    tempSQl = String.Format("SELECT FID  FROM T_Manage_Task WHERE  FCONTROLTASKTYPE=1  and  FSTARTDEVICE ={0}", scanDevice);
                    dv = dbo.ExceSQL(tempSQl).Tables[0].DefaultView;
                    //扫码机是否已有从其出发的任务，如果有则不能启动
                    if (dv.Count > 0)
                    {
                        return false;
                    }
                }
                //判断扫码机是否已经有料架向其运动
                if (tempDevice == scanDevice && tempOrder == 6 && tasktype == 1)
                {
                    tempSQl = String.Format("SELECT FID  FROM T_Manage_Task WHERE  FCONTROLTASKTYPE=2  and FSTATUS > 0  and  FENDDEVICE ={0}", scanDevice);
                    dv = dbo.ExceSQL(tempSQl).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        return false;
                    }
                }

                // Every applicable check passed.
                return true;
            }
            catch (Exception er2)
            {
                throw er2;
            }
            finally
            {
                dv = null;
                dt = null;
                dv1 = null;
            }
        }

        /// <summary>
        /// Loads one command's row from V_Monitor_Route_Device into the fields and returns true. It
        /// returns false, leaving the fields untouched, when no row exists. Serial number, route,
        /// device, order, manage keys, device kind, start, end and route kind are converted
        /// directly, so a null in any of them throws instead of defaulting.
        /// </summary>
        public bool GetSendInfo(int minMidx)
        {
            DataView dv;
            try
            {
                string strSql = "";
                strSql = "SELECT F_DeviceKindIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6,F_TxtParam,F_AheadDetect,F_ManTaskReserve,F_LockedState,F_Associate,F_SerialNumber,F_RouteID,F_DeviceIndex,F_DeviceCommandIndex,F_MonitorIndex,F_ManageTaskIndex,F_ManageTaskKindIndex,F_OutsideAltDevice,F_InsideAltDevice,F_StartDevice,F_EndDevice,F_RouteKind,F_CorrelDoubleFork,F_UseAwayFork,F_AgvNo  FROM  V_Monitor_Route_Device where F_MonitorIndex=" + minMidx.ToString();
                dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (dv[0]["F_AheadDetect"] != System.DBNull.Value)
                    {
                        _AheadDetect = dv[0]["F_AheadDetect"].ToString();
                    }
                    else
                    {
                        _AheadDetect = "";
                    }
                    if (dv[0]["F_ManTaskReserve"] != System.DBNull.Value)
                    {
                        _ManTaskReserve = System.Convert.ToInt32(dv[0]["F_ManTaskReserve"]);
                    }
                    else
                    {
                        _ManTaskReserve = 0;
                    }
                    if (dv[0]["F_Associate"] != System.DBNull.Value)
                    {
                        _Associate = System.Convert.ToInt32(dv[0]["F_Associate"]);
                    }
                    else
                    {
                        _Associate = 0;
                    }
                    if (dv[0]["F_LockedState"] != System.DBNull.Value)
                    {
                        _LockedState = Convert.ToInt32(dv[0]["F_LockedState"]);
                    }
                    else
                    {
                        _LockedState = 0;
                    }
                    if (dv[0]["F_NumParam1"] != System.DBNull.Value)
                    {
                        _NumParam1 = Convert.ToInt32(dv[0]["F_NumParam1"]);
                    }
                    else
                    {
                        _NumParam1 = 0;
                    }
                    if (dv[0]["F_NumParam2"] != System.DBNull.Value)
                    {
                        _NumParam2 = Convert.ToInt32(dv[0]["F_NumParam2"]);
                    }
                    else
                    {
                        _NumParam2 = 0;
                    }
                    if (dv[0]["F_NumParam3"] != System.DBNull.Value)
                    {
                        _NumParam3 = Convert.ToInt32(dv[0]["F_NumParam3"]);
                    }
                    else
                    {
                        _NumParam3 = 0;
                    }
                    if (dv[0]["F_NumParam4"] != System.DBNull.Value)
                    {
                        _NumParam4 = Convert.ToInt32(dv[0]["F_NumParam4"]);
                    }
                    else
                    {
                        _NumParam4 = 0;
                    }
                    if (dv[0]["F_NumParam5"] != System.DBNull.Value)
                    {
                        _NumParam5 = Convert.ToInt32(dv[0]["F_NumParam5"]);
                    }
                    else
                    {
                        _NumParam5 = 0;
                    }
                    if (dv[0]["F_NumParam6"] != System.DBNull.Value)
                    {
                        _NumParam6 = Convert.ToInt32(dv[0]["F_NumParam6"]);
                    }
                    else
                    {
                        _NumParam6 = 0;
                    }
                    if (dv[0]["F_TxtParam"] != System.DBNull.Value)
                    {
                        _TxtParam = dv[0]["F_TxtParam"].ToString();
                    }
                    else
                    {
                        _TxtParam = "-";
                    }
                    _serialNumber = Convert.ToInt32(dv[0]["F_SerialNumber"]);
                    _routeID = Convert.ToInt32(dv[0]["F_RouteID"]);
                    _DeviceIdx = Convert.ToInt32(dv[0]["F_DeviceIndex"]);
                    _DeviceOrder = Convert.ToInt32(dv[0]["F_DeviceCommandIndex"]);
                    _ManageKindIdx = Convert.ToInt32(dv[0]["F_ManageTaskKindIndex"]);
                    _ManageTaskIdx = Convert.ToInt32(dv[0]["F_ManageTaskIndex"]);
                    _DeviceKind = System.Convert.ToInt32(dv[0]["F_DeviceKindIndex"]);
                    if (dv[0]["F_OutsideAltDevice"] != System.DBNull.Value)
                    {
                        _OutsideAltDevice = Convert.ToInt32(dv[0]["F_OutsideAltDevice"]);
                    }
                    else
                    {
                        _OutsideAltDevice = 0;
                    }
                    if (dv[0]["F_InsideAltDevice"] != System.DBNull.Value)
                    {
                        _InsideAltDevice = Convert.ToInt32(dv[0]["F_InsideAltDevice"]);
                    }
                    else
                    {
                        _InsideAltDevice = 0;
                    }
                    _StartDevice = Convert.ToInt32(dv[0]["F_StartDevice"]);
                    _EndDevice = System.Convert.ToInt32(dv[0]["F_EndDevice"]);
                    _RouteKind = System.Convert.ToInt32(dv[0]["F_RouteKind"]);
                    if (dv[0]["F_CorrelDoubleFork"] != System.DBNull.Value)
                    {
                        _CorrelDoubleFork = System.Convert.ToInt32(dv[0]["F_CorrelDoubleFork"]);
                    }
                    else
                    {
                        _CorrelDoubleFork = -1;
                    }
                    if (dv[0]["F_AgvNo"]!=System.DBNull.Value)
                    {
                        _AgvNo = System.Convert.ToInt32(dv[0]["F_AgvNo"]);
                    }
                    else
                    {
                        _AgvNo = 65535;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dv = null;
            }
        }
        /// <summary>
        /// Sends one command and returns true when an order went out or an optimize child task was
        /// queued. The index may first be swapped for the partner fork's command, so the command
        /// sent can differ from the argument. Manage kind 4 is checked only by AheadDetectOK; other
        /// kinds go through GetFirstDeviceIFLocked. Any false leaves the command unmarked.
        /// </summary>
        public bool SendMonitorTask(int MonitorIndex)
        {
            lock (thisLock)
            {
                char[] cTemp = new char[] { '-' };
                int num = 0;

                // Must run before GetSendInfo, so that the fields describe the command that is
                // actually sent.
                MonitorIndex = GetDoubleForkMinRouteTask(MonitorIndex); //同动双伸叉时判断哪一侧的任务先执行
                if (!GetSendInfo(MonitorIndex))
                {
                    return false;
                }
                bool boolret = false;
                if (ccf.GetManageTaskKindIndexFromMonitor(MonitorIndex) == 4)
                {   //控制任务执行立体库

                    //横向监听的条件
                    if (!AheadDetectOK(MonitorIndex, ccf.GetBeDetectedDevices(_DeviceIdx)))
                    {
                        return false;
                    }

                    CStaticClass.MessageIndex = 1;
                    num = CStaticClass.MessageIndex;
                    sdo = CommModeCreate.CreateSendDeviceOrder(_DeviceIdx);
                    int[] tempParams = new int[6] { _NumParam2, _NumParam3, _NumParam1, _NumParam5, _NumParam6, _NumParam4 };
                    // Kinds 1 and 6 are never optimised on this path, unlike the non-kind-4 path
                    // below.
                    if (_DeviceKind == 1 || _DeviceKind == 6)
                    {
                        boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                          tempParams[0], tempParams[1],
                          tempParams[2], tempParams[3],
                          tempParams[4], tempParams[5]);
                    }
                    else if (_DeviceKind == 4)
                    {
                        if (ccf.NeedOptimize(_DeviceIdx))
                        {
                            ccf.InsertMonitorOptimizeChildTask(MonitorIndex);
                            boolret = true;
                        }
                        else
                        {
                            boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                           tempParams[2]);

                        }
                    }
                    else
                    {
                        boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                           tempParams[5]);
                    }
                    // On a failed send, the comm layer's message is shown once and nothing is
                    // marked as sent.
                    if (!boolret)
                    {
                        if (sdo.CommLayerError != null)
                        {
                            if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf(sdo.CommLayerError) < 0)
                            {
                                FrmControlMonitor.FormInstance.FlashPanit("tsStatus", sdo.CommLayerError, true);
                            }
                        }
                        return false;

                    }
                    //标明任务执行
                    ccf.SendOrderSuccess(_ManageKindIdx, _ManageTaskIdx, MonitorIndex, _DeviceIdx, _routeID);
                    devinfo = CGetInfo.GetDeviceInfo(_DeviceIdx);
                    // For a synchronized pair, the partner gets no order of its own, only a
                    // success mark. In that call, partner elements 2 and 3 are passed in the
                    // device and route positions.
                    if (devinfo.IfCorrelDoubleFork == "1") //如果是有同动的双伸叉
                    {
                        //这个需要判断这个是不是同动双伸叉启动的任务，如果是要将系统导入控制对应任务启动
                        if (CGeneralFunction.DoubleForkIfSync(MonitorIndex, _DeviceIdx, _DeviceKind))
                        {
                            string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(MonitorIndex, _DeviceIdx);
                            if (strDoubleForkInfo != null)
                            {
                                ccf.SendOrderSuccess(ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0])),
                                    ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0])),
                                    Convert.ToInt32(strDoubleForkInfo[0]), Convert.ToInt32(strDoubleForkInfo[2]),
                                    Convert.ToInt32(strDoubleForkInfo[3]));
                            }
                        }
                    }
                    return true;
                }
                else
                {   // 第一个设备没有锁定
                    // False here means the command is free and the fields hold its data. An
                    // associate, if any, was already sent inside that call.
                    if (!GetFirstDeviceIFLocked(MonitorIndex, true))
                    {
                        CStaticClass.MessageIndex = 1;
                        num = CStaticClass.MessageIndex;
                        sdo = CommModeCreate.CreateSendDeviceOrder(_DeviceIdx);
                        int[] tempParams = new int[6] { _NumParam2, _NumParam3, _NumParam1, _NumParam5, _NumParam6, _NumParam4 };
                        if (tempParams == null)
                        {
                            _CControlError += "发送命令时不能取得设备坐标！";
                            return false;
                        }
                        // Kinds 1, 6 and 4 can each be diverted to an optimize child task when
                        // NeedOptimize selects the device. Other kinds always send with NumParam4.
                        if (_DeviceKind == 1 || _DeviceKind == 6)
                        {
                            if (ccf.NeedOptimize(_DeviceIdx))
                            {
                                ccf.InsertMonitorOptimizeChildTask(MonitorIndex);
                                boolret = true;
                            }
                            else
                            {
                                boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                                    tempParams[0], tempParams[1],
                                    tempParams[2], tempParams[3],
                                    tempParams[4], tempParams[5]);
                            }
                        }
                        else if (_DeviceKind == 4)
                        {
                            if (ccf.NeedOptimize(_DeviceIdx))
                            {
                                ccf.InsertMonitorOptimizeChildTask(MonitorIndex);
                                boolret = true;
                            }
                            else
                            {
                                boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                              tempParams[2]);

                            }
                        }
                        else
                        {
                            boolret = sdo.SendDeviceOrder(num, MonitorIndex, _DeviceOrder, _DeviceIdx,
                                tempParams[5]);
                        }
                        if (!boolret)
                        {
                            if (sdo.CommLayerError != null)
                            {
                                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf(sdo.CommLayerError) < 0)
                                {
                                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", sdo.CommLayerError, true);
                                }
                            }
                            return false;
                        }
                        // Only this path sets F_SendFlag; the manage-kind-4 path above marks
                        // success without it.
                        dbo.ExecuteSql("update T_Monitor_Task set F_SendFlag='1' where F_MonitorIndex=" + MonitorIndex.ToString());
                        //标明任务执行
                        ccf.SendOrderSuccess(_ManageKindIdx, _ManageTaskIdx, MonitorIndex, _DeviceIdx, _routeID);
                        devinfo = CGetInfo.GetDeviceInfo(_DeviceIdx);
                        if (devinfo.IfCorrelDoubleFork == "1") //如果是有同动的双伸叉
                        {
                            //这个需要判断这个是不是同动双伸叉启动的任务，如果是要将系统导入控制对应任务启动
                            if (CGeneralFunction.DoubleForkIfSync(MonitorIndex, _DeviceIdx, _DeviceKind))
                            {
                                string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(MonitorIndex, _DeviceIdx);
                                if (strDoubleForkInfo != null)
                                {
                                    ccf.SendOrderSuccess(ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0])),
                                        ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0])),
                                        Convert.ToInt32(strDoubleForkInfo[0]), Convert.ToInt32(strDoubleForkInfo[2]),
                                        Convert.ToInt32(strDoubleForkInfo[3]));
                                }
                            }
                        }
                        return true;
                    }//locked
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns -1 when the command row is missing, which callers then pass on as a device
        /// index.
        /// </summary>
        private int GetDeviceFromMonitor(int monitorIndex)
        {
            DataView dv = dbo.ExceSQL("SELECT F_MonitorIndex, F_DeviceIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIndex.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_DeviceIndex"]);
            }
            else
            {
                return -1;
            }
        }
        ///重新为任务分配路径，选取有路径且任务最少的非异常终点申请改道
        private bool GetUsableDestination(int manageTaskIdx, int manageKindIdx)
        {
            // Requests a reroute of a kind-1 task to the non-abnormal destination with the fewest
            // active tasks. The dictionary maps each reachable destination to its count of tasks
            // with fstatus above 0. Add throws if the destination table returns the same
            // destination twice, and no try surrounds this part.
            Dictionary<int, int> routidDict = new Dictionary<int, int>();
            object oCount;
            DataView dv = dbo.ExceSQL("SELECT * FROM T_Manage_Task WHERE (FID = " + manageTaskIdx.ToString() + ") AND (F_ManageTaskKindIndex = " + manageKindIdx.ToString() + ")").Tables[0].DefaultView;
            if (!(dv.Count > 0))
            {
                return false;
            }
            DataRowView drv = dv[0];
            // A task whose IO_Control row is already waiting on an alter-route apply or reply gets
            // no second request.
            if (dboM.ExceSQL("select CONTROL_ID, CONTROL_STATUS from IO_Control where (CONTROL_ID = " + Convert.ToInt32(drv["FID"]).ToString() + ") AND ((CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEAPPLY + ") or (CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEREPLY + "))").Tables[0].DefaultView.Count > 0)
            {
                return false;
            }
            // Only manage kind 1 has an IO_Control row to reroute, so other kinds return false.
            if (drv["F_ManageTaskKindIndex"].ToString() != "1")
                return false;
            string sqlUpdateControl = "";
            string fzwarehouse = "";
            // A task that already ends at an abnormal station for its task kind gets no request.
            DataTable tempdt = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + (drv["FCONTROLTASKTYPE"] + "") + ") and (F_AbendStation=1) and (F_DESTINATION=" + (drv["FENDDEVICE"] + "") + ")").Tables[0];
            if (tempdt.Rows.Count > 0)
            {
                fzwarehouse = tempdt.Rows[0]["F_DESTINATION"].ToString();
                return false;
            }
            //改道为非异常终点
            tempdt = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + (drv["FCONTROLTASKTYPE"] + "") + ") and (F_DESTINATION <>" + (drv["FENDDEVICE"] + "") + ") and (F_AbendStation=0)").Tables[0];
            if (tempdt.Rows.Count > 0)
            {
                for (int j = 0; j < tempdt.Rows.Count; j++)
                {
                    // Candidates with no route from the task's start, when MinRouteID is given the
                    // task's FUseAwayFork value, are skipped.
                    if (CDisassembleTask.MinRouteID(Convert.ToInt32(drv["FSTARTDEVICE"]), Convert.ToInt32(tempdt.Rows[j]["F_DESTINATION"]), drv["FUseAwayFork"]) == -1)
                    {
                        continue; //没有路径的不考虑
                    }
                    oCount = dbo.GetSingle("SELECT count(FENDDEVICE) as counts FROM T_Manage_Task where FENDDEVICE='" + tempdt.Rows[j]["F_DESTINATION"].ToString() + "' and fstatus>0");
                    routidDict.Add(Convert.ToInt32(tempdt.Rows[j]["F_DESTINATION"]), Convert.ToInt32(oCount));
                }
                if (routidDict.Count == 0)
                {
                    return false;
                }
                // Strict less-than keeps the first destination met with the lowest count: counts
                // 3, 1, 1 in that order pick the second. Starting from 9999, a destination with
                // 9999 or more active tasks can never be chosen.
                int minCount = 9999;
                foreach (int key in routidDict.Keys)
                {
                    if (routidDict[key] < minCount)
                    {
                        minCount = routidDict[key];
                        fzwarehouse = key.ToString();
                    }
                }
                if (fzwarehouse == "")
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            string nowtime = DateTime.Now.ToString("u");
            nowtime = nowtime.Substring(0, nowtime.Length - 1);
            // IO_CONTROL's status change and the apply row are committed together in the outer
            // database.
            dboM.TransBegin();
            try
            {
                //监控系统通
                dboM.ExceSQL(" update IO_CONTROL set CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEAPPLY + " where CONTROL_ID=" + drv["FID"].ToString());
                // The apply row carries type 2, the start warehouse, the pallet barcode and the
                // chosen destination as device code. Text values go through SqlLiteralText, so
                // embedded quotes are doubled.
                sqlUpdateControl = "INSERT INTO IO_CONTROL_APPLY ( CONTROL_ID,CONTROL_APPLY_TYPE,WAREHOUSE_CODE, STOCK_BARCODE, DEVICE_CODE, APPLY_TASK_STATUS, CREATE_TIME,  CONTROL_APPLY_REMARK)VALUES (" + Convert.ToInt32(drv["FID"]).ToString() + ",2,'" + SqlLiteralText(drv["FSTARTWAREHOUSE"]) + "','" + SqlLiteralText(drv["FPALLETBARCODE"]) + "','" + SqlLiteralText(fzwarehouse) + "',0,'" + nowtime + "',null)";
                dboM.ExceSQL(sqlUpdateControl);
                dboM.TransCommit();
                //本系统内做的
                dbo.ExceSQL("UPDATE T_Monitor_Task SET  F_Status = 3 WHERE (F_ManageTaskIndex = " + manageTaskIdx.ToString() + ") AND (F_ManageTASKKINDINDEX =" + manageKindIdx.ToString() + ")");
                return true;
            }
            catch (Exception er)
            {
                _CControlError = "发送指令，申请改道时：" + er.Message;
                dboM.TransRollback();
                return false;
            }
        }

        /// <summary>
        /// Requests a reroute of a kind-1 task to the end device of a free gate listed for
        /// RGVGateDevice, picking the one with the fewest active tasks. Gate entries are
        /// ';'-separated; non-numeric ones are ignored, and negative ones are used, negated, only
        /// when IfUseNegativeDevice is true, so "12101;-12102" offers only 12101 when it is false.
        /// Returns true only after the request is committed; any exception is recorded and gives
        /// false.
        /// </summary>
        private bool GetRGVIdleDestination(int manageTaskIdx, int manageKindIdx, int RGVGateDevice, bool IfUseNegativeDevice)
        {
            DataView tempdv;
            DataView dv;
            DataRowView drv;
            string sqlUpdateControl = "";
            char[] cTemp = new char[] { ';' };
            string[] strArr;
            DataView dvTestIdel;
            Dictionary<int, int> routidDict = new Dictionary<int, int>();
            try
            {
                dv = dbo.ExceSQL("SELECT * FROM T_Manage_Task WHERE (FID = " + manageTaskIdx.ToString() + ") AND (F_ManageTaskKindIndex = " + manageKindIdx.ToString() + ")").Tables[0].DefaultView;
                if (!(dv.Count > 0))
                {
                    return false;
                }
                drv = dv[0];
                if (drv["F_ManageTaskKindIndex"].ToString() != "1")
                    return false;

                // Besides pending alter-route apply or reply, a cancelled task is also left alone.
                dvTestIdel = dboM.ExceSQL("select CONTROL_ID, CONTROL_STATUS from IO_Control where (CONTROL_ID = " + Convert.ToInt32(drv["FID"]).ToString() + ") AND ((CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEAPPLY + ") or (CONTROL_STATUS=" + CGeneralFunction.TASKCANCEL + ") or(CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEREPLY + "))").Tables[0].DefaultView;
                if (dvTestIdel.Count > 0)
                {
                    return false;
                }//系统改道中
                // The gate device must have a usable end device list, or nothing is requested.
                tempdv = dbo.ExceSQL("select F_UsableEndDevice from T_Base_Device where F_UsableEndDevice is not null and F_DeviceIndex=" + RGVGateDevice.ToString()).Tables[0].DefaultView;
                if (tempdv.Count > 0) //如果返回值大于0.
                {
                    int nUE = 0;//RGV当前光电的可用终点
                    int tempE = 0;//RGV当前光电的可用终点设备
                    strArr = tempdv[0]["F_UsableEndDevice"].ToString().Split(cTemp);
                    for (int i = strArr.GetLowerBound(0); i <= strArr.GetUpperBound(0); i++)
                    {
                        if (!Microsoft.VisualBasic.Information.IsNumeric(strArr[i]))
                        {
                            continue;
                        }
                        nUE = Convert.ToInt32(strArr[i]);
                        if (nUE < 0)
                        {
                            if (IfUseNegativeDevice)
                            {
                                nUE = -nUE;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        devinfo = CGetInfo.GetDeviceInfo(nUE);
                        // A gate that has goods or is in run state 2 is skipped.
                        if (devinfo.HaveGoods || devinfo.RunState == 2)
                        { 
                            continue;
                        }
                        object oMtest = dbo.GetSingle("SELECT F_EndDevice FROM T_Base_RGV_Gate WHERE (F_RGVGateDeviceIndex = " + nUE.ToString() + ") AND (F_EndDevice IS NOT NULL)");
                        if (oMtest == null) continue;
                        tempE = Convert.ToInt32(oMtest);

                        // The route test uses the two-argument MinRouteID, with no fork side.
                        if (CDisassembleTask.MinRouteID(Convert.ToInt32(drv["FSTARTDEVICE"]), tempE) == -1)
                        {
                            continue; //没有路径的不考虑
                        }
                        else
                        {
                            oMtest = dbo.GetSingle("SELECT count(FENDDEVICE) as counts FROM T_Manage_Task where FENDDEVICE='" + (tempE) + "' and fstatus>0");
                            // Assigning through the indexer lets two gates with the same end
                            // device share one entry instead of throwing.
                            routidDict[tempE] = Convert.ToInt32(oMtest);
                        }
                    }
                }
                else
                {
                    return false;
                }
                tempdv = null;
            
                if (!(routidDict.Count > 0))
                {
                    return false;
                }
                string tempValue = string.Empty;
                int minCount = 9999;
                foreach (int key in routidDict.Keys)
                {
                     
                    if (routidDict[key] < minCount)
                    {
                        minCount = routidDict[key];
                        tempValue = key.ToString();
                    }
                }
                if (tempValue == "")
                {
                    return false;
                }
                string nowtime = DateTime.Now.ToString("u");
                nowtime = nowtime.Substring(0, nowtime.Length - 1);
                //监控系统通
                dboM.TransBegin();
                try
                { 
                    // The status update leaves a cancelled task untouched. Unlike
                    // GetUsableDestination, the apply row carries the end warehouse and no apply
                    // type.
                    dboM.ExceSQL(" update IO_CONTROL set CONTROL_STATUS=" + CGeneralFunction.TASKALTERROUTEAPPLY + " where CONTROL_ID=" + drv["FID"].ToString() + " and CONTROL_STATUS<>" + CGeneralFunction.TASKCANCEL);
                    sqlUpdateControl = "INSERT INTO IO_CONTROL_APPLY ( CONTROL_ID, WAREHOUSE_CODE, STOCK_BARCODE, DEVICE_CODE, APPLY_TASK_STATUS, CREATE_TIME,CONTROL_APPLY_REMARK)VALUES (" + Convert.ToInt32(drv["FID"]).ToString() + ",'" + SqlLiteralText(drv["FENDWAREHOUSE"]) + "','" + SqlLiteralText(drv["FPALLETBARCODE"]) + "','" + SqlLiteralText(tempValue) + "',0,'" + nowtime + "',null)";
                    dboM.ExceSQL(sqlUpdateControl);
                    dboM.TransCommit();
                    //本系统内做的
                    dbo.ExceSQL("UPDATE T_Monitor_Task SET  F_Status = 3 WHERE (F_ManageTaskIndex = " + manageTaskIdx.ToString() + ") AND (F_ManageTASKKINDINDEX =" + manageKindIdx.ToString() + ")");
                    return true;
                }
                catch (Exception er)
                {
                    dboM.TransRollback();
                    _CControlError = "发送指令，申请改道时：" + er.Message;
                    return false;
                }
            }
            catch (Exception er)
            {
                _CControlError = "发送指令，申请改道时：" + er.Message;
                return false;
            }
            finally
            {
                dv = null;
                drv = null;
                cTemp = null;
                strArr = null;
                dvTestIdel = null;
            }
        }
        /// <summary>
        /// Turns a column value into text for a quoted SQL literal. null and DBNull become empty,
        /// and each single quote is doubled, so ab'c becomes ab''c.
        /// </summary>
        private static string SqlLiteralText(object value)
        {
            if (value == null || value == System.DBNull.Value)
            {
                return string.Empty;
            }
            return value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Finds another task of the given control type whose lowest-numbered remaining command is
        /// on devindex, returning its manage index or -1. Rows are tried in query order, and the
        /// first match whose manage index differs from FID wins.
        /// </summary>
        private int GetEnableDoubleForkManageTask(int controlTaskType, int devindex, int FID)
        {
            string strSql = "SELECT F_MonitorIndex,T_Monitor_Task.F_ManageTaskIndex,T_Monitor_Task.F_ManageTASKKINDINDEX FROM T_Monitor_Task ,T_Manage_Task where T_Monitor_Task.F_ManageTaskIndex = T_Manage_Task.FID AND T_Monitor_Task.F_ManageTASKKINDINDEX = T_Manage_Task.F_ManageTaskKindIndex AND F_DeviceIndex=" + devindex.ToString() + " and FCONTROLTASKTYPE=" + controlTaskType.ToString();
            DataView dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
            DataView dv1;
            if (dv.Count > 0)
            {
                for (int i = 0; i < dv.Count; i++) //取得最小的监听任务，并进行对比
                {
                    dv1 = dbo.ExceSQL("select min(F_MonitorIndex) as mm from T_Monitor_Task where F_ManageTaskIndex=" + dv[i]["F_ManageTaskIndex"].ToString() + " and F_ManageTASKKINDINDEX=" + dv[i]["F_ManageTASKKINDINDEX"].ToString() + " ").Tables[0].DefaultView;
                    if (dv1.Count > 0)
                    {
                        if (dv1[0]["mm"].ToString() == dv[i]["F_MonitorIndex"].ToString())
                        {
                            if (FID != Convert.ToInt32(dv[i]["F_ManageTaskIndex"])) //排除任务自身
                            {
                                return Convert.ToInt32(dv[i]["F_ManageTaskIndex"]);
                            }
                        }
                    }
                }
                return -1;
            }
            else
            {
                return -1;
            }

        }
        /// <summary>
        /// Same search, narrowed to stacker commands whose first three parameters equal the
        /// station's lane-gate cell. F_ZXY is split on '-' and each part is inserted as is, so
        /// "01-05-03" matches NumParam1 1, NumParam2 5 and NumParam3 3. Returns -1 when the station
        /// has no lane-gate row or no other task qualifies.
        /// </summary>
        private int GetEnableDoubleForkManageTask(int controlTaskType, int Stackdevindex, int StationDevice, int FID)
        {
            DataView dvTemp = dbo.ExceSQL("SELECT F_ZXY FROM T_Base_Lane_Gate,T_Base_LaneInfo WHERE (T_Base_Lane_Gate.F_LaneIndex = T_Base_LaneInfo.F_LaneDeviceIndex) and (T_Base_LaneInfo.F_StackIndex = " + Stackdevindex.ToString() + ") and (F_LaneGateDeviceIndex=" + StationDevice.ToString() + ")").Tables[0].DefaultView;
            if (!(dvTemp.Count > 0))
                return -1;
            char[] cTemp = new char[] { '-' };
            string[] strZXY = dvTemp[0]["F_ZXY"].ToString().Split(cTemp);
            string strSql = "SELECT F_MonitorIndex,T_Monitor_Task.F_ManageTaskIndex,T_Monitor_Task.F_ManageTASKKINDINDEX  FROM T_Monitor_Task ,T_Manage_Task where T_Monitor_Task.F_ManageTaskIndex = T_Manage_Task.FID AND T_Monitor_Task.F_ManageTASKKINDINDEX = T_Manage_Task.F_ManageTaskKindIndex AND F_DeviceIndex=" + Stackdevindex.ToString() + " and FCONTROLTASKTYPE=" + controlTaskType.ToString() + " and F_NumParam1=" + strZXY[0] + " and F_NumParam2=" + strZXY[1] + " and F_NumParam3=" + strZXY[2] + "";
            DataView dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
            DataView dvn;
            if (dv.Count > 0)
            {
                for (int i = 0; i < dv.Count; i++) //取得最小的监听任务，并进行对比
                {
                    dvn = dbo.ExceSQL("select min(F_MonitorIndex) as mm from T_Monitor_Task where F_ManageTaskIndex=" + dv[i]["F_ManageTaskIndex"]?.ToString() + " and F_ManageTASKKINDINDEX=" + dv[i]["F_ManageTASKKINDINDEX"]?.ToString() + " ").Tables[0].DefaultView;
                    if (dvn.Count > 0)
                    {
                        if (dvn[0]["mm"].ToString() == dv[i]["F_MonitorIndex"].ToString())
                        {
                            if (FID != Convert.ToInt32(dv[i]["F_ManageTaskIndex"])) //排除任务自身
                            {
                                return Convert.ToInt32(dv[i]["F_ManageTaskIndex"]);
                            }
                        }
                    }
                }
                return -1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Rebuilds a task's commands on a route that uses side UseAwayFork at NowDevice, and
        /// resumes the task from that device. Nothing changes when no command of the task sits on
        /// the other side, or when no sub-route matches the task's start, end and route kind.
        /// </summary>
        private void AlterRoutePath(int Mankind, int FID, int ControlTaskType, char UseAwayFork, int NowDevice)
        {
            DataView dv, dv1, dv2;
            try
            {
                try
                {
                    //查询监控任务中设备所在路径的使用侧与要求不一致的记录
                    dv = dbo.ExceSQL("SELECT  T_Monitor_Task.F_MonitorIndex,T_Monitor_Task.F_DeviceIndex FROM T_Monitor_Task,T_Base_Route_Device where  T_Monitor_Task.F_RouteID = T_Base_Route_Device.F_RouteIDSub AND T_Monitor_Task.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex and T_Monitor_Task.F_ManageTaskIndex=" + FID.ToString() + " and T_Monitor_Task.F_ManageTASKKINDINDEX=" + Mankind.ToString() + " and T_Base_Route_Device.F_UseAwayFork<>'" + UseAwayFork.ToString() + "'").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        dv1 = dbo.ExceSQL("select * from T_Manage_Task where F_ManageTaskKindIndex=" + Mankind.ToString() + " and FID=" + FID.ToString()).Tables[0].DefaultView;
                        if (dv1.Count > 0)
                        {
                            dv2 = dbo.ExceSQL("SELECT T_Base_Route_Device.F_RouteIDSub FROM T_Base_Route,T_Base_Route_Device where T_Base_Route.F_RouteID = T_Base_Route_Device.F_RouteID  and (T_Base_Route_Device.F_UseAwayFork = '" + UseAwayFork.ToString() + "') AND (T_Base_Route_Device.F_DeviceIndex = " + NowDevice.ToString() + ") AND (T_Base_Route.F_StartDevice = " + dv1[0]["FSTARTDEVICE"].ToString() + ") AND (T_Base_Route.F_EndDevice = " + dv1[0]["FENDDEVICE"].ToString() + " and F_RouteKind=" + ControlTaskType.ToString() + ")").Tables[0].DefaultView;
                            if (dv2.Count > 0)
                            {
                                // Only the first matching sub-route is used.
                                int ntmp = Convert.ToInt32(dv2[0][0]);
                                dbo.ExceSQL("DELETE FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + FID.ToString() + ") AND (F_ManageTASKKINDINDEX =" + Mankind.ToString() + ")");
                                // Every existing command of the task is deleted first. The
                                // commands created here are then found by their status 3.
                                if (CDisassembleTask.CreateMonitor(Mankind, FID, ntmp, dv1[0], 3) > 0)
                                {
                                    dv2 = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + FID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " + NowDevice.ToString() + ") AND (F_RouteID = " + ntmp.ToString() + ") AND (F_Status = 3) ").Tables[0].DefaultView;
                                    if (dv2.Count > 0)
                                    {
                                        // New commands before NowDevice's command are deleted, and
                                        // the remaining ones get status 0, so dispatch continues
                                        // from NowDevice.
                                        dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + dv2[0]["F_MonitorIndex"].ToString() + " and (F_ManageTaskIndex = " + FID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_Status = 3)");
                                        dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where  (F_ManageTaskIndex = " + FID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_Status = 3)");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                    throw er;
                }
            }
            finally
            {
                dv = null;
                dv1 = null;
                dv2 = null;
            }
        }
        /// <summary>
        /// 获得这个命令的另外一个侧可以执行的任务号
        /// </summary>
        /// <param name="taskno"></param>
        /// <returns></returns>
        private int GetDoubleForkMinRouteTask(int taskno)
        {
            // Picks which side of a double fork goes first and returns that command's index.
            // taskno comes back when the device has no synchronized fork, no partner exists, the
            // forks run synchronized, or the partner isn't first in its own task. The shared
            // devinfo is replaced with this device's record.
            DataView dv;
            int manKind = ccf.GetManageTaskKindIndexFromMonitor(taskno);
            int manIdx = ccf.GetManageTaskIndexfromMonitor(taskno);
            int devIndx = GetDeviceFromMonitor(taskno);
            int devKinx = ccf.GetDeviceKindIdx(devIndx);
            int orderidx = ccf.GetDeviceOrderFromMonitor(taskno);
            devinfo = CGetInfo.GetDeviceInfo(devIndx);
            int nSelfX = CGeneralFunction.GetXCoorFromMonitor(taskno, devIndx, orderidx);
            int nSelfY = CGeneralFunction.GetYCoorFromMonitor(taskno, devIndx, orderidx);
            double nSelfV = 0, nOtherV = 0;
            //还得有上侧的任务被选中与否
            int noherx = CGeneralFunction.GetDoubleForkX(manKind, manIdx, devIndx, orderidx);
            int nOthery = CGeneralFunction.GetDoubleForkY(manKind, manIdx, devIndx, orderidx);
            if (devinfo.IfCorrelDoubleFork == "1") //如果是有同动的双伸叉
            {
                string[] strDoubleForkInfo = CGeneralFunction.GetDoubleForkMonitorInfo(taskno, devIndx);
                if (strDoubleForkInfo == null) return taskno;
                if (!CGeneralFunction.DoubleForkIfSync(taskno, devIndx, devKinx))
                {
                    //这个需要判断这个是不是同动双伸叉启动的任务，如果是要将系统导入控制对应任务启动
                    //在个状态的，对应的设备任务的状态置为不进行
                    int ntaskkindidx = ccf.GetManageTaskKindIndexFromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                    int ntask = ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(strDoubleForkInfo[0]));
                    dv = dbo.ExceSQL("SELECT MIN(F_MonitorIndex) AS mmi FROM dbo.T_Monitor_Task WHERE (F_ManageTaskIndex = " + ntask.ToString() + ") AND (F_ManageTASKKINDINDEX = " + ntaskkindidx + ")")
                             .Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        if (dv[0]["mmi"] != System.DBNull.Value && dv[0]["mmi"].ToString() != strDoubleForkInfo[0])
                        {
                            return taskno;
                        }
                    }

                    if (devKinx == 1)//输送机
                    {
                        // On order 5, a command whose cell is a lane's move cell yields. If this
                        // one's is, the partner goes first; otherwise, if the partner's is, this
                        // one goes first; if neither is, distance decides.
                        if (orderidx == 5)//下料时需要判断
                        {
                            if (!IfExcuteFirst(taskno))//本次命令先判断
                            {
                                return Convert.ToInt32(strDoubleForkInfo[0]);
                            }
                            if (!IfExcuteFirst(Convert.ToInt32(strDoubleForkInfo[0])))//另外命令后判断
                            {
                                return taskno;
                            }
                        }
                        // On conveyors, the command whose target lies nearer the device by squared
                        // distance goes first, with ties to the partner. For a device at (10,0),
                        // an own target at (12,0) gives 4 and a partner at (7,0) gives 9, so
                        // taskno goes first.
                        nSelfV = Math.Pow((nSelfX - devinfo.XCoor), 2) + Math.Pow((nSelfY - devinfo.YCoor), 2);
                        nOtherV = Math.Pow((noherx - devinfo.XCoor), 2) + Math.Pow((nOthery - devinfo.YCoor), 2);
                        if (nSelfV < nOtherV)
                        {
                            return taskno;
                        }
                        else
                        {
                            return Convert.ToInt32(strDoubleForkInfo[0]);
                        }
                    }
                    else if (devKinx == 6)//AGV 以编码按自然数分布
                    {

                        // AGV gates are compared by F_Sequence; the lower goes first, with ties to
                        // the partner.
                        nSelfV = Convert.ToInt32(dbo.GetSingle("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + nSelfX.ToString() + ")"));
                        nOtherV = Convert.ToInt32(dbo.GetSingle("SELECT F_Sequence FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + noherx.ToString() + ")"));
                        if (nSelfV < nOtherV)
                        {
                            return taskno;
                        }
                        else
                        {
                            return Convert.ToInt32(strDoubleForkInfo[0]);
                        }
                    }
                    else
                    {
                        return taskno;
                    }
                }
                else
                {
                    return taskno;
                }
            }
            else
            {
                return taskno;
            }
        }
        private int CountAGVTask(int taskno)
        {
            // Counts started commands on AGV device 1001 whose NumParam1 lies on the same side of
            // 3000 as this command's X coordinate, returning 0 or 3. An X of exactly 3000 is
            // tested with '> 3000'. One such command gives 3 only when the three-argument
            // GetDoubleForkMonitorInfo reports true; none gives 0; two or more give 3.
            int dtidx = GetDeviceFromMonitor(taskno);
            int nOrderid = ccf.GetDeviceOrderFromMonitor(taskno);
            int nCoor = CGeneralFunction.GetXCoorFromMonitor(taskno, dtidx, nOrderid);

            string strTemp = " < 3000 ";
            if (nCoor < 3000)
            {
                strTemp = " < 3000 ";
            }
            else
            {
                strTemp = " > 3000 ";
            }
            //查询任务执行的大于这个数目，假如能执行了，如果不相等的话
            string strSql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_Status > 0) AND (F_NumParam1 " + strTemp + ") AND (F_DeviceIndex = 1001)";
            int icount = dbo.ExceSQL(strSql).Tables[0].DefaultView.Count;
            if (icount == 1)
            {
                if (CGeneralFunction.GetDoubleForkMonitorInfo(taskno, dtidx, 0))
                {
                    return 3;
                }
                else
                {
                    return 0;
                }
            }
            else if (icount == 0)
            {
                return 0;
            }
            else
            {
                return 3;
            }
        }
        private bool IFAGVGate(int devIndex)
        {
            // True when the device is listed as an AGV gate.
            if (dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + devIndex.ToString() + ")").Tables[0].DefaultView.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private string IfLimitCellChangeFork(int TaskIndex)
        {
            // Returns "-" for every task; callers treat "-" as no limit cell and don't call
            // ChangeEndCellCode.
            return "-";
        }
        /// <summary>
        /// 是否第一个先执行：任务的库位在交叉窗口（移库位）时不先执行。
        /// </summary>
        /// <param name="taskIndex"></param>
        /// <returns></returns>
        private bool IfExcuteFirst(int TaskIndex)
        {
            // Builds the cell code from coordinate elements 3, 4 and 5, padding single digits to
            // two, so 1, 12 and 3 give "01-12-03". A match in F_MoveCellCode returns false.
            int[] result = ccf.GetCoordinatesFromMonitorTask(TaskIndex);
            string strZXY = (result[3].ToString().Length == 1 ? "0" + result[3].ToString() : result[3].ToString()) + "-" +
                 (result[4].ToString().Length == 1 ? "0" + result[4].ToString() : result[4].ToString()) + "-" +
                 (result[5].ToString().Length == 1 ? "0" + result[5].ToString() : result[5].ToString());
            string sqltmp = "SELECT F_MoveCellCode FROM T_Base_LaneInfo WHERE (F_MoveCellCode = '" + strZXY + "')";
            DataView dv = dbo.ExceSQL(sqltmp).Tables[0].DefaultView;
            if (dv.Count > 0)   //如果在料位信息中存在这个库位，则就有交叉窗口
            {
                return false;
            }
            return true;
        }
        /// <summary>
        ///  增加涉及的库位到监控任务上
        /// </summary>
        /// <param name="taskindex"></param>
        private void ChangeEndCellCode(int taskindex, string ChangeForkCell, int StackIndex)
        {
            //1、修改监控的信息；
            //2、修改左右单工的移库点位置
            char[] cTemp = new char[] { '-' };
            // Splits the cell code on '-' into the three values written to NumParam4 through
            // NumParam6 of the task's commands on StackIndex. Those commands also get ';N' and the
            // lane gate appended to their precondition list, so AheadDetectOK waits until that
            // gate is empty. The task is marked TASKCHANGEFORK. Nothing happens when no lane gate
            // has this cell code.
            string[] strTemp;
            strTemp = ChangeForkCell.Split(cTemp); //得到要走的序列。
            int nManidx = ccf.GetManageTaskIndexfromMonitor(taskindex);
            int nManKind = ccf.GetManageTaskKindIndexFromMonitor(taskindex);
            try
            {
                DataView dv = dbo.ExceSQL("SELECT F_LaneGateDeviceIndex FROM T_Base_Lane_Gate,T_Base_Device WHERE (T_Base_Lane_Gate.F_LaneGateDeviceIndex = T_Base_Device.F_DeviceIndex) and (F_ZXY = '" + ChangeForkCell + "')").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    dbo.ExecuteSql("update T_Monitor_Task set F_AheadDetect=F_AheadDetect+';N" + dv[0]["F_LaneGateDeviceIndex"].ToString() + "', F_NumParam4=" + strTemp[0] + ",F_NumParam5=" + strTemp[1] + ",F_NumParam6=" + strTemp[2] + " where F_ManageTaskIndex=" + nManidx.ToString() + " and F_ManageTASKKINDINDEX=" + nManKind.ToString() + " and F_DeviceIndex=" + StackIndex.ToString());       //增加光电监听。
                    dbo.ExecuteSql("update T_Manage_Task set FExceptionNO=" + CGeneralFunction.TASKCHANGEFORK + " where FID=" + nManidx.ToString() + " and F_ManageTaskKindIndex=" + nManKind.ToString() + "");
                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        private int GetIOControlStatus(int TaskIndex)
        {
            // Only manage kind 1 has an IO_CONTROL row to read. Other kinds and a missing row both
            // report TASKSINGLEFORKRUN, which the conveyor check treats as already running single.
            int nManKind = ccf.GetManageTaskKindIndexFromMonitor(TaskIndex);
            int nManIdx = ccf.GetManageTaskIndexfromMonitor(TaskIndex);
            if (nManKind == 1)
            {
                object o = dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE (CONTROL_ID = " + nManIdx.ToString() + ")");
                if (o != null)
                {
                    return Convert.ToInt32(o);
                }
                else
                {
                    return CGeneralFunction.TASKSINGLEFORKRUN;
                }
            }
            else
            {
                return CGeneralFunction.TASKSINGLEFORKRUN;
            }
        }

        private int GetAGVCorrelIndex(int taskindex)
        {
            // Pairs neighbouring station numbers read from NumParam2: an even n maps to n-1 and an
            // odd n to n+1, so 6 gives 5 and 5 gives 6. Returns -1 when the query returns nothing.
            object o = dbo.GetSingle("SELECT F_NumParam2 FROM T_Monitor_Task WHERE (F_MonitorIndex = " + taskindex.ToString() + ")");
            if (o != null)
            {
                int nNumparam = Convert.ToInt32(o);
                if (nNumparam % 2 == 0)
                {
                    return nNumparam - 1;
                }
                else
                {
                    return nNumparam + 1;
                }
            }
            else
            {
                return -1;
            }
        }
        private int GetAGVEnableDoubleForkManageTask(int controltype, int stationIndex)
        {
            // Returns the manage index of the first task of the given control type that has a
            // device-1001 command with command index 1 at this station, or -1 when none exists.
            string strSql = "SELECT T_Monitor_Task.F_ManageTaskIndex   FROM T_Monitor_Task ,T_Manage_Task where T_Monitor_Task.F_ManageTaskIndex = T_Manage_Task.FID AND T_Monitor_Task.F_ManageTASKKINDINDEX = T_Manage_Task.F_ManageTaskKindIndex and FCONTROLTASKTYPE=" + controltype.ToString() + " and F_NumParam2=" + stationIndex.ToString() + " and F_DeviceIndex=1001 and F_DeviceCommandIndex=1";
            DataView dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_ManageTaskIndex"]); //返回相应
            }
            return -1;
        }
        private bool IfInSameLimitX(int fid, int mfid, int manKind)
        {
            // Returns false for every input, so the conveyor check links the two tasks rather than
            // setting both to single-fork run.
            return false;
        }
    }
}
