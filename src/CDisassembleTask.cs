/*
 * Turns pending management tasks (T_Manage_Task rows with FIntoStepOK '0') into ordered device
 * steps in T_Monitor_Task. A background thread from StartListen calls MyTaskIntoSteps until
 * EndListen sets the exit flag. MyTaskIntoSteps reads a priority scheme code from the shared
 * helper and hands the pass to one of five selection strategies. The strategies filter candidates
 * by locks and work in progress, pick a sub-route with a MinRouteID overload, call CreateMonitor
 * to write the steps between TransBegin and TransCommit, then mark the task '1' and may split a
 * paired task through CreateRelativeMonitor. When no route exists and auto-reroute is on,
 * GetUsableDestination files a destination change with the management database instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading;

using Microsoft.VisualBasic;

using DBFactory;
using Model;
using ModuleAPI;

namespace ControlSystem
{
    /// <summary>
    /// Has no instance state. The worker thread, both database handles, the helper object, the
    /// scratch device info and the error text are all static fields. StartListen, EndListen and
    /// every public route and split method therefore share one set of connections and one error
    /// slot, whichever thread calls them.
    /// </summary>
    public static class CDisassembleTask
    {
        #region 私有变量
        /// <summary>
        /// Worker created by StartListen and cleared by EndListen. EndListen tests it for null, so
        /// calling EndListen before any start only sets the exit flag and does nothing else.
        /// </summary>
        private static Thread mythread;
        /// <summary>
        /// Stop flag, read by the loop once per pass. It is volatile so that a write made by the
        /// thread calling EndListen is seen by the worker without a cached copy. It is only tested
        /// between passes, not inside a pass.
        /// </summary>
        private static volatile bool exitThread = false;
        /// <summary>
        /// Last error text. Each catch here overwrites it, either through the property or directly,
        /// so only the most recent failure survives. Nothing in this class clears it after a
        /// successful pass, so an old message can outlive the problem that caused it.
        /// </summary>
        private static string _DisassembleTaskError = "";

        /// <summary>
        /// Main database handle for the control tables: T_Manage_Task, T_Monitor_Task and the
        /// T_Base_* configuration tables. CreateMonitor calls TransBegin and TransCommit on this
        /// same object. The polling loop and any outside caller of the public methods also use it.
        /// </summary>
        private static DBOperator dbo = new DBOperator();
        /// <summary>
        /// Second handle, built from the "ManConnString" and "ManDBFactory" settings. Only
        /// GetUsableDestination uses it, to read IO_Control and to write the reroute request under
        /// a transaction of its own.
        /// </summary>
        private static DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
        /// <summary>
        /// Shared helper. It supplies the priority scheme code, monitor index allocation, device
        /// kind lookups, lane lookups and correlated device data.
        /// </summary>
        private static CCommonFunction ccf = new CCommonFunction();
        
        #endregion
        #region 线程

        /// <summary>
        /// Scratch slot for device info. GetBindingDeviceIndex, GetBindingDeviceIndexOut,
        /// GetBeDetectedDevices, GetSendOutDetect and GetDoubleForkDetect each write it and set it
        /// back to null in finally, so no value is meant to survive from one call to the next.
        /// </summary>
        private static MDevice devinfo;
        /// <summary>
        /// 线程
        /// </summary>
        private static void BeginListen()
        {
            // Worker body. It runs MyTaskIntoSteps again as soon as the previous pass returns,
            // until exitThread becomes true. A failed pass only records its message. Tasks that
            // pass did not finish keep FIntoStepOK '0' and are picked up again on the next pass.
            while (!exitThread)
            {
                try
                {
                    // MyTaskIntoSteps already catches its own exceptions, and so does each
                    // strategy it calls, so this handler only sees what escapes both.
                    MyTaskIntoSteps();
                }
                catch (Exception e)
                {
                    // Only the message is kept. The exception type and stack are discarded, and
                    // the next failure replaces the message.
                    _DisassembleTaskError = e.Message;
                }
            }
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public static void EndListen()
        {
            // The flag is set before the abort. If the worker reaches its loop test first, it then
            // leaves on its own.
            exitThread = true;
            if (mythread != null)
            {
                dbo.Close();
                // Abort raises ThreadAbortException inside the worker. The catch in BeginListen
                // does see it, but the runtime raises it again at the end of that catch, so the
                // loop does not go on.
                mythread.Abort();
                mythread = null;
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        public static void StartListen()
        {
            // Cleared first. Otherwise a thread started after EndListen would read the stale true
            // value and leave its loop at once.
            exitThread = false;
            mythread = new Thread(new ThreadStart(BeginListen));
            // A background thread does not keep the process alive, so the application can exit
            // without EndListen having been called.
            mythread.IsBackground = true;
            mythread.Start();
        }
        #endregion
        /// <summary>
        /// Public read and write access to the last error text. Writes through this property and
        /// writes straight to _DisassembleTaskError reach the same field, and the helpers below use
        /// both forms.
        /// </summary>
        public static string DisassembleTaskError
        {
            get
            {
                return _DisassembleTaskError;
            }
            set
            {
                _DisassembleTaskError = value;
            }
        }

        /// <summary>
        /// 方法：按任务优先方案选择拆分方法,并通知相应的方法进行步骤分配
        /// </summary>
        public static void MyTaskIntoSteps()
        {
            try
            {
                // The code returned by SelectTaskPriPrecept picks the strategy for this whole
                // pass. Any value other than 0, 1, 12, 2 or 21 makes the pass do nothing, and the
                // loop simply calls again.
                int type = ccf.SelectTaskPriPrecept();
                // Case 0 takes every unsplit task by FTASKLEVEL. Cases 1 and 2 take every unsplit
                // task with control type 1 rows first or last. Cases 12 and 21 go stacker by
                // stacker: they split inbound work, then interleave outbound work while the
                // stacker is running an inbound step.
                switch (type)
                {
                    case 0://单人
                        SelectTask_ManPRI();
                        break;
                    case 1://入
                        SelectTask_OnlyIn();
                        break;
                    case 12://入外
                        SelectTask_InSubjoinOut();
                        break;
                    case 2://外
                        SelectTask_OnlyOut();
                        break;
                    case 21://外入
                        SelectTask_OutSubjoinIn();
                        break;
                }
            }
            catch (Exception e)
            {
                // Only errors thrown outside the strategies reach this catch, because each
                // strategy records its own errors and returns normally.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.MyTaskIntoSteps时发生错误:" + e.Message;
            }
        }

        #region 入：入外。出：外。出入：外入
        private static void SelectTask_ManPRI()
        {
            // Walks every unsplit task in this order: FTASKLEVEL descending, then kind, begin time
            // and FID. It splits each task that passes the lock and busy checks. A skipped task is
            // not marked, so the next pass tries it again at the same place in the order.
            try
            {
                //选择外调度已经下来而本系统还未分解成步骤的命令
                string strSQL = "select * from T_Manage_Task where  FIntoStepOK='0' order by FTASKLEVEL desc,F_ManageTaskKindIndex asc,FBEGTIME asc, FID asc ";
                // The list is read once per pass. Tasks written to T_Manage_Task while the loop
                // runs wait for the next pass.
                DataView dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                DataView tDV = new DataView();
                DataView MDV = new DataView();
                MDevice mdevinfo;

                // Sub-route chosen for the current row. MinRouteID returns -1 when no usable route
                // exists, when every candidate is blocked, or when the query fails.
                int routeIDSub = 0;
                for (int i = 0; i < dv.Count; i++)
                {
                    //1.源设备被锁不下达
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "1") //入出库命令码
                    {
                        // For control type 1, marked in/out by the inline comment, the task is
                        // held back while its FSTARTDEVICE row in T_Base_Device has F_LockedState
                        // above 0.
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTARTDEVICE"]?.ToString() + @" and F_LockedState>0";
                        
                        MDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (MDV.Count > 0) continue;
                    }
                    //2.1设备已经在调度执行，不下达命令
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        // For control type 2, the task is skipped while the stacker has a monitor
                        // row with F_Status above 0 for the same task kind. The match is on kind
                        // and device, not on FID, so a running step of another task of that kind
                        // on this stacker also holds this one back.
                        strSQL = @"SELECT F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status FROM T_Monitor_Task where F_ManageTASKKINDINDEX=" + dv[i]["F_ManageTASKKINDINDEX"]?.ToString() +
                       @" and F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() + @" and F_Status>0 ";
                        tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDV.Count > 0) continue;
                    }
                    //2.锁定堆垛机不能出库
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        // A type 2 task also waits while its stacker row is locked (F_LockedState
                        // above 0) or reserved (F_ManTaskReserve above 0).
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() + @" and (F_LockedState>0 or F_ManTaskReserve>0)";

                        MDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (MDV.Count > 0) continue;
                    }
                    //3.同一设备同一时间出库任务唯一性,确保出库调度任务先后顺序
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        // Holds a type 2 task back while another type 2 task with the same
                        // FENDDEVICE and FSTACK is split ('1') but still has FStatus 0. Example:
                        // two outbound tasks go to one destination from one stacker. The first is
                        // split and marked '1', and the second stays '0' until the first's FStatus
                        // moves above 0.
                        strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + dv[i]["FENDDEVICE"]?.ToString() +
                            @") and (FSTACK = " + dv[i]["FSTACK"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                        MDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (MDV.Count > 0) continue;
                        //获得摆渡车信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            //创建出库摆渡车调度任务
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                GetOutDoubleForkTask(dv[i]);
                            }
                        }  
                    }
                    //4.选择路线，否则选选下个任务
                    routeIDSub = MinRouteID(Convert.ToInt32(dv[i]["FSTARTDEVICE"]), Convert.ToInt32(dv[i]["FENDDEVICE"]));
                    if (routeIDSub == -1)
                    {
                        // With auto-reroute switched on ("1"), a request for another destination
                        // is filed. Either way, the task is skipped for this pass.
                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                        {
                            GetUsableDestination(dv[i]);
                        }
                        continue;
                    }
                    //5.拆分任务
                    if (CreateMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]), routeIDSub, dv[i], 0) > 0)
                    {
                        // CreateMonitor returns 1 only after TransCommit, so the task is marked
                        // '1' only when its steps are stored. A 0 return leaves the row at '0' for
                        // another try on a later pass.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv[i]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv[i]["F_ManageTaskKindIndex"]?.ToString());
                        //获得堆垛机信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            //创建相关摆渡车调度任务
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                // Splits the paired task right after this one, so both sets of
                                // steps exist before the next task in the list is looked at.
                                // CreateRelativeMonitor returns without writing when no partner is
                                // linked.
                                CreateRelativeMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]));
                            }
                        }     
                    }

                }
                // Drops the references to the last filter results. Nothing reads them afterwards.
                tDV = null;
                MDV = null;
            }
            catch (Exception e)
            {
                // An exception ends the pass at the failing row. Rows after it in the list keep
                // '0' and are reached on a later pass.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.SelectTask_ManPRI时发生错误:" + e.Message;
            }
        }
        /// <summary>
        /// 方法：费出库，无出入调度，优先进行出库调度
        /// </summary>
        private static void SelectTask_OnlyIn()
        {
            // Uses the same filters and split steps as the single-priority strategy, but orders
            // the list by FCONTROLTASKTYPE ascending. At any priority, every type 1 task is
            // therefore considered before any type 2 task, and FTASKLEVEL plays no part in the
            // order.
            try
            {
                MDevice mdevinfo;

                #region 1.1获取调度任务
                //选择外调度已经下来而本系统还未分解成步骤的命令
                string strSQL = "select * from T_Manage_Task where  FIntoStepOK='0' order by FCONTROLTASKTYPE asc, F_ManageTaskKindIndex asc,FBEGTIME asc, FID asc ";
                // Example of the order: an older type 2 row and a newer type 1 row of the same
                // kind come back with the type 1 row first, because control type is sorted before
                // begin time.
                DataView dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                #endregion

                int routeIDSub;
                // Every row in the snapshot is visited once. A row that fails a check is skipped
                // with continue and stays unsplit.
                for (int i = 0; i < dv.Count; i++)
                {
                    #region 删选调度任务
                    //1.源设备被锁不下达
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "1") //入出库命令码
                    {
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTARTDEVICE"]?.ToString() +
                            @" and F_LockedState>0";
                        // Inbound rows are tested on their start device, while the outbound tests
                        // below use FSTACK, the stacker.
                        DataView tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDv.Count > 0) continue;
                    }
                    //2.1设备已经在调度执行，不下达命令
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        strSQL = @"SELECT F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status FROM T_Monitor_Task where F_ManageTASKKINDINDEX=" + dv[i]["F_ManageTASKKINDINDEX"]?.ToString() +
                            @" and F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() + @" and F_Status>0";
                        // Like the single-priority check, this matches on task kind and stacker
                        // only. A running step of a different task of the same kind therefore also
                        // holds this one back.
                        DataView tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDV.Count > 0) continue;
                    }
                    //2.锁定堆垛机不能出库
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() +
                            @" and (F_LockedState>0 or F_ManTaskReserve>0)";
                        // Outbound work waits on a locked or reserved stacker. Inbound work is not
                        // tested against the stacker here.
                        DataView tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDv.Count > 0) continue;
                    }
                    //3.同一设备同一时间出库任务唯一性
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        // Allows only one split-but-unstarted outbound task per stacker and
                        // destination at a time. Newer ones for the same pair wait until the
                        // earlier one leaves FStatus 0.
                        strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + dv[i]["FENDDEVICE"]?.ToString() +
                            @") and (FSTACK = " + dv[i]["FSTACK"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                        DataView tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDv.Count > 0) continue;
                        //获得摆渡车信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            //创建出库摆渡车调度任务
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                // Pairing is done before the route check, the same as in the
                                // single-priority strategy.
                                GetOutDoubleForkTask(dv[i]);
                            }
                        }
                    }
                    #endregion

                    // Route choice ignores FUseAwayFork in this strategy.
                    routeIDSub = MinRouteID(Convert.ToInt32(dv[i]["FSTARTDEVICE"]), Convert.ToInt32(dv[i]["FENDDEVICE"]));
                    if (routeIDSub == -1) 
                    {
                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                        {
                            GetUsableDestination(dv[i]);
                        }
                        continue;
                    }
                    //拆分任务
                    if (CreateMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]), routeIDSub, dv[i], 0) > 0)
                    {
                        // The task is marked only after CreateMonitor has committed its rows.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv[i]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv[i]["F_ManageTaskKindIndex"]?.ToString());
                        //获得堆垛机信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            //创建相关摆渡车调度任务
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                // The partner's own steps are written right away, using the
                                // fork-aware route choice inside CreateRelativeMonitor.
                                CreateRelativeMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]));
                            }
                        }         
                    }
                    
                }
            }
            catch (Exception e)
            {
                // A failure ends this pass. Unvisited rows keep '0'.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.SelectTask_OnlyIn时发生错误:" + e.Message;
            }
        }
        /// <summary>
        /// 方法：出入库务交叉进行，优先进行入库调度，再搜索出库调度
        /// </summary>
        private static void SelectTask_InSubjoinOut()
        {
            // Works stacker by stacker from T_Base_StackInfo. For each stacker it first splits
            // every pending inbound task. It then looks for an inbound step with command 5 in
            // status 1 or 2 on that stacker. If one is running, outbound tasks are interleaved one
            // destination at a time and pulled to level 9. If not, all unsplit tasks of the
            // stacker are split in priority order. Tasks with no stacker, or of control type 3,
            // are handled last.
            try
            {
                #region 1.0 获得所有堆垛机编号
                string strSQL = "SELECT F_StackIndex FROM T_Base_StackInfo";
                // Only the stacker indexes are read here. Each stacker's tasks are fetched inside
                // the loop.
                DataView dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                DataView nDV = new DataView(), tDV = new DataView();
                DataView kV = new DataView(), ckV = new DataView();
                DataView DV = new DataView();
                MDevice mdevinfo;
                #endregion

                // Shared by every branch below. Each branch sets it before reading it.
                int routeIDSub = -1;
                for (int i = 0; i < dv.Count; i++)
                {
                    #region 1.1 查找堆垛机 入库 调度

                    // Pending inbound tasks of this stacker, highest level first, then oldest.
                    // Unlike outbound rows, no lock or busy checks are applied to them.
                    strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTATUS = 0) AND (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                        ") AND (FCONTROLTASKTYPE = 1) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                    nDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;

                    // Each inbound row is routed and split on its own. A row with no route is
                    // skipped without stopping the others.
                    for (int j = 0; j < nDV.Count; j++)
                    {
                        //选择路线
                        routeIDSub = MinRouteID(Convert.ToInt32(nDV[j]["FSTARTDEVICE"]), Convert.ToInt32(nDV[j]["FENDDEVICE"]), nDV[j]["FUseAwayFork"]);
                        // The fork-aware overload keeps only routes whose F_UseAwayFork fits the
                        // task's value before it scores them.
                        if (routeIDSub == -1)
                        {
                            //设备故障就自动修改路口
                            if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                            {
                                GetUsableDestination(nDV[j]);
                            }
                            continue;
                        }
                        //拆分一个任务
                        if (CreateMonitor(Convert.ToInt32(nDV[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(nDV[j]["FID"]), routeIDSub, nDV[j], 0) > 0)
                        {
                            // The task is marked only after a committed split.
                            dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + nDV[j]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + nDV[j]["F_ManageTaskKindIndex"]?.ToString());
                            //获得堆垛机信息
                            mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(nDV[j]["FSTACK"]));
                            //判断该堆垛机是否存在相关摆渡车
                            if (mdevinfo != null)
                            {
                                if (mdevinfo.IfCorrelDoubleFork == "1")
                                {
                                    //创建子任务
                                    CreateRelativeMonitor(Convert.ToInt32(nDV[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(nDV[j]["FID"]));
                                }
                            }
                        }
                    }
                    #endregion

                    #region 1.2 查找堆垛机正在执行的入库取货任务
                    // Finds monitor steps on this stacker that have command 5, status 1 or 2, and
                    // an inbound parent task. CreateMonitor writes command 5 as the second of the
                    // two stacker rows. Any such row sends the stacker into the interleaving
                    // branch below.
                    strSQL = @"SELECT T_Monitor_Task.F_MonitorIndex FROM T_Monitor_Task ,T_Manage_Task WHERE  (T_Monitor_Task.F_ManageTaskIndex = T_Manage_Task.FID AND 
                        T_Monitor_Task.F_ManageTASKKINDINDEX = T_Manage_Task.F_ManageTaskKindIndex) And  (T_Monitor_Task.F_Status = 1 OR T_Monitor_Task.F_Status = 2) AND 
                        F_DeviceCommandIndex=5 and (T_Monitor_Task.F_DeviceIndex = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (T_Manage_Task.FCONTROLTASKTYPE = 1)";
                    tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                    #endregion

                    if (tDV.Count > 0)
                    {
                        #region 2.0 查找是否有出库调度进行
                        // Checks whether this stacker already has an outbound task that is split
                        // but not started.
                        strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                           @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                        tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        #endregion

                        // None is pending, so only the single top unsplit outbound task is
                        // considered this pass.
                        if (tDV.Count <= 0) //还没有出库调度进行
                        {
                            #region 3.2 拆分出库调度任务
                            strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                               ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                            tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            // Only tDV[0] is used, so at most one outbound task per stacker is
                            // split per pass in this branch.
                            if (tDV.Count > 0)
                            {
                                //选择路线
                                routeIDSub = MinRouteID(Convert.ToInt32(tDV[0]["FSTARTDEVICE"]), Convert.ToInt32(tDV[0]["FENDDEVICE"]), tDV[0]["FUseAwayFork"]);
                                if (routeIDSub == -1)
                                {
                                    if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                    {
                                        GetUsableDestination(tDV[0]);
                                    }
                                    // With no route, a reroute may be requested, then the loop
                                    // moves on to the next stacker.
                                    continue;
                                }
                                //获得堆垛机信息
                                mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDV[0]["FSTACK"]));
                                //判断该堆垛机是否存在相关摆渡车
                                if (mdevinfo != null)
                                {
                                    if (mdevinfo.IfCorrelDoubleFork == "1")
                                    {
                                        // The pairing reads tDV[0] as it was fetched. The later
                                        // CreateRelativeMonitor call re-reads the link from the
                                        // database.
                                        GetOutDoubleForkTask(tDV[0]);
                                    }
                                }
                                //拆分一个任务
                                if (CreateMonitor(Convert.ToInt32(tDV[0]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDV[0]["FID"]), routeIDSub, tDV[0], 0) > 0)
                                {
                                    // Level 100 is kept, and anything else becomes 9, whether it
                                    // was lower or higher. Example: FTASKLEVEL 3 becomes 9, 12
                                    // becomes 9, and 100 stays 100.
                                    int num = Convert.ToInt32(tDV[0]["FTASKLEVEL"]) == 100 ? 100 : 9;
                                    dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1',FTASKLEVEL=" + num.ToString() + " where  FID=" + tDV[0]["FID"]?.ToString() +
                                    " and F_ManageTaskKindIndex=" + tDV[0]["F_ManageTaskKindIndex"]?.ToString());
                                    // The new monitor rows follow the same rule. Every row of this
                                    // task that is not at 100 gets F_MonitorTaskLevel 9.
                                    dbo.ExceSQL(@"update dbo.T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" +
                                        tDV[0]["F_ManageTaskKindIndex"]?.ToString() + @" and F_ManageTaskIndex=" + tDV[0]["FID"]?.ToString());
                                    //判断是否存在相关摆渡车
                                    if (mdevinfo != null)
                                    {
                                        if (mdevinfo.IfCorrelDoubleFork == "1")
                                        {
                                            //创建子任务
                                            CreateRelativeMonitor(Convert.ToInt32(tDV[0]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDV[0]["FID"]));
                                        }
                                    }  
                                }
                            }
                            #endregion
                        }
                        else //有出库调度进行
                        {
                            #region 3.3 拆分出库调度任务
                            // An outbound task is already pending, so each unsplit outbound task
                            // of this stacker is tried in turn.
                            strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                               ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                            kV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            if (kV.Count > 0)
                            {
                                // Visits the unsplit outbound tasks in level then age order. Each
                                // one passes the destination check below on its own.
                                for (int k = 0; k < kV.Count; k++)
                                {
                                    //查找堆垛机指向该目标设备是否有出库任务在进行
                                    strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + kV[k]["FENDDEVICE"]?.ToString() +
                                        @") and (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc";
                                    ckV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                                    // Skips a destination that already has a split-but-unstarted
                                    // outbound task on this stacker. A task split earlier in this
                                    // same loop counts too, because it was just marked '1'. So
                                    // each destination gets at most one new split per pass.
                                    if (ckV.Count > 0) continue;

                                    //选择路线
                                    routeIDSub = MinRouteID(Convert.ToInt32(kV[k]["FSTARTDEVICE"]), Convert.ToInt32(kV[k]["FENDDEVICE"]), kV[k]["FUseAwayFork"]);
                                    if (routeIDSub == -1)
                                    {
                                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                        {
                                            GetUsableDestination(kV[k]);
                                        }
                                        continue;
                                    }
                                    //获得堆垛机信息
                                    mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(kV[k]["FSTACK"]));
                                    //判断该堆垛机是否存在相关摆渡车
                                    if (mdevinfo != null)
                                    {
                                        if (mdevinfo.IfCorrelDoubleFork == "1")
                                        {
                                            GetOutDoubleForkTask(kV[k]);
                                        }
                                    }
                                    //拆分一个任务
                                    if (CreateMonitor(Convert.ToInt32(kV[k]["F_ManageTaskKindIndex"]), Convert.ToInt32(kV[k]["FID"]), routeIDSub, kV[k], 0) > 0)
                                    {
                                        // Same level rule as above: 100 stays, anything else
                                        // becomes 9.
                                        int num = Convert.ToInt32(kV[k]["FTASKLEVEL"]) == 100 ? 100 : 9;
                                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1',FTASKLEVEL=" + num.ToString() + " where  FID=" + kV[k]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + kV[k]["F_ManageTaskKindIndex"]?.ToString());
                                        // The task's monitor rows below 100 or above it are moved
                                        // to level 9. Rows at exactly 100 are left alone.
                                        dbo.ExceSQL(@"update T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" +
                                            kV[k]["F_ManageTaskKindIndex"]?.ToString() + @" and F_ManageTaskIndex=" + kV[k]["FID"]?.ToString());
                                        //判断是否存在相关摆渡车
                                        if (mdevinfo != null)
                                        {
                                            if (mdevinfo.IfCorrelDoubleFork == "1")
                                            {
                                                //创建子任务
                                                CreateRelativeMonitor(Convert.ToInt32(kV[k]["F_ManageTaskKindIndex"]), Convert.ToInt32(kV[k]["FID"]));
                                            }
                                        } 
                                    }
                                }
                            }
                            else
                            {
                                //没有未拆分的出库调度,进行中的出库优先级设置为9
                                ckV = dbo.ExceSQL("select * from T_Manage_Task  WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                                ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0)").Tables[0].DefaultView;
                                // Nothing is left to split, so the pending outbound tasks (split,
                                // FStatus 0) are pulled to level 9 together with their monitor
                                // rows. Rows at 100 keep 100.
                                for (int j = 0; j < ckV.Count; j++)
                                {
                                    dbo.ExceSQL(@"update T_Manage_Task set FTASKLEVEL=9 WHERE (FTASKLEVEL<>100) and  F_ManageTASKKINDINDEX=" + ckV[j]["F_ManageTaskKindIndex"]?.ToString() +
                                       @" and FID=" + ckV[j]["FID"]?.ToString());
                                    dbo.ExceSQL(@"update T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" + ckV[j]["F_ManageTaskKindIndex"]?.ToString() +
                                        @" and F_ManageTaskIndex=" + ckV[j]["FID"]?.ToString());
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        #region 1.3 源设备在该堆垛机上的调度
                        // No inbound drop is running, so every unsplit task of this stacker is
                        // taken: highest level first, and at equal level the lower control type
                        // first.
                        strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                           ") AND (FIntoStepOK = '0')  order by FTASKLEVEL desc, FCONTROLTASKTYPE asc,FBEGTIME asc";
                        tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        for (int j = 0; j < tDV.Count; j++)
                        {
                            //调度是出库调度
                            if (tDV[j]["FCONTROLTASKTYPE"].ToString() == "2")
                            {
                                //查找堆垛机指向该目标设备是否有出库任务在进行
                                strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + tDV[j]["FENDDEVICE"]?.ToString() +
                                    @") and (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc";
                                DV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                                if (DV.Count > 0) continue;

                                //查找堆垛机是否有任务在执行
                                strSQL = @"SELECT F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status FROM T_Monitor_Task where F_DeviceIndex=" + tDV[j]["FSTACK"]?.ToString() +
                                   @" and F_Status>0 ";
                                DV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                                if (DV.Count > 0) continue;

                                //查找堆垛机是否被锁定
                                strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + tDV[j]["FSTACK"]?.ToString() +
                                    @" and (F_LockedState>0 or F_ManTaskReserve>0)";
                                DataView ptDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                                // A locked or reserved stacker also holds the outbound task back.
                                if (ptDv.Count > 0) continue;

                                //获得堆垛机信息
                                mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDV[j]["FSTACK"]));
                                //判断该堆垛机是否存在相关摆渡车
                                if (mdevinfo != null)
                                {
                                    if (mdevinfo.IfCorrelDoubleFork == "1")
                                    {
                                        // Pairing is done before the route check. It can therefore
                                        // be recorded for a task that the route check then skips.
                                        GetOutDoubleForkTask(tDV[j]);
                                    }
                                }
                            }

                            //选择路线
                            routeIDSub = MinRouteID(Convert.ToInt32(tDV[j]["FSTARTDEVICE"]), Convert.ToInt32(tDV[j]["FENDDEVICE"]), tDV[j]["FUseAwayFork"]);
                            // No route: an optional reroute request is filed, then the next task
                            // of this stacker is tried.
                            if (routeIDSub == -1)
                            {
                                if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                {
                                    GetUsableDestination(tDV[j]);
                                }
                                continue;
                            }
                            //拆分一个任务
                            if (CreateMonitor(Convert.ToInt32(tDV[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDV[j]["FID"]), routeIDSub, tDV[j], 0) > 0)
                            {
                                // The task is marked only after a committed split.
                                dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + tDV[j]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + tDV[j]["F_ManageTaskKindIndex"]?.ToString());
                                //获得堆垛机信息
                                mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDV[j]["FSTACK"]));
                                //判断是否存在相关摆渡车
                                if (mdevinfo != null)
                                {
                                    if (mdevinfo.IfCorrelDoubleFork == "1")
                                    {
                                        //创建子任务
                                        CreateRelativeMonitor(Convert.ToInt32(tDV[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDV[j]["FID"]));
                                    }
                                } 
                            }
                        }
                        #endregion
                    }
                }

                #region 2.1 没有具体堆垛机的调度任务 分解 
                // Runs after the stacker loop and re-queries the table, so tasks split above
                // already carry '1' and are not taken twice. FSTACK <= 0 covers tasks with no
                // stacker yet. CreateMonitor fills in their stacker once the route passes one.
                strSQL = "SELECT * FROM T_Manage_Task WHERE ((FSTACK <= 0)or(FCONTROLTASKTYPE = 3)) AND (FIntoStepOK = '0')  order by FTASKLEVEL desc, FCONTROLTASKTYPE asc,FBEGTIME asc";
                dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                // Each such task is routed with its own fork value and split independently.
                for (int i = 0; i < dv.Count; i++)
                {
                    //选择路线
                    routeIDSub = MinRouteID(Convert.ToInt32(dv[i]["FSTARTDEVICE"]), Convert.ToInt32(dv[i]["FENDDEVICE"]), dv[i]["FUseAwayFork"]);
                    if (routeIDSub == -1)
                    {
                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                        {
                            GetUsableDestination(dv[i]);
                        }
                        continue;
                    }
                    //拆分一个任务
                    if (CreateMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]), routeIDSub, dv[i], 0) > 0)
                    {
                        // The task is marked only after a committed split.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv[i]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv[i]["F_ManageTaskKindIndex"]?.ToString());
                        //获得堆垛机信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                //创建子任务
                                CreateRelativeMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]));
                            }
                        } 
                    }
                }
                #endregion
                // Drops the view references. This has no effect on results.
                dv = null;
                nDV = null;
                tDV = null;
                kV = null;
                ckV = null;
                DV = null;
            }
            catch (Exception e)
            {
                // A failure ends the pass at the failing step. Work already committed stays
                // committed.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.SelectTask_InSubjoinOut时发生错误:" + e.Message;
            }
        }
        /// <summary>
        /// 方法：出库务，无入库调度，只求出库调度
        /// </summary>
        private static void SelectTask_OnlyOut()
        {
            // Uses the same checks as the inbound-first strategy, with the order reversed:
            // FCONTROLTASKTYPE descending. Control type 3 rows therefore come first, then 2, then
            // 1, each group by kind, begin time and FID.
            try
            {
                #region 1.1获取未分解调度任务
                //选择外调度已经下来而本系统还未分解成步骤的命令
                string strSQL = "select * from T_Manage_Task where  FIntoStepOK='0' order by FCONTROLTASKTYPE desc, F_ManageTaskKindIndex asc,FBEGTIME asc, FID asc ";
                // Example: rows of types 1, 2 and 3 with equal other keys come back as 3, 2, 1.
                DataView dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                #endregion

                int routeIDSub;
                MDevice mdevinfo;
                // Each row is visited once. A failed check skips the row without marking it.
                for (int i = 0; i < dv.Count; i++)
                {
                    #region 1.2 调度任务排除条件
                    //1.源设备被锁不下达
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "1") //入出库命令码
                    {
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTARTDEVICE"]?.ToString() +
                            @" and F_LockedState>0";

                        // Inbound tasks wait while their start device is locked.
                        DataView tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDV.Count > 0) continue;
                    }
                    //2.1设备已经在调度执行，不下达命令
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        strSQL = @"SELECT F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status FROM T_Monitor_Task where F_ManageTASKKINDINDEX=" + dv[i]["F_ManageTASKKINDINDEX"]?.ToString() +
                        @" and F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() + @" and F_Status>0 ";
                        // The running check matches on kind and stacker, not on FID.
                        DataView tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDV.Count > 0) continue;
                    }
                    //2.锁定堆垛机不能出库
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["FSTACK"]?.ToString() +
                            @" and (F_LockedState>0 or F_ManTaskReserve>0)";
                        // A locked or reserved stacker holds back outbound work only.
                        DataView tDV = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        if (tDV.Count > 0) continue;
                    }
                    //3.同一设备同一时间出库任务唯一性
                    if (dv[i]["FCONTROLTASKTYPE"].ToString() == "2")
                    {
                        strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + dv[i]["FENDDEVICE"]?.ToString() +
                            @") and (FSTACK = " + dv[i]["FSTACK"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                        DataView tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        // Only one pending outbound task per stacker and destination may be split
                        // at a time.
                        if (tDv.Count > 0) continue;
                        //获得摆渡车信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null)
                        {
                            //创建出库摆渡车调度任务
                            if (mdevinfo.IfCorrelDoubleFork == "1")
                            {
                                // Pairing is done before route choice, as in the other whole-list
                                // strategies.
                                GetOutDoubleForkTask(dv[i]);
                            }
                        } 
                    }
                    #endregion

                    // 选择路线
                    routeIDSub = MinRouteID(Convert.ToInt32(dv[i]["FSTARTDEVICE"]), Convert.ToInt32(dv[i]["FENDDEVICE"]));
                    // No route: an optional reroute request, then the next row.
                    if (routeIDSub == -1)
                    {
                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                        {
                            GetUsableDestination(dv[i]);
                        }
                        continue;
                    }

                    //拆分出库调度任务
                    if (CreateMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]), routeIDSub, dv[i], 0) > 0)
                    {
                        // The task is marked only after CreateMonitor has committed.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv[i]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv[i]["F_ManageTaskKindIndex"]?.ToString());
                        //获得堆垛机信息
                        mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(dv[i]["FSTACK"]));
                        //判断该堆垛机是否存在相关摆渡车
                        if (mdevinfo != null && mdevinfo.IfCorrelDoubleFork == "1")
                        {
                            //创建相关摆渡车调度任务
                            CreateRelativeMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]));
                        } 
                    }
                }
            }
            catch (Exception e)
            {
                // A failure ends this pass. Remaining rows are retried later.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.SelectTask_OnlyOut时发生错误:" + e.Message;
            }
        }
        /// <summary>
        /// 方法：出入库集合调度竞争，优先级呼出库调度拆分
        /// </summary>
        private static void SelectTask_OutSubjoinIn()
        {
            // Works stacker by stacker like the type-12 strategy, with three differences. In the
            // no-pending branch, the split outbound task keeps its FTASKLEVEL and only its monitor
            // rows go to 9. When no inbound drop is running, only unsplit outbound tasks with
            // FSTATUS 0 are split. The closing no-stacker pass excludes start device 16003 and
            // calls CreateRelativeMonitor without checking the stacker's flag.
            try
            {
                #region 1.0 获得所有堆垛机编号
                string strSQL = "SELECT F_StackIndex FROM T_Base_StackInfo";
                // Stacker indexes only. The tasks of each stacker are read inside the loop.
                DataView dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                #endregion

                int routeIDSub = -1;
                for (int i = 0; i < dv.Count; i++)
                {
                    #region 1.0 查询堆垛机入库调度
                    // Pending inbound tasks of this stacker, highest level first. No lock or busy
                    // checks apply to them.
                    strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTATUS = 0) AND (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                            ") AND (FCONTROLTASKTYPE = 1) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";

                    DataView nDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;

                    // Each inbound task is routed and split on its own. A failure to route skips
                    // only that task.
                    for (int j = 0; j < nDv.Count; j++)
                    {
                        //选择路线
                        routeIDSub = MinRouteID(Convert.ToInt32(nDv[j]["FSTARTDEVICE"]), Convert.ToInt32(nDv[j]["FENDDEVICE"]), nDv[j]["FUseAwayFork"]);
                        if (routeIDSub == -1)
                        {
                            //设备故障就自动修改路口
                            if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                            {
                                GetUsableDestination(nDv[j]);
                            }
                            continue;
                        }
                        // 拆分一个入库分类调度任务
                        if (CreateMonitor(Convert.ToInt32(nDv[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(nDv[j]["FID"]), routeIDSub, nDv[j], 0) > 0)
                        {
                            // The task is marked only after a committed split.
                            dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + nDv[j]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + nDv[j]["F_ManageTaskKindIndex"]?.ToString());
                            //获得堆垛机信息
                            MDevice mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(nDv[j]["FSTACK"]));
                            //判断该堆垛机是否存在相关摆渡车
                            if (mdevinfo != null)
                            {
                                if (mdevinfo.IfCorrelDoubleFork == "1")
                                {
                                    //创建子任务
                                    CreateRelativeMonitor(Convert.ToInt32(nDv[j]["F_ManageTaskKindIndex"]), Convert.ToInt32(nDv[j]["FID"]));
                                }
                            }   
                        }
                    }
                    #endregion

                    #region 1.1 查询堆垛机正在执行的入库取货任务
                    // Same test as the type-12 strategy: a command 5 step in status 1 or 2 on this
                    // stacker whose parent is an inbound task.
                    strSQL = "SELECT T_Monitor_Task.F_MonitorIndex FROM T_Monitor_Task ,T_Manage_Task WHERE  (T_Monitor_Task.F_ManageTaskIndex = T_Manage_Task.FID AND  T_Monitor_Task.F_ManageTASKKINDINDEX = T_Manage_Task.F_ManageTaskKindIndex) And  (T_Monitor_Task.F_Status = 1 OR T_Monitor_Task.F_Status = 2) AND F_DeviceCommandIndex=5 and (T_Monitor_Task.F_DeviceIndex = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (T_Manage_Task.FCONTROLTASKTYPE = 1)";
                    
                    DataView tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                    #endregion

                    if (tDv.Count > 0)
                    {
                        #region 2.0 查询出库调度任务是否已经下达
                        strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                           @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                        // Looks for an outbound task of this stacker that is split but still has
                        // FStatus 0.
                        tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        #endregion

                        // None pending: at most the single top unsplit outbound task is split.
                        if (tDv.Count <= 0) //出库调度任务尚未下达
                        {
                            #region 3.0 拆分出库调度任务
                            strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                               ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                            tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            if (tDv.Count > 0)
                            {
                                //选择路线
                                routeIDSub = MinRouteID(Convert.ToInt32(tDv[0]["FSTARTDEVICE"]), Convert.ToInt32(tDv[0]["FENDDEVICE"]), tDv[0]["FUseAwayFork"]);
                                if (routeIDSub == -1)
                                {
                                    if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                    {
                                        GetUsableDestination(tDv[0]);
                                    }
                                    // With no route, the loop moves on to the next stacker after
                                    // an optional reroute request.
                                    continue;
                                }
                                //获得堆垛机信息
                                MDevice mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDv[0]["FSTACK"]));
                                //判断该堆垛机是否存在相关摆渡车
                                if (mdevinfo != null)
                                {
                                    if (mdevinfo.IfCorrelDoubleFork == "1")
                                    {
                                        GetOutDoubleForkTask(tDv[0]);
                                    }
                                }
                                // 拆分一个出库调度任务
                                if (CreateMonitor(Convert.ToInt32(tDv[0]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[0]["FID"]), routeIDSub, tDv[0], 0) > 0)
                                {
                                    // Unlike the type-12 strategy, the task's own FTASKLEVEL is
                                    // left unchanged here. Only its monitor rows drop to 9, and
                                    // rows at 100 stay at 100.
                                    dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + tDv[0]["FID"]?.ToString() +
                                        " and F_ManageTaskKindIndex=" + tDv[0]["F_ManageTaskKindIndex"]?.ToString());
                                    dbo.ExceSQL(@"update dbo.T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" +
                                        tDv[0]["F_ManageTaskKindIndex"]?.ToString() + @" and F_ManageTaskIndex=" + tDv[0]["FID"]?.ToString());
                                    //获得堆垛机信息
                                    mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDv[0]["FSTACK"]));
                                    //判断该堆垛机是否存在相关摆渡车
                                    if (mdevinfo != null)
                                    {
                                        if (mdevinfo.IfCorrelDoubleFork == "1")
                                        {
                                            //创建相关摆渡车调度任务
                                            CreateRelativeMonitor(Convert.ToInt32(tDv[0]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[0]["FID"]));
                                        }
                                    }   
                                }
                            }
                            #endregion
                        }
                        else //出库调度任务在进行
                        {
                            #region 3.1 出库调度任务拆分
                            strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                               ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                            // Some outbound task is pending, so each unsplit outbound task is
                            // tried against the per-destination check.
                            tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            if (tDv.Count > 0)
                            {
                                for (int n = 0; n < tDv.Count; n++)
                                {
                                    //查找堆垛机指向该目标设备是否有出库任务在进行
                                    strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + tDv[n]["FENDDEVICE"]?.ToString() +
                                        @") and (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc,FBEGTIME asc";
                                    DataView xDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                                    // Skips a destination that already has a split-but-unstarted
                                    // outbound task on this stacker. Tasks marked earlier in this
                                    // loop count too.
                                    if (xDv.Count > 0) continue;

                                    //选择路线
                                    routeIDSub = MinRouteID(Convert.ToInt32(tDv[n]["FSTARTDEVICE"]), Convert.ToInt32(tDv[n]["FENDDEVICE"]), tDv[n]["FUseAwayFork"]);
                                    if (routeIDSub == -1)
                                    {
                                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                        {
                                            GetUsableDestination(tDv[n]);
                                        }
                                        continue;
                                    }
                                    //获得堆垛机信息
                                    MDevice mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDv[n]["FSTACK"]));
                                    //判断该堆垛机是否存在相关摆渡车
                                    if (mdevinfo != null)
                                    {
                                        if (mdevinfo.IfCorrelDoubleFork == "1")
                                        {
                                            GetOutDoubleForkTask(tDv[n]);
                                        }
                                    }
                                    // 拆分一个出库调度任务
                                    if (CreateMonitor(Convert.ToInt32(tDv[n]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[n]["FID"]), routeIDSub, tDv[n], 0) > 0)
                                    {
                                        // Level 100 is kept, and anything else becomes 9.
                                        int num = Convert.ToInt32(tDv[n]["FTASKLEVEL"]) == 100 ? 100 : 9;

                                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1',FTASKLEVEL=" + num.ToString() + " where  FID=" + tDv[n]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + tDv[n]["F_ManageTaskKindIndex"]?.ToString());
                                        dbo.ExceSQL(@"update T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" +
                                            tDv[n]["F_ManageTaskKindIndex"]?.ToString() + @" and F_ManageTaskIndex=" + tDv[n]["FID"]?.ToString());
                                        //判断是否存在相关摆渡车
                                        if (mdevinfo != null)
                                        {
                                            if (mdevinfo.IfCorrelDoubleFork == "1")
                                            {
                                                //创建子任务
                                                CreateRelativeMonitor(Convert.ToInt32(tDv[n]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[n]["FID"]));
                                            }
                                        }  
                                    }
                                }
                            }
                            else
                            {
                                //没有未拆分的出库调度,进行中的出库优先级设置为9
                                tDv = dbo.ExceSQL("select * from T_Manage_Task  WHERE (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                                ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0)").Tables[0].DefaultView;
                                // Nothing is left to split, so the pending outbound tasks and
                                // their monitor rows are pulled to level 9, except those at 100.
                                for (int n = 0; n < tDv.Count; n++)
                                {
                                    dbo.ExceSQL(@"update T_Manage_Task set FTASKLEVEL=9 WHERE (FTASKLEVEL<>100) and  F_ManageTASKKINDINDEX=" + tDv[n]["F_ManageTaskKindIndex"]?.ToString() +
                                       @" and FID=" + tDv[n]["FID"]?.ToString());
                                    dbo.ExceSQL(@"update T_Monitor_Task set F_MonitorTaskLevel=9 where F_MonitorTaskLevel<>100 and F_ManageTASKKINDINDEX=" +
                                       tDv[n]["F_ManageTaskKindIndex"]?.ToString() + @" and F_ManageTaskIndex=" + tDv[n]["FID"]?.ToString());
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        #region 2.2 拆分该堆垛机的出库调度任务
                        // Only outbound tasks with FSTATUS 0 are taken here. Inbound ones were
                        // already split at the top of this stacker's iteration.
                        strSQL = "SELECT * FROM T_Manage_Task WHERE (FSTATUS = 0) AND (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() +
                            ") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '0') order by FTASKLEVEL desc,FBEGTIME asc";
                        tDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                        for (int n = 0; n < tDv.Count; n++)
                        {
                            //查找堆垛机指向该目标设备是否有出库任务在进行
                            strSQL = @"SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FENDDEVICE=" + tDv[n]["FENDDEVICE"]?.ToString() +
                                @") and (FSTACK = " + dv[i]["F_StackIndex"]?.ToString() + @") AND (FCONTROLTASKTYPE = 2) AND (FIntoStepOK = '1') AND (FStatus = 0) order by FTASKLEVEL desc";
                            DataView xDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            // One pending outbound task per destination and stacker at a time.
                            if (xDv.Count > 0) continue;

                            //查找堆垛机是否有任务在执行
                            strSQL = @"SELECT F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status FROM T_Monitor_Task where F_DeviceIndex=" + dv[i]["F_StackIndex"]?.ToString() +
                               @" and F_Status>0 ";
                            // Any monitor row with status above 0 on this stacker, of any kind,
                            // holds the outbound task back. The stacker index comes from
                            // T_Base_StackInfo, which the task query has already matched to
                            // FSTACK.
                            xDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            if (xDv.Count > 0) continue;

                            //查找堆垛机是否被锁定
                            strSQL = @"SELECT F_DeviceIndex, F_LockedState FROM T_Base_Device where F_DeviceIndex=" + dv[i]["F_StackIndex"]?.ToString() +
                                @" and (F_LockedState>0 or F_ManTaskReserve>0)";
                            xDv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                            // A locked or reserved stacker also holds the task back.
                            if (xDv.Count > 0) continue;

                            //选择路线
                            routeIDSub = MinRouteID(Convert.ToInt32(tDv[n]["FSTARTDEVICE"]), Convert.ToInt32(tDv[n]["FENDDEVICE"]), tDv[n]["FUseAwayFork"]);
                            if (routeIDSub == -1)
                            {
                                if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                {
                                    GetUsableDestination(tDv[n]);
                                }
                                continue;
                            }
                            //获得堆垛机信息
                            MDevice mdevinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(tDv[n]["FSTACK"]));
                            //判断该堆垛机是否存在相关摆渡车
                            if (mdevinfo != null)
                            {
                                if (mdevinfo.IfCorrelDoubleFork == "1")
                                {
                                    // Pairing is done before the split, using the row as fetched.
                                    GetOutDoubleForkTask(tDv[n]);
                                }
                            }
                            // 拆分一个出库调度任务
                            if (CreateMonitor(Convert.ToInt32(tDv[n]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[n]["FID"]), routeIDSub, tDv[n], 0) > 0)
                            {
                                // The task is marked only after a committed split.
                                dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + tDv[n]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + tDv[n]["F_ManageTaskKindIndex"]?.ToString());
                                //判断是否存在相关摆渡车
                                if (mdevinfo != null)
                                {
                                    if (mdevinfo.IfCorrelDoubleFork == "1")
                                    {
                                        //创建子任务
                                        CreateRelativeMonitor(Convert.ToInt32(tDv[n]["F_ManageTaskKindIndex"]), Convert.ToInt32(tDv[n]["FID"]));
                                    }
                                }  
                            }
                        }
                        #endregion
                    }
                }

                #region 2.1 没有具体堆垛机的调度任务 分解 
                // Same closing pass as the type-12 strategy, except that tasks starting at device
                // 16003 are left out here.
                strSQL = "SELECT * FROM T_Manage_Task WHERE ((FSTACK <= 0)or(FCONTROLTASKTYPE = 3)) AND (FIntoStepOK = '0')  and (FSTARTDEVICE <>16003) order by FTASKLEVEL desc, FCONTROLTASKTYPE asc,FBEGTIME asc";
                dv = dbo.ExceSQL(strSQL).Tables[0].DefaultView;
                for (int i = 0; i < dv.Count; i++)
                {
                    //选择路线
                    routeIDSub = MinRouteID(Convert.ToInt32(dv[i]["FSTARTDEVICE"]), Convert.ToInt32(dv[i]["FENDDEVICE"]), dv[i]["FUseAwayFork"]);
                    if (routeIDSub == -1)
                    {
                        if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                        {
                            GetUsableDestination(dv[i]);
                        }
                        continue;
                    }
                    //拆分一个任务
                    if (CreateMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]), routeIDSub, dv[i], 0) > 0)
                    {
                        // After marking, CreateRelativeMonitor runs for every task split here,
                        // whether or not its stacker has the double-fork flag. It returns without
                        // writing when the task has no partner.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv[i]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv[i]["F_ManageTaskKindIndex"]?.ToString());
                        //创建子任务
                        CreateRelativeMonitor(Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]), Convert.ToInt32(dv[i]["FID"]));
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // A failure stops the pass. Work already committed remains.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.SelectTask_OutSubjoinIn时发生错误:" + e.Message;
            }
        }
        #endregion

        #region 生成监控任务时需要的衡量方法

        #region 拆合任务时分区判断线路 采用最小路线拆分
        /// <summary>
        /// 方法:根据起始设备和目的设备选择出路线短且无故障的路线
        /// </summary>
        /// <param name="startdevice">起始设备</param>
        /// <param name="enddevice">目的设备</param>
        /// <returns>无故障且路线最短的线路ID</returns>
        public static int MinRouteID(int startdevice, int enddevice)
        {
            // Picks the least loaded usable sub-route between two devices. Candidates are the
            // distinct F_RouteIDSub values whose route has these end points and F_Status 1. A
            // sub-route containing a device with F_LockedState -1 is dropped. Each survivor scores
            // 0.3 × (step slot + distinct manage tasks on the route + monitor rows on its
            // devices). The lowest score wins, and on a tie the earlier candidate stays.
            try
            {
                #region 只有路线符合条件的才不排除
                string strsql = @"SELECT distinct(T_Base_Route_Device.F_RouteIDSub) FROM T_Base_Device,T_Base_Route_Device,T_Base_Route where 
                                T_Base_Route_Device.F_RouteID = T_Base_Route.F_RouteID and 
                                T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex and 
                                F_StartDevice=" + startdevice.ToString() + " and F_EndDevice=" + enddevice.ToString() + @" and F_Status=1";

                DataView tDV = dbo.ExceSQL(strsql).Tables[0].DefaultView;

                List<double> tempID = new List<double>();
                // With no candidate at all, -1 is returned at once. Callers treat -1 as "skip this
                // task for now".
                if (tDV.Count == 0) //没有路线
                {
                    return -1;
                }

                // Each candidate is checked for blocked devices, then scored against the best one
                // found so far.
                for (int i = 0; i < tDV.Count; i++)
                {
                    #region 过滤路线段
                    //排除路口阻塞
                    DataView mDV = dbo.ExceSQL(@"SELECT F_RouteIDSub, F_LockedState FROM T_Base_Device,T_Base_Route_Device WHERE " +
                        " T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex  and (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString()
                        + @") AND " + " (T_Base_Device.F_LockedState = -1)").Tables[0].DefaultView;
                    // One device with F_LockedState -1 anywhere on the sub-route removes the whole
                    // sub-route from the choice.
                    if (mDV.Count > 0) continue;
                    #endregion
                    // route holds four numbers: [0] the sub-route id, [1] the step slot, [2]
                    // distinct manage tasks with monitor rows on this route id, and [3] monitor
                    // rows on any device of the sub-route.
                    List<double> route = new List<double>();
                    route.Add(Convert.ToDouble(tDV[i]["F_RouteIDSub"]));
                    #region 获得路线移动次数
                    DataView mnDV = dbo.ExceSQL("select count(F_DeviceIndex) as steps from T_Base_Route_Device where F_RouteIDSub=" + tDV[i]["F_RouteIDSub"]?.ToString()).Tables[0].DefaultView;
                    // The step slot gets 0 whenever the count query returns a row.
                    if (mnDV.Count > 0)
                    {
                        route.Add(0);
                    }
                    else continue;
                    #endregion

                    #region 获得路线上Monitor任务数
                    // Counts distinct manage tasks among monitor rows whose F_RouteID equals this
                    // sub-route id. A route with no monitor rows forms no group, so the query
                    // returns no row and the slot gets 0.
                    string mSQL = @"SELECT COUNT(DISTINCT F_ManageTaskIndex) AS ManCount FROM T_Monitor_Task GROUP BY F_RouteID HAVING (F_RouteID = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    DataView nDV = dbo.ExceSQL(mSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        // A non-numeric count is treated as 0.
                        if (Information.IsNumeric(nDV[0]["ManCount"])) route.Add(Convert.ToDouble(nDV[0]["ManCount"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    #region 获得路线上所有Monitor子任务数
                    // Counts monitor rows on any device of the sub-route, including rows from
                    // other routes that use the same device.
                    string sSQL = @"SELECT COUNT(T_Monitor_Task.F_MonitorIndex) AS mtask FROM T_Monitor_Task ,T_Base_Route_Device where 
                                    (T_Monitor_Task.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex) and 
                                    (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    nDV = dbo.ExceSQL(sSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["mtask"])) route.Add(Convert.ToDouble(nDV[0]["mtask"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    // The first survivor seeds the best pair [id, score]. Later ones replace it
                    // only with a strictly lower score. Example: sub-route 11 with 2 manage tasks
                    // and 5 rows scores 0.6 + 1.5 = 2.1. Sub-route 12 with 1 task and 8 rows
                    // scores 0.3 + 2.4 = 2.7, so 11 is kept.
                    if (tempID.Count == 0)
                    {
                        tempID.Add(route[0]);
                        tempID.Add(route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3);
                    }
                    else
                    {
                        if (tempID[1] > route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3)
                        {
                            tempID[0] = route[0];
                            tempID[1] = route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3;
                        }
                    }
                }
                #endregion

                #region 对路径进行综合选择
                // tempID is empty only when every candidate was dropped for a blocked device or
                // skipped.
                if (tempID.Count > 0)
                {
                    return Convert.ToInt32(tempID[0]);
                }
                else //无可达路线
                {
                    return -1;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Errors also return -1, so to callers a database failure looks the same as "no
                // route".
                DisassembleTaskError = "ControlSystem.CDisassembleTask.MinRouteID时发生错误:" + e.Message;
                return -1;
            }
        }
        /// <summary>
        /// 方法:根据起始设备和目的设备选择出路线短且无故障的路线(添加上一个设备点位）
        /// </summary>
        /// <param name="startdevice">起始设备</param>
        /// <param name="enddevice">目的设备</param>
        /// <param name="nowdevice">上一个设备点位号</param>
        /// <returns>无故障且路线最短的线路ID</returns>
        public static int MinRouteID(int startdevice, int enddevice, int nowdevice)
        {
            // Same scoring as the two-device overload, with one more filter: the joined device
            // must be nowdevice. Only sub-routes that pass through that device are candidates.
            try
            {
                #region 只有路线符合条件的才不排除
                string strsql = @"SELECT distinct(T_Base_Route_Device.F_RouteIDSub) FROM T_Base_Device,T_Base_Route_Device,T_Base_Route where 
                                T_Base_Route_Device.F_RouteID = T_Base_Route.F_RouteID and 
                                T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex and 
                                F_StartDevice=" + startdevice.ToString() + " and F_EndDevice=" + enddevice.ToString() + @" and F_Status=1 and 
                                T_Base_Device.F_DeviceIndex ="+nowdevice.ToString();

                DataView tDV = dbo.ExceSQL(strsql).Tables[0].DefaultView;

                List<double> tempID = new List<double>();
                // No sub-route passing through nowdevice returns -1 at once.
                if (tDV.Count == 0) //没有路线
                {
                    return -1;
                }

                for (int i = 0; i < tDV.Count; i++)
                {
                    #region 过滤路线段
                    //排除路口阻塞
                    DataView mDV = dbo.ExceSQL(@"SELECT F_RouteIDSub, F_LockedState FROM T_Base_Device,T_Base_Route_Device WHERE " +
                        " T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex  and (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString()
                        + @") AND " + " (T_Base_Device.F_LockedState = -1)").Tables[0].DefaultView;
                    // Locked devices (-1) anywhere on the sub-route drop it, as in the other
                    // overloads.
                    if (mDV.Count > 0) continue;
                    #endregion
                    List<double> route = new List<double>();
                    route.Add(Convert.ToDouble(tDV[i]["F_RouteIDSub"]));
                    #region 获得路线移动次数
                    DataView mnDV = dbo.ExceSQL("select count(F_DeviceIndex) as steps from T_Base_Route_Device where F_RouteIDSub=" + tDV[i]["F_RouteIDSub"]?.ToString()).Tables[0].DefaultView;
                    if (mnDV.Count > 0)
                    {
                        route.Add(0);
                    }
                    else continue;
                    #endregion

                    #region 获得路线上Monitor任务数
                    string mSQL = @"SELECT COUNT(DISTINCT F_ManageTaskIndex) AS ManCount FROM T_Monitor_Task GROUP BY F_RouteID HAVING (F_RouteID = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    DataView nDV = dbo.ExceSQL(mSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["ManCount"])) route.Add(Convert.ToDouble(nDV[0]["ManCount"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    #region 获得路线上所有Monitor子任务数
                    string sSQL = @"SELECT COUNT(T_Monitor_Task.F_MonitorIndex) AS mtask FROM T_Monitor_Task ,T_Base_Route_Device where 
                                    (T_Monitor_Task.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex) and 
                                    (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    nDV = dbo.ExceSQL(sSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["mtask"])) route.Add(Convert.ToDouble(nDV[0]["mtask"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    // The lowest score wins. Ties keep the first candidate found.
                    if (tempID.Count == 0)
                    {
                        tempID.Add(route[0]);
                        tempID.Add(route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3);
                    }
                    else
                    {
                        if (tempID[1] > route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3)
                        {
                            tempID[0] = route[0];
                            tempID[1] = route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3;
                        }
                    }
                }
                #endregion

                #region 对路径进行综合选择
                if (tempID.Count > 0)
                {
                    return Convert.ToInt32(tempID[0]);
                }
                else //无可达路线
                {
                    return -1;
                }
                #endregion
            }
            catch (Exception e)
            {
                // An error returns -1, the same as "no route".
                DisassembleTaskError = "ControlSystem.CDisassembleTask.MinRouteID时发生错误:" + e.Message;
                return -1;
            }
        }
        /// <summary>
        /// 方法:根据起始设备和目的设备选择出路线短的路线(不判断路线状态)
        /// </summary>
        /// <param name="startdevice">起始设备</param>
        /// <param name="enddevice">目的设备</param>
        /// <returns>路线最短的线路ID</returns>
        public static int MinRouteID(int startdevice, int enddevice,bool AllStatus, object useAwayfork)
        {
            // Route choice without the status and lock filters. Candidates need only the end
            // points and the F_UseAwayFork match, and no sub-route is dropped for a locked device.
            // Scoring is the same as in the other overloads.
            string awayfork = string.Empty;
            // The fork filter is built before the try, so a null useAwayfork throws to the caller
            // instead of returning -1. "-" accepts any route not tagged 'n'. Any other value
            // accepts routes tagged with that value or with '-'.
            if (useAwayfork.ToString() == "-")
            {
                awayfork = " F_UseAwayFork<>'n'";
            }
            else 
            {
                // Example: the value 'a' gives (F_UseAwayFork='a' or F_UseAwayFork='-' ).
                awayfork = " (F_UseAwayFork='" + SqlText(useAwayfork) + @"' or F_UseAwayFork='-' )";
            }
            try
            {
                #region 只有路线符合条件的才不排除
                string strsql = @"SELECT distinct(T_Base_Route_Device.F_RouteIDSub) FROM T_Base_Device,T_Base_Route_Device,T_Base_Route where 
                                T_Base_Route_Device.F_RouteID = T_Base_Route.F_RouteID and 
                                T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex and 
                                F_StartDevice=" + startdevice.ToString() + " and F_EndDevice=" + enddevice.ToString() +
                                " and " + awayfork + " ";

                DataView tDV = dbo.ExceSQL(strsql).Tables[0].DefaultView;

                List<double> tempID = new List<double>();
                if (tDV.Count == 0) //没有路线
                {
                    return -1;
                }

                // No candidate is dropped here. Every one is scored.
                for (int i = 0; i < tDV.Count; i++)
                {
                    List<double> route = new List<double>();
                    route.Add(Convert.ToDouble(tDV[i]["F_RouteIDSub"]));
                    #region 获得路线移动次数
                    DataView mnDV = dbo.ExceSQL("select count(F_DeviceIndex) as steps from T_Base_Route_Device where F_RouteIDSub=" + tDV[i]["F_RouteIDSub"]?.ToString()).Tables[0].DefaultView;
                    if (mnDV.Count > 0)
                    {
                        route.Add(0);
                    }
                    else continue;
                    #endregion

                    #region 获得路线上Monitor任务数
                    string mSQL = @"SELECT COUNT(DISTINCT F_ManageTaskIndex) AS ManCount FROM T_Monitor_Task GROUP BY F_RouteID HAVING (F_RouteID = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    DataView nDV = dbo.ExceSQL(mSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["ManCount"])) route.Add(Convert.ToDouble(nDV[0]["ManCount"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    #region 获得路线上所有Monitor子任务数
                    string sSQL = @"SELECT COUNT(T_Monitor_Task.F_MonitorIndex) AS mtask FROM T_Monitor_Task ,T_Base_Route_Device where 
                                    (T_Monitor_Task.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex) and 
                                    (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    nDV = dbo.ExceSQL(sSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["mtask"])) route.Add(Convert.ToDouble(nDV[0]["mtask"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    // The lowest score wins. Ties keep the first candidate.
                    if (tempID.Count == 0)
                    {
                        tempID.Add(route[0]);
                        tempID.Add(route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3);
                    }
                    else
                    {
                        if (tempID[1] > route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3)
                        {
                            tempID[0] = route[0];
                            tempID[1] = route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3;
                        }
                    }
                }
                #endregion

                #region 对路径进行综合选择
                if (tempID.Count > 0)
                {
                    return Convert.ToInt32(tempID[0]);
                }
                else //无可达路线
                {
                    return -1;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Failures return -1.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.MinRouteID时发生错误:" + e.Message;
                return -1;
            }
        }
        /// <summary>
        /// 方法:根据起始设备和目的设备选择出路线短且无故障的路线(堆垛巷道任务)
        /// </summary>
        /// <param name="startdevice">起始设备</param>
        /// <param name="enddevice">目的设备</param>
        /// <returns>无故障且路线最短的线路ID</returns>
        public static int MinRouteID(int startdevice, int enddevice, object useAwayfork)
        {
            // Fork-aware version used by the per-stacker strategies, rerouting and partner splits.
            // It combines the F_UseAwayFork filter of the previous overload with the F_Status 1
            // and locked-device filters of the two-device overload. The fork filter is built
            // outside the try, so a null fork value throws to the caller.
            string awayfork = string.Empty;
            if (useAwayfork.ToString() == "-")
            {
                awayfork = " F_UseAwayFork<>'n'";
            }
            else
            {
                // SqlText doubles single quotes so the fork value stays inside its quoted literal.
                awayfork = " (F_UseAwayFork='"+SqlText(useAwayfork)+@"' or F_UseAwayFork='-' )";
            }
            try
            {
                #region 只有路线符合条件的才不排除
                string strsql = @"SELECT distinct(T_Base_Route_Device.F_RouteIDSub) FROM T_Base_Device,T_Base_Route_Device,T_Base_Route where 
                                T_Base_Route_Device.F_RouteID = T_Base_Route.F_RouteID and 
                                T_Base_Route_Device.F_DeviceIndex = T_Base_Device.F_DeviceIndex and 
                                F_StartDevice=" + startdevice.ToString() + " and F_EndDevice=" + enddevice.ToString() + @"  and " + awayfork +  
                                @" and F_Status=1 ";

                DataView tDV = dbo.ExceSQL(strsql).Tables[0].DefaultView;

                List<double> tempID = new List<double>();
                if (tDV.Count == 0) //没有路线
                {
                    return -1;
                }

                for (int i = 0; i < tDV.Count; i++)
                {
                    #region 过滤路线段
                    //排除路口阻塞
                    DataView mDV = dbo.ExceSQL(@"SELECT F_RouteIDSub, F_LockedState FROM T_Base_Device,T_Base_Route_Device WHERE " +
                        " T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex  and (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString()
                        + @") AND " + " (T_Base_Device.F_LockedState = -1)").Tables[0].DefaultView;
                    // A device with F_LockedState -1 on the sub-route removes it from the choice.
                    if (mDV.Count > 0) continue;
                    #endregion
                    List<double> route = new List<double>();
                    route.Add(Convert.ToDouble(tDV[i]["F_RouteIDSub"]));
                    #region 获得路线移动次数
                    DataView mnDV = dbo.ExceSQL("select count(F_DeviceIndex) as steps from T_Base_Route_Device where F_RouteIDSub=" + tDV[i]["F_RouteIDSub"]?.ToString()).Tables[0].DefaultView;
                    if (mnDV.Count > 0)
                    {
                        route.Add(0);
                    }
                    else continue;
                    #endregion

                    #region 获得路线上Monitor任务数
                    string mSQL = @"SELECT COUNT(DISTINCT F_ManageTaskIndex) AS ManCount FROM T_Monitor_Task GROUP BY F_RouteID HAVING (F_RouteID = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    DataView nDV = dbo.ExceSQL(mSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["ManCount"])) route.Add(Convert.ToDouble(nDV[0]["ManCount"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    #region 获得路线上所有Monitor子任务数
                    string sSQL = @"SELECT COUNT(T_Monitor_Task.F_MonitorIndex) AS mtask FROM T_Monitor_Task ,T_Base_Route_Device where 
                                    (T_Monitor_Task.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex) and 
                                    (T_Base_Route_Device.F_RouteIDSub = " + tDV[i]["F_RouteIDSub"]?.ToString() + ")";
                    nDV = dbo.ExceSQL(sSQL).Tables[0].DefaultView;
                    if (nDV.Count > 0) //存在当前任务
                    {
                        if (Information.IsNumeric(nDV[0]["mtask"])) route.Add(Convert.ToDouble(nDV[0]["mtask"]));
                        else route.Add(0);
                    }
                    else route.Add(0);
                    #endregion

                    // The lowest 0.3-weighted sum of the load counts wins. Ties keep the earlier
                    // sub-route.
                    if (tempID.Count == 0)
                    {
                        tempID.Add(route[0]);
                        tempID.Add(route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3);
                    }
                    else
                    {
                        if (tempID[1] > route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3)
                        {
                            tempID[0] = route[0];
                            tempID[1] = route[1] * 0.3 + route[2] * 0.3 + route[3] * 0.3;
                        }
                    }
                }
                #endregion

                #region 对路径进行综合选择
                if (tempID.Count > 0)
                {
                    return Convert.ToInt32(tempID[0]);
                }
                else //无可达路线
                {
                    return -1;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Errors return -1, so callers may file a reroute request for what was only a
                // failed query.
                DisassembleTaskError = "ControlSystem.CDisassembleTask.MinRouteID时发生错误:" + e.Message;
                return -1;
            }
        }
        #endregion

        #region 按照生成路线顺序拆分任务
        /// <summary>
        /// 方法：拆分调度任务
        /// </summary>
        /// <param name="Mankind">任务种类索引号</param>
        /// <param name="ManFID">任务表中的ID</param>
        /// <param name="routeIDSub">路线ID</param>
        /// <param name="drv">控制任务行</param>
        /// <param name="status">分解后是否直接下达,状态码(0：未下达 1：下达未完成)</param>
        /// <returns></returns>
        public static int CreateMonitor(int Mankind, int ManFID, int routeIDSub, DataRowView drv, int status)
        {
            // Writes the device steps for one task along one sub-route. Route devices are read in
            // F_SerialNumber order. At each position past the last handled key device, it looks up
            // the key device at or after that position, the device right after the key, and the
            // nearest device before the key. The key's kind decides which T_Monitor_Task rows are
            // written, and devices between keys are skipped. Returns 1 after TransCommit, and 0
            // after TransRollback or for an empty route.
            string sql = "";
            DataView tDV; DataView dv;
            try
            {
                #region 1.0 获得单个路线上的所有设备
                // When GetMonitorIndex for this task returns 30000 or more, UpdateMonitorIndex(1)
                // runs before any index is taken for the new rows.
                if (ccf.GetMonitorIndex(ManFID, Mankind) >= 30000)
                {
                    ccf.UpdateMonitorIndex(1);
                }

                // Route devices with their kind and F_UnControl flag, in serial order.
                sql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device.F_DeviceKindIndex,
                    F_UnControl FROM T_Base_Device,T_Base_Route_Device where T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex and F_RouteIDSub=" + routeIDSub.ToString() +
                    " order by F_SerialNumber asc ";
                dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                // An empty route returns 0 before any transaction is opened, so the caller leaves
                // the task unmarked.
                if (dv.Count == 0) return 0;
                #endregion
                // From here on, any exception leads to TransRollback in the catch and a 0 return.
                dbo.TransBegin();

                #region 2 任务分解 开始
                // Serial of the last key device handled. Route rows at or below it are skipped.
                int num = 0; //路线上的下一个关键设备的序号
                // Nearest prior device and key device of the previous iteration, passed to
                // NewCurDevice. Both start empty, so for the first key NewCurDevice returns null
                // and the current route row is used.
                List<int> prir = new List<int>();
                List<int> prirKey = new List<int>();

                // beDetect becomes F_AheadDetect, jumpAdd feeds F_AheadTrigger, and arrowAdd
                // becomes F_RunningLock. vlaue is scratch that first holds F_UnControl.
                string beDetect = string.Empty;
                string jumpAdd = string.Empty;
                string arrowAdd = string.Empty;
                string vlaue = string.Empty;
                // Monitor index of the row last inserted or about to be inserted.
                int curIndex = 0;       //各个控制设备的索引

                for (int i = 0; i < dv.Count; i++)
                {
                    // Reset at each route row, so a branch that writes no detect string stores ''.
                    beDetect = string.Empty;
                    jumpAdd = string.Empty;
                    arrowAdd = string.Empty;

                    // F_UnControl of this route row. The branches test it for "1" before writing a
                    // handover row, and the test only sees the flag while nothing has reused vlaue
                    // yet.
                    vlaue = dv[i]["F_UnControl"]?.ToString() ?? "";
                    List<int> prirtempS = new List<int>();//最近的出命令设备
                    // tempPrior is the first device after the key, tempS this route row, and
                    // tempKey the key device. Each holds four entries: device index, kind, serial
                    // and device order.
                    List<int> tempPrior = new List<int>();
                    List<int> tempS = new List<int>();
                    List<int> tempKey = new List<int>();

                    // Example: a key found at serial 5 sets num to 5. Route rows with serials 3, 4
                    // and 5 are then skipped, and the next lookup starts at serial 6.
                    if (Convert.ToInt32(dv[i]["F_SerialNumber"]) <= num)
                        continue;
                    // tempS[3] starts as the route's F_DeviceOrder and becomes the command code of
                    // a handover row. The branches overwrite it with 6 or 2 when the handover
                    // moves goods on.
                    tempS.Add(Convert.ToInt32(dv[i]["F_DeviceIndex"]));
                    tempS.Add(Convert.ToInt32(dv[i]["F_DeviceKindIndex"]));
                    tempS.Add(Convert.ToInt32(dv[i]["F_SerialNumber"]));
                    tempS.Add(Convert.ToInt32(dv[i]["F_DeviceOrder"]));

                    // The key is this row itself if it is flagged, otherwise the next flagged
                    // device. If no key is left, nothing is written for this row. A null return
                    // from an error throws on Count and rolls the task back.
                    tempKey = GetNextKeyDevice(routeIDSub, Convert.ToInt32(dv[i]["F_SerialNumber"]));
                    if (tempKey.Count > 0)
                    {
                        // Later rows up to the key's serial are now skipped.
                        num = tempKey[2];
                        // The device after the key and the nearest device before it. Both lookups
                        // are limited to device kinds that have a command definition.
                        tempPrior = GetNextDevice(routeIDSub, tempKey[2]);    //获取关键设备的下一个设备
                        prirtempS = GetPriorDevice(routeIDSub, tempKey[2]);  //获取关键设备的上一个出命令设备

                        // Monitor index of the last handover row written for this key. The robot
                        // branch points that row's F_AheadTrigger at the robot's own row.
                        int handoverIndex = 0;
                        // Becomes F_NumParam1 to F_NumParam6. All six stay 0 unless a branch fills
                        // them.
                        int[] numParams = new int[6];
                        // Index of a row whose F_Associate is later set to the index of a row
                        // written after it.
                        int assocIndex = 0;
                        int rgvOrder = 0;
                        int laneway;
                        int agvOrder;
                        int[] addL;
                        int[] addAShelfLayer;

                        #region 2.3 分拆路线上相邻两个关键设备之间的监控设备
                        // Key kinds named by the case comments: 1 stacker, 2 conveyor, 3 shuttle
                        // car, 4 robot arm, 5 lift, 6 AGV. Kinds 7, 12 and 30 have their own
                        // branches. Kinds 8 to 11, and any other kind, write nothing but still
                        // move num past the key.
                        switch (tempKey[1])
                        {
                            case 1://设备种类：堆垛机
                                // Stacker key. Writes an optional handover row for the device
                                // before the stacker, works out pick and drop coordinates, writes
                                // a command 4 row and a command 5 row on the stacker, then fills
                                // FLANEWAY and FSTACK on the task.
                                if (prirtempS.Count > 0)
                                {
                                    if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备，不能把本设备忽略
                                    {
                                        // A handover row is written only when the device before
                                        // the stacker is a conveyor (kind 2).
                                        if (prirtempS[1] == 2)
                                        {
                                            int nextDevice;
                                            // NewCurDevice returns the previous iteration's prior
                                            // device when the previous key's kind has
                                            // F_GoodsMoveKindIndex 2. The handover row is then
                                            // written for that device instead of this route row.
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            // If the handover device is the stacker's direct
                                            // predecessor, nextDevice stays 0 and the detect
                                            // string covers only that device. Otherwise the row
                                            // gets command 6, targets the predecessor, and the
                                            // detect string also covers the next conveyor after
                                            // the handover device.
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                nextDevice = 0;
                                                vlaue = GetBindingDeviceIndex(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                // If the binding was empty, beDetect is null. String
                                                // concatenation treats null as empty, so the result
                                                // then starts with ';D…'.
                                                vlaue = GetBindingDeviceIndexOut(tempS[0]);//关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                            }
                                            else
                                            {
                                                // The handover row sends goods on to the stacker's
                                                // direct predecessor.
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                // First conveyor after the handover device on this
                                                // route. If there is none, the list is empty and
                                                // curConveyor[0] throws, which rolls back the whole
                                                // task.
                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                vlaue = GetBeDetectedDevices(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";" + vlaue.ToString();
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                //12013特殊处理
                                                if (curConveyor[0] == 12013)
                                                {
                                                    // For conveyor 12013, the extra I-entries depend on
                                                    // which device the handover targets. Other targets
                                                    // add nothing.
                                                    if (nextDevice == 12015) beDetect += @";I12008;I12014;I12015";
                                                    if (nextDevice == 12017) beDetect += @";I12008;I12009;I12016;I12017";
                                                }
                                            }
                                            // jumpAdd is set whenever this branch runs, even when
                                            // the row below already exists.
                                            jumpAdd = prirtempS[0].ToString();
                                            // The handover row is skipped when this task already
                                            // has a row for that device and command, so splitting
                                            // the same task again does not duplicate it.
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                // This statement is built now but only run in the
                                                // else branch below. The special case builds its own
                                                // two rows.
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam,F_UseAwayFork)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) +"','" + SqlText(drv["FUseAwayFork"]) + "')";

                                                //特殊处理 如果  上一个设备是左右分岔 且 方向朝左   第一步还是去左分岔   而不是滑轮
                                                if (tempS[0] == 12116 && (nextDevice == 12001 || nextDevice == 12003))
                                                {
                                                    // Device 12116 heading to 12001 or 12003 gets two
                                                    // rows in place of one. The first runs from 12116 to
                                                    // 12026 and the second from 12026 to the target,
                                                    // each with fixed detect strings. The second row
                                                    // takes a new index, and its detect tail depends on
                                                    // the target.
                                                    beDetect = @"I12116;D-12116.0;I12117;D12117.0";
                                                    int temp = 12026;
                                                    string tempDetect = "I12026;D-12026.0";
                                                    if (nextDevice == 12001)
                                                    {
                                                        tempDetect = tempDetect + ";I12009;D12009.0";
                                                    }
                                                    else
                                                    {
                                                        tempDetect = tempDetect + ";I12027;D12027.0";
                                                    }
                                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam,F_UseAwayFork)VALUES (" +
                                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                        status.ToString() + "," + tempS[0].ToString() + "," + temp.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                                    dbo.ExceSQL(sql);

                                                    // A fresh index for the second row. handoverIndex
                                                    // keeps the index of the first row.
                                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam,F_UseAwayFork)VALUES (" +
                                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + temp.ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                        status.ToString() + "," + temp.ToString() + "," + nextDevice.ToString() + ",'" + tempDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                                    dbo.ExceSQL(sql);
                                                }
                                                else
                                                {
                                                    // The ordinary case: one handover row as built
                                                    // above.
                                                    dbo.ExceSQL(sql);
                                                }
                                            }
                                            beDetect = GetBeDetectedDevices(nextDevice);
                                            vlaue = GetBindingDeviceIndexOut(nextDevice);
                                            if (vlaue != "")
                                            {
                                                beDetect = beDetect + ";D-" + vlaue.ToString();
                                            }
                                            tempS[3] = 8;//开关门命令
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, nextDevice, tempS[3], 0) && nextDevice != 12032)
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                            }
                                        }
                                    }

                                    #region 判断 拆再此输出命令设备
                                    // Prior device of kind 7 or 12: a handover row is written only
                                    // when NewCurDevice finds a device. prirtempS is then replaced
                                    // by the previous prior device, which changes the coordinate
                                    // lookup and the later conveyor checks for this key.
                                    if (prirtempS[1] == 7 || prirtempS[1] == 12)
                                    {
                                        List<int> curDevice = NewCurDevice(prir, prirKey);
                                        if (curDevice != null)
                                        {
                                            tempS = curDevice;
                                            prirtempS = prir;

                                            vlaue = GetBindingDeviceIndex(tempS[0]);
                                            if (vlaue != "")
                                            {
                                                beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                            }
                                            else beDetect = null;

                                            // jumpAdd names the replaced prior device.
                                            jumpAdd = prirtempS[0].ToString();
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                // Uses the device's own order code as the command
                                                // and 0 as the target.
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + ",0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }
                                    #endregion

                                    // addL holds the pick side in positions 0 to 2 and the drop
                                    // side in 3 to 5; numParams takes the pick side here and the drop
                                    // side from addAShelfLayer below.
                                    addL = new int[6];
                                    // Pick side. It comes from the task's cell when the device
                                    // before the stacker is kind 10, otherwise from the lane gate
                                    // row of that device for this stacker's lane. A null from
                                    // either helper throws on the next lines and rolls the task
                                    // back.
                                    if (prirtempS[1] == 10)//上一个设备是堆垛机
                                    {
                                        addL = GetStackCoordinateFromManage(Mankind, ManFID, drv);
                                    }
                                    else
                                    {
                                        addL = GetStackCoordinateFromLaneGate(tempKey[0], prirtempS[0], true);
                                    }

                                    numParams[0] = addL[0];
                                    numParams[1] = addL[1];
                                    numParams[2] = addL[2];
                                }

                                #region 判断下级设备坐标
                                // Drop side, from the device after the stacker. Example: an
                                // inbound task with FENDCELL '2-15-3' and a kind 10 next device
                                // gives numParams[3..5] = 2, 15, 3.
                                if (tempPrior.Count > 0)
                                {
                                    addAShelfLayer = new int[6];
                                    if (tempPrior[1] == 10) //下一个设备是堆垛机
                                    {
                                        addAShelfLayer = GetStackCoordinateFromManage(Mankind, ManFID, drv);
                                    }
                                    else
                                    {
                                        addAShelfLayer = GetStackCoordinateFromLaneGate(tempKey[0], tempPrior[0], false);
                                    }
                                    numParams[3] = addAShelfLayer[3];
                                    numParams[4] = addAShelfLayer[4];
                                    numParams[5] = addAShelfLayer[5];
                                }
                                #endregion

                                #region 添加进入堆垛机路径前的安全检查
                                // prirtempS is read here without a count check, so a stacker with
                                // no earlier device on the route throws and the task rolls back.
                                if (prirtempS[1] == 10)//上一个设备是堆垛机
                                {
                                    beDetect = null;
                                }
                                // The detect and lock strings for the pick row are rebuilt from
                                // scratch. Anything built for the handover row is dropped.
                                arrowAdd = "";
                                beDetect = "";
                                // A conveyor before the stacker goes into F_RunningLock, together
                                // with the device before it when that is also a conveyor, for
                                // example '201;200'.
                                if (prirtempS[1] == 2)
                                {
                                    arrowAdd = prirtempS[0].ToString();
                                    List<int> priS = GetPriorDevice(routeIDSub, prirtempS[2]);
                                    if (priS.Count > 0)
                                    {
                                        if (priS[1] == 2)
                                        {
                                            arrowAdd = arrowAdd + ";" + priS[0].ToString();
                                        }
                                    }
                                    vlaue = GetBindingDeviceIndex(prirtempS[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D-" + vlaue.ToString();
                                    }
                                    else beDetect = null;
                                    // When GetCorrel_DeviceInfo returns an array, its element [1]
                                    // is added with a D- prefix.
                                    string[] devInfo = ccf.GetCorrel_DeviceInfo(prirtempS[0], true);
                                    if (devInfo != null)
                                    {
                                        beDetect += ";D-" + devInfo[1];
                                    }
                                    beDetect = beDetect + ";" + GetBeDetectedDevices(prirtempS[0]);
                                }

                                // tempPrior is read without a count check, so a stacker that ends
                                // the route throws here and the task rolls back.
                                if (tempPrior[1] == 2)
                                {
                                    vlaue = GetBindingDeviceIndex(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                    }
                                    string[] devInfo = ccf.GetCorrel_DeviceInfo(tempPrior[0], true);
                                    if (devInfo != null)
                                    {
                                        beDetect += ";D-" + devInfo[1];
                                    }
                                    beDetect = beDetect + ";" + GetBeDetectedDevices(tempPrior[0]) + ";N" + tempPrior[0].ToString();
                                }

                                //下达堆垛机的取货申请
                                vlaue = GetBindingDeviceIndex(tempKey[0]);
                                // The stacker's own binding and detected devices close the pick
                                // string. The pick row uses the binding with D, and the drop row
                                // below uses it with D-.
                                if (vlaue != "")
                                {
                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                }
                                beDetect = beDetect + ";" + GetBeDetectedDevices(tempKey[0]);
                                // Command 4 row on the stacker, carrying both pick and drop
                                // coordinates and the running lock.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], 4, 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_RunningLock,F_TxtParam,F_UseAwayFork)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + ",4," + routeIDSub.ToString() + "," +
                                        status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + beDetect + "','" +
                                        arrowAdd + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                    dbo.ExceSQL(sql);
                                }
                                #endregion

                                #region 下达堆垛机的放货申请

                                // Fresh strings for the drop row.
                                arrowAdd = "";
                                beDetect = "";
                                // For a next device of kind 2 or 9, F_RunningLock is set to that
                                // device only when its lane gate row has F_RunLock '1'.
                                if (tempPrior[1] == 2 || tempPrior[1] == 9)
                                {
                                    arrowAdd = "";
                                    DataView nDV = dbo.ExceSQL("SELECT F_LaneGateDeviceIndex FROM T_Base_Lane_Gate WHERE (F_LaneGateDeviceIndex =" + tempPrior[0].ToString() + ") AND (F_RunLock = '1')").Tables[0].DefaultView;
                                    if (nDV.Count > 0)
                                    {
                                        arrowAdd = tempPrior[0].ToString();
                                    }
                                    else arrowAdd = "";
                                    beDetect = "";
                                    vlaue = GetBindingDeviceIndex(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D" + vlaue.ToString();
                                    }
                                    else beDetect = null;
                                    string[] devInfo = ccf.GetCorrel_DeviceInfo(tempPrior[0], true);
                                    if (devInfo != null)
                                    {
                                        beDetect += ";D-" + devInfo[1];
                                    }
                                    // The drop string ends with an N token for the device that
                                    // receives the goods.
                                    beDetect = beDetect + ";" + GetBeDetectedDevices(tempPrior[0]) + ";N" + tempPrior[0].ToString();
                                }
                                //堆垛机放货
                                beDetect = beDetect + ";" + GetBeDetectedDevices(tempKey[0]);
                                vlaue = GetBindingDeviceIndex(tempKey[0]);
                                if (vlaue != "")
                                {
                                    beDetect = beDetect + ";D-" + vlaue.ToString();
                                }
                                // Command 5 row. This is the row the per-stacker strategies look
                                // for when deciding whether an inbound drop is running.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], 5, 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_RunningLock,F_TxtParam,F_UseAwayFork)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + ",5," + routeIDSub.ToString() + "," +
                                            status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + beDetect + "','" +
                                            arrowAdd + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                    dbo.ExceSQL(sql);
                                }
                                #endregion
                                // Lane of this stacker from T_Base_LaneInfo, or 0 when it has
                                // none.
                                tDV = dbo.ExceSQL(@"SELECT F_LaneDeviceIndex,F_StackIndex  FROM T_Base_LaneInfo where F_StackIndex=" + tempKey[0].ToString()).Tables[0].DefaultView;
                                laneway = 0;
                                if (tDV.Count > 0)
                                {
                                    laneway = Convert.ToInt32(tDV[0]["F_LaneDeviceIndex"]);
                                }
                                // FLANEWAY and FSTACK are filled only while both are still -1.
                                // This is how a task without a stacker gets one once its route
                                // passes a stacker; an assigned task is left alone.
                                dbo.ExceSQL("update T_Manage_Task set FLANEWAY=" + laneway.ToString() + ",FSTACK=" + tempKey[0].ToString() + " where (FLANEWAY=-1) and (FSTACK=-1) and (F_ManageTaskKindIndex=" + Mankind.ToString() + ") and FID=" + ManFID.ToString());
                                break;
                            case 2://设备种类：输送机
                            case 3://设备种类：摆渡车
                                // Conveyor or shuttle key. A row is written only when the key is
                                // the last device on the route, and even then only the handover
                                // row.
                                if (tempPrior.Count == 0)
                                {
                                    if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备
                                    {
                                        int nextDevice;
                                        List<int> curDevice = NewCurDevice(prir, prirKey);
                                        if (curDevice != null)
                                        {
                                            tempS = curDevice;
                                        }
                                        #region 避免两个条码判断再一次加入
                                        // When the handover device is the key itself, detect
                                        // entries are added only for order 1 or 2. For other
                                        // orders beDetect keeps the '' set at the top of the loop.
                                        if (tempS[0] == tempKey[0])
                                        {
                                            nextDevice = 0;
                                            if (tempS[3] == 1 || tempS[3] == 2)
                                            {
                                                vlaue = GetBindingDeviceIndex(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                vlaue = GetBindingDeviceIndexOut(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the handover row targets the key itself,
                                            // with command 6.
                                            nextDevice = tempKey[0];
                                            tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                            vlaue = GetSendOutDetect(tempS[0]);
                                            if (vlaue != "")
                                            {
                                                beDetect = "D-" + vlaue.ToString();
                                            }
                                            else beDetect = null;
                                            beDetect = beDetect + ";" + GetBeDetectedDevices(tempS[0]);

                                            List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                            vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                            if (vlaue != "")
                                            {
                                                beDetect = beDetect + ";D" + vlaue.ToString();
                                            }
                                            vlaue = GetBeDetectedDevices(curConveyor[0]);
                                            if (vlaue != "")
                                            {
                                                beDetect = beDetect + ";" + vlaue.ToString();
                                            }
                                            vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                            if (vlaue != "")
                                            {
                                                beDetect = beDetect + ";D" + vlaue.ToString();
                                            }
                                        }
                                        #endregion
                                        if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                        {
                                            curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                            int Unpacktype = 0;

                                            // BOX_QUANTITY goes into F_NumParam5. Convert.ToInt32
                                            // throws on a DBNull value, which rolls the task back.
                                            Unpacktype = Convert.ToInt32(drv["BOX_QUANTITY"]);

                                            sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam,F_NumParam5)VALUES (" +
                                                ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "'," + Unpacktype.ToString() + ")";
                                            dbo.ExceSQL(sql);
                                        }
                                    }
                                }
                                break;
                            case 4://设备种类：机械手
                                // Robot key with a prior device. Writes an optional handover row,
                                // a command 7 row on the robot aimed at the prior device, a
                                // command 3 row on the prior device, and an RGV-order row on the
                                // robot linked from it. The same is then done for the device after
                                // the robot.
                                if (prirtempS.Count > 0)
                                {
                                    // The handover row is written only for a conveyor prior
                                    // device.
                                    if (prirtempS[1] == 2)
                                    {
                                        if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备，不能把本设备忽略
                                        {
                                            int nextDevice;
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                nextDevice = 0;
                                                vlaue = GetBindingDeviceIndex(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                vlaue = GetBindingDeviceIndexOut(tempS[0]);//关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                            }
                                            else
                                            {
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;
                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString() + ";" + GetBeDetectedDevices(curConveyor[0]);
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                            }
                                            jumpAdd = prirtempS[0].ToString();
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }

                                    // Only F_NumParam1 is used here, holding the prior device
                                    // index.
                                    numParams[0] = prirtempS[0];
                                    numParams[1] = 0;
                                    numParams[2] = 0;
                                    numParams[3] = 0;
                                    numParams[4] = 0;
                                    numParams[5] = 0;

                                    beDetect = "";
                                    vlaue = GetBindingDeviceIndex(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempPrior[0]);
                                    }
                                    else beDetect = null;
                                    vlaue = GetBindingDeviceIndexOut(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString();  //再添加机械手的取货检测
                                    }
                                    beDetect = beDetect + ";I" + tempPrior[0].ToString();
                                    beDetect = beDetect + ";" + GetBeDetectedDevices(tempKey[0]);
                                    vlaue = GetBindingDeviceIndex(tempKey[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                    }
                                    // For a device that ccf reports as kind 4, the existence check
                                    // also compares F_NumParam1. The command 7 row for the prior
                                    // device and the one for the next device are therefore told
                                    // apart.
                                    if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], 7, numParams[0]))
                                    {
                                        curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                        sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_TxtParam,F_AheadDetect)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + ",7," + routeIDSub.ToString() + "," +
                                            status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + SqlText(drv["FPALLETBARCODE"]) + "','" + beDetect + "')";
                                        dbo.ExceSQL(sql);

                                        // jumpAdd is never null here, so the handover row at
                                        // handoverIndex always gets F_AheadTrigger "device-index"
                                        // pointing at this robot row.
                                        if (jumpAdd != null)
                                        {
                                            // Example: prior device 301 and robot row index 5012
                                            // give '301-5012'.
                                            jumpAdd = prirtempS[0].ToString() + "-" + curIndex.ToString();
                                            dbo.ExceSQL("update T_Monitor_Task set F_AheadTrigger='" + jumpAdd + "' where F_MonitorIndex=" + handoverIndex.ToString());
                                        }
                                    }

                                    beDetect = "";
                                    vlaue = GetBindingDeviceIndexOut(prirtempS[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(prirtempS[0]);
                                    }
                                    else beDetect = null;
                                    vlaue = GetBindingDeviceIndex(tempKey[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                    }
                                    // Command 3 row on the prior device. Its index is kept so that
                                    // its F_Associate can point to the robot's next row.
                                    if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, prirtempS[0], 3, 0))
                                    {
                                        curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                        sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_TxtParam)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + prirtempS[0].ToString() + "," + (3).ToString() + "," + routeIDSub.ToString() + "," +
                                            status.ToString() + "," + prirtempS[0].ToString() + ",0,0,0,0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                        dbo.ExceSQL(sql);
                                        assocIndex = curIndex;
                                    }

                                    beDetect = "";
                                    vlaue = GetBindingDeviceIndexOut(prirtempS[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(prirtempS[0]);
                                    }
                                    else beDetect = null;

                                    vlaue = GetBindingDeviceIndex(tempKey[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempKey[0]);
                                    }
                                    // GetRGVOrder with IfGet true gives 2 or 4, depending on
                                    // F_IFChannelLeft, and 0 when the gate has no row.
                                    rgvOrder = GetRGVOrder(prirtempS[0], true);
                                    if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], rgvOrder, 0))
                                    {
                                        curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                        sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_TxtParam)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + (rgvOrder).ToString() + "," + routeIDSub.ToString() + "," +
                                            status.ToString() + "," + prirtempS[0].ToString() + ",0,0,0,0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                        dbo.ExceSQL(sql);
                                        // Links the command 3 row to the RGV-order row just
                                        // written.
                                        dbo.ExceSQL("update T_Monitor_Task set F_Associate=" + curIndex.ToString() + " where F_MonitorIndex=" + assocIndex.ToString());
                                    }
                                }
                                //以下重新开局检测一个任务
                                if (tempPrior.Count > 0)
                                {
                                    numParams[0] = tempPrior[0];
                                    numParams[1] = 0;
                                    numParams[2] = 0;
                                    numParams[3] = 0;
                                    numParams[4] = 0;
                                    numParams[5] = 0;
                                }
                                // The detect string here is just the robot's detected devices,
                                // replacing whatever was built before.
                                beDetect = GetBeDetectedDevices(tempKey[0]);
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], 7, numParams[0]))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_TxtParam,F_AheadDetect)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + ",7," + routeIDSub.ToString() + "," +
                                        status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + SqlText(drv["FPALLETBARCODE"]) + "','" + beDetect + "')";
                                    dbo.ExceSQL(sql);
                                }

                                beDetect = "";
                                //机械手21取到货物是无动力直线报D22110，机械手21更改为闲
                                if (tempPrior[0] != 2246)
                                {
                                    // For next device 2246, its binding entries are left out of
                                    // this string, so the string starts empty.
                                    vlaue = GetBindingDeviceIndex(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D" + vlaue.ToString();
                                    }
                                    else beDetect = null;
                                
                                    vlaue = GetBindingDeviceIndexOut(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                    }
                                }
                                vlaue = GetBindingDeviceIndex(tempKey[0]);
                                if (vlaue != "")
                                {
                                    beDetect = beDetect + ";D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempKey[0]);
                                }
                                // IfGet false gives 3 or 5.
                                rgvOrder = GetRGVOrder(tempPrior[0], false);
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], rgvOrder, 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_TxtParam)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + (rgvOrder).ToString() + "," + routeIDSub.ToString() + "," +
                                        status.ToString() + "," + tempPrior[0].ToString() + ",0,0,0,0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                    dbo.ExceSQL(sql);
                                    assocIndex = curIndex;
                                }
                                // Builds the string for the command 4 row on the next device. For
                                // any device other than 2246, the assignment below replaces what
                                // the out-binding step added, so only 2246 keeps that entry.
                                beDetect = "";
                                vlaue = GetBindingDeviceIndexOut(tempPrior[0]);
                                if (vlaue != "")
                                {
                                    beDetect = beDetect + ";D" + vlaue.ToString(); // 机械手的存货检测
                                }
                                if (tempPrior[0] != 2246)
                                {
                                    vlaue = GetBindingDeviceIndex(tempPrior[0]);
                                    if (vlaue != "")
                                    {
                                        beDetect = "D" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempPrior[0]);
                                    }
                                    else beDetect = null;
                                }
                                vlaue = GetBindingDeviceIndex(tempKey[0]);
                                if (vlaue != "")
                                {
                                    beDetect = beDetect + ";D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempKey[0]);
                                }
                                // Command 4 row on the next device. The RGV row then points to it
                                // through F_Associate.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempPrior[0], 4, 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_TxtParam)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempPrior[0].ToString() + ",4," + routeIDSub.ToString() + "," +
                                        status.ToString() + "," + tempPrior[0].ToString() + ",0,0,0,0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                    dbo.ExceSQL(sql);
                                    dbo.ExceSQL("update T_Monitor_Task set F_Associate=" + curIndex.ToString() + " where F_MonitorIndex=" + assocIndex.ToString());
                                }
                                break;
                            case 5://设备种类：升降机
                                #region 升降机动作
                                // Lift key: one row with the key's own order code and zero
                                // targets. beDetect is still the '' set at the top of the loop.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], tempKey[3], 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + tempKey[3].ToString() + "," + routeIDSub.ToString() + "," +
                                      status.ToString() + ",0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                    dbo.ExceSQL(sql);
                                }
                                #endregion
                                break;
                            case 6://设备种类：AGV
                                // AGV key. Writes an optional handover row as for a stacker, works
                                // out pick and drop addresses, then writes up to three rows on the
                                // AGV: order 1 when there is a prior device, order 4 always, and
                                // order 2 when there is a next device.
                                if (prirtempS.Count > 0)
                                {
                                    if (prirtempS[1] == 2)
                                    {
                                        if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备，不能把本设备忽略
                                        {
                                            int nextDevice;
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                nextDevice = 0;
                                                vlaue = GetBindingDeviceIndex(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                vlaue = GetBindingDeviceIndexOut(tempS[0]);//关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                // With AGVAllowSingleFork "0", the paired neighbour
                                                // also enters the string. An even device pairs with
                                                // the one below it and an odd one with the one
                                                // above. Example: 402 pairs with 401, and 403 with
                                                // 404.
                                                if (CStaticClass.AGVAllowSingleFork == "0")
                                                {
                                                    if (tempS[0] % 2 == 0)
                                                    {
                                                        // An empty out-binding for the neighbour still adds
                                                        // a bare 'D' token.
                                                        beDetect = beDetect + ";D" + GetBindingDeviceIndexOut(tempS[0] - 1).ToString();
                                                    }
                                                    else
                                                    {
                                                        beDetect = beDetect + ";D" + GetBindingDeviceIndexOut(tempS[0] + 1).ToString();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                }
                                                else beDetect = null;

                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString() + ";" + GetBeDetectedDevices(curConveyor[0]);
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                //增加目标位置检测
                                                beDetect = beDetect + ";N" + curConveyor[0].ToString();
                                            }
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }

                                    addL = new int[6];
                                    // Prior device of kind 11: the pick address comes from the
                                    // task's cells. Otherwise the prior device index itself goes
                                    // into F_NumParam2.
                                    if (prirtempS[1] == 11)
                                    {
                                        addL = GetAGVAddressFromManage(Mankind, ManFID, drv);
                                    }
                                    else
                                    {
                                        addL[1] = prirtempS[0];
                                    }

                                    numParams[0] = addL[0];
                                    numParams[1] = addL[1];
                                    numParams[2] = addL[2];
                                }

                                if (tempPrior.Count > 0)
                                {
                                    addAShelfLayer = new int[6];
                                    // Next device of kind 11: the drop address comes from the
                                    // task's cells. Otherwise the next device index goes into
                                    // F_NumParam5.
                                    if (tempPrior[1] == 11) //参数设备是AGV 坐标
                                    {
                                        addAShelfLayer = GetAGVAddressFromManage(Mankind, ManFID, drv);
                                    }
                                    else
                                    {
                                        addAShelfLayer[4] = tempPrior[0];
                                    }
                                    numParams[3] = addAShelfLayer[3];
                                    numParams[4] = addAShelfLayer[4];
                                    numParams[5] = addAShelfLayer[5];
                                }

                                #region AGV 更新动作
                                // Order 1 is written only when a prior device exists.
                                agvOrder = 0;
                                if (prirtempS.Count > 0)
                                {
                                    agvOrder = 1;
                                    arrowAdd = "";
                                    if (prirtempS[1] == 2)
                                    {
                                        arrowAdd = prirtempS[0].ToString();
                                        if (CStaticClass.AGVAllowSingleFork == "0")
                                        {
                                            if (prirtempS[0] % 2 == 0)
                                            {
                                                arrowAdd = arrowAdd + ";" + (prirtempS[0] - 1).ToString();
                                            }
                                            else
                                            {
                                                arrowAdd = arrowAdd + ";" + (prirtempS[0] + 1).ToString();
                                            }
                                        }
                                        // Example: prior 205 with out-binding B gives
                                        // '-B;I205;-2053'. The last token is the prior index with
                                        // the digit 3 appended.
                                        beDetect = "-" + GetBindingDeviceIndexOut(prirtempS[0]).ToString() + ";I" + prirtempS[0].ToString();
                                        beDetect = beDetect + ";-" + prirtempS[0].ToString() + "3";
                                    }
                                    if (tempPrior.Count > 0)
                                    {
                                        if (tempPrior[1] == 2)
                                        {
                                            beDetect = beDetect + ";" + GetBindingDeviceIndex(tempPrior[0]).ToString() + ";I" + tempPrior[0].ToString() + ";N" + tempPrior[0].ToString();
                                            if (CStaticClass.AGVAllowSingleFork == "0")
                                            {
                                                if (tempPrior[0] % 2 == 0)
                                                {
                                                    beDetect = beDetect + ";D" + GetBindingDeviceIndex(tempPrior[0] - 1).ToString() + ";I" + (tempPrior[0] - 1).ToString();
                                                }
                                                else
                                                {
                                                    beDetect = beDetect + ";D" + GetBindingDeviceIndex(tempPrior[0] + 1).ToString() + ";I" + (tempPrior[0] + 1).ToString();
                                                }
                                            }
                                        }
                                    }
                                    if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], agvOrder, 0))
                                    {
                                        curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                        sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_RunningLock,F_TxtParam,F_UseAwayFork)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + agvOrder.ToString() + "," + routeIDSub.ToString() + "," +
                                            status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + beDetect + "','" +
                                            arrowAdd + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                        dbo.ExceSQL(sql);
                                    }
                                }

                                // Order 4 is always written, with empty detect and lock strings
                                // and whatever addresses were found.
                                agvOrder = 4;
                                beDetect = "";
                                arrowAdd = "";
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], agvOrder, 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_RunningLock,F_TxtParam,F_UseAwayFork)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + agvOrder.ToString() + "," + routeIDSub.ToString() + "," +
                                        status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + beDetect + "','" +
                                        arrowAdd + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                    dbo.ExceSQL(sql);
                                }

                                if (tempPrior.Count > 0)
                                {
                                    // Order 2 is written only when a next device exists.
                                    agvOrder = 2;
                                    arrowAdd = "";
                                    if (tempPrior[1] == 2)
                                    {
                                        arrowAdd = tempPrior[0].ToString();
                                        if (CStaticClass.AGVAllowSingleFork == "0")
                                        {
                                            if (tempPrior[0] % 2 == 0)
                                            {
                                                arrowAdd = arrowAdd + ";" + (tempPrior[0] - 1).ToString();
                                            }
                                            else
                                            {
                                                arrowAdd = arrowAdd + ";" + (tempPrior[0] + 1).ToString();
                                            }
                                        }
                                        beDetect = GetBindingDeviceIndex(tempPrior[0]).ToString() + ";I" + tempPrior[0].ToString() + ";N" + tempPrior[0].ToString();
                                        if (CStaticClass.AGVAllowSingleFork == "0")
                                        {
                                            if (tempPrior[0] % 2 == 0)
                                            {
                                                beDetect = "D" + GetBindingDeviceIndex(tempPrior[0] - 1).ToString() + ";I" + (tempPrior[0] - 1).ToString();
                                            }
                                            else
                                            {
                                                beDetect = "D" + GetBindingDeviceIndex(tempPrior[0] + 1).ToString() + ";I" + (tempPrior[0] + 1).ToString();
                                            }
                                        }
                                    }
                                    if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], agvOrder, 0))
                                    {
                                        curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                        sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4,F_NumParam5, F_NumParam6,F_AheadDetect,F_RunningLock,F_TxtParam,F_UseAwayFork)VALUES (" +
                                            ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + agvOrder.ToString() + "," + routeIDSub.ToString() + "," +
                                             status.ToString() + "," + numParams[0].ToString() + "," + numParams[1].ToString() + "," + numParams[2].ToString() + "," + numParams[3].ToString() + "," + numParams[4].ToString() + "," + numParams[5].ToString() + ",'" + beDetect + "','" +
                                             arrowAdd + "','" + SqlText(drv["FPALLETBARCODE"]) + "','" + SqlText(drv["FUseAwayFork"]) + "')";
                                        dbo.ExceSQL(sql);
                                    }
                                }
                                #endregion
                                break;
                            case 7:
                                // Kind 7 key. Writes an optional handover row as above, then one
                                // row on the key with its own order code, guarded by the prior
                                // device's binding.
                                if (prirtempS.Count > 0)
                                {
                                    if (prirtempS[1] == 2)
                                    {
                                        if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备
                                        {
                                            int nextDevice;
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                nextDevice = 0;
                                                if (tempS[3] == 1 || tempS[3] == 2)
                                                {
                                                    vlaue = GetBindingDeviceIndex(tempS[0]);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                    }
                                                    else beDetect = null;

                                                    vlaue = GetBindingDeviceIndexOut(tempS[0]);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString();
                                                }
                                                else beDetect = null;
                                                beDetect = beDetect + ";" + GetBeDetectedDevices(tempS[0]);

                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                vlaue = GetBeDetectedDevices(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";" + vlaue.ToString();
                                                }
                                            }
                                            jumpAdd = prirtempS[0].ToString();
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }
                                }
                                #region 直链输送机检测
                                // prirtempS is read without a count check, so a kind 7 key at the
                                // start of the route throws here and the task rolls back.
                                vlaue = GetBindingDeviceIndex(prirtempS[0]);
                                if (vlaue != "")
                                {
                                    beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(prirtempS[0]);
                                }
                                else beDetect = null;
                                // One row on the key with zero targets and the key's order code as
                                // the command.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], tempKey[3], 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + tempKey[3].ToString() + "," + routeIDSub.ToString() + "," +
                                        status.ToString() + ",0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                    dbo.ExceSQL(sql);
                                }
                                #endregion
                                break;

                            case 12:
                                // Kind 12 key. Only a handover row is written, for a prior device
                                // of kind 2 or 3, carrying UNPACK_QUANTITY and BOX_QUANTITY as
                                // F_NumParam5 and F_NumParam6. No row is written for the key
                                // itself.
                                if (prirtempS.Count > 0)
                                {
                                    if (prirtempS[1] == 2 || prirtempS[1] == 3)
                                    {
                                        if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备，不能把本设备忽略
                                        {
                                            int nextDevice;
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                // Here the handover device targets itself with order
                                                // 2. Because tempS[3] was just set to 2, the test
                                                // that follows always passes and the binding entries
                                                // are always added.
                                                tempS[3] = 2;
                                                nextDevice = tempS[0];
                                                if (tempS[3] == 1 || tempS[3] == 2)
                                                {
                                                    vlaue = GetBindingDeviceIndex(tempS[0]);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = "D-" + vlaue.ToString();
                                                    }
                                                    else beDetect = null;

                                                    vlaue = GetBindingDeviceIndexOut(tempS[0]);//关联设备
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                                    }
                                                }
                                                beDetect = beDetect + ";" + GetBeDetectedDevices(tempS[0]);
                                            }
                                            else
                                            {
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString();
                                                }
                                                else beDetect = null;
                                                beDetect = beDetect + ";" + GetBeDetectedDevices(tempS[0]);

                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                vlaue = GetBeDetectedDevices(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";" + vlaue.ToString();
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                // A handover to 12041 also adds 12041's own binding,
                                                // detected and out-binding entries.
                                                if (nextDevice == 12041)
                                                {
                                                    vlaue = GetBindingDeviceIndex(12041);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                                    }
                                                    vlaue = GetBeDetectedDevices(12041);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";" + vlaue.ToString();
                                                    }
                                                    vlaue = GetBindingDeviceIndexOut(12041);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                                    }
                                                }
                                            }
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                // Both quantities are pasted in unquoted, so they
                                                // must be numeric text for the statement to run.
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam,F_NumParam5,F_NumParam6)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," +
                                                    tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "'," + drv["UNPACK_QUANTITY"]?.ToString() + "," + drv["BOX_QUANTITY"]?.ToString() + ")";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }
                                }
                                break;
                            case 30://调剂工作站UnPack第二步调整
                                // Kind 30 key: an optional handover row, then one row on the key
                                // with its own order code.
                                if (prirtempS.Count > 0)
                                {
                                    if (prirtempS[1] == 2)
                                    {
                                        if (vlaue != "1")  //如果设备不是unControl，且上级关键设备是出命令设备，不能把本设备忽略
                                        {
                                            int nextDevice;
                                            List<int> curDevice = NewCurDevice(prir, prirKey);
                                            if (curDevice != null)
                                            {
                                                tempS = curDevice;
                                            }
                                            if (tempS[0] == prirtempS[0])
                                            {
                                                nextDevice = 0;
                                                if (tempS[3] == 1 || tempS[3] == 2)
                                                {
                                                    vlaue = GetBindingDeviceIndex(tempS[0]);
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = "D-" + vlaue.ToString() + ";" + GetBeDetectedDevices(tempS[0]);
                                                    }
                                                    else beDetect = null;

                                                    vlaue = GetBindingDeviceIndexOut(tempS[0]);//关联设备
                                                    if (vlaue != "")
                                                    {
                                                        beDetect = beDetect + ";D" + vlaue.ToString();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nextDevice = prirtempS[0];
                                                tempS[3] = 6; //新增一条数据 用来恢复 命令码设备的存货物状态为无货
                                                vlaue = GetSendOutDetect(tempS[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = "D-" + vlaue.ToString();
                                                }
                                                else beDetect = null;

                                                List<int> curConveyor = GetCurConveyorNextDevice(routeIDSub, tempS[2]);//获得设备的输送机信息
                                                vlaue = GetBindingDeviceIndex(curConveyor[0]);
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString() + ";" + GetBeDetectedDevices(curConveyor[0]);
                                                }
                                                vlaue = GetBindingDeviceIndexOut(curConveyor[0]);//获得输送机的关联设备
                                                if (vlaue != "")
                                                {
                                                    beDetect = beDetect + ";D" + vlaue.ToString();
                                                }
                                                // Only handover device 1223 gets an N entry for the
                                                // next conveyor.
                                                if (tempS[0] == 1223)
                                                {
                                                    beDetect = beDetect + ";N" + curConveyor[0].ToString();
                                                }
                                            }
                                            jumpAdd = prirtempS[0].ToString();
                                            if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempS[0], tempS[3], 0))
                                            {
                                                curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                                handoverIndex = curIndex;
                                                sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                                    ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempS[0].ToString() + "," + tempS[3].ToString() + "," + routeIDSub.ToString() + "," +
                                                    status.ToString() + "," + tempS[0].ToString() + "," + nextDevice.ToString() + ",'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                                dbo.ExceSQL(sql);
                                            }
                                        }
                                    }
                                }
                                // beDetect is not rebuilt before this row. It carries the handover
                                // string when that branch ran, or '' otherwise.
                                if (!DeviceAndOrderExitInMonitor(Mankind, ManFID, tempKey[0], tempKey[3], 0))
                                {
                                    curIndex = ccf.GetMonitorIndex(ManFID, Mankind);
                                    sql = @"INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" +
                                        ManFID.ToString() + "," + Mankind.ToString() + "," + curIndex.ToString() + "," + drv["FTASKLEVEL"]?.ToString() + "," + tempKey[0].ToString() + "," + tempKey[3].ToString() + "," + routeIDSub.ToString() + "," +
                                      status.ToString() + ",0,0,'" + beDetect + "','" + SqlText(drv["FPALLETBARCODE"]) + "')";
                                    dbo.ExceSQL(sql);
                                }
                                break;
                            // Kinds 8 to 11, and any other kind, write nothing, but num has
                            // already moved past this key.
                            case 8:
                                break;
                            case 9:
                                break;
                            case 10:
                                break;
                            case 11:
                                break;
                            default:
                                break;
                        }
                        #endregion
                    }
                    // Carries this iteration's prior and key device to the next iteration for
                    // NewCurDevice. prir takes prirtempS as it stands, including the replacement
                    // made in the stacker branch.
                    prir = prirtempS;
                    prirKey = tempKey;
                    prirtempS = null;
                    tempKey = null;
                    tempS = null;
                }
                #endregion

                // Commits even when every row already existed, so splitting a fully written task
                // again still returns 1.
                dbo.TransCommit();
                prir = null;
                prirKey = null;
                return 1;
            }
            catch (Exception e)
            {
                // On any error TransRollback runs and 0 is returned. The caller then leaves
                // FIntoStepOK at '0'.
                dbo.TransRollback();
                DisassembleTaskError = "ControlSystem.CDisassembleTask.CreateMonitor时发生错误:" + e.Message;
                return 0;
            }
            finally
            {
                // Clears local references only.
                tDV = null;
                dv = null;
            }
        }
        #endregion

        #region 获得路线上某个设备前面排在它最近（由近到远）的设备信息
        /// <summary>
        /// Returns the nearest device before a serial on a route as [index, kind, serial, order],
        /// or an empty list when there is none. The join with T_Base_Device_Command keeps only
        /// device kinds that have a command row and repeats a device once per command. That has no
        /// effect, because only the first row is taken.
        /// </summary>
        public static List<int> GetPriorDevice(int CurRouteIDSub, int CurSerialNumber)
        {
            List<int> priorDevice = new List<int>();
            string strsql;
            DataView dv;
            try
            {
                #region 获取关键设备的上一个相邻设备
                //关键设备，带Monitor控制
                strsql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device_Command.F_DeviceCommandIndex,T_Base_Device.F_DeviceKindIndex 
                    FROM T_Base_Device_Command ,T_Base_Device,T_Base_Route_Device where 
                    T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex and 
                    T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex 
                    and F_RouteIDSub=" + CurRouteIDSub.ToString() + " and F_SerialNumber < " + CurSerialNumber.ToString() + @"  order by F_SerialNumber desc ";

                // Descending order puts the closest lower serial first.
                dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_SerialNumber"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceOrder"]));
                }
                #endregion

                return priorDevice;
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetPriorDevice:" + e.Message;
                // Returns null on error. A caller that then reads Count throws, and CreateMonitor
                // rolls back.
                return null;
            }
            finally
            {
                // Clearing the local in finally does not affect the returned list, because the
                // return value is taken before finally runs.
                priorDevice = null;
                dv = null;
                strsql = null;
            }
        }
        /// <summary>
        /// 方法:获得当前存货设备的下一个输送机信息
        /// </summary>
        /// <param name="CurRouteIDSub">路线ID 一级</param>
        /// <param name="CurSerialNumber"></param>
        /// <returns></returns>
        private static List<int> GetCurConveyorNextDevice(int CurRouteIDSub, int CurSerialNumber)
        {
            // First conveyor (kind 2) with a command definition after the given serial, or an
            // empty list when there is none.
            List<int> nextConveyor = new List<int>();
            DataView dv;
            string strsql;
            try
            {
                #region 获取设备后面最近的输送机
                strsql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device_Command.F_DeviceCommandIndex,T_Base_Device.F_DeviceKindIndex 
                    FROM T_Base_Device_Command ,T_Base_Device,T_Base_Route_Device where 
                    T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex and 
                    T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex 
                    and F_RouteIDSub=" + CurRouteIDSub.ToString() + " and F_SerialNumber > " + CurSerialNumber.ToString() + @" and T_Base_Device.F_DeviceKindIndex=2 order by F_SerialNumber asc ";

                dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    nextConveyor.Add(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
                    nextConveyor.Add(Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
                    nextConveyor.Add(Convert.ToInt32(dv[0]["F_SerialNumber"]));
                    nextConveyor.Add(Convert.ToInt32(dv[0]["F_DeviceOrder"]));
                }

                // The finally block clears the local, but the list already returned is unaffected.
                return nextConveyor;
                #endregion
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetCurConveyorNextDevice:" + e.Message;
                return null;
            }
            finally
            {
                nextConveyor = null;
                dv = null;
                strsql = null;
            }
        }

        /// <summary>
        /// 方法:获得路线上当前序号或其后的关键设备信息
        /// </summary>
        /// <param name="CurRouteIDSub">路线ID</param>
        /// <param name="CurSerialNumber">当前设备序号</param>
        /// <returns></returns>
        private static List<int> GetNextKeyDevice(int CurRouteIDSub, int CurSerialNumber)
        {
            // Returns the key device at the given serial if that row is flagged F_KeyDevice '1',
            // otherwise the next flagged device after it. Example: with keys at serials 3 and 7,
            // serial 3 returns 3, serial 4 returns 7, and serial 8 returns an empty list.
            List<int> keyDevice = new List<int>();
            DataView dv, tdv;
            string strsql;
            try
            {
                #region 获取关键设备的下一个相邻设备
                // This first lookup does not join T_Base_Device_Command. A flagged device with no
                // command definition is therefore found here but not by the second lookup.
                dv = dbo.ExceSQL("SELECT F_SerialNumber, T_Base_Device.F_DeviceIndex,F_DeviceOrder,F_DeviceKindIndex FROM T_Base_Device,T_Base_Route_Device  where T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex " +
                    @" and F_RouteIDSub=" + CurRouteIDSub.ToString() + @" and F_SerialNumber=" + CurSerialNumber.ToString() + @" and F_KeyDevice = '1'").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    keyDevice.Add(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
                    keyDevice.Add(Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
                    keyDevice.Add(Convert.ToInt32(dv[0]["F_SerialNumber"]));
                    keyDevice.Add(Convert.ToInt32(dv[0]["F_DeviceOrder"]));
                    return keyDevice;
                }

                //获得下一个关键设备
                strsql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device_Command.F_DeviceCommandIndex,T_Base_Device.F_DeviceKindIndex 
                    FROM T_Base_Device_Command ,T_Base_Device,T_Base_Route_Device where 
                    T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex and 
                    T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex 
                    and F_RouteIDSub=" + CurRouteIDSub.ToString() + " and F_SerialNumber > " + CurSerialNumber.ToString() + " and T_Base_Device.F_KeyDevice = '1' order by F_SerialNumber asc ";

                tdv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (tdv.Count > 0)
                {
                    keyDevice.Add(Convert.ToInt32(tdv[0]["F_DeviceIndex"]));
                    keyDevice.Add(Convert.ToInt32(tdv[0]["F_DeviceKindIndex"]));
                    keyDevice.Add(Convert.ToInt32(tdv[0]["F_SerialNumber"]));
                    keyDevice.Add(Convert.ToInt32(tdv[0]["F_DeviceOrder"]));
                }

                return keyDevice;
                #endregion
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetNextKeyDevice:" + e.Message;
                return null;
            }
            finally
            {
                keyDevice = null;
                dv = null;
                tdv = null;
                strsql = null;
            }
        }
        #endregion

        #region 获得路线上某个设备的后面排在它最近（由近到远）的设备信息
        public static List<int> GetNextDevice(int CurRouteIDSub, int CurSerialNumber)
        {
            // Next device after the given serial whose kind has a command definition, or an empty
            // list at the end of the route.
            List<int> nextDevice = new List<int>();
            DataView dv;
            string strsql;
            try
            {
                #region 获取关键设备的下一个相邻设备
                strsql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device_Command.F_DeviceCommandIndex,T_Base_Device.F_DeviceKindIndex 
                    FROM T_Base_Device_Command ,T_Base_Device,T_Base_Route_Device where 
                    T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex and 
                    T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex 
                    and F_RouteIDSub=" + CurRouteIDSub.ToString() + " and F_SerialNumber > " + CurSerialNumber.ToString() + @"  order by F_SerialNumber asc ";

                dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    nextDevice.Add(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
                    nextDevice.Add(Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
                    nextDevice.Add(Convert.ToInt32(dv[0]["F_SerialNumber"]));
                    nextDevice.Add(Convert.ToInt32(dv[0]["F_DeviceOrder"]));
                }

                return nextDevice;
                #endregion
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetNextDevice:" + e.Message;
                return null;
            }
            finally
            {
                nextDevice = null;
                dv = null;
                strsql = null;
            }
        }
        #endregion

        #region 获得堆垛机的相对坐标(巷道机械手控制堆垛机)

        /// <summary>
        /// 方法:获得AGV当前点位
        /// </summary>
        /// <param name="Mankind">管理任务种类号</param>
        /// <param name="ManFID">管理任务索引号</param>
        /// <returns></returns>
        private static int[] GetAGVAddressFromManage(int Mankind, int ManFID, DataRowView drv)
        {
            // AGV addresses taken from the task's cells. Inbound (type 1) puts FSTARTCELL in slot
            // 1, outbound (type 2) puts FENDCELL in slot 4, and transfer (type 3) fills both.
            // Other control types return all zeros, and a missing task row returns null.
            int[] s = new int[6];
            string sql = string.Empty;
            char[] spl = { '-' };
            string[] xyz = new string[3];
            DataView dv;
            try
            {

                // The control type comes from the passed row, while the cells are read again from
                // the database by FID and kind.
                switch (Convert.ToInt32(drv["FCONTROLTASKTYPE"]))
                {
                    case 1://入库
                        sql = "SELECT FSTARTCELL,FSTARTDEVICE,FENDDEVICE  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            s[0] = 0;
                            // Convert.ToInt32 throws on a non-numeric cell, and the catch turns
                            // that into null.
                            s[1] = Convert.ToInt32(dv[0]["FSTARTCELL"]);
                            s[2] = 0;
                            s[3] = 0;
                            s[4] = 0;
                            s[5] = 0;
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得AGV坐标！";
                            return null;
                        }
                        break;
                    case 2: //出库
                        sql = "SELECT FENDCELL,FENDDEVICE  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            s[0] = 0;
                            s[1] = 0;
                            s[2] = 0;
                            s[3] = 0;
                            s[4] = Convert.ToInt32(dv[0]["FENDCELL"]);
                            s[5] = 0;
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得AGV坐标！";
                            return null;
                        }
                        break;
                    case 3://转库
                        sql = "SELECT FSTARTCELL,FSTARTDEVICE,FENDCELL,FENDDEVICE  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            s[0] = 0;

                            // Transfer tasks guard both cells with IsNumeric, so a non-numeric
                            // cell gives 0 instead of an error.
                            if (Information.IsNumeric(dv[0]["FSTARTCELL"]))
                            {
                                s[1] = Convert.ToInt32(dv[0]["FSTARTCELL"]);
                            }
                            else s[1] = 0;
                            s[2] = 0;
                            s[3] = 0;
                            if (Information.IsNumeric(dv[0]["FENDCELL"]))
                            {
                                s[4] = Convert.ToInt32(dv[0]["FENDCELL"]);
                            }
                            else s[4] = 0;
                            s[5] = 0;
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得AGV坐标！";
                            return null;
                        }
                        break;
                }
                return s;
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetAGVAddressFromManage:" + e.Message;
                return null;
            }
            finally
            {
                s = null;
                sql = null;
                spl = null;
                xyz = null;
                dv = null;
            }
        }
        /// <summary>
        /// 方法:获得AGV当前点位(AGV-自动门)
        /// </summary>
        /// <param name="devindex">AGV门设备号</param>
        /// <returns></returns>
        private static int GetAGVAddressFromAgvGate(int devindex)
        {
            // Address of an AGV gate from T_Base_AGV_Gate, or -1 when the gate has no row or the
            // query fails.
            DataView dv;
            try
            {
                dv = dbo.ExceSQL("select * from T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + devindex.ToString()).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_Address"]);
                }
                else return -1;
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "ControlSystem.CDisassembleTask.GetAGVAddressFromAgvGate:" + e.Message;
                return -1;
            }
            finally
            {
                dv = null;
            }

        }
        /// <summary>
        /// Stacker coordinates parsed from the task's cells, which hold three numbers joined by
        /// '-'. Inbound fills the drop side (slots 3 to 5) from FENDCELL, outbound fills the pick
        /// side (0 to 2) from FSTARTCELL, and transfer fills both; a '-' cell leaves its side at 0.
        /// Example: FSTARTCELL '4-20-2' gives slots 0 to 2 = 4, 20, 2.
        /// </summary>
        private static int[] GetStackCoordinateFromManage(int Mankind, int ManFID,DataRowView drv)
        {
            int[] s = new int[6];
            string sql = string.Empty;
            char[] spl = { '-' };
            string[] xyz = new string[3];
            DataView dv;
            try
            {

                switch (Convert.ToInt32(drv["FCONTROLTASKTYPE"]))
                {
                    case 1://入库
                        sql = "SELECT FENDCELL  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            // A cell with fewer than three parts, or with a part that is not a
                            // number, throws. The catch records the error and returns null.
                            xyz = dv[0]["FENDCELL"].ToString().Split(spl);
                            s[3] = Convert.ToInt32(xyz[0]);// 堆垛机放货点x,y,z
                            s[4] = Convert.ToInt32(xyz[1]);
                            s[5] = Convert.ToInt32(xyz[2]);
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得堆垛机坐标！";
                            return null;
                        }
                        break;
                    case 2: //出库
                        sql = "SELECT FSTARTCELL  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            xyz = dv[0]["FSTARTCELL"].ToString().Split(spl);
                            s[0] = Convert.ToInt32(xyz[0]);
                            s[1] = Convert.ToInt32(xyz[1]);
                            s[2] = Convert.ToInt32(xyz[2]);
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得堆垛机坐标！";
                            return null;
                        }
                        break;
                    case 3://转库
                        sql = "SELECT FSTARTCELL,FENDCELL  FROM T_Manage_Task WHERE (FID = " + ManFID.ToString() + ") AND (F_ManageTaskKindIndex = " + Mankind.ToString() + ")";
                        dv = dbo.ExceSQL(sql).Tables[0].DefaultView;
                        if (dv.Count > 0)
                        {
                            if (dv[0]["FSTARTCELL"].ToString() != "-")
                            {
                                xyz = dv[0]["FSTARTCELL"].ToString().Split(spl);
                                s[0] = Convert.ToInt32(xyz[0]);
                                s[1] = Convert.ToInt32(xyz[1]);
                                s[2] = Convert.ToInt32(xyz[2]);
                            }
                            if (dv[0]["FENDCELL"].ToString() != "-")
                            {
                                xyz = dv[0]["FENDCELL"].ToString().Split(spl);
                                s[3] = Convert.ToInt32(xyz[0]);
                                s[4] = Convert.ToInt32(xyz[1]);
                                s[5] = Convert.ToInt32(xyz[2]);
                            }
                        }
                        else
                        {
                            DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage时没能从调度任务获得堆垛机坐标！";
                            return null;
                        }
                        break;
                }
                return s;
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromManage调度任务的坐标有误！" + e.Message;
                return null;
            }
            finally
            {
                s = null;
                sql = null;
                spl = null;
                xyz = null;
                dv = null;
            }
        }
        /// <summary>
        /// 方法:设备连接的堆垛机侧坐标
        /// </summary>
        /// <param name="stackIndex">堆垛机设备号</param>
        /// <param name="devIndex">设备号</param>
        /// <param name="ifGet">是否是取货坐标</param>
        /// <returns>坐标数组</returns>
        private static int[] GetStackCoordinateFromLaneGate(int stackIndex, int devIndex, bool ifGet)
        {
            // Pick or drop coordinates of the stacker at a lane gate. F_ZXY of the gate row for
            // this stacker's lane is split on '-' into three numbers, stored in slots 0 to 2 when
            // ifGet is true and in 3 to 5 otherwise. With no gate row, all six stay 0.
            char[] spl = { '-' };
            string[] zxy;
            int[] s = new int[6];
            DataView dv;
            // The lane lookup runs before the try, so an exception from it is not recorded here
            // and reaches the caller.
            int laneway = ccf.GetLaneWayFromLaneInfo(stackIndex);
            try
            {
                dv = dbo.ExceSQL(@"select * from T_Base_Lane_Gate where " +
                    " F_LaneGateDeviceIndex=" + devIndex.ToString() + " and F_LaneIndex=" + laneway.ToString()).Tables[0].DefaultView;

                if (dv.Count > 0)
                {
                    if (ifGet)
                    {
                        zxy = dv[0]["F_ZXY"].ToString().Split(spl);
                        s[0] = Convert.ToInt32(zxy[0]);// 堆垛机取货点x,y,z
                        s[1] = Convert.ToInt32(zxy[1]);
                        s[2] = Convert.ToInt32(zxy[2]);
                    }
                    else
                    {
                        zxy = dv[0]["F_ZXY"].ToString().Split(spl);
                        s[3] = Convert.ToInt32(zxy[0]);// 堆垛机放货点x,y,z
                        s[4] = Convert.ToInt32(zxy[1]);
                        s[5] = Convert.ToInt32(zxy[2]);
                    }
                }
                return s;
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetStackCoordinateFromLaneGate:" + e.Message;
                return null;
            }
            finally
            {
                spl = null;
                zxy = null;
                s = null;
                dv = null;
            }
        }
        #endregion

        #region 取得设备相关参数
        /// <summary>
        /// 方法：获得设备的关联设备（分区使用）
        /// </summary>
        /// <param name="devinx">设备ID</param>
        /// <returns></returns>
        private static string GetBindingDeviceIndex(int devinx)
        {
            // Binding string of a device from its device info, or '' when unset. A null device
            // info throws inside the try and also yields ''.
            try
            {
                #region 取得设备的附属设备
                devinfo = CGetInfo.GetDeviceInfo(devinx);
                if (devinfo.BindingDevice == null) return "";
                return devinfo.BindingDevice;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetBindingDeviceIndex:" + e.Message;
                return "";
            }
            finally
            {
                devinfo = null;
            }
        }

        /// <summary>
        /// Same as GetBindingDeviceIndex, but for the BindingDeviceOut field.
        /// </summary>
        private static string GetBindingDeviceIndexOut(int devinx)
        {
            try
            {
                #region 取得设备的附属设备
                devinfo = CGetInfo.GetDeviceInfo(devinx);
                if (devinfo.BindingDeviceOut == null) return "";
                return devinfo.BindingDeviceOut;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetBindingDeviceIndexOut:" + e.Message;
                return "";
            }
            finally
            {
                devinfo = null;
            }
        }
        /// <summary>
        /// 方法：获得设备的检测设备（分区使用）
        /// </summary>
        /// <param name="devinx">设备ID</param>
        /// <returns></returns>
        private static string GetBeDetectedDevices(int devinx)
        {
            // Detected-device list of a device, passed through as is. It may be null; callers that
            // concatenate it then add only the separator. Example: 'D-B;' + null gives 'D-B;'.
            try
            {
                #region 取得设备的附属设备
                devinfo = CGetInfo.GetDeviceInfo(devinx);
                return devinfo.BeDetected;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetBeDetectedDevices:" + e.Message;
                return null;
            }
            finally
            {
                devinfo = null;
            }
        }
        /// <summary>
        /// Send-out detect of a device. Null and '0' both become '', so callers skip the D- entry.
        /// </summary>
        private static string GetSendOutDetect(int devinx)
        {
            try
            {
                #region 取得设备的附属设备
                devinfo = CGetInfo.GetDeviceInfo(devinx);
                if (devinfo.SendOutDetect == null || devinfo.SendOutDetect == "0") return "";
                return devinfo.SendOutDetect;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetSendOutDetect:" + e.Message;
                return "";
            }
            finally
            {
                devinfo = null;
            }
        }
        /// <summary>
        /// 方法：获得设备的双叉检测设定
        /// </summary>
        /// <param name="devinx">设备号</param>
        /// <returns></returns>
        private static int GetDoubleForkDetect(int devinx)
        {
            // DoubleForkDetect of a device as an int. Any conversion failure gives 0.
            try
            {
                devinfo = CGetInfo.GetDeviceInfo(devinx);
                return Convert.ToInt32(devinfo.DoubleForkDetect);
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetSendOutDetect:" + e.Message;
                return 0;
            }
            finally
            {
                devinfo = null;
            }
        }
        /// <summary>
        /// 方法：获取设备有没有货物
        /// </summary>
        /// <param name="devinx">设备号</param>
        /// <returns></returns>
        private static string GetIfHaveGoods(int devinx)
        {
            // F_HaveGoods of a device as text, or '' when the row is missing, the value is null or
            // the query fails.
            string strSql = string.Empty;
            DataView dv;
            try
            {
                strSql = "SELECT F_HaveGoods FROM T_Base_Device WHERE (F_DeviceIndex = " + devinx.ToString() + ") and F_HaveGoods is not null";
                dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return dv[0]["F_HaveGoods"].ToString();
                }
                else return "";
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetIfHaveGoods:" + e.Message;
                return "";
            }
            finally
            {
                dv = null;
                strSql = null;
            }
        }
        /// <summary>
        /// 方法：获取RGV的左右关联设定
        /// </summary>
        /// <param name="devidx">设备号</param>
        /// <returns></returns>
        private static int GetRGVOrder(int devidx, bool IfGet)
        {
            // Command code for the RGV at a gate. With F_IFChannelLeft '1', pick gives 2 and drop
            // gives 3; otherwise pick gives 4 and drop gives 5. A gate with no row, or an error,
            // gives 0, and CreateMonitor then writes 0 as the command.
            int rets = 0;
            DataView dv;
            try
            {
                dv = dbo.ExceSQL(@"SELECT F_IFChannelLeft, F_RGVGateDeviceIndex FROM T_Base_RGV_Gate
                                    WHERE (F_RGVGateDeviceIndex = " + devidx.ToString() + ")").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (dv[0]["F_IFChannelLeft"].ToString() == "1")
                    {
                        if (IfGet)
                        {
                            rets = 2;
                        }
                        else
                        {
                            rets = 3;
                        }
                    }
                    else
                    {
                        if (IfGet)
                        {
                            rets = 4;
                        }
                        else
                        {
                            rets = 5;
                        }
                    }
                }
                return rets;
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetRGVOrder:" + e.Message;
                return 0;
            }
            finally
            {
                dv = null;
            }
        }
        /// <summary>
        /// Works like GetPriorDevice, but only for devices whose kind has F_GoodsMoveKindIndex 1.
        /// </summary>
        private static List<int> GetAGVPriorDevice(int CurRouteIDSub, int CurSerialNumber)
        {
            List<int> priorDevice = new List<int>();
            try
            {
                #region 获取关键设备的上一个相邻设备
                //关键设备，带Monitor控制
                string strsql = @"SELECT T_Base_Route_Device.F_DeviceIndex,F_DeviceOrder, T_Base_Route_Device.F_SerialNumber, T_Base_Device_Command.F_DeviceCommandIndex,T_Base_Device.F_DeviceKindIndex 
                    FROM T_Base_Device_Kind,T_Base_Device_Command ,T_Base_Device,T_Base_Route_Device where 
                    T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex and T_Base_Device_Kind.F_DeviceKindIndex=T_Base_Device_Command.F_DeviceKindIndex
                    and T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex 
                    and F_RouteIDSub=" + CurRouteIDSub.ToString() + " and F_SerialNumber < " + CurSerialNumber.ToString() + @" and F_GoodsMoveKindIndex=1 order by F_SerialNumber desc ";

                DataView dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceIndex"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_SerialNumber"]));
                    priorDevice.Add(Convert.ToInt32(dv[0]["F_DeviceOrder"]));
                }

                return priorDevice;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.GetAGVPriorDevice:" + e.Message;
                return null;
            }
            finally
            {
                priorDevice = null;
            }
        }
        #endregion
        #region 特殊情况
        /// <summary>
        /// 方法:检测该设备相关指令是否存在
        /// </summary>
        /// <param name="Mankind"></param>
        /// <param name="ManFID"></param>
        /// <param name="DeviceIndex"></param>
        /// <param name="Order"></param>
        /// <returns></returns>
        private static bool DeviceAndOrderExitInMonitor(int Mankind, int ManFID, int DeviceIndex, int Order, int ArrowAddress)
        {
            // Returns true when this task already has a monitor row for the device and command.
            // Order -1 counts as existing, so nothing is inserted for it. For kind 4 the row must
            // also have F_NumParam1 equal to ArrowAddress; every other kind ignores that argument.
            DataView dv;
            string strsql = string.Empty;
            try
            {
                if (Order == -1) return true;
                switch (ccf.GetDeviceKindIdx(DeviceIndex))
                {
                    case 1:
                        strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + ManFID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " +
                            DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Order.ToString() + ")";
                        break;
                    case 2:
                        strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + ManFID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " +
                            DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Order.ToString() + ")";
                        break;
                    case 4:
                        strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + ManFID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " +
                            DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Order.ToString() + ") and F_NumParam1="+ArrowAddress.ToString();
                        break;
                    case 6:
                        strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + ManFID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " +
                           DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Order.ToString() + ")";
                        break;
                    default:
                        strsql = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + ManFID.ToString() + ") AND (F_ManageTASKKINDINDEX = " + Mankind.ToString() + ") AND (F_DeviceIndex = " +
                            DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Order.ToString() + ")";
                        break;
                }
                dv = dbo.ExceSQL(strsql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.DeviceAndOrderExitInMonitor:" + e.Message;
                // A failed check returns false, so the caller goes ahead and inserts.
                return false;
            }
            finally
            {
                dv = null;
                strsql = null;
            }
        }
        /// <summary>
        /// 方法：获得当前设备号(分区使用)
        /// </summary>
        /// <param name="prirorDevice"></param>
        /// <param name="prirorKeydevice"></param>
        /// <returns></returns>
        private static List<int> NewCurDevice(List<int> prirorDevice, List<int> prirorKeydevice)
        {
            // Returns prirorDevice when both lists are non-empty and the kind in
            // prirorKeydevice[1] has F_GoodsMoveKindIndex 2. Otherwise it returns null.
            try
            {
                #region 取得上级关键设备的种类信息
                //如果关键设备是带货物移动输送机（暂时只对出命令设备进行操作）
                if (prirorKeydevice.Count > 0 && prirorDevice.Count > 0)
                {
                    DataView dv = dbo.ExceSQL("SELECT F_GoodsMoveKindIndex, F_DeviceKindIndex FROM T_Base_Device_Kind WHERE (F_DeviceKindIndex = " + prirorKeydevice[1].ToString() +
                        ") and (F_GoodsMoveKindIndex=2)").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        return prirorDevice;
                    }
                    else return null;
                }
                else return null;
                #endregion
            }
            catch (Exception e)
            {
                DisassembleTaskError = "ControlSystem.CDisassembleTask.NewCurDevice:" + e.Message;
                return null;
            }
            finally
            {
                // Setting the parameters to null only clears the local copies of the references.
                // The caller's lists and the returned reference are unaffected.
                prirorDevice = null;
                prirorKeydevice = null;
            }
        }
        /// <summary>
        /// 方法:选择自动改道的路线终点
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static void GetUsableDestination(DataRowView dr)
        {
            // Files a reroute request with the management side for a task that has no usable
            // route. Only rows with F_ManageTaskKindIndex '1' are handled, and tasks whose
            // IO_Control row is already in the apply or reply status are left alone.
            if (dr["F_ManageTaskKindIndex"].ToString() != "1") return;//1:入库
            string sql = string.Empty;
            string destination = string.Empty;
            Dictionary<int, int> tasknumber = new Dictionary<int, int>();
            DataView tempDateView = dboM.ExceSQL(@"select CONTROL_ID, CONTROL_STATUS from IO_Control where (CONTROL_ID = " +
                Convert.ToInt32(dr["FID"]).ToString() + ") AND ((CONTROL_STATUS=" + Model.CGeneralFunction.TASKALTERROUTEAPPLY.ToString() +
                ") or (CONTROL_STATUS=" + Model.CGeneralFunction.TASKALTERROUTEREPLY.ToString() + "))").Tables[0].DefaultView;
            if (tempDateView.Count > 0) return; //已申请改道
            object counts;
            // If the task's current end device is itself listed as an abnormal station
            // (F_AbendStation 1) for this control type, that destination is requested. Otherwise
            // the normal destinations other than the current one are searched.
            DataView dv = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + dr["FCONTROLTASKTYPE"]?.ToString() +
                ") and (F_AbendStation=1) and (F_DESTINATION=" + dr["FENDDEVICE"]?.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                destination = dv[0]["F_DESTINATION"].ToString();
            }
            else
            {
                //检索其他正常的终点目的地
                DataView dv1 = dbo.ExceSQL(@"SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + dr["FCONTROLTASKTYPE"]?.ToString() + @") and (F_DESTINATION <>"
                    + dr["FENDDEVICE"]?.ToString() + @") and (F_AbendStation=0)").Tables[0].DefaultView;
                if (dv1.Count > 0)
                {
                    for (int i = 0; i < dv1.Count; i++)
                    {
                        //检验路程是否可达
                        if (MinRouteID(Convert.ToInt32(dr["FSTARTDEVICE"]), Convert.ToInt32(dv1[i]["F_DESTINATION"]), dr["FUseAwayFork"]) == -1) continue;
                        //检验终点设备的任务数量
                        counts = dbo.GetSingle(@"SELECT count(FENDDEVICE) as counts FROM T_Manage_Task where FENDDEVICE='" + dv1[i]["F_DESTINATION"]?.ToString() + @"' and fstatus>0");
                        // A destination is counted only if the fork-aware MinRouteID finds a route
                        // to it from the start device. A repeated destination row makes Add throw,
                        // and this part lies outside the try.
                        tasknumber.Add(Convert.ToInt32(dv1[i]["F_DESTINATION"]), Convert.ToInt32(counts));
                    }
                    if (tasknumber.Count == 0)
                    {
                        return;
                    }
                    // The lowest count wins by strict comparison, so among equal counts the first
                    // one enumerated is kept, and counts of 9999 or more are never chosen.
                    // Example: counts 3, 1 and 1 pick the first destination with 1.
                    int num = 9999;
                    foreach (int key in tasknumber.Keys)
                    {
                        if (tasknumber[key] < num)
                        {
                            num = tasknumber[key];
                            destination = key.ToString();
                        }
                    }
                    if (destination == "") return;
                }
                else return;
            }

            // Format 'u' gives 'yyyy-MM-dd HH:mm:ssZ', and the trailing 'Z' is cut off.
            string dtm = DateTime.Now.ToString("u");
            dtm = dtm.Substring(0, dtm.Length - 1);
            // The IO_CONTROL status change and the IO_CONTROL_APPLY insert run between TransBegin
            // and TransCommit on the management handle.
            dboM.TransBegin();
            try
            {
                dboM.ExceSQL(@" update IO_CONTROL set CONTROL_STATUS=" + Model.CGeneralFunction.TASKALTERROUTEAPPLY.ToString() + " where CONTROL_ID=" + dr["FID"]?.ToString());
                sql = "INSERT INTO IO_CONTROL_APPLY ( CONTROL_ID,CONTROL_APPLY_TYPE,WAREHOUSE_CODE, STOCK_BARCODE, DEVICE_CODE, APPLY_TASK_STATUS, CREATE_TIME,  CONTROL_APPLY_REMARK)VALUES (" +
                    Convert.ToInt32(dr["FID"]).ToString() + @",2,'" + SqlText(dr["FSTARTWAREHOUSE"]) + @"','" + SqlText(dr["FPALLETBARCODE"]) + @"','" + SqlText(destination) + @"',0,'" + dtm + @"',null)";
                dboM.ExceSQL(sql);
                dboM.TransCommit();

                // FIntoStepOK '-' takes the task out of every strategy here, since they all select
                // '0'.
                dbo.ExceSQL(@"update T_Manage_Task set  FIntoStepOK='-' where (FID = " + Convert.ToInt32(dr["FID"]).ToString() + @") AND (F_ManageTASKKINDINDEX =1)");
            }
            catch (Exception e)
            {
                _DisassembleTaskError = "拆分任务，向管理申请改道时：" + e.Message;
                // Rolls back the management handle and keeps the message. The task stays at '0'
                // unless the final update already ran.
                dboM.TransRollback();
            }
        }
        /// <summary>
        /// 方法:拆分与指定调度任务相关联的调度任务
        /// </summary>
        /// <param name="manKind"></param>
        /// <param name="FID"></param>
        public static void CreateRelativeMonitor(int manKind, int FID)
        {
            // Finds the partner of a task and splits it if it is still unsplit. The partner is the
            // task's own F_RELATIVECONTORLID when that is not -1, otherwise any task of the same
            // kind that points to this FID.
            int fid = -1;
            DataView dv;
            try
            {
                dv = dbo.ExceSQL(@"SELECT F_RELATIVECONTORLID FROM T_Manage_Task WHERE (FID = " + FID.ToString() +
                ") AND (F_ManageTaskKindIndex = " + manKind.ToString() + ") and (F_RELATIVECONTORLID<>-1)").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    fid = Convert.ToInt32(dv[0]["F_RELATIVECONTORLID"]);
                }
                else
                {
                    dv = dbo.ExceSQL(@"SELECT FID FROM T_Manage_Task WHERE (F_RELATIVECONTORLID  = " + FID.ToString() +
                    ") AND (F_ManageTaskKindIndex = " + manKind.ToString() + @") ").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        fid = Convert.ToInt32(dv[0]["FID"]);
                    }
                    else
                    {
                        return;
                    }

                }
                if (fid != -1)
                {
                    DataView dv2 = dbo.ExceSQL("SELECT T_Manage_Task.* FROM T_Manage_Task WHERE (FID = " + fid.ToString() +
                     ") AND (F_ManageTaskKindIndex = " + manKind.ToString() + ") and (FIntoStepOK=0)").Tables[0].DefaultView;
                    if (dv2.Count > 0)
                    {
                        // With no route, the partner is left for its own turn, and no reroute is
                        // requested here.
                        int routeIDSub = MinRouteID(Convert.ToInt32(dv2[0]["FSTARTDEVICE"]), Convert.ToInt32(dv2[0]["FENDDEVICE"]), dv2[0]["FUseAwayFork"]);
                        if (routeIDSub == -1) return;
                        // The partner is marked '1' only after its split commits.
                        if (CreateMonitor(manKind, fid, routeIDSub, dv2[0], 0) > 0)
                        {
                            dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + dv2[0]["FID"]?.ToString() + " and F_ManageTaskKindIndex=" + dv2[0]["F_ManageTaskKindIndex"]?.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrows, so the calling strategy's catch records the error and ends its pass.
                throw e;
            }
            finally
            {
                dv = null;
            }

        }
        /// <summary>
        /// 方法:获取分区出库双档车任务
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static void GetOutDoubleForkTask(DataRowView dr)
        {
            // Pairs an unpaired task with the nearest unpaired, unsplit task that shares its lane,
            // logic area, batch, control type and kind, then links both through
            // F_RELATIVECONTORLID. A lane with no T_Base_LaneInfo row gives no pairing.
            if (dr["F_RELATIVECONTORLID"].ToString() != "-1") return;
            #region 1.0 条件准备
            int forward = 0; int back = 0;
            DataView dvmore = dbo.ExceSQL(@"SELECT F_ForwardLimitX, F_BackLimitX FROM T_Base_LaneInfo WHERE (F_LaneDeviceIndex = " + dr["FLANEWAY"]?.ToString() + ")").Tables[0].DefaultView;
            if (dvmore.Count > 0)
            {
                forward = Convert.ToInt32(dvmore[0]["F_ForwardLimitX"]);
                back = Convert.ToInt32(dvmore[0]["F_BackLimitX"]);
            }
            else return;
            string x = string.Empty;
            // A task in the lane's forward or back limit column is paired only with a task outside
            // that column.
            if (forward.ToString() == dr["FStartCol"].ToString())
            {
                x = " and FStartCol <>" + forward.ToString() + @" ";
            }
            else if (back.ToString() == dr["FStartCol"].ToString())
            {
                x = " and FStartCol <>" + back.ToString() + @" ";
            }
            else x = " ";
            // Distance is (column difference)² + (3 × layer difference)², so one layer weighs as
            // much as three columns. Example: for a task at column 10, layer 2, a candidate at
            // column 12, layer 2 scores 4 and one at column 10, layer 3 scores 9, so the first is
            // picked.
            string strsql = @"SELECT TOP 1 F_ManageTaskKindIndex, FID, MIN(POWER(FStartCol  - " + dr["FStartCol"]?.ToString() + @", 2) + POWER((FStartLayer - " + dr["FStartLayer"]?.ToString() + @") * 3, 2)) AS Expr1 
                FROM T_Manage_Task WHERE (FIntoStepOK = '0') AND (FSTATUS = 0) AND (FCONTROLTASKTYPE = " + dr["FCONTROLTASKTYPE"]?.ToString() + @") AND (FLOGIC_AREA = '" +
                SqlText(dr["FLOGIC_AREA"]) + @"') AND (FCONTORL_BATCH = '" + SqlText(dr["FCONTORL_BATCH"]) + @"') AND (FLANEWAY = " + dr["FLANEWAY"]?.ToString() +
                @") AND (F_RELATIVECONTORLID = - 1) and F_ManageTaskKindIndex=" + dr["F_ManageTaskKindIndex"]?.ToString() + " and FID<>" + dr["fid"]?.ToString() + x + @"  GROUP BY F_ManageTaskKindIndex, FID order by Expr1 asc";
            #endregion
            #region 2.0 创建关系任务
            dvmore = dbo.ExceSQL(strsql).Tables[0].DefaultView;
            if (dvmore.Count > 0)
            {
                // Both directions are written, so CreateRelativeMonitor finds the partner from
                // either side.
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + dvmore[0]["FID"]?.ToString() + " where FID=" + dr["fid"]?.ToString() +
                    " and F_ManageTaskKindIndex=" + dr["F_ManageTaskKindIndex"]?.ToString());
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + dr["fid"]?.ToString() + " where FID=" + dvmore[0]["FID"]?.ToString() +
                    " and F_ManageTaskKindIndex=" + dvmore[0]["F_ManageTaskKindIndex"]?.ToString());
            }
            #endregion

        }


        #endregion
        #endregion
        /// <summary>
        /// 方法：将值转为SQL字符串常量内容（单引号成对转义）
        /// </summary>
        /// <param name="value">字段值</param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Doubles single quotes so the value fits inside a quoted SQL literal. Null and DBNull
            // become ''. Example: ab'c becomes ab''c.
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// 获得当前卸托模式
        /// </summary>
        /// <param name="ManFID"></param>
        /// <returns>7：卸托 8：整托箱 -1：无任务</returns>
        private static int unpacktype(int ManFID)
        {
            // Mode taken from the task's pallet barcode. It returns 7 for a null, '-' or empty
            // barcode and for barcodes that fail the next test, 8 when the barcode has at least 9
            // characters and its 8th and 9th characters read '03', and -1 when no task row exists.
            // Example: 'ABCDEFG03' gives 8.
            DataView dv= dbo.ExceSQL("select * from t_manage_task where fid =" + ManFID.ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {

                string temp = string.Empty;
                if (dv[0]["FPALLETBARCODE"]==System.DBNull.Value )
                {
                    return 7;
                }
                else
                {
                    temp = dv[0]["FPALLETBARCODE"].ToString();
                    if (temp == "-" || temp == string.Empty)
                    {
                        return 7;//空托箱 直接卸托。
                    }
                    if (temp.Length >= 9 && temp.Substring(7, 2) == "03")
                    {
                        return 8;//整托箱
                    }
                    return 7;//是托箱代码但是 不完整
                }
            }
            else return -1;

        }
        /// <summary>
        /// 获取巷道机械手任务流水号
        /// </summary>
        /// <returns></returns>
        private static int GetManageHandIdx()
        {
            // Next FID for kind 4 tasks: the largest existing kind 4 FID plus one. With no kind 4
            // task, it is the stored value in T_Base_Manage_Task_Index_Hand_Task plus one while
            // that stays below 29998, else 20001. Example: stored 150 gives 151, and stored 29997
            // gives 20001.
            DataSet dy = dbo.ExceSQL(@"SELECT F_ManageTaskKindIndex, max(FID) as mFID FROM T_Manage_Task Where F_ManageTaskKindIndex=4
                group by F_ManageTaskKindIndex");
            if (dy.Tables[0].DefaultView.Count > 0)
            {
                return Convert.ToInt32(dy.Tables[0].DefaultView[0]["mFID"]) + 1;
            }
            else
            {
                DataSet sy = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task");
                if (sy.Tables[0].DefaultView.Count > 0)
                {
                    if (Convert.ToInt32(sy.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 < 29998)
                    {
                        return Convert.ToInt32(sy.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                    else return 20001;
                }
                else return 20001;
            }
        }
    }
}
