/*
 * Turns polled device states into task lifecycle updates and screen animation for a storage
 * control system. GetDeviceState walks the configured devices. Kind-7 devices are read as barcodes
 * that release or create tasks. All others go through GetKindDeviceState, which stores the state
 * array in _States and dispatches to ActionStartRun, ActionComplete or ActionError;
 * RefreshControlMonitor then animates from that same _States. ActionComplete reports to IO_Control
 * through dboM and archives the monitor row. On a task's last step it calls ReturnManageInfo,
 * which updates ST_CELL and deletes the manage row. The fields _fid, _mti, devinfo and _States are
 * shared scratch that each call overwrites.
 */
#region? 命名空间

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DBFactory;
using ICommLayer;
using Model;
using ModuleAPI;

using CommLayerFactory;

using OPCClient;
using CommonClassLib;

using System.Collections.Generic;
using System.Data;
using System.Linq;
#endregion

namespace ControlSystem
{
    /// <summary>
    /// One instance carries several pieces of scratch state in fields, and nested calls reuse that
    /// same instance. ActionError and GetKindDeviceState both call ActionComplete on it. A value
    /// read from devinfo, _fid, _mti or _States holds only until the next call that assigns it.
    /// </summary>
    public class CGetState
    {
        /// <summary>
        /// Assigned by ActionError from CGetInfo.GetErrorInfo on every report. When that lookup
        /// returns null, ActionError replaces it with a placeholder MError, so its ErrorName can
        /// always be concatenated into SQL afterwards.
        /// </summary>
        private MError errs;
        /// <summary>
        /// Device info overwritten by GetDeviceState, ActionComplete, ActionError,
        /// DevcieIfHaveGoods, GetKindDeviceState and SendMsgtoLamp. Because ActionComplete replaces
        /// it, GetKindDeviceState fetches it again after calling ActionComplete or ActionStartRun.
        /// </summary>
        private MDevice devinfo;
        /// <summary>
        /// Created again for the target device on each use, through
        /// CommModeCreate.CreateSendDeviceOrder. It sends reset orders in ActionComplete and
        /// ActionError, and performs the DB write in SendMsgtoLamp.
        /// </summary>
        private ISendDeviceOrder sdo;
        /// <summary>
        /// Created per device in FlashBindDevice and GetAllLESwitch. When a state read returns
        /// null, GetAllLESwitch reads CommLayerError from this reader to show the cause.
        /// </summary>
        private IGetDeviceState gds;
        /// <summary>
        /// Last state array read by GetKindDeviceState. Index 1 is the status, index 2 the monitor
        /// task number and index 3 the position. The Flash methods read indices 1 and 3. It is
        /// assigned before the null check, so it can be null after a failed read.
        /// </summary>
        public int[] _States;
        private CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// The three operators are taken from CStaticClass when the instance is built. dbo holds
        /// the control tables (T_Monitor_Task, T_Manage_Task, T_Base_Device, ST_CELL). dboM holds
        /// IO_Control. dbo1 serves only the grid and device queries in RefreshControlMonitor.
        /// </summary>
        private DBOperator dbo1 = CStaticClass.dbo1;
        private DBOperator dbo = CStaticClass.dbo;
        private DBOperator dboM = CStaticClass.dboM;
        /// <summary>
        /// Used to dispatch further monitor tasks. These are the ahead-trigger target in
        /// ActionStartRun and the paired double-fork step in GetKindDeviceState when the pair is
        /// not synchronized.
        /// </summary>
        private CControl ccl = new CControl();
        /// <summary>
        /// Set by ActionComplete when the reported monitor task has no order, and by ActionStartRun
        /// when it catches an exception. Nothing in this class resets it, so it keeps the last
        /// message until a caller overwrites it.
        /// </summary>
        private string _CGetStateError = "";

        /// <summary>
        /// Manage task id and kind, set only by GetManage_Kind when the monitor row exists.
        /// ActionComplete and ActionError copy them right after a successful lookup, because later
        /// nested calls may assign them again.
        /// </summary>
        private int _fid;
        private int _mti;
        /// <summary>
        /// Exposes the last error text recorded by ActionComplete or ActionStartRun. Setting it
        /// replaces that text directly.
        /// </summary>
        public string CGetStateError 
        { 
            get 
            {
                return _CGetStateError;
            }
            set
            {
                _CGetStateError = value;
            }
        }
        #region 获取状态，报告完成，报告报错，报告开始执行
        /// <summary>
        /// Runs one polling pass over the device list. Barcode devices are handled inline. Every
        /// other device is polled and redrawn only while CStaticClass.Order is set. Any exception
        /// ends the whole pass, and its message goes to the tsStatus bar.
        /// </summary>
        public void GetDeviceState()
        {
            try
            {
                DataView dvl = new DataView();
                DataView dvl1 = new DataView();
                DataView dvl2 = new DataView();
                int deviceKind;
                int deviceidx;
                int TaskIdx = 0;
                StringBuilder[] addr = { new StringBuilder("") };
                StringBuilder[] val = { new StringBuilder("") };

                // Only kinds 1, 2, 4, 6, 7 and 30 are selected. The order of the returned rows is
                // the order in which devices are handled within one pass.
                DataView dv = dbo.ExceSQL("SELECT F_DeviceIndex,F_DeviceKindIndex,F_MaxSendCount,F_SendInterval FROM T_Base_Device WHERE (F_DeviceKindIndex = 1) OR (F_DeviceKindIndex = 2 ) OR (F_DeviceKindIndex = 4) OR (F_DeviceKindIndex = 7) OR (F_DeviceKindIndex = 6) OR (F_DeviceKindIndex = 30)").Tables[0].DefaultView;
                for (int kk = 0; kk < dv.Count; kk++)
                {
                    DateTime dt = System.DateTime.Now;
                    deviceidx = Convert.ToInt32(dv[kk]["F_DeviceIndex"]);
                    deviceKind = Convert.ToInt32(dv[kk]["F_DeviceKindIndex"]);
                    // Device info is fetched for every listed device before branching, so devinfo
                    // holds this device even when only the barcode block runs.
                    devinfo = CGetInfo.GetDeviceInfo(deviceidx);
                    #region 光电开关
                    // The kind is compared as text here. Kind-7 rows are handled entirely inside
                    // this block, and the continue below keeps them out of state polling and
                    // screen refresh.
                    if (dv[kk]["F_DeviceKindIndex"].ToString() == "7")
                    {
                        // A null or empty barcode skips the block. No timestamp is recorded then,
                        // so the next non-empty read of a barcode is acted on immediately.
                        string barcode = CStaticClass.GetStringData(deviceidx);
                        if (!string.IsNullOrEmpty(barcode))
                        {
                            // The device pads the barcode with NUL characters; the dedup key and
                            // the SQL below use this stripped copy.
                            var strippedBarcode = barcode.Replace("\0", "");
                            #region 空条码处理
                            //空条码
                            DateTime nowTime = DateTime.Now;
                            // 清理1分钟前的所有key
                            var expiredKeys = _lastExecTimeDict.Where(kv => (nowTime - kv.Value).TotalSeconds > 60)
                                                   .Select(kv => kv.Key)
                                                   .ToList();
                            // Expired keys are collected into a list first, because entries cannot
                            // be removed from a dictionary while it is being enumerated. Pruning
                            // keeps only barcodes seen within the last 60 seconds.
                            foreach (var key in expiredKeys)
                                _lastExecTimeDict.Remove(key);

                            bool shouldExec = false;
                            // Debounce per barcode. A read at 0 s acts and stores 0 s. A read at 5
                            // s is ignored. A read at 12 s acts and stores 12 s. A barcode unseen
                            // for over 60 s has been pruned, so it counts as new.
                            if (!_lastExecTimeDict.ContainsKey(strippedBarcode) || (nowTime - _lastExecTimeDict[strippedBarcode]).TotalSeconds >= 12)
                            {
                                _lastExecTimeDict[strippedBarcode] = nowTime;
                                shouldExec = true;
                            }
                            if (shouldExec)
                            {
                                // Single quotes in the barcode are doubled so it can sit inside
                                // the SQL string literal. Only the first waiting task (FSTATUS -1)
                                // is released to FSTATUS 0, even when several tasks share the
                                // barcode.
                                DataView waitingTask = dbo.ExceSQL("select * from T_Manage_Task where FSTATUS=-1 and FPALLETBARCODE ='" + strippedBarcode.Replace("'", "''") + "'").Tables[0].DefaultView;
                                if (waitingTask.Count > 0)
                                {
                                    dbo.ExceSQL("update T_Manage_Task set FSTATUS=0 where FID=" + Convert.ToInt32(waitingTask[0]["FID"]).ToString());
                                }
                                else
                                {
                                    // With no waiting task for this barcode, a move is created
                                    // with the fixed arguments shown. This happens only when no
                                    // FSTATUS 0 task of manage kind 2 is already pending, so
                                    // repeated reads do not pile up moves.
                                    DataView waitingTempTasks = dbo.ExceSQL("select * from T_Manage_Task where FSTATUS=0 and F_ManageTaskKindIndex = 2").Tables[0].DefaultView;
                                    if (waitingTempTasks.Count == 0)
                                        CreateMonitor.CreateMove(12002, 12001, 6);
                                }
                            }
                            #endregion

                        }
                        continue;
                    }
                    #endregion
                    // RefreshControlMonitor has to follow GetKindDeviceState, because it animates
                    // from the _States array that call has just stored for this device.
                    if (CStaticClass.Order)
                    {
                        // TaskIdx 0 is replaced inside GetKindDeviceState by the task number from
                        // the state array. RouteIDSub 0 means no paired device is excluded from a
                        // nested poll.
                        GetKindDeviceState(0, deviceidx, 0);
                        RefreshControlMonitor(deviceidx);
                    }
                }
                dvl = null;
                dvl1 = null;
                dvl2 = null;
                dv = null;

            }
            catch (Exception ex)
            {
                // The message is written to the status bar only when the bar text does not already
                // contain it, so a fault repeating every pass does not rewrite the same text.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("获取设备状态时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "获取设备状态时：" + ex.Message, true);

                }
            }
        }


        #endregion
        public void ActionIdle(int DeviceIdx)//报告空闲
        {
        }

        /// <summary>
        /// Finishes monitor task TaskIdx reported by device DeviceIdx. It maps the task to its
        /// manage task and may raise the priority of a pending return task. If this is the task's
        /// last monitor step, it reports to IO_Control and calls ReturnManageInfo. It then clears
        /// locks and goods flags, resets the device when ClearZero is 1, and moves the monitor row
        /// to the backup table. TASKDELETE or TASKSTOPOUTPUT in ClearZero suppress follow-up work.
        /// </summary>
        public void ActionComplete(int DeviceIdx, int TaskIdx, int ClearZero)//报告完成
        {
            // Monitor number 0 means the device has not received any dispatched task, so there is
            // nothing to archive.
            if (TaskIdx == 0) return;//设备还没有接收任何调度
            devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
            int DeviceKind = ccf.GetDeviceKindIdx(DeviceIdx);
            // The coordinate array is read as two triples. Indices 0-2 form the source position
            // and indices 3-5 the destination. Later branches also take index 0 and index 3 as
            // device indices when choosing IO_Control statuses.
            int[] errortask = ccf.GetCoordinatesFromMonitorTask(TaskIdx);//获取错误的调度，校验巷道位
            string lane = "";
            if (errortask != null)
            {
                // Each part is padded to two digits and joined with '-'. For example, 3, 12 and 5
                // become "03-12-05". Values of three or more digits stay as they are. The string
                // is compared with T_Base_Lane_Gate.F_ZXY.
                lane = ((errortask[3].ToString().Length == 1) ? ("0" + errortask[3].ToString()) : errortask[3].ToString()) + "-" + ((errortask[4].ToString().Length == 1) ? ("0" + errortask[4].ToString()) : errortask[4].ToString()) + "-" + ((errortask[5].ToString().Length == 1) ? ("0" + errortask[5].ToString()) : errortask[5].ToString());
            }
            // A -1 order means the monitor row gave no command. The method records the error text
            // and returns without archiving, so the row stays for a later report.
            int DevOrder = ccf.GetDeviceOrderFromMonitor(TaskIdx);
            if (DevOrder == -1)
            {
                _CGetStateError = "电器反馈的调度任务号没有记忆！";
                return;
            }
            else
            {
                // Returns when the monitor row no longer exists, for example when it was already
                // completed by an earlier report. Otherwise _fid and _mti now hold this task's
                // manage id and kind.
                if (!GetManage_Kind(TaskIdx)) return;//根据调度任务情况转任务号
                // The exception number chooses the reporting branch below: values of 900 and above
                // are error endings, TASKCHANGEFORK is a fork change, and anything else is a
                // normal finish.
                int NoerrInd = ccf.GetExceptionNOFromManageTask(_fid, _mti);//取得任务级别，任务号
                int taskOrderType = ccf.GetFCONTROLTASKTYPEFromManageTask(_mti, _fid);
                int targetDeviceKind = 0;
                // targetDeviceKind stays 0 except when a kind-6 device finishes order 2. Then
                // errortask[4] is read as a device index, and its kind decides whether that device
                // is later marked as holding goods.
                if (DeviceKind == 6 && DevOrder == 2)
                    targetDeviceKind = ccf.GetDeviceKindIdx(errortask[4]);
                DataView dv;
                DataView dv1;
                DataView dv2;
                DataView errdv = null;
                string time;
                #region 满入行优先
                // Runs only when the priority scheme is 21 or 12, a kind-1 device finished, and
                // the manage task has control type 2. It promotes at most one pending type-1 task
                // on this stacker to level 10, and does nothing if such a level-10 task already
                // exists.
                int priorityScheme = ccf.SelectTaskPriPrecept();//取得输送机的调度原则
                if ((priorityScheme == 21 || priorityScheme == 12) && DeviceKind == 1 && ccf.GetFCONTROLTASKTYPEFromManageTask(_mti, _fid) == 2)//如果堆垛机完成，任务级别10，回库任务存在
                {
                    string strsql = "select * from T_Manage_Task where FTASKLEVEL=10 and FSTACK = " + DeviceIdx.ToString() + " AND (FCONTROLTASKTYPE = 1) AND (FIntoStepOK = '1') ";
                    dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;//查询还有几个在此堆垛机的10级任务
                    if (dv.Count > 0)
                    {
                        //已经有10级任务
                    }
                    else
                    {
                        // Candidates are ordered by level, then kind descending, then FID
                        // ascending. The first one whose first monitor step runs on a kind-1
                        // device is promoted in both task tables, and the loop then stops.
                        strsql = "SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FSTACK = " + DeviceIdx.ToString() + ") AND (FCONTROLTASKTYPE = 1) AND (FIntoStepOK = '1') order by FTASKLEVEL desc, F_ManageTaskKindIndex desc,FID asc";
                        dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;//查询堆垛机有几个回库任务没下发
                        for (int kk = 0; kk < dv.Count; kk++)
                        {
                            strsql = "select * from T_Monitor_Task where F_ManageTASKKINDINDEX=" + dv[kk]["F_ManageTASKKINDINDEX"] + " and F_ManageTaskIndex=" + dv[kk]["FID"] + " order by F_MonitorIndex asc";
                            dv1 = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                            if (dv1.Count > 0)
                            {
                                // Only the lowest-numbered monitor row of each candidate is
                                // checked, because the query orders by F_MonitorIndex.
                                int tmp = ccf.GetDeviceKindIdx(Convert.ToInt32(dv1[0]["F_DeviceIndex"]));
                                if (tmp == 1)//如果回库，并且回库任务包含有堆垛机
                                {
                                    dbo.ExceSQL("update T_Monitor_Task set F_MonitorTaskLevel=10 where F_ManageTASKKINDINDEX=" + dv[kk]["F_ManageTASKKINDINDEX"] + " and F_ManageTaskIndex=" + dv[kk]["FID"]);
                                    dbo.ExceSQL("update T_Manage_Task set FTASKLEVEL=10 where F_ManageTASKKINDINDEX=" + dv[kk]["F_ManageTASKKINDINDEX"] + " and FID=" + dv[kk]["FID"]);
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion
                try
                {
                    // Local copies keep this call's manage task fixed. The shared _fid and _mti
                    // may be assigned again before the method ends.
                    int tmofid = _fid;
                    int tmofkd = _mti;
                    string taskCaption;
                    // For kinds 1 and 4, when this device has only one monitor row left for the
                    // task, the device reservation passes on. F_ManTaskReserve holds the kind
                    // digits followed by the FID, so kind 1 with FID 345 is 1345. If a related
                    // task with FID 346 is found, the value becomes 1346; otherwise it becomes 0.
                    if (DeviceKind == 1 || DeviceKind == 4)
                    {
                        object single = dbo.GetSingle("select count(F_MonitorIndex) as counts from T_Monitor_Task  where F_ManageTaskIndex =" + tmofid + " and F_ManageTaskKindIndex= " + tmofkd + " and F_DeviceIndex=" + DeviceIdx);
                        if (Convert.ToInt32(single) == 1)//表示子任务只有一条了
                        {
                            single = dbo.GetSingle("SELECT T_Manage_Task.FID FROM T_Manage_Task ,T_Monitor_Task where  T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX AND T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex  and (T_Manage_Task.F_RELATIVECONTORLID = " + tmofid + ") AND (T_Manage_Task.F_ManageTaskKindIndex = " + tmofkd + ") and F_DeviceIndex=" + DeviceIdx);
                            if (single != null)
                                dbo.ExceSQL("update T_Base_Device set F_ManTaskReserve=" + tmofkd + single.ToString() + " where F_ManTaskReserve=" + tmofkd + tmofid + " and F_DeviceIndex=" + DeviceIdx);
                            else
                                dbo.ExceSQL("update T_Base_Device set F_ManTaskReserve=0 where F_ManTaskReserve=" + tmofkd + tmofid + " and F_DeviceIndex=" + DeviceIdx);
                        }

                    }


                    // A count of 1 means the row being completed is the manage task's last, since
                    // this row is deleted at the end of the method. Only then is the manage task
                    // finalized. With more rows left, the manage task stays for a later
                    // completion.
                    dv2 = dbo.ExceSQL("select count(F_MonitorIndex) as counts from T_Monitor_Task  where F_ManageTaskIndex =" + tmofid + " and F_ManageTaskKindIndex= " + tmofkd).Tables[0].DefaultView;//如果还存在子任务，就不删除此任务，等下次再删除
                    if (dv2.Count > 0)
                    {
                        if (Convert.ToInt32(dv2[0]["counts"]) == 1)
                        {
                            #region 如果是子任务
                            // Only manage kind 1 reports to IO_Control. Kind 4 and all other kinds
                            // only choose the caption handed to ReturnManageInfo.
                            if (tmofkd == 1)
                            {

                                // CObtainTask.IsInv is a static flag, and it is reset to 0 as soon
                                // as it is read. Only the first completion after it was set takes
                                // the inbound branch, and every later one takes the outbound
                                // branch.
                                if (CObtainTask.IsInv == 1)//判断是否为入库工作
                                {
                                    CObtainTask.IsInv = 0;
                                    // Counts the manage tasks sharing this task's FMANAGEID. The
                                    // row's FMANAGEID is used only by the SQL Server normal-finish
                                    // branch, which reports under that id instead of this FID.
                                    string batchQuerySql = string.Format("SELECT COUNT(*) AS count,FMANAGEID FROM T_Manage_Task WHERE FMANAGEID = (SELECT FMANAGEID FROM T_Manage_Task WHERE FID = {0}) GROUP BY FMANAGEID", tmofid);
                                    dv1 = dbo.ExceSQL(batchQuerySql).Tables[0].DefaultView;//先查询此批次号的任务
                                    taskCaption = "调度任务";
                                    // Error endings. Some codes add an ERROR_TEXT. TASKDELETE and
                                    // TASKSTOPOUTPUT also copy the code into ClearZero, which
                                    // stops ReturnManageInfo from generating follow-up work.
                                    // CONTROL_STATUS then receives the exception number itself.
                                    if (NoerrInd >= 900)//此时为调度任务有误
                                    {
                                        if (NoerrInd == CGeneralFunction.TASKDELETE)//如果是删除任务
                                        {
                                            ClearZero = NoerrInd;
                                        }
                                        else
                                            if (NoerrInd == CGeneralFunction.TASKREPEATINPUT)//如果是货位被重复入库是要做记录
                                            {
                                                NoerrInd = CGeneralFunction.TASKREPEATINPUT;
                                            }
                                            else
                                                if (NoerrInd == CGeneralFunction.TASKEMPTYOUTPUT)//如果是在堆垛机上取空了
                                                {
                                                    dboM.ExceSQL("update IO_Control set ERROR_TEXT='堆垛机取空故障异常完成' where CONTROL_ID=" + tmofid);
                                                }
                                                else
                                                    if (NoerrInd == CGeneralFunction.TASKABEND)//异常完成
                                                    {
                                                        dboM.ExceSQL("update IO_Control set ERROR_TEXT='异常完成' where CONTROL_ID=" + tmofid);
                                                    }
                                                    else
                                                        if (NoerrInd == CGeneralFunction.TASKTYPEERROR)//送到拆盘机的不是空托盘组
                                                        {
                                                            dboM.ExceSQL("update IO_Control set ERROR_TEXT='送到拆盘机的不是空托盘组' where CONTROL_ID=" + tmofid);
                                                        }
                                                        else
                                                            if (NoerrInd == CGeneralFunction.TASKSTOPOUTPUT)//人工暂停出库任务
                                                            {
                                                                dboM.ExceSQL("update IO_Control set ERROR_TEXT='人工暂停出库任务' where CONTROL_ID=" + tmofid);
                                                                ClearZero = NoerrInd;
                                                            }


                                        // The end time is written in the dialect named by
                                        // CStaticClass.ManDBFactory. A factory name not listed
                                        // here writes nothing to IO_Control.
                                        switch (CStaticClass.ManDBFactory)
                                        {
                                            case "OracleDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =sysdate, CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "SQLServerDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "OleDBFactory":
                                                // The "u" format ends in 'Z', and dropping the last
                                                // character leaves a plain date-time literal for the
                                                // OLE DB path.
                                                time = System.DateTime.Now.ToString("u");
                                                time = time.Substring(0, time.Length - 1);
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME ='" + time + "', CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;
                                        }
                                    }//结束NoerrInd >= 900
                                    else if (NoerrInd == CGeneralFunction.TASKCHANGEFORK)
                                    {
                                        //当任务为双伸任务时不做处理
                                    }
                                    else //正常完成
                                    {
                                        switch (CStaticClass.ManDBFactory)
                                        {
                                            case "OracleDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =sysdate, CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "SQLServerDBFactory":
                                                // Two cases override the plain finish status. First,
                                                // errortask[0] is 12043 and errortask[3] is one of
                                                // the listed values: the status becomes
                                                // TASKPACKFINISH and errortask[3] is stored as
                                                // END_DEVICE_CODE. Second, errortask[0] is 32080 and
                                                // the order is 7: the status becomes
                                                // TASKUNPACKFINISH.
                                                if (errortask[0] == 12043 && (errortask[3] == 18007 || errortask[3] == 12049 || errortask[3] == 12054))//如果是拆盘机完成或者检查站完成上箱任务
                                                {
                                                    dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKPACKFINISH + ",END_DEVICE_CODE=" + errortask[3].ToString() + " where CONTROL_ID=" + tmofid);
                                                }
                                                else if (errortask[0] == 32080 && DevOrder == 7)//叠盘机出口
                                                {
                                                    dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKUNPACKFINISH + " where CONTROL_ID=" + tmofid);
                                                }
                                                else
                                                {
                                                    // The inbound finish reports under the batch's
                                                    // FMANAGEID and notifies WcsToManageTaskOver with
                                                    // that id. The Oracle and OLE DB branches use tmofid
                                                    // instead. Without a batch row, nothing is written
                                                    // to IO_Control.
                                                    if (dv1.Count > 0)//当任务批次
                                                    {
                                                        int mfid = Convert.ToInt32(dv1[0]["FMANAGEID"]);
                                                        dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + mfid);
                                                        CreateMonitor.WcsToManageTaskOver(mfid);
                                                    }
                                                }
                                                break;
                                            case "OleDBFactory":
                                                time = System.DateTime.Now.ToString("u");
                                                time = time.Substring(0, time.Length - 1);
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME ='" + time + "', CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + tmofid);
                                                break;
                                        }
                                    }//完成的结束声明
                                }
                                else//出库工作
                                {
                                    // The outbound path mirrors the inbound error handling. On a
                                    // normal SQL Server finish it reports directly under tmofid
                                    // rather than under the batch id.
                                    taskCaption = "调度任务";
                                    if (NoerrInd >= 900)//此时为调度任务有误
                                    {
                                        if (NoerrInd == CGeneralFunction.TASKDELETE)//如果是删除任务
                                        {
                                            ClearZero = NoerrInd;
                                        }
                                        else
                                            if (NoerrInd == CGeneralFunction.TASKREPEATINPUT)//如果是货位被重复入库是要做记录
                                            {
                                                NoerrInd = CGeneralFunction.TASKREPEATINPUT;
                                            }
                                            else
                                                if (NoerrInd == CGeneralFunction.TASKEMPTYOUTPUT)//如果是在堆垛机上取空了
                                                {
                                                    dboM.ExceSQL("update IO_Control set ERROR_TEXT='堆垛机取空故障异常完成' where CONTROL_ID=" + tmofid);
                                                }
                                                else
                                                    if (NoerrInd == CGeneralFunction.TASKABEND)//异常完成
                                                    {
                                                        dboM.ExceSQL("update IO_Control set ERROR_TEXT='异常完成' where CONTROL_ID=" + tmofid);
                                                    }
                                                    else
                                                        if (NoerrInd == CGeneralFunction.TASKTYPEERROR)//送到拆盘机的不是空托盘组
                                                        {
                                                            dboM.ExceSQL("update IO_Control set ERROR_TEXT='送到拆盘机的不是空托盘组' where CONTROL_ID=" + tmofid);
                                                        }
                                                        else
                                                            if (NoerrInd == CGeneralFunction.TASKSTOPOUTPUT)//人工暂停出库任务
                                                            {
                                                                dboM.ExceSQL("update IO_Control set ERROR_TEXT='人工暂停出库任务' where CONTROL_ID=" + tmofid);
                                                                ClearZero = NoerrInd;
                                                            }
                                        switch (CStaticClass.ManDBFactory)
                                        {
                                            case "OracleDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =sysdate, CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "SQLServerDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "OleDBFactory":
                                                time = System.DateTime.Now.ToString("u");
                                                time = time.Substring(0, time.Length - 1);
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME ='" + time + "', CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
                                                break;

                                        }

                                    }
                                    else if (NoerrInd == CGeneralFunction.TASKCHANGEFORK)
                                    {
                                        //当任务为双伸任务时不做处理
                                    }
                                    else //正常完成
                                    {
                                        switch (CStaticClass.ManDBFactory)
                                        {
                                            case "OracleDBFactory":
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =sysdate, CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + tmofid);
                                                break;
                                            case "SQLServerDBFactory":
                                                if (errortask[0] == 12043 && (errortask[3] == 18007 || errortask[3] == 12049 || errortask[3] == 12054))//如果是拆盘机完成或者检查站完成上箱任务
                                                {
                                                    dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKPACKFINISH + ",END_DEVICE_CODE=" + errortask[3].ToString() + " where CONTROL_ID=" + tmofid);
                                                }
                                                else if (errortask[0] == 32080 && DevOrder == 7)//叠盘机出口
                                                {
                                                    dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKUNPACKFINISH + " where CONTROL_ID=" + tmofid);
                                                }
                                                else
                                                {
                                                    // The plain outbound finish both sets TASKFINISH and
                                                    // calls WcsToManageTaskOver with this task's FID.
                                                    dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + tmofid);
                                                    CreateMonitor.WcsToManageTaskOver(tmofid);
                                                }
                                                break;
                                            case "OleDBFactory":
                                                time = System.DateTime.Now.ToString("u");
                                                time = time.Substring(0, time.Length - 1);
                                                dboM.ExceSQL("update IO_Control set CONTROL_END_TIME ='" + time + "', CONTROL_STATUS=" + CGeneralFunction.TASKFINISH + " where CONTROL_ID=" + tmofid);
                                                break;
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region 如果为临时任务
                            else if (tmofkd == 4)
                            {
                                taskCaption = "手工任务";
                            }
                            #endregion
                            else
                            {
                                taskCaption = "临时任务";
                            }

                            // A fork change on a correlated double-fork stacker adds new monitor
                            // steps and keeps the manage task. A delete or pause closes it as
                            // cancelled (status 900, no follow-up). Every other ending closes it
                            // as finished (status 999), updates cells and may create a move.
                            if (NoerrInd == CGeneralFunction.TASKCHANGEFORK && DeviceKind == 1 && devinfo.IfCorrelDoubleFork == "1")
                            {
                                AppendMoveCellOperate(tmofkd, tmofid, DeviceIdx, TaskIdx);
                            }
                            else if (ClearZero == CGeneralFunction.TASKDELETE || ClearZero == CGeneralFunction.TASKSTOPOUTPUT)//删除或暂停的任务不产生新任务
                            {
                                ReturnManageInfo(tmofid, tmofkd, taskCaption, false);//防止丢下模拟跳步点的任务(不产生新任务)
                            }
                            else
                            {
                                ReturnManageInfo(tmofid, tmofkd, taskCaption, true);//防止丢下模拟跳步点的任务
                            }
                        }//存在子任务的
                    }

                    //删除预约
                    dbo.ExceSQL("update T_Base_Device set F_LockedState=0 where F_LockedState=" + TaskIdx);
                    // The previous statement releases every device locked by this monitor number.
                    // This one clears the create lock of the reporting device, so new tasks can be
                    // generated for it.
                    dbo.ExceSQL("update T_Base_Device set F_CreateLock='0' where F_DeviceIndex=" + DeviceIdx);
                    // Unless the task is being deleted, a lane-gate device loses its goods flag,
                    // but only if the flag was 1. An AGV gate loses its flag unconditionally.
                    if (ClearZero != CGeneralFunction.TASKDELETE)
                    {
                        dv1 = dbo.ExceSQL("SELECT F_LaneGateDeviceIndex  FROM T_Base_Lane_Gate where F_LaneGateDeviceIndex=" + DeviceIdx).Tables[0].DefaultView;
                        if (dv1.Count > 0)//表示当前设备时有货位地址的
                        {
                            dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=" + DeviceIdx + " and F_HaveGoods=1");//输送线取去物品了
                        }
                        else
                        {
                            dv1 = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex  FROM T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + DeviceIdx).Tables[0].DefaultView;
                            if (dv1.Count > 0)
                            {
                                dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=" + DeviceIdx);//AGV取去物品了
                            }
                        }
                    }
                    if (ClearZero != CGeneralFunction.TASKDELETE)
                    {
                        // Stacker orders decide goods flags. Order 5 marks the lane gate at the
                        // destination triple as holding goods. Order 4 clears the gate at the
                        // source triple and resets its PLC ask entry. Order 6 does both.
                        if (DeviceKind == 1 && (DevOrder == 4 || DevOrder == 5 || DevOrder == 6))//此时堆垛机上有物品
                        {
                            bool stackin = false;
                            bool stackout = false;
                            if (DevOrder == 5) stackin = true;//堆垛机入
                            if (DevOrder == 4) stackout = true;//堆垛机出
                            if (DevOrder == 6)
                            {
                                stackin = true;//堆垛机出入
                                stackout = true;
                            }
                            if (stackin)
                            {
                                dv1 = dbo.ExceSQL("SELECT T_Base_Lane_Gate.F_LaneGateDeviceIndex from T_Base_Lane_Gate,T_Base_LaneInfo " +
                                            " where T_Base_Lane_Gate.F_LaneIndex = T_Base_LaneInfo.F_LaneDeviceIndex and T_Base_Lane_Gate.F_ZXY='" + lane + "' " +
                                            "  and T_Base_LaneInfo.F_StackIndex=" + DeviceIdx).Tables[0].DefaultView;
                                if (dv1.Count > 0)
                                {
                                    dbo.ExceSQL("update T_Base_Device set F_HaveGoods=1 where F_DeviceIndex=" + dv1[0]["F_LaneGateDeviceIndex"]);
                                }
                            }
                            if (stackout)
                            {
                                // The string is rebuilt from the source triple (indices 0-2),
                                // because the destination string built earlier only matches the
                                // drop-off gate.
                                lane = ((errortask[0].ToString().Length == 1) ? ("0" + errortask[0].ToString()) : errortask[0].ToString()) + "-" + ((errortask[1].ToString().Length == 1) ? ("0" + errortask[1].ToString()) : errortask[1].ToString()) + "-" + ((errortask[2].ToString().Length == 1) ? ("0" + errortask[2].ToString()) : errortask[2].ToString());

                                dv1 = dbo.ExceSQL("SELECT T_Base_Lane_Gate.F_LaneGateDeviceIndex from T_Base_Lane_Gate,T_Base_LaneInfo " +
                                               " where T_Base_Lane_Gate.F_LaneIndex = T_Base_LaneInfo.F_LaneDeviceIndex and T_Base_Lane_Gate.F_ZXY='" + lane + "' " +
                                               "  and T_Base_LaneInfo.F_StackIndex=" + DeviceIdx).Tables[0].DefaultView;
                                if (dv1.Count > 0)
                                {
                                    dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=" + dv1[0]["F_LaneGateDeviceIndex"]);
                                    //完成物品出库，去掉条码
                                    dbo.ExecuteSql("update T_Base_PLC_Ask set F_TaskIndex=0,F_Remark='' where F_DeviceIndex=" + dv1[0]["F_LaneGateDeviceIndex"]);
                                }
                            }
                        }
                        else
                            //临时入库至输送线
                            if (DeviceKind == 6 && DevOrder == 2 && targetDeviceKind == 2)//将物品取去
                            {
                                // A kind-6 device finishing order 2 onto a kind-2 target marks
                                // that target, errortask[4], as holding goods.
                                dbo.ExceSQL("update T_Base_Device set F_HaveGoods=1 where F_DeviceIndex=" + errortask[4]);

                            }
                    }
                    // ClearZero 1 is the normal completion report from polling. Kinds 2 and 4 then
                    // get a five-argument reset order and kind 1 a ten-argument one. For manage
                    // kind 1, ERROR_TEXT is cleared while CONTROL_STATUS is below 900.
                    if (ClearZero == 1)
                    {
                        //如果是输送机必须把物品占有状态去掉
                        if (DeviceKind == 4 || DeviceKind == 2)//输送机、输送线
                        {
                            sdo = CommModeCreate.CreateSendDeviceOrder(DeviceIdx);
                            sdo.SendDeviceOrder(2, 0, 0, DeviceIdx, 0);
                        }
                        if (DeviceKind == 1)
                        {
                            sdo = CommModeCreate.CreateSendDeviceOrder(DeviceIdx);
                            sdo.SendDeviceOrder(2, 0, 0, DeviceIdx, 0, 0, 0, 0, 0, 0);//应DCOM传入的SendDeviceOrder纯粹用于复位
                        }
                        if (tmofkd == 1)
                        {
                            dboM.ExceSQL("UPDATE IO_CONTROL  SET  ERROR_TEXT =''  WHERE CONTROL_ID=" + tmofid + " and CONTROL_STATUS<900");
                        }
                    }


                    int correlDevice = ccf.GetCorrel_DeviceIndex(DeviceIdx);
                    if (correlDevice == 0 && taskOrderType == 1)//当设备绑定的无关设备已完成
                    {
                    }
                    if (errortask != null)
                    {

                        // When the destination index errortask[3] is one of the listed devices,
                        // the monitor task's barcode is appended to F_BarCode of every PLC ask row
                        // bound to this device.
                        if (errortask[3] == 12076 || errortask[3] == 12082 || errortask[3] == 12088 || errortask[3] == 22049 || errortask[3] == 32069)
                        {
                            dbo.ExecuteSql("update T_Base_PLC_Ask set F_BarCode=F_BarCode +'" + QuoteText(ccf.GetBarCodeFromMonitor(TaskIdx)) + "' where (F_BindingDevice=" + DeviceIdx + ")");
                        }
                    }
                    // The archive must happen in this order. The row is copied into
                    // T_BAK_Monitor_Task, its end time is stamped there, and only then is it
                    // deleted. Deleting first would lose the row, and the stamp would find nothing
                    // to update.
                    dbo.ExceSQL("insert into t_bak_monitor_task select * from T_Monitor_Task where F_MonitorIndex=" + TaskIdx);
                    dbo.ExceSQL("update T_BAK_Monitor_Task set F_EndTime ='" + System.DateTime.Now.ToString("u") + "' where F_MonitorIndex=" + TaskIdx);
                    dbo.ExceSQL("delete from T_Monitor_Task   where F_MonitorIndex=" + TaskIdx);
                }
                catch (Exception ex)
                {
                    // Any failure after the manage lookup is shown once in the status bar and not
                    // rethrown. Statements already executed stay applied, and the monitor row may
                    // remain for the next report.
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("报告完成时：" + ex.Message) < 0)
                    {
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "报告完成时：" + ex.Message, true);

                    }
                }
                finally
                {
                    dv = null;
                    dv1 = null;
                    dv2 = null;
                }

            }
        }

        /// <summary>
        /// Replays stored statements from T_DeadLock whose f_flag is 0, in f_id order. A statement
        /// that runs is flagged 1. A statement that throws is skipped silently and keeps flag 0, so
        /// the next call tries it again. Failures of the outer query propagate to the caller.
        /// </summary>
        public void ActionDeadLock()//报告死锁
        {
            DataView dv;
            try
            {
                dv = dbo.ExceSQL("select * from T_DeadLock where f_flag=0 order by f_id asc").Tables[0].DefaultView;
                for (int i = 0; i < dv.Count; i++)
                {
                    try
                    {
                        dbo.ExceSQL(dv[i]["f_SQL"].ToString());
                        dbo.ExceSQL("update T_DeadLock set f_flag=1 where f_id=" + dv[i]["f_id"]);
                    }
                    catch
                    {
                    }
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
        /// Records a device fault against a monitor task. A repeated report of the same task only
        /// refreshes the monitor status. A new one looks up the fault text, logs it, and writes it
        /// into the monitor, device and manage tables. When enabled, stacker inbound faults for
        /// empty pick-up or repeated put-away are rerouted automatically.
        /// </summary>
        public void ActionError(int DeviceIdx, int TaskIdx, int ErrId)//报告错误
        {
            DataView dv;
            DataTable dt;
            DataView errdv;
            DataView dv2;
            try
            {
                string strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task where  F_DeviceIndex =" + DeviceIdx;
                dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                // When the device reports no task number, the first monitor row found on the
                // device is used. The query has no ORDER BY, so with several rows the choice
                // depends on the database.
                if (dv.Count > 0 && TaskIdx == 0)
                {
                    TaskIdx = Convert.ToInt32(dv[0]["F_MonitorIndex"]);
                }
                // F_ErrorTaskNo equal to TaskIdx means this fault was already handled for this
                // task. The method only refreshes the status, never overwriting status 3 or an
                // identical code, and returns before logging again.
                strsql = "SELECT F_DeviceIndex FROM T_Base_Device where F_DeviceIndex=" + DeviceIdx + " and F_ErrorTaskNo=" + TaskIdx;
                dt = dbo.ExceSQL(strsql).Tables[0];
                if (dt.Rows.Count >= 1)
                {
                    dbo.ExceSQL("update T_Monitor_Task set F_Status= " + ErrId + "  where (F_MonitorIndex= " + TaskIdx + ") and ((F_Status<> " + ErrId + ") and (F_Status<> 3))");//如果已有错误了就不在做此操作
                    return;
                }
                devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
                int DeviceKind = ccf.GetDeviceKindIdx(DeviceIdx);
                // Returns without recording anything when the monitor row is gone. Otherwise fid
                // and mti take local copies of the manage task.
                if (!GetManage_Kind(TaskIdx)) return;
                int fid = _fid;
                int mti = _mti;


                // The error key joins the digits of the device kind and the code. Kind 1 with
                // ErrId 45 gives 145, and kind 2 with ErrId 5 gives 25.
                errs = CGetInfo.GetErrorInfo(Convert.ToInt32(DeviceKind.ToString() + ErrId.ToString()));
                // The balloon and the error log run only for a known error with a positive index.
                // The tip stays visible for 10000 ms.
                if (errs != null && errs.ErrorIndex > 0)
                {
                    FrmMain.FormInstance.notifyIcon1.BalloonTipText = "警告:" + devinfo.DeviceName + "," + DeviceIdx + "发生故障：" + errs.ErrorName;
                    FrmMain.FormInstance.notifyIcon1.ShowBalloonTip(10000, "警告", devinfo.DeviceName + "," + DeviceIdx + "发生故障：" + errs.ErrorName, ToolTipIcon.Warning);
                    if (mti == 1)//入库
                    {
                        dboM.ExceSQL("update IO_Control set ERROR_TEXT='" + devinfo.DeviceName + "," + DeviceIdx + errs.ErrorName + "' where CONTROL_ID=" + fid);
                    }
                    //设备故障代码
                    errdv = dbo.ExceSQL("SELECT F_DeviceIndex, F_ErrorIndex FROM T_Base_Device_Error_Log Where F_ManageTaskNo=" + fid + " and F_DeviceIndex=" + DeviceIdx + " and F_ErrorIndex=" + errs.ErrorIndex).Tables[0].DefaultView;
                    string time = System.DateTime.Now.ToString("u");
                    time = time.Substring(0, time.Length - 1);
                    // The log keeps one row per manage task, device and error index. A repeated
                    // fault only moves that row's F_DateTime forward.
                    if (errdv.Count > 0)
                    {
                        dbo.ExceSQL("UPDATE T_Base_Device_Error_Log SET F_DateTime ='" + time + "'  Where F_DeviceIndex=" + DeviceIdx + " and F_ErrorIndex=" + errs.ErrorIndex + " and F_ManageTaskNo=" + fid);
                    }
                    else
                    {
                        dbo.ExceSQL("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo,F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (" + fid + "," + DeviceIdx + "," + errs.ErrorIndex + ",'" + time + "')");
                    }
                }
                // A null lookup is replaced by a placeholder whose name carries the raw code, so
                // the statements below always have text. A known error with index 0 or below keeps
                // its own name but was not logged.
                if (errs == null)
                {
                    errs = new MError();
                    errs.ErrorName = "故障代码 " + ErrId + "未定义";
                }

                // Status 3 is never overwritten by a fault code, here or in the repeat check
                // above.
                dbo.ExceSQL("update T_Monitor_Task set F_Status= " + ErrId + "  where F_MonitorIndex= " + TaskIdx + " and (F_Status<> 3)");
                // Storing TaskIdx as the device's error task is what makes the next report of the
                // same fault take the short path above.
                dbo.ExceSQL("update T_Base_Device set F_ErrorTaskNo= " + TaskIdx + "  where F_DeviceIndex= " + DeviceIdx);
                dbo.ExceSQL("update T_Manage_Task set FERRORCODE='" + devinfo.DeviceName + "," + DeviceIdx + errs.ErrorName + "' where F_ManageTaskKindIndex=" + mti + " and FID=" + fid);//
                #region 故障自动换道处理

                // Automatic rerouting runs only when the configuration flag is "1", and then only
                // for kind-1 devices working manage kind 1.
                if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                {
                    #region 堆垛机
                    if (DeviceKind == 1 && mti == 1)
                    {
                        int relativeFid = -1;
                        // The filter F_RELATIVECONTORLID<>-1 makes the query return nothing for a
                        // task without a partner, so relativeFid stays -1 in that case.
                        object relativeId = dbo.GetSingle("SELECT F_RELATIVECONTORLID FROM T_Manage_Task WHERE (FID = " + fid + ") AND (F_ManageTaskKindIndex = " + mti + ") and (F_RELATIVECONTORLID<>-1)");
                        if (relativeId != null)
                        {
                            relativeFid = Convert.ToInt32(relativeId);
                        }
                        // "0" selects the main fork and "1" the away fork. The double-fork codes
                        // set "-", but their branches never run the fork queries, so "-" never
                        // reaches SQL.
                        string awayfork = "0";
                        //当发生单出，单入故障处理
                        if (ErrId == CGeneralFunction.STACKEMPTYOUTPUT || ErrId == CGeneralFunction.STACKREPEATINPUT)
                        {
                            awayfork = "0";//查询主伸
                        }
                        if (ErrId == CGeneralFunction.STACKEMPTYOUTPUTAWAY || ErrId == CGeneralFunction.STACKREPEATINPUTAWAY)
                        {
                            awayfork = "1";//查询从伸
                        }
                        if (ErrId == CGeneralFunction.STACKEMPTYOUTPUTDOUBLE || ErrId == CGeneralFunction.STACKREPEATINPUTDOUBLE)
                        {
                            awayfork = "-";
                        }
                        // Repeated put-away. The destination triple is checked first. Then, for
                        // single-fork codes, the fork's owning task is found. The stacker is
                        // reset, and the task is marked TASKREPEATINPUT in IO_Control, the monitor
                        // table and the manage table. A double-fork code repeats the marking for
                        // the partner task.
                        if (ErrId == CGeneralFunction.STACKREPEATINPUT || ErrId == CGeneralFunction.STACKREPEATINPUTAWAY||ErrId==CGeneralFunction.STACKREPEATINPUTDOUBLE)
                        {
                            int[] errortask = ccf.GetCoordinatesFromMonitorTask(TaskIdx);//获取错误的调度，校验巷道位
                            string lane = "";
                            if (errortask != null)
                            {
                                lane = ((errortask[3].ToString().Length == 1) ? ("0" + errortask[3].ToString()) : errortask[3].ToString()) + "-" + ((errortask[4].ToString().Length == 1) ? ("0" + errortask[4].ToString()) : errortask[4].ToString()) + "-" + ((errortask[5].ToString().Length == 1) ? ("0" + errortask[5].ToString()) : errortask[5].ToString());
                            }
                            // A destination that matches a lane gate position is not a storage
                            // cell, so the method returns without marking anything. A null
                            // coordinate array leaves the string empty for this check.
                            errdv = dbo.ExceSQL("SELECT F_ZXY FROM T_Base_Lane_Gate WHERE (F_ZXY = '" + lane + "')").Tables[0].DefaultView;
                            if (errdv.Count > 0)//如果是输送线切换巷道，就不处理废货位问题
                            { return; }
                            if (ErrId == CGeneralFunction.STACKREPEATINPUT || ErrId == CGeneralFunction.STACKREPEATINPUTAWAY)
                            {
                                // If this task has no monitor row on the chosen fork, the partner
                                // task whose monitor row uses that fork is taken instead. Without
                                // such a partner the method returns without resetting the device.
                                errdv = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + fid + ") AND (F_ManageTaskKindIndex = " + mti + ") AND (F_UseAwayFork = '" + awayfork + "')").Tables[0].DefaultView;
                                if (errdv.Count <= 0)//当前货叉没有子任务时，查找双工关联任务
                                {
                                    errdv = dbo.ExceSQL("SELECT FID FROM T_Manage_Task,T_Monitor_Task WHERE (F_RELATIVECONTORLID = " + fid + ") AND (T_Monitor_Task.F_ManageTaskKindIndex = " + mti + ") AND (F_UseAwayFork = '" + awayfork + "') AND (T_Monitor_Task.F_ManageTaskKindIndex=T_Manage_Task.F_ManageTaskKindIndex) AND (FID=F_ManageTaskIndex)").Tables[0].DefaultView;
                                    if (errdv.Count > 0)//如果主伸已做且是双工
                                    {
                                        fid = Convert.ToInt32(errdv[0]["FID"]);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                            sdo = CommModeCreate.CreateSendDeviceOrder(DeviceIdx);
                            sdo.SendDeviceOrder(2, 0, 0, DeviceIdx, 0, 0, 0, 0, 0, 0);//应DCOM传入的SendDeviceOrder纯粹用于复位
                            // The loop runs once for single-fork codes. For a double-fork code it
                            // runs a second time on relativeFid, then clears it to -1 so the third
                            // check exits.
                            while (true)
                            {
                                if (CStaticClass.ManDBFactory == "OracleDBFactory")
                                {
                                    // The original END_DEVICE_CODE is appended to ERROR_TEXT.
                                    // Oracle concatenates with || and the other factories with +.
                                    dboM.ExceSQL("update IO_Control set CONTROL_STATUS=" + CGeneralFunction.TASKREPEATINPUT + ",ERROR_TEXT='" + DeviceIdx + errs.ErrorName + ";原货位：'||END_DEVICE_CODE where CONTROL_ID=" + fid);
                                }
                                else
                                {
                                    dboM.ExceSQL("update IO_Control set CONTROL_STATUS=" + CGeneralFunction.TASKREPEATINPUT + ",ERROR_TEXT='" + DeviceIdx + errs.ErrorName + ";原货位：'+END_DEVICE_CODE where CONTROL_ID=" + fid);
                                }
                                dbo.ExceSQL("update T_Monitor_Task set F_STATUS=3  where F_ManageTaskKindIndex=" + mti + " and F_ManageTaskIndex=" + fid);
                                dbo.ExceSQL("update T_Manage_Task set FExceptionNO=" + CGeneralFunction.TASKREPEATINPUT + ",FERRORCODE= '" + devinfo.DeviceName + "," + DeviceIdx + errs.ErrorName + ",原货位: '+FENDCELL where (F_ManageTaskKindIndex = " + mti + ") AND (FID = " + fid + ")");
                                if (ErrId != CGeneralFunction.STACKREPEATINPUTDOUBLE)//只针对双伸做关联任务处理
                                {
                                    break;
                                }
                                else
                                {
                                    if (relativeFid != -1)
                                    {
                                        fid = relativeFid;
                                        relativeFid = -1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                        // Empty pick-up. The source triple is checked first. For single-fork
                        // codes, a synchronized double-fork step may be completed first. Then the
                        // stacker is reset, and every remaining monitor row of the task is
                        // completed as TASKDELETE, which closes the manage task as cancelled on
                        // its last row.
                        if (ErrId == CGeneralFunction.STACKEMPTYOUTPUTDOUBLE || ErrId == CGeneralFunction.STACKEMPTYOUTPUTAWAY || ErrId == CGeneralFunction.STACKEMPTYOUTPUT)
                        {
                            int[] errortask = ccf.GetCoordinatesFromMonitorTask(TaskIdx);//获取错误的调度，校验巷道位
                            string lane = "";
                            if (errortask != null)
                            {
                                // The source triple (indices 0-2) is used here, because an empty
                                // pick-up is detected at the pick-up position.
                                lane = ((errortask[0].ToString().Length == 1) ? ("0" + errortask[0].ToString()) : errortask[0].ToString()) + "-" + ((errortask[1].ToString().Length == 1) ? ("0" + errortask[1].ToString()) : errortask[1].ToString()) + "-" + ((errortask[2].ToString().Length == 1) ? ("0" + errortask[2].ToString()) : errortask[2].ToString());
                            }
                            errdv = dbo.ExceSQL("SELECT F_ZXY FROM T_Base_Lane_Gate WHERE (F_ZXY = '" + lane + "')").Tables[0].DefaultView;
                            if (errdv.Count > 0)//如果是输送线切换巷道，就不处理废货位问题
                            { return; }
                            if (ErrId == CGeneralFunction.STACKEMPTYOUTPUTAWAY || ErrId == CGeneralFunction.STACKEMPTYOUTPUT)
                            {
                                errdv = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + fid + ") AND (F_ManageTaskKindIndex = " + mti + ") AND (F_UseAwayFork = '" + awayfork + "')").Tables[0].DefaultView;
                                if (errdv.Count <= 0)//当前货叉没有子任务时，查找双工关联任务
                                {
                                    errdv = dbo.ExceSQL("SELECT FID FROM T_Manage_Task,T_Monitor_Task WHERE (F_RELATIVECONTORLID = " + fid + ") AND (T_Monitor_Task.F_ManageTaskKindIndex = " + mti + ") AND (F_UseAwayFork = '" + awayfork + "') AND (T_Monitor_Task.F_ManageTaskKindIndex=T_Manage_Task.F_ManageTaskKindIndex) AND (FID=F_ManageTaskIndex)").Tables[0].DefaultView;
                                    if (errdv.Count > 0)//如果已做主伸且是双工
                                    {
                                        // When the partner fork owns the row and the double-fork
                                        // steps are synchronized, this monitor task is completed
                                        // first. fid then moves to the partner task for the
                                        // marking loop.
                                        if(Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 1))    
                                            ActionComplete(DeviceIdx, TaskIdx, 1);
                                        fid = Convert.ToInt32(errdv[0]["FID"]);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    //同步执行
                                    if (Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 1))
                                    {
                                        // The paired monitor number comes from element 0 of the
                                        // returned info. It is completed as a normal finish so
                                        // that both forks leave together.
                                        string[] rtn = Model.CGeneralFunction.GetDoubleForkMonitorInfo(TaskIdx, DeviceIdx);
                                        if (rtn != null)
                                            this.ActionComplete(DeviceIdx, Convert.ToInt32(rtn[0]), 1);
                                    }
                                }
                            }
                            sdo = CommModeCreate.CreateSendDeviceOrder(DeviceIdx);
                            sdo.SendDeviceOrder(2, 0, 0, DeviceIdx, 0, 0, 0, 0, 0, 0);//应DCOM传入的SendDeviceOrder纯粹用于复位
                            while (true)
                            {
                                // Rows still waiting at status 0 become -1 before being completed,
                                // so they are not dispatched in the meantime.
                                dbo.ExceSQL("update T_Monitor_Task set F_STATUS=-1 where F_ManageTaskKindIndex=" + mti + " and F_ManageTaskIndex=" + fid + " and F_STATUS=0");
                                
                                dbo.ExceSQL("update T_Manage_Task set FExceptionNO=" + CGeneralFunction.TASKEMPTYOUTPUT + " where (F_ManageTaskKindIndex = " + mti + ") AND (FID = " + fid + ")");
                                errdv = dbo.ExceSQL("select * from T_Monitor_Task WHERE (F_ManageTaskIndex = " + fid + ") AND (F_ManageTASKKINDINDEX =" + mti + ")").Tables[0].DefaultView;
                                // Each row passes through ActionComplete with TASKDELETE. That
                                // archives and deletes the row, and on the last one calls
                                // ReturnManageInfo with IFOK false, which releases the cells and
                                // deletes the manage task.
                                for (int kl = 0; kl < errdv.Count; kl++)
                                {
                                    ActionComplete(Convert.ToInt32(errdv[kl]["F_DeviceIndex"]), Convert.ToInt32(errdv[kl]["F_MonitorIndex"]), CGeneralFunction.TASKDELETE);
                                }
                                if (ErrId != CGeneralFunction.STACKEMPTYOUTPUTDOUBLE)//只针对双伸做关联任务处理
                                {
                                    break;
                                }
                                else
                                {
                                    if (relativeFid != -1)
                                    {
                                        fid = relativeFid;
                                        relativeFid = -1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    #endregion
                }
                #endregion
                if (devinfo.UseCommonDB == "1")//如果设备使用程序启动模块的数据库
                    return;

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("向管理反馈设备错误时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "向管理反馈设备错误时：" + ex.Message, true);

                }
            }
            finally
            {
                dv = null;
                dt = null;
                errdv = null;
                dv2 = null;
            }

        }


        /// <summary>
        /// Handles the start report of a monitor task. It advances the task's status and location
        /// and clears the goods flag of the gate being picked from. It fires any ahead-trigger for
        /// this device. For the listed two-level devices it completes the other end of an order-6
        /// transfer. Exceptions only set CGetStateError.
        /// </summary>
        public void ActionStartRun(int DeviceIdx, int TaskIdx)//报告开始执行，这是针对堆垛机，双伸机 的报告
        {
            // Monitor numbers of 0 or below are not dispatched tasks, so there is nothing to
            // start.
            if (TaskIdx <= 0) return;           //非调度任务
            int mfid = ccf.GetManageTaskIndexfromMonitor(TaskIdx);
            int mti = ccf.GetManageTaskKindIndexFromMonitor(TaskIdx);
            DataView dv;
            DataView errdv;

            try
            {
                // The status only advances from 1 to 2, so a repeated start report cannot pull a
                // later status back.
                dbo.ExceSQL("update T_Monitor_Task set F_Status=2 where F_Status=1 and F_MonitorIndex=" + TaskIdx);
                dbo.ExceSQL("update T_Manage_Task set FCurrentLocation=" + DeviceIdx + " where F_ManageTaskKindIndex=" + mti + " and FID=" + mfid);
                dbo.ExceSQL("update T_Monitor_Task set F_CurrentLocation=" + DeviceIdx + " where F_MonitorIndex=" + TaskIdx);                
                dv = dbo.ExceSQL("SELECT F_LaneGateDeviceIndex  FROM T_Base_Lane_Gate where F_LaneGateDeviceIndex=" + DeviceIdx).Tables[0].DefaultView;
                // Device 12010 is handled as a gate even without a lane-gate row. It clears the
                // flag of device 12012, and only when that flag is 1.
                if (dv.Count > 0 || DeviceIdx == 12010)//表示当前设备时有货位地址的
                {
                    if (DeviceIdx == 12010)
                    {
                        dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=12012 and F_HaveGoods = 1");//输送线取去物品了

                    }
                    else
                    {
                        dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=" + DeviceIdx);//输送线取去物品了
                    }
                }
                else
                {
                    dv = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex  FROM T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + DeviceIdx).Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        dbo.ExceSQL("update T_Base_Device set F_HaveGoods=0 where F_DeviceIndex=" + DeviceIdx);//AGV取去物品了
                    }
                }

                #region AGV当前地址触发机制
                // F_AheadTrigger holds "<device>-<monitor task>". The LIKE pattern matches only
                // this device, so for DeviceIdx 15 the value "15-678" matches and task 678 is
                // sent. The field is cleared only when sending succeeds, so a failed send is
                // retried on the next start report.
                if (CStaticClass.MovedDeviceAheadTrigger == "1")
                {
                    errdv = dbo.ExceSQL("select F_AheadTrigger from T_Monitor_Task where F_MonitorIndex=" + TaskIdx + " and F_AheadTrigger like '" + DeviceIdx + "-%'").Tables[0].DefaultView;
                    if (errdv.Count > 0)
                    {
                        char[] cs = { '-' };
                        string[] sts = errdv[0]["F_AheadTrigger"].ToString().Split(cs);//当前设备与触发设备以“-”分割
                        // The LIKE match guarantees a '-' in the value, so the split yields at
                        // least two parts and sts[1] exists.
                        if (sts.GetLength(0) > 0)
                        {
                            int triggeredTask = Convert.ToInt32(sts[1]);
                            if (ccl.SendMonitorTask(triggeredTask))//向触发设备发送调度
                            {
                                dbo.ExceSQL("update T_Monitor_Task set F_AheadTrigger ='' where F_MonitorIndex=" + TaskIdx);
                            }
                        }

                    }
                }
                #endregion

                switch (DeviceIdx)
                {
                    case 22049:
                    case 32069:
                    case 32080://双层拆盘机
                        // For order 6 the other end device is looked up, and ActionComplete runs
                        // for it with the same monitor number. That archives and deletes this
                        // monitor row. ClearZero 0 sends no reset order.
                        int tasktype = ccf.GetDeviceOrderFromMonitor(TaskIdx);
                        if (tasktype == 6)//2个设备，一个出，一个入
                        {
                            int tmpidx = ccf.GetEndTransDevice(DeviceIdx, TaskIdx);//找到另一个设备
                            if (tmpidx > 0)
                                this.ActionComplete(tmpidx, TaskIdx, 0);//移除当前的设备，关键是上升的位置那个不会清零，导致绑定到当前设备，
                        }
                        break;
                    case 12074:
                    case 12080:
                    case 12086: //马达室到一楼拆盘机
                        break;
                }

            }
            catch (Exception ex)
            {
                _CGetStateError = "ControlSystem.CGetState发生错误：" + ex.Message;
            }
            finally
            {
                dv = null;
                errdv = null;
            }
        }
        #region 取得调度任务状态对应的调度类型，更新时间为后面几个函数所用
        //取得任务和任务类型
        public bool GetManage_Kind(int taskidx)
        {
            DataSet ds;

            try
            {
                // Copies the manage id and kind of the monitor row into _fid and _mti and returns
                // true. When the row is missing it returns false and leaves both fields unchanged.
                ds = dbo.ExceSQL("SELECT F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex FROM T_Monitor_Task Where F_MonitorIndex=" + taskidx);
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    _fid = Convert.ToInt32(ds.Tables[0].DefaultView[0]["F_ManageTaskIndex"]);
                    _mti = Convert.ToInt32(ds.Tables[0].DefaultView[0]["F_ManageTaskKindIndex"]);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ds = null;

            }
        }
        /// <summary>
        /// 判断设备上是否有货物
        /// </summary>
        /// <param name="deviceIdx">设备ID</param>
        /// <returns>true表示有，false表示没有</returns>
        public bool DevcieIfHaveGoods(int deviceIdx)
        {
            // Returns true only when the binding device's photoelectric value is exactly 1. A null
            // BindingDevice returns false. A non-numeric BindingDevice throws from
            // Convert.ToInt32.
            devinfo = CGetInfo.GetDeviceInfo(deviceIdx);

            if (devinfo.BindingDevice != null)
            {
                switch (devinfo.DeviceKind)
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                }
                if (CStaticClass.GetDevicePhotoelectric(Convert.ToInt32(devinfo.BindingDevice)) == 1)
                    return true;
                else return false;
            }
            else return false;
        }

        public bool IfSoftConfirm(int mti, int fid)
        {
            DataSet ds;
            try
            {
                // True when the task's control type matches a T_ITEMTASKTYPE code marked
                // FSOFTCONFIRM '1'. A missing task or an unmatched type gives false.
                ds = dbo.ExceSQL("SELECT FID,F_ManageTaskKindIndex,FCONTROLTASKTYPE, FCODE,FSOFTCONFIRM FROM T_Manage_Task,T_ITEMTASKTYPE " +
                    " where FCONTROLTASKTYPE =FCODE and FSOFTCONFIRM='1' and F_ManageTaskKindIndex=" + mti + " and FID= " + fid);
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //设置菜垛机中的任务状态
        public void SetStackPalletTask(int FMANAGEID)
        {
            try
            {
                // Every task of batch FMANAGEID whose FIntoStepOK is '-' becomes '0'. Rows with
                // other values are left as they are.
                dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='0' where FIntoStepOK='-' and FMANAGEID=" + FMANAGEID);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 在监控界面上更新设备状态信息，故障信息
        /// <summary>
        ///  在监控界面上更新设备状态信息
        /// </summary>
        /// <param name="devidx">设备Id</param>
        public void RefreshControlMonitor(int devidx)
        {
            try
            {
                // The grid queries append CStaticClass.Monstatus and Manstatus directly after
                // WHERE, so those strings must be complete conditions. The device is then animated
                // according to its kind, using the _States last stored by GetKindDeviceState.
                if (CStaticClass.RealRefresh)
                {
                    DataSet ds = dbo1.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus);
                    FrmControlMonitor.FormInstance.MonitorRefresh(ds.Tables[0].DefaultView);
                    FrmControlMonitor.FormInstance.ManagerRefresh(dbo1.ExceSQL("select * from V_Manage_Task where " + CStaticClass.Manstatus).Tables[0].DefaultView);
                }
                DataSet device = dbo1.ExceSQL("SELECT  F_DeviceIndex,F_DeviceKindIndex,F_BindingDevice  FROM T_Base_Device where F_DeviceIndex=" + devidx);
                DataView dvl = device.Tables[0].DefaultView;
                if (dvl.Count > 0)
                {
                    switch (Convert.ToInt32(dvl[0]["F_DeviceKindIndex"]))
                    {
                        case 1://堆垛机
                            FlashStack(Convert.ToInt32(dvl[0]["F_DeviceIndex"]));
                            break;
                        case 4://RGV
                            FlashRGV(Convert.ToInt32(dvl[0]["F_DeviceIndex"]));
                            break;
                        case 6://AGV
                            FlashAGV(Convert.ToInt32(dvl[0]["F_DeviceIndex"]));
                            break;
                        default:
                            FlashElseDevice(Convert.ToInt32(dvl[0]["F_DeviceIndex"]));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 动画模拟程序
        /// <summary>
        ///  动画模拟堆垛机程序
        /// </summary>
        /// <param name="devindex">设备ID</param>
        public void FlashStack(int devindex)//堆垛机根据设备ID取得堆垛机动画
        {
            try
            {
                // Returns when no state has been read yet. A device that is not visible also ends
                // the method, through the empty string from GetControl_Picture.
                if (_States == null) return;
                char[] bss = { ';' };
                string[] img;
                string state;
                int laneIndex;
                int column;

                string orderinfo = GetControl_Picture(devindex);
                if (orderinfo != "")
                {
                    img = orderinfo.Split(bss);
                }
                else
                {
                    return;
                }
                if (_States == null) return;
                // The status picks the image prefix. 30 or more gives "Err", 1 gives none, and any
                // other value gives "Goods". The resource name is the prefix plus the picture name
                // up to its first '.', so "stack.gif" with status 5 becomes "Goodsstack".
                if (_States[1] >= 30)
                {
                    state = "Err";
                }
                else
                {
                    if (_States[1] == 1)
                    {
                        state = "";

                    }
                    else
                    {
                        state = "Goods";
                    }
                }
                // Position 16 and above lies in lane 2 at column position−16, and below 16 in lane
                // 1 at column 15−position. Position 20 gives lane 2, column 4; position 3 gives
                // lane 1, column 12.
                if (_States[3] >= 16)//取得排列地址,表明是左边挡
                {
                    laneIndex = 2;
                    column = _States[3] - 16;
                }
                else//表明是右边挡
                {
                    laneIndex = 1;
                    column = 15 - _States[3];
                }
                ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
                char[] bss1 = { '.' };
                string[] resouceStr1 = img[1].Split(bss1);
                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(state + resouceStr1[0]));
                // The lane row supplies the drawing origin. F_LeftY is the first coordinate, and
                // F_LeftX plus column times F_ShelfWidth is the second. With F_LeftX 100,
                // F_ShelfWidth 30 and column 4 the second coordinate is 220.
                DataSet dset = dbo.ExceSQL("select * from t_base_LaneInfo where F_LaneDeviceIndex=" + laneIndex);
                DataView dview = dset.Tables[0].DefaultView;
                if (dview.Count > 0)//取得了巷道的注释，纵列从，行列值
                {
                    FrmControlMonitor.FormInstance.FlashPanit(img[0], Convert.ToInt32(dview[0]["F_LeftY"]), Convert.ToInt32(dview[0]["F_LeftX"]) + column * Convert.ToInt32(dview[0]["F_ShelfWidth"]));
                }

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("堆垛机动画模拟时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "堆垛机动画模拟时：" + ex.Message, true);

                }
            }
        }

        public void FlashAGV(int devindex)
        {
            try
            {
                char[] bss = { ';' };
                string[] img;
                string state;

                string orderinfo = GetControl_Picture(devindex);
                if (orderinfo != "")
                {
                    img = orderinfo.Split(bss);
                }
                else
                {
                    return;
                }
                // Same status-to-prefix rule as FlashStack. There is no null check on _States
                // here, so a missing state ends in the catch block below.
                if (_States[1] >= 30)
                {
                    state = "Err";
                }
                else
                {
                    if (_States[1] == 1)
                    {
                        state = "";

                    }
                    else
                    {
                        state = "Goods";
                    }
                }

                ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
                char[] bss1 = { '.' };
                string[] resouceStr1 = img[1].Split(bss1);
                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(state + resouceStr1[0]));
                // The AGV is placed at the gate whose F_Address equals position _States[3],
                // compared as text. Its image is then set to stretch mode.
                DataSet dset = dbo.ExceSQL("select * from T_Base_AGV_Gate where F_Address='" + _States[3] + "'");
                DataView dview = dset.Tables[0].DefaultView;
                if (dview.Count > 0)//取得了巷道的注释，纵列从，行列值
                {
                    FrmControlMonitor.FormInstance.FlashPanit(img[0], Convert.ToInt32(dview[0]["F_Top"]), Convert.ToInt32(dview[0]["F_Left"]));
                }
                FrmControlMonitor.FormInstance.FlashPanit(img[0], ImageLayout.Stretch);

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("AGV动画模拟时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "AGV动画模拟时：" + ex.Message, true);

                }
            }
        }

        public void FlashRGV(int devindex)
        {
            try
            {
                char[] bss = { ';' };
                string[] img;
                string state;

                string orderinfo = GetControl_Picture(devindex);
                if (orderinfo != "")
                {
                    img = orderinfo.Split(bss);
                }
                else
                {
                    return;
                }
                // Same status-to-prefix rule as FlashStack and FlashAGV.
                if (_States[1] >= 30)
                {
                    state = "Err";
                }
                else
                {
                    if (_States[1] == 1)
                    {
                        state = "";

                    }
                    else
                    {
                        state = "Goods";
                    }
                }

                ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
                char[] bss1 = { '.' };
                string[] resouceStr1 = img[1].Split(bss1);
                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(state + resouceStr1[0]));
                // The RGV is placed at the gate whose F_Address equals position _States[3]. When
                // no gate matches, only the image and stretch mode change.
                DataSet dset = dbo.ExceSQL("select * from T_Base_RGV_Gate where F_Address='" + _States[3] + "'");
                DataView dview = dset.Tables[0].DefaultView;
                if (dview.Count > 0)//取得了RGV的注释，纵列从，行列值
                {
                    FrmControlMonitor.FormInstance.FlashPanit(img[0], Convert.ToInt32(dview[0]["F_Top"]), Convert.ToInt32(dview[0]["F_Left"]));
                }
                FrmControlMonitor.FormInstance.FlashPanit(img[0], ImageLayout.Stretch);

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("RGV动画模拟时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "RGV动画模拟时：" + ex.Message, true);

                }
            }
        }
        /// <summary>
        /// 动画模拟其它程序
        /// </summary>
        /// <param name="devindex">设备ID</param>
        public void FlashElseDevice(int devindex)
        {
            try
            {
                char[] bss = { ';' };
                string[] img;
                string state;

                string orderinfo = GetControl_Picture(devindex);
                if (orderinfo != "")
                {
                    img = orderinfo.Split(bss);
                }
                else
                {
                    return;
                }
                // Unlike the movers, a device without a picture returns before the null check on
                // _States.
                if (_States == null) return;
                // For these devices the error threshold is 10, not 30.
                if (_States[1] >= 10)//状态大于等于10即是出错
                {
                    state = "Err";
                }
                else//没有出错的情况下
                {

                    // Statuses 1 to 8 show the plain image. 0, 9 and any negative value show the
                    // "Goods" image.
                    if (_States[1] == 1 | _States[1] == 2 | _States[1] == 3 | _States[1] == 4 | _States[1] == 5 | _States[1] == 6 | _States[1] == 7 | _States[1] == 8)
                    {
                        state = "";

                    }
                    else//有物品
                    {
                        state = "Goods";
                    }
                }
                ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
                char[] bss1 = { '.' };
                string[] resouceStr1 = img[1].Split(bss1);
                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(state + resouceStr1[0]));

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("设备动画模拟时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "设备动画模拟时：" + ex.Message, true);

                }
            }
        }

        /// <summary>
        /// 动画模拟跳步程序
        /// </summary>
        /// <param name="BindDevice">绑定设备</param>
        public void FlashBindDevice(string BindDevice)
        {
            try
            {
                char[] bss = { ';' };
                // Takes a ';'-separated list of device indices. Each visible device is read with
                // the fixed argument 64777. State element 0 equal to 1 shows the control with its
                // plain image, and any other value or a null read hides it. A non-numeric entry
                // throws to the caller.
                string[] BindDev = BindDevice.Split(bss);
                string orderinfo;
                string[] img;
                int[] States;
                ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
                char[] bss1 = { '.' };
                string[] resouceStr1;

                for (int i = BindDev.GetLowerBound(0); i <= BindDev.GetUpperBound(0); i++)
                {
                    orderinfo = GetControl_Picture(Convert.ToInt32(BindDev[i]));
                    if (orderinfo != "")
                    {
                        img = orderinfo.Split(bss);
                        resouceStr1 = img[1].Split(bss1);
                        gds = CommModeCreate.CreateGetDeviceState(Convert.ToInt32(BindDev[i]));
                        States = gds.GetDeviceState(Convert.ToInt32(BindDev[i]), 64777);

                        if (States != null)
                        {
                            if (States[0] == 1)
                            {
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], true);
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(resouceStr1[0]));
                            }
                            else
                            {
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], false);
                            }
                        }
                        else
                        {
                            FrmControlMonitor.FormInstance.FlashPanit(img[0], false);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion
        #endregion


        public string GetControl_Picture(int devindex)
        {
            try
            {
                string rtn;
                // Returns "ControlName;Picture" for a visible device (F_DeviceVisual 1), and an
                // empty string otherwise. The Flash methods split the result on ';' and take the
                // picture name from element 1.
                DataSet ds = dbo.ExceSQL("SELECT F_DeviceIndex, F_Picture, F_ControlName FROM T_Base_Device Where F_DeviceIndex =" + devindex + " and F_DeviceVisual=1 ");
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    rtn = ds.Tables[0].DefaultView[0]["F_ControlName"].ToString() + ";" + ds.Tables[0].DefaultView[0]["F_Picture"].ToString();
                }
                else
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// F_Orders is a ';'-separated list, and the result is true when order equals its last
        /// entry. "1;2;4" gives true for 4 and false for 2. A value without ';' is true for any
        /// order. A missing route detail row gives false.
        /// </summary>
        public bool IFDeviceLastOrder(int DetailIdx, int DevIdx, int order)
        {
            char[] bss = { ';' };
            string[] sts;
            DataView dv = dbo.ExceSQL("SELECT F_DetailIndex,F_DeviceIndex, F_Orders FROM T_Base_Route_Detail Where  F_DeviceIndex=" + DevIdx + " and F_DetailIndex=" + DetailIdx).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                if (dv[0]["F_Orders"].ToString().IndexOf(';') >= 0)
                {
                    sts = dv[0]["F_Orders"].ToString().Split(bss);

                    if (order == Convert.ToInt32(sts[sts.GetUpperBound(0)]))
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        public string GetDetailIndexFromMonitor(int taskIdx)
        {
            // Returns detail index and command index joined by '-', for example "12-4". A missing
            // monitor row returns an empty string.
            DataView dvl = dbo.ExceSQL("select F_DetailIndex,F_DeviceCommandIndex from T_Monitor_Task where F_MonitorIndex=" + taskIdx).Tables[0].DefaultView;
            if (dvl.Count > 0)
            {
                return dvl[0]["F_DetailIndex"].ToString()+"-"+ dvl[0]["F_DeviceCommandIndex"].ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// 删除调度任务时调用此方法
        /// </summary>
        /// <param name="fid">父任务ID</param>
        /// <param name="mti">父任务种类号</param>
        /// <param name="cap">父任务描述</param>
        public void ReturnManageInfo(int fid, int mti, string cap, bool IFOK)
        {
            // Closes a manage task. IFOK true finishes it: cells are updated by control type, the
            // status becomes 999, a stacking pallet may be recorded, and the lamp may be
            // signalled. IFOK false cancels it: cell run states are released and the status
            // becomes 900. Either way the manage row is deleted at the end, even when it was not
            // found.
            string time = System.DateTime.Now.ToString("u");
            time = time.Substring(0, time.Length - 1);

            char[] bss = { '-' };
            string[] sts = { "" };
            DataView dvs;

            try
            {
                dvs = dbo.ExceSQL("SELECT * FROM T_Manage_Task where F_ManageTaskKindIndex=" + mti + " and FID=" + fid).Tables[0].DefaultView;
                if (dvs.Count > 0)
                {
                    if (IFOK)
                    {
                        switch (dvs[0]["FCONTROLTASKTYPE"].ToString())
                        {
                            case "1"://入库
                                #region 完成状态
                                // Cell codes have the form "Z-X-Y", and IndexOf greater than 0
                                // requires a '-' after the first character. "2-15-3" gives F_Z 2,
                                // F_X 15, F_Y 3. An inbound end cell becomes occupied with the
                                // pallet barcode.
                                if (dvs[0]["FENDCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FENDCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FCELLSTATUS = 1,FPALLETBARCODE='" + QuoteText(dvs[0]["FPALLETBARCODE"]) + "' WHERE (FLaneWay=" + dvs[0]["FENDDEVICE"] + " and F_Z='" + sts[0] + "' and F_X='" + sts[1] + "' and F_Y='" + sts[2] + "')");
                                }
                                #endregion
                                break;
                            case "2"://出库
                                #region 完成状态
                                // An outbound start cell becomes empty, and its barcode is set to
                                // '-'.
                                if (dvs[0]["FSTARTCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FSTARTCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FCELLSTATUS =0,FPALLETBARCODE='-' WHERE (FLaneWay=" + dvs[0]["FSTARTDEVICE"] + "  and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                }
                                #endregion
                                break;
                            // With StopTestLane set, a move simply fills the end cell and empties
                            // the start cell. Otherwise a follow-up move is created from the old
                            // end cell to the next cell from GetNextCell, and both cells are
                            // marked as running.
                            case "3"://移库
                                if (CStaticClass.StopTestLane)
                                {
                                    if (dvs[0]["FENDCELL"].ToString().IndexOf("-") > 0)
                                    {
                                        sts = dvs[0]["FENDCELL"].ToString().Split(bss);
                                        dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS = 1,FPALLETBARCODE='" + QuoteText(dvs[0]["FPALLETBARCODE"]) + "'  WHERE (FLaneWay=" + dvs[0]["FENDDEVICE"] + " and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                    }
                                    if (dvs[0]["FSTARTCELL"].ToString().IndexOf("-") > 0)
                                    {
                                        sts = dvs[0]["FSTARTCELL"].ToString().Split(bss);
                                        dbo.ExceSQL("UPDATE ST_CELL SET FCELLSTATUS =0,FPALLETBARCODE='-'  WHERE (FLaneWay=" + dvs[0]["FSTARTDEVICE"] + "  and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                    }
                                }
                                else
                                {
                                    int nret;
                                    string cell = GetNextCell(Convert.ToInt32(dvs[0]["FLANEWAY"]), dvs[0]["FSTARTCELL"].ToString(), dvs[0]["FENDCELL"].ToString());
                                    string endcell = "";
                                    int enddevice = Convert.ToInt32(dvs[0]["FLANEWAY"]);
                                    // GetNextCell may return "device;cell". In that case the
                                    // device part replaces the lane as the end device of the new
                                    // task.
                                    if (cell.Contains(";"))
                                    {
                                        char[] cs1 = { ';' };
                                        string[]sts1= cell.Split(cs1);
                                        endcell=sts1[1];
                                        enddevice=Convert.ToInt32( sts1[0]);
                                    }
                                    else
                                        endcell = cell;
                                    nret = ccf.GetTempManageIdx();
                                    dbo.ExceSQL("INSERT INTO T_Manage_Task(FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE,  FSTARTDEVICE, FSTARTCELL, FENDDEVICE, FENDCELL,FLANEWAY,FSTACK)" +
                                           "VALUES (" + nret + ",2,3,'" + dvs[0]["FLANEWAY"] + "','" + dvs[0]["FENDCELL"].ToString() + "','" + enddevice + "','" + endcell + "'," + enddevice + "," + dvs[0]["FSTACK"] + ")");
                                    ccf.SetRunStatus(ccf.GetWarehouseIndex(), Convert.ToInt32(dvs[0]["FLANEWAY"]), dvs[0]["FENDCELL"].ToString(), "1");
                                    ccf.SetRunStatus(ccf.GetWarehouseIndex(), enddevice, endcell, "1");
                                }
                                break;
                        }


                        // FSTATUS 999 and the end time are written before the related bookkeeping.
                        // The row itself is removed by the unconditional delete at the end of the
                        // method.
                        dbo.ExceSQL("update T_Manage_Task set FSTATUS=999,FENDTIME='" + time + "'  where  FID=" + fid + " and F_ManageTaskKindIndex= " + mti + "");
                        // FENDDEVICE must convert to an integer. The pallet recording and the lamp
                        // signal that follow both key on this task's FID.
                        int dev = Convert.ToInt32(dvs[0]["FENDDEVICE"]);
                        this.RecordBarCodeForDiePan(fid, dev);
                        SendMsgtoLamp(fid);
                    }
                    else//取消任务时不往下发条码
                    {
                        // A cancellation only releases run states. An inbound end cell loses its
                        // barcode, an outbound start cell keeps the pallet barcode, and a move
                        // restores the barcode to its start cell and clears it from the end cell.
                        switch (dvs[0]["FCONTROLTASKTYPE"].ToString())
                        {
                            case "1"://入库
                                #region 完成状态
                                if (dvs[0]["FENDCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FENDCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FPALLETBARCODE='' WHERE (FLaneWay=" + dvs[0]["FENDDEVICE"] + " and F_Z='" + sts[0] + "' and F_X='" + sts[1] + "' and F_Y='" + sts[2] + "')");
                                }
                                #endregion
                                break;
                            case "2"://出库
                                #region 完成状态
                                if (dvs[0]["FSTARTCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FSTARTCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FPALLETBARCODE='" + QuoteText(dvs[0]["FPALLETBARCODE"]) + "'  WHERE (FLaneWay=" + dvs[0]["FSTARTDEVICE"] + "  and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                }
                                #endregion
                                break;
                            case "3"://移库
                                if (dvs[0]["FENDCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FENDCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FPALLETBARCODE=''  WHERE (FLaneWay=" + dvs[0]["FENDDEVICE"] + " and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                }
                                if (dvs[0]["FSTARTCELL"].ToString().IndexOf("-") > 0)
                                {
                                    sts = dvs[0]["FSTARTCELL"].ToString().Split(bss);
                                    dbo.ExceSQL("UPDATE ST_CELL SET FRUNSTATUS=0,FPALLETBARCODE='" + QuoteText(dvs[0]["FPALLETBARCODE"]) + "'  WHERE (FLaneWay=" + dvs[0]["FSTARTDEVICE"] + "  and F_Z=" + sts[0] + " and F_X=" + sts[1] + " and F_Y=" + sts[2] + ")");
                                }
                                break;
                            default:
                                break;
                        }


                        dbo.ExceSQL("update T_Manage_Task set FSTATUS=900,FENDTIME='" + time + "'  where  FID=" + fid + " and F_ManageTaskKindIndex= " + mti + "");
                    }

                }
                // The manage row is deleted whatever happened above. A task reaching this point
                // therefore leaves only its IO_Control row and its backup monitor rows.
                dbo.ExceSQL("delete from T_Manage_Task   where  FID=" + fid + " and F_ManageTaskKindIndex= " + mti + "");
            }
            catch (Exception o)
            {
                throw o;
            }
            finally
            {
                dvs = null;

            }

        }


        /// <summary>
        /// Reads one device's state array and routes it. Status 10 or above reports a fault. For
        /// kinds 1 and 2, status 1 reports a start and status 2 a completion, with double-fork
        /// partners handled alongside; kind 4 does the same without partners. Other kinds do
        /// nothing. With no task or a zero status, only device 12028 is checked for a recent start.
        /// </summary>
        public void GetKindDeviceState(int TaskIdx, int DeviceIdx, int RouteIDSub)  //获取06制式的设备状态
        {
            int[] states;
            try
            {
                states = CStaticClass.GetDeviceState(DeviceIdx);

            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("获取状态时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "获取状态时：" + ex.Message, true);
                }
                // A failed read returns before _States is assigned, so _States still holds the
                // previous array.
                return;
            }
            _States = states;
            //报完成，报故障更改为直接读取IO,放到其它方面做报完成
            if (states == null)
            {
                return;
            }

            // The TaskIdx parameter is overwritten by the task number in the state array, so the
            // value passed in by callers is never used.
            TaskIdx = states[2];//当时返回调度为，当时返回为包含Status为Terminating时，向数据库写了调度后的reMonitorTaskindex 0未做处理
            int Stat = states[1];//状态以确认是否发生了故障

            int fid;
            int mti;

            //记入调度状态

            if (TaskIdx > 0 && Stat > 0)//如果不存在，说明是手工任务或者是没有的
            {

                fid = ccf.GetManageTaskIndexfromMonitor(TaskIdx);//父任务号
                mti = ccf.GetManageTaskKindIndexFromMonitor(TaskIdx);//父任务子级号
                #region 跳步机制
                #region 发生故障
                // A fault is reported first and then falls through to the kind switch. That switch
                // acts only on statuses 1 and 2, so a fault triggers nothing more.
                if (states[1] >= 10)
                {
                    ActionError(DeviceIdx, TaskIdx, states[1]);
                }
                #endregion
                switch (ccf.GetDeviceKindIdx(DeviceIdx))
                {
                    case 1:
                      
                        // On a start, the stacker task is marked running. Manage kind 1 also sets
                        // IO_Control status 11. On a correlated double-fork device with
                        // synchronized steps, the partner monitor task (element 0) is started on
                        // its device (element 2), and its own IO_Control row is updated.
                        if (states[1] == 1)
                        {
                            ActionStartRun(DeviceIdx, TaskIdx);
                            if (mti == 1)
                            {
                                dboM.ExecuteSql("update IO_CONTROL set CONTROL_STATUS=11 where CONTROL_ID=" + fid);
                            }

                            // The device info is fetched again, because ActionStartRun can replace
                            // the shared devinfo through its nested ActionComplete.
                            devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
                            //此处检查是否是双工设备
                            if (devinfo.IfCorrelDoubleFork == "1")
                            {
                                if (Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 1))
                                {
                                    string[] rtn = Model.CGeneralFunction.GetDoubleForkMonitorInfo(TaskIdx, DeviceIdx);
                                    if (rtn != null)
                                    {
                                        this.ActionStartRun(Convert.ToInt32(rtn[2]), Convert.ToInt32(rtn[0]));
                                        if (mti == 1)
                                        {
                                            fid = ccf.GetManageTaskIndexfromMonitor(Convert.ToInt32(rtn[0]));
                                            dboM.ExecuteSql("update IO_CONTROL set CONTROL_STATUS=11 where CONTROL_ID=" + fid);
                                        }
                                    }
                                }
                            }
                        }
                        // The partner info and sync flag are read before ActionComplete, which
                        // deletes this monitor row. A synchronized partner is completed directly.
                        // An unsynchronized one is dispatched through SendMonitorTask.
                        if (states[1] == 2)
                        {
                            //判断是否有双工关联的子级，如果同步则做任务完成
                            string[] rtn = Model.CGeneralFunction.GetDoubleForkMonitorInfo(TaskIdx, DeviceIdx);
                            bool sync = Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 1);
                            this.ActionComplete(DeviceIdx, TaskIdx, 1);
                            devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
                            if (devinfo.IfCorrelDoubleFork == "1")
                            {
                                //如果当前这步是同步的，直接删除另一个子级对应的工作（已经同步过去了）否则只是下发另一个子任务
                                if (rtn != null)
                                {
                                    if (sync)
                                        this.ActionComplete(DeviceIdx, Convert.ToInt32(rtn[0]), 1);
                                    else
                                        ccl.SendMonitorTask(Convert.ToInt32(rtn[0]));
                                }
                            }
                        }
                        break;
                    case 2:
                        if (states[1] == 1)
                        {
                            ActionStartRun(DeviceIdx, TaskIdx);
                            devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
                            if (devinfo.IfCorrelDoubleFork == "1")
                            {
                                // Conveyors check synchronization with mode 2, while stackers use
                                // mode 1. A synchronized partner is started on the device named in
                                // element 2.
                                if (Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 2))
                                {
                                    string[] rtn = Model.CGeneralFunction.GetDoubleForkMonitorInfo(TaskIdx, DeviceIdx);
                                    if (rtn != null)
                                    {
                                        this.ActionStartRun(Convert.ToInt32(rtn[2]), Convert.ToInt32(rtn[0]));
                                    }
                                }
                            }
                        }
                        if (states[1] == 2)
                        {
                            //判断是否有双工关联的子级，如果同步则做任务完成
                            string[] rtn = Model.CGeneralFunction.GetDoubleForkMonitorInfo(TaskIdx, DeviceIdx);
                            bool sync = Model.CGeneralFunction.DoubleForkIfSync(TaskIdx, DeviceIdx, 2);
                            devinfo = CGetInfo.GetDeviceInfo(DeviceIdx);
                            if (devinfo.IfCorrelDoubleFork == "1")
                            {
                                // On a correlated conveyor the paired upper or lower device is
                                // polled before this completion so its state is handled first; -1
                                // means there is no pair. The pair is polled with this device as
                                // RouteIDSub, so it does not poll this device back.
                                int tmpidx = ccf.GetUpAndDownDevices(DeviceIdx, devinfo.Dbw1Address);
                                if (-1 != tmpidx && tmpidx != RouteIDSub)
                                {
                                    GetKindDeviceState(0,tmpidx,DeviceIdx);
                                }
                            }
                            // Runs after the paired device has been polled, so the partner's own
                            // report is processed before this row is archived.
                            this.ActionComplete(DeviceIdx, TaskIdx, 1);

                            if (devinfo.IfCorrelDoubleFork == "1")
                            {
                                //如果当前这步是同步的，直接删除另一个子级对应的工作（已经同步过去了）否则只是下发另一个子任务
                                if (devinfo.IfCorrelDoubleFork == "1" && rtn != null)
                                {
                                    if (sync)
                                        this.ActionComplete(DeviceIdx, Convert.ToInt32(rtn[0]), 1);
                                    else
                                        ccl.SendMonitorTask(Convert.ToInt32(rtn[0]));
                                }
                            }
                        }
                        break;
                    case 4:
                        if (states[1] == 1)
                        {
                            ActionStartRun(DeviceIdx, TaskIdx);
                        }
                        // Kind 4 has no partner handling. Status 2 completes only this monitor
                        // task, as a normal finish with a reset order.
                        if (states[1] == 2)
                        {
                            this.ActionComplete(DeviceIdx, TaskIdx, 1);
                        }
                        break;
                    case 5:
                       

                        break;
                    case 6:
                       
                        break;
                    case 7:
                        {

                        }
                        break;
                    case 8:
                        
                        break;
                    case 9:
                        break;
                    case 10:
                        break;
                    case 11:
                        break;
                    case 12:
                        break;
                    case 13:
                        break;
                    case 14:
                        break;
                    case 15:
                        break;
                    case 16:
                        break;
                    case 17:
                        break;
                    case 18:
                        break;
                }
                #endregion
            }
            else
            {
                // Without a task in the state, device 12028 completes a monitor row that has
                // command 7 or 8 and status 1 and started less than 2 seconds ago. A row started
                // 1.5 s ago is completed; one started 3 s ago is not. An unparsable start time is
                // skipped.
                if (DeviceIdx == 12028)
                {
                    DataView dvStart = dbo.ExceSQL("select F_MonitorIndex ,F_StartTime from T_Monitor_Task where F_DeviceIndex =12028 and F_DeviceCommandIndex in (7,8) and F_Status  =1").Tables[0].DefaultView;
                    if (dvStart.Count > 0)
                    {
                        if (Microsoft.VisualBasic.Information.IsDate(dvStart[0]["F_StartTime"]))
                        {
                            if (Convert.ToDateTime(dvStart[0]["F_StartTime"]).AddSeconds(2) > DateTime.Now)
                            {
                                TaskIdx = Convert.ToInt32(dvStart[0]["F_MonitorIndex"]);
                                ActionComplete(DeviceIdx, TaskIdx, 1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 从当前设备取得所有的光电开关的信息，CSS型的光电传感器，每个设备占一位
        /// </summary>
        public void GetAllLESwitch()
        {
            // Reads the sensor block of the first kind-28 device and draws each visible kind-18
            // sensor from one bit of it. No kind-28 device means nothing is drawn.
            int[] states;
            CCommonFunction ccf = new CCommonFunction();
            DataView dvdw = new DataView();
            int byteIndex = 0;
            char[] bss = { ';' };
            ResourceManager rm1 = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
            char[] bss1 = { '.' };
            string[] resouceStr1;
            string orderinfo;
            string[] img;
            int sensorBit = 0;
            try
            {
                dvdw = dbo.ExceSQL("SELECT F_DeviceIndex,F_DBW2Address FROM T_Base_Device WHERE (F_DeviceKindIndex = 28)").Tables[0].DefaultView;
                if (dvdw.Count > 0)
                {
                    gds = CommModeCreate.CreateGetDeviceState(Convert.ToInt32(dvdw[0]["F_DeviceIndex"]));
                    states = gds.GetDeviceState(Convert.ToInt32(dvdw[0]["F_DeviceIndex"]), 0);
                }
                else return;

                if (states != null)
                {
                    DataSet ds1 = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceKindIndex,F_DBWGetLength, F_DBW2Address, F_DeviceVisual FROM T_Base_Device WHERE (F_DeviceVisual = 1) AND (F_DeviceKindIndex = 18) and (F_DBWGetLength is not NULL) and (F_DBW2Address is not NULL)");
                    DataView dv1 = ds1.Tables[0].DefaultView;
                    int bitIndex = 0;
                    for (int jj = 0; jj < dv1.Count; jj++)
                    {
                        // The byte offset is the sensor address minus the base address. The bit is
                        // F_DBWGetLength×16−1, moved into the next byte when it exceeds 7. With
                        // base 100 and sensor 103: length 0.5 gives byte 3, bit 7; length 0.625
                        // gives bit 9, so byte 4, bit 1.
                        byteIndex = Convert.ToInt32(dv1[jj]["F_DBW2Address"]) - Convert.ToInt32(dvdw[0]["F_DBW2Address"]);
                        if (Convert.ToInt32(Convert.ToDecimal(dv1[jj]["F_DBWGetLength"]) * 16 - 1) > 7)
                        {
                            bitIndex = Convert.ToInt32(Convert.ToDecimal(dv1[jj]["F_DBWGetLength"]) * 16 - 1) - 8;
                            byteIndex++;
                        }
                        else
                        {
                            bitIndex = Convert.ToInt32(Convert.ToDecimal(dv1[jj]["F_DBWGetLength"]) * 16 - 1);
                        }
                        if (byteIndex >= 0)
                        {
                            sensorBit = CCarryConvert.GetBitFromInteger(states[byteIndex], bitIndex);
                        }
                        else
                        {
                            // A sensor address below the base address ends the whole method, so
                            // sensors listed after it are not drawn.
                            return;
                        }
                        orderinfo = GetControl_Picture(Convert.ToInt32(dv1[jj]["F_DeviceIndex"]));
                        if (orderinfo != "")
                        {
                            img = orderinfo.Split(bss);
                            resouceStr1 = img[1].Split(bss1);

                            // Bit 1 shows the sensor with its plain image. Bit 0 hides the
                            // control.
                            if (sensorBit == 1)
                            {
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], true);
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], (Image)rm1.GetObject(resouceStr1[0]));
                            }
                            else
                            {
                                FrmControlMonitor.FormInstance.FlashPanit(img[0], false);
                            }
                        }
                        else
                            continue;
                    }
                }
                else
                {
                    // A null state read shows the communication layer's error text, once, when gds
                    // reports one.
                    if (gds.CommLayerError != null)
                    {
                        if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得所有光电开关的信号时：" + gds.CommLayerError) < 0)
                        {
                            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得所有光电开关的信号时：" + gds.CommLayerError, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("取得所有光电开关的信号时：" + ex.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "取得所有光电开关的信号时：" + ex.Message, true);
                }
            }
        }


        #region GetNextCell 取下一个货位
        ////////////////取下一个货位/////////////////
        private string GetNextCell(int lane, string strcell, string endcell)
        {
            // Start cell "Z-X-Y" gives height Z, row X and column Y. The lane row supplies the
            // bounds: F_StartCol and F_EndCol for rows, and F_LeftY as the highest column.
            char[] bss = { '-' };
            string[] str = strcell.Split(bss);
          
            string[] str1 = endcell.Split(bss);
            
            if (str.Length > 2)
            {
                int M_Row = Convert.ToInt32(str[1]);
                int M_Column = Convert.ToInt32(str[2]);
                int M_High = Convert.ToInt32(str[0]);
                DataView dv = dbo.ExceSQL("select  F_StartCol, F_EndCol ,F_LeftY from T_Base_LaneInfo where F_LaneDeviceIndex =" + lane).Tables[0].DefaultView;
                int M_EndRow = Convert.ToInt32(dv[0]["F_EndCol"]);
                int M_Fork = Convert.ToInt32(dv[0]["F_LeftY"]);
                int M_StartRow = Convert.ToInt32(dv[0]["F_StartCol"]);
                // The row always advances by one. At height 5 it advances once more and keeps
                // stepping past the listed values. From row 13 at height 5 it goes 14, 15, 16, 17
                // and stops at 18.
                M_Row++;
                if (M_High == 5)//取排列地址确定跳列增量，跳行只要加一
                {
                    bool incflag = false;
                    do
                    {
                        M_Row++;//如果后移动1，要移动两格,14-18-28-42-30-16-2-3-15-29-17
                        incflag = false;
                        switch (M_Row)//需跳过空二，从18跳到28
                        {
                            case 2:
                            case 3:
                            case 42:
                            case 15:
                            case 16:
                            case 17:
                            case 28:
                            case 29:
                            case 30:
                            case 43:
                                incflag = true;
                                break;

                        }
                    } while (incflag);//必须跳号
                }
                // A row beyond F_EndCol wraps to F_StartCol. A column beyond F_LeftY wraps to 1.
                // Column and row therefore both move on every call.
                if (M_Row > M_EndRow)
                {
                    M_Row = M_StartRow;
                }
                M_Column++;
                if (M_Column > M_Fork)
                {
                    M_Column = 1;
                }

                dv = dbo.ExceSQL("SELECT * FROM ST_CELL WHERE (FLaneWay=" + lane + ") and F_X=" + M_Row + " and F_Y= " + M_Column + "and F_Z =" + M_High).Tables[0].DefaultView;
                // Returns that cell's FCELLCODE. A missing cell is logged and "1-1-1" is returned.
                // A start cell with fewer than three parts returns "2801;1-1-1", which
                // ReturnManageInfo splits into an end device and a cell.
                if (dv.Count > 0)
                {
                    return dv[0]["FCELLCODE"].ToString();
                }
                else
                {
                    CCarryConvert.WriteDarkCasket("GetNextCell", M_High + "-" + M_Row + "-" + M_Column, string.Empty, string.Empty);
                    return "1-1-1";
                }
            }
            else
            {
                return "2801;1-1-1";
            }
        }
        #endregion

        

        /// <summary>
        /// 取消任务时，该堆垛机任务上箱调度转为正常调度
        /// </summary>
        private void AppendMoveCellOperate(int mti, int fid, int device,int monitorindex)
        {
            // The destination cell is read from the manage task as "Z-X-Y", and its three parts
            // become the new destination parameters.
            string endCell = dbo.GetSingle("SELECT FENDCELL FROM T_Manage_Task WHERE (FID = " + fid + ") AND (F_ManageTaskKindIndex = " + mti + ")").ToString();
            char[] bss = { '-' };
            string[] sts = endCell.Split(bss);
            string forkord;
            DataView dv =  dbo.ExceSQL("select F_NumParam4, F_NumParam5,F_NumParam6, F_RouteID,F_MonitorTaskLevel, F_UseAwayFork, F_TxtParam from T_Monitor_Task where F_MonitorIndex=" + monitorindex).Tables[0].DefaultView;
            // The fork is swapped. A step that used the away fork "1" continues on "0", and any
            // other value continues on "1". The choice is also stored on the manage task, and its
            // exception number is cleared.
            if (dv[0]["F_UseAwayFork"].ToString() == "1") { forkord = "0"; } else { forkord = "1"; }

            dbo.ExecuteSql("update T_Manage_Task set FExceptionNO=NULL,FUseAwayFork='" + forkord + "' where F_ManageTaskKindIndex=" + mti + " and FID=" + fid);

            int tl = int.Parse(dv[0]["F_MonitorTaskLevel"].ToString());
            int rid = int.Parse(dv[0]["F_RouteID"].ToString());
            int fs = int.Parse(dv[0]["F_NumParam4"].ToString());
            int rs = int.Parse(dv[0]["F_NumParam5"].ToString());
            int fw = int.Parse(dv[0]["F_NumParam6"].ToString());
            string txt = dv[0]["F_TxtParam"].ToString();

            // Two monitor steps are inserted with fresh indices from GetMonitorIndex: command 4
            // first, then command 5. Both start at status 0. The old NumParam4-6 become
            // NumParam1-3, so the previous destination becomes the new source.
            int MonitorIndex = ccf.GetMonitorIndex(fid, mti);
            dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status," + 
                                                        "F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4, F_NumParam5, F_NumParam6, F_TxtParam, F_AheadDetect, F_UseAwayFork)" + 
                                                            "VALUES (" + fid + "," + mti + "," + MonitorIndex + "," + tl + "," + device + ",4," + rid + ",0,"+fs + "," +
                rs + "," + fw + "," + sts[0] + ","+ sts[1] +"," + sts[2] + ",'"+ txt +"',NULL,'" + forkord + "')");
              MonitorIndex =ccf.GetMonitorIndex( fid ,mti);
              dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status," + 
                                                            "F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4, F_NumParam5, F_NumParam6, F_TxtParam, F_AheadDetect, F_UseAwayFork)" + 
                                                                "VALUES (" + fid + "," + mti + "," + MonitorIndex + "," + tl + "," + device + ",5," + rid + ",0," + 
                fs + "," +
                rs + "," +
                fw + "," + sts[0] + "," + sts[1] + "," + sts[2] + ",'" + txt + "',NULL,'" + forkord + "')");
        }

        /// <summary>
        /// 记录托盘信息，暂时试用于叠盘
        /// </summary>
        /// <param name="fid">任务号</param>
        /// <param name="enddevice">终点设备</param>
        private void RecordBarCodeForDiePan(int fid, int enddevice)
        {
            // Acts only for tasks ending at device 12853 or 12839 with no exception number. The
            // pallet barcode is appended with a '|' to the bound PLC ask row, so "A1|" plus "B2"
            // gives "A1|B2|". A barcode already contained in the text is only logged.
            StringBuilder sb = new StringBuilder();
            string removePallet = string.Empty;
            int startDevice = 0;
            DataView dv = dbo.ExceSQL("select * from T_Manage_Task t where (t.FENDDEVICE = 12853 or  t.FENDDEVICE =12839)  and FExceptionNO  is  null   and fid =" + fid).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                removePallet = dv[0]["FPALLETBARCODE"].ToString();
                startDevice = Convert.ToInt32(dv[0]["FSTARTDEVICE"]);
                DataView dvl = dbo.ExceSQL("select * from  T_Base_PLC_Ask t where t.F_BindingDevice = " + enddevice).Tables[0].DefaultView;
                if (dvl.Count > 0)
                {
                    if (dvl[0]["F_BarCode"] != System.DBNull.Value || dvl[0]["F_BarCode"].ToString() != string.Empty)
                    {
                        sb.Append(dvl[0]["F_BarCode"].ToString());
                    }
                }
                if (sb.ToString().Contains(removePallet))
                {
                    CCarryConvert.WriteDarkCasket("OPCClient", "记录叠盘信息失败", startDevice.ToString(), "本次记录的叠盘信息：" + removePallet + "已存在");
                    return;
                }
                sb.Append(removePallet).Append("|");
                dbo.ExceSQL("update T_Base_PLC_Ask  set F_BarCode ='" + QuoteText(sb.ToString()) + "' where F_BindingDevice = " + enddevice);
                CCarryConvert.WriteDarkCasket("OPCClient", "记录叠盘信息成功", startDevice.ToString(), sb.ToString());
            }
            
        }

        /// <summary>
        /// 满叠垛发送绿灯指令
        /// </summary>
        /// <param name="fid">调度任务号</param>
        private void SendMsgtoLamp(int fid)
        {
            try
            {
                // Uses SQL Server TOP 1 syntax, and takes the lowest-numbered monitor row of a
                // kind-1 manage task whose FExceptionNO is 990.
                DataView dv = dbo.ExceSQL("select top 1 * from T_Manage_Task inner join T_Monitor_Task  on T_Manage_Task .FID =T_Monitor_Task .F_ManageTaskIndex  where T_Manage_Task .FID =" + fid + " and T_Manage_Task .F_ManageTaskKindIndex =1 and T_Manage_Task .FExceptionNO =990 order by T_Monitor_Task.F_MonitorIndex ").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // When that row runs from 12918 to 12835, "1" is written to DB2 at the byte 4
                    // past device 12835's Dbw2Address. A Dbw2Address of 10 gives the address
                    // "DB2,byte14".
                    if (Convert.ToInt32(dv[0]["F_NumParam1"]) == 12918 && Convert.ToInt32(dv[0]["F_NumParam4"]) == 12835)
                    {
                        StringBuilder[] addr = { new StringBuilder("") };
                        StringBuilder[] val = { new StringBuilder("") };
                        addr[0].Remove(0, addr[0].Length);
                        val[0].Remove(0, val[0].Length);
                        devinfo = CGetInfo.GetDeviceInfo(12835);
                        sdo = CommModeCreate.CreateSendDeviceOrder(12835);
                        addr[0].Append("DB2,byte").Append(Convert.ToString(devinfo.Dbw2Address + 4));
                        val[0].Append("1");
                        sdo.WriteDBData(addr, val, 12835);
                        CCarryConvert.WriteDarkCasket("OPCClient", "条码比对错误，12835出口绿灯亮起", "任务号" + dv[0]["FID"].ToString(), "起点货位" + dv[0]["FSTARTCELL"].ToString() + ";终点设备" + dv[0]["FENDDEVICE"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Static, so the barcode debounce is shared by every CGetState instance. It is keyed by
        /// the NUL-stripped barcode and pruned on each barcode read.
        /// </summary>
        private static Dictionary<string, DateTime> _lastExecTimeDict = new Dictionary<string, DateTime>();

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. Null and DBNull
        /// both become an empty string through Convert.ToString.
        /// </summary>
        private static string QuoteText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }


    }

}
