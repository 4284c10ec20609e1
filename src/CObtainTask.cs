/*
 * Polls the IO_CONTROL table through the dboM connection on a background thread and turns each
 * waiting row into rows in T_Manage_Task and T_Monitor_Task through the dbo connection.
 * StartListen launches BeginListen, which calls GetManagerTask in a loop until EndListen sets
 * exitThread. GetManagerTask handles three cases: inventory plans (MANAGE_TASK_TYPE "3"), which
 * become one pair of move monitors per cell; first dispatch of TASKWAIT rows, done by
 * ObtainDoubleForkTask, with a paired row dispatched first; and route-change replies, which
 * rebuild a task's pending monitor steps on a new route. Errors are not thrown out of the loop:
 * the latest message is kept in _CObtainTaskError. The two DBOperator fields, devinfo and IsInv
 * are static and shared by every method.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using DBFactory;
namespace ControlSystem
{
    /// <summary>
    /// Every member is static, so the whole class keeps one set of connections and one polling
    /// thread for the process.
    /// </summary>
    public static class CObtainTask
    {
        private static CGetState cgs = new CGetState();
        private static CCommonFunction ccf = new CCommonFunction();

        /// <summary>
        /// Read by the polling loop on every pass. StartListen clears it and EndListen sets it, so
        /// one flag stops and restarts the loop.
        /// </summary>
        private static bool exitThread = false;
        /// <summary>
        /// Holds only the most recent error message. Each failure overwrites it, and nothing in
        /// this class clears it except the public setter.
        /// </summary>
        private static string _CObtainTaskError = ""; //获取任务的过程中报错
        private static Thread mythread;
        /// <summary>
        /// Written by GetWebManageTask and ObtainDoubleForkTask, so its value is whatever device
        /// the last of those calls looked up.
        /// </summary>
        private static Model.MDevice devinfo;


        /// <summary>
        /// Used for the T_Manage_Task, T_Monitor_Task and base-data tables.
        /// </summary>
        private static DBOperator dbo = new DBOperator();
        /// <summary>
        /// Opened with the "ManConnString" and "ManDBFactory" settings. It is used for IO_CONTROL,
        /// IO_CONTROL_APPLY and the inventory tables.
        /// </summary>
        private static DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
        /// <summary>
        /// This class only ever sets it to 1, after an inventory plan row has been turned into
        /// monitor tasks.
        /// </summary>
        public static int IsInv = 0;
        /// <summary>
        /// Runs GetManagerTask back to back with no pause between passes. GetManagerTask already
        /// catches its own exceptions, so the catch here only sees what escapes that handler, and
        /// it records the message instead of ending the thread.
        /// </summary>
        static void BeginListen()
        {
            while (!exitThread)
            {
                    try
                    {                   
                         GetManagerTask();

                    }
                    catch (Exception e)
                    {
                        _CObtainTaskError = e.Message;

                    }

            }
        }
        /// <summary>
        /// Sets the stop flag first so a loop pass that is still running exits at its next check.
        /// The two connections are closed only when a thread was started; if mythread is null, they
        /// stay open.
        /// </summary>
        public static void EndListen()
        {
            exitThread = true;
            if (mythread != null)
            {

                dbo.Close();
                dboM.Close();
                mythread.Abort();
                mythread = null;
            }

        }
        /// <summary>
        /// Clearing exitThread first lets the loop be restarted after EndListen. The thread is a
        /// background thread, so it does not keep the process alive. Each call starts a new thread
        /// and replaces the stored reference.
        /// </summary>
        public static void StartListen()
        {
      
            exitThread = false;
         
            mythread = new Thread(new ThreadStart(BeginListen));
            mythread.IsBackground = true;
            mythread.Start();
        }

        /// <summary>
        /// 获取任务过程中的错误信息
        /// </summary>
        public static string CObtainTaskError
        {
            // Read by the UI side to show the last error recorded by the polling code; the setter
            // lets a caller reset it.
            get { return _CObtainTaskError; }
            set { _CObtainTaskError = value; }
        }
        /// <summary>
        /// 获得调度任务
        /// </summary>
        /// <returns></returns>
        public static int GetManagerTask()
        {   
            // Returns the number of first-dispatch rows counted in ExitTaskCount. Inventory-plan
            // rows and route-change replies are handled in the same pass but are never counted, so
            // a pass that only handled those returns 0. Any exception ends the pass, records its
            // message and returns 0. Rows that were already written earlier in that pass keep
            // their changes.
            try
            {
                Object o=null;
              
                // Counts both the paired row and the row itself when a paired dispatch happens, so
                // one IO_CONTROL row with a relative can add 2.
                int ExitTaskCount = 0;  //已经下发的任务条数
                string cmdText;
                DataSet ds;
                DataView dv;

                //调度的第一步：
                //从监控系统的任务表中获得新的任务
                cmdText = "select * from IO_CONTROL where ((CONTROL_STATUS=" + ((int)CGeneralFunction.TASKWAIT).ToString() + ") or (CONTROL_STATUS=" + ((int)CGeneralFunction.TASKALTERROUTEREPLY).ToString() + "))  order by CONTROL_TASK_LEVEL desc,CONTROL_ID asc";

                // Only rows in the wait or route-reply state are fetched. They are ordered by
                // CONTROL_TASK_LEVEL descending and then by CONTROL_ID ascending, so higher-level
                // tasks are handled first and ties go to the oldest id.
                ds = dboM.ExceSQL(cmdText);
                dv = ds.Tables[0].DefaultView;
                //正常的调度任务队列
                if (dv.Count > 0)
                {  
                    // Declared outside the loop, so a value set for one route-reply row can still
                    // be there for the next row if that row does not overwrite it.
                    string endCell = "";
                    int k;
                    for (int i = 0; i < dv.Count; i++)
                    {
                        //盘点计划
                        if (dv[i]["MANAGE_TASK_TYPE"].ToString() == "3")
                        {
                           
                            // The aisle used to look up inventory cells starts as "18001" and is
                            // switched to "18002" only when STOCK_BARCODE is exactly "11002".
                            string locaiton = "18001";
                            if (dv[i]["STOCK_BARCODE"].ToString()== "11002")
                            {
                                locaiton = "18002";
                            }
                    
                            // Groups by CellNo so each cell in the aisle shows up once, however
                            // many order lines it has.
                            DataSet results = dboM.ExceSQL("select CellNo from PurchaseOrders_Inv where Aisle = '"+locaiton+"' group by CellNo");
                            List<CreateMonitor.PurchaseOrdersInv> resultsList = CreateMonitor.DataSetToList<CreateMonitor.PurchaseOrdersInv>(results);
                            // Sorts cells by the second part of the dash-separated code, then the
                            // third, then the first. For example, "02-03-01" gives the key (3,1,2)
                            // and "01-03-02" gives (3,2,1), so "02-03-01" comes first. Every
                            // CellNo must have at least three integer parts; otherwise int.Parse
                            // throws and the whole pass ends in the outer catch.
                            List<CreateMonitor.PurchaseOrdersInv> resultsLists = resultsList.OrderBy(item =>
                            {
                                var tokens = item.CellNo.Split(new[] { '-' });
                                int firstValue = int.Parse(tokens[0]);
                                int secondValue = int.Parse(tokens[1]);
                                int thirdValue = int.Parse(tokens[2]);
                                return (secondValue, thirdValue, firstValue);
                            }).ToList();
                            // STOCK_BARCODE must parse as an integer here. A non-numeric barcode
                            // on an inventory row throws and ends the pass.
                            int PalletNo = int.Parse(dv[i]["STOCK_BARCODE"].ToString());
                            int id = Convert.ToInt32(dv[i]["CONTROL_ID"]);
                            //创建盘点监控
                            
                            foreach (CreateMonitor.PurchaseOrdersInv invCell in resultsLists)
                            {
                                // Each cell gets two monitor creations, first with 4 and then with
                                // 5, in the sorted cell order, all tied to the same control id.
                                CreateMonitor.CreateMoveInv(PalletNo, invCell.CellNo, 4, id);
                                CreateMonitor.CreateMoveInv(PalletNo, invCell.CellNo, 5, id);
                            }

                            // Moving the row to TASKRUN stops the next poll from creating the same
                            // inventory monitors a second time.
                            dboM.ExceSQL("update IO_control set CONTROL_status=" + ((int)CGeneralFunction.TASKRUN ).ToString() + " where (CONTROL_ID = " + id + ")");
                            // The monitor and manager grids are refreshed right away only when
                            // real-time refresh is on. The filters come from CStaticClass.
                            if (CStaticClass.RealRefresh)
                            {
                                FrmControlMonitor.FormInstance.MonitorRefresh(dbo.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus).Tables[0].DefaultView);
                                FrmControlMonitor.FormInstance.ManagerRefresh(dbo.ExceSQL("select * from V_Manage_Task where " + CStaticClass.Manstatus).Tables[0].DefaultView);
                            }
                            IsInv = 1;
                        }
                        else {
                            //判断该目的位置指定的任务数是否达到最大
                            //这个目的位置的最大任务数在表T_Base_Device_TaskControl中指定
                            string devicecode = dv[i]["END_DEVICE_CODE"].ToString();
                        

                            // The cap for this destination comes from ManageCountControl, and it
                            // falls back to 100 for cell codes or destinations with no setting.
                            int mancont = ManageCountControl(devicecode);
                            // Counts every T_Manage_Task row whose FENDDEVICE is this destination,
                            // whatever its status. For example, with a cap of 3 and 3 rows already
                            // present, the row is skipped and stays in its current status until a
                            // later pass finds room.
                            DataView taskCountView = dbo.ExceSQL("select * from T_Manage_Task where FENDDEVICE ='" + SqlText(devicecode) + "'").Tables[0].DefaultView;
                            if (taskCountView.Count < mancont)
                            {
                                // When set, the route rebuild below reuses the old route id
                                // instead of searching for a new one.
                                bool noRouteIsError = false; //没有修改任务的按钮被按过
                                // TASKWAIT means the row has never been dispatched. Dispatch
                                // inserts the T_Manage_Task row and marks the control row
                                // TASKCONTROLREADED; the lane and TASKRUN updates further down
                                // apply only to route replies.
                                if (dv[i]["CONTROL_STATUS"].ToString() == ((int)CGeneralFunction.TASKWAIT).ToString())  //首次调度
                                {
                                    //对双叉取货的任务进行处理:如果这个任务的关联任务还存在的话暂时不下发任务
                                    string awayforck = "-";
                                    // "-1" means the row has no paired task. Otherwise the paired
                                    // row is dispatched first, so its fork choice can decide the
                                    // opposite fork for this row.
                                    if (dv[i]["RELATIVE_CONTROL_ID"].ToString() != "-1")
                                    {
                                        //为双伸取货时，检查配对的任务是否已经被取消
                                        DataView temp = dboM.ExceSQL("select CONTROL_ID from IO_CONTROL where CONTROL_ID=" + dv[i]["RELATIVE_CONTROL_ID"]?.ToString()).Tables[0].DefaultView;
                                        // If the paired row is no longer in IO_CONTROL, this row
                                        // is skipped for this pass and stays in TASKWAIT.
                                        if (temp.Count > 0)
                                        {
                                            // Returns the opposite of the fork the paired task was
                                            // given, or "-" when it could not be inserted or was
                                            // already dispatched. In both of those cases this row
                                            // then picks its fork on its own.
                                            awayforck = ObtainDoubleForkTask(dv[i]["RELATIVE_CONTROL_ID"], "-");
                                            ExitTaskCount++;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }

                                    //设置巷道
                                    ObtainDoubleForkTask(dv[i]["CONTROL_ID"], awayforck);
                                    // The count goes up even when ObtainDoubleForkTask returned
                                    // early without inserting a row, because its return value is
                                    // ignored here.
                                    ExitTaskCount++;
                                }
                                else if (dv[i]["CONTROL_STATUS"].ToString() == ((int)CGeneralFunction.TASKALTERROUTEREPLY).ToString()) //修改调度路径答复
                                {
                                    // A non-numeric END_DEVICE_CODE is a storage-cell code. Its
                                    // lane from ST_CELL becomes the new FENDDEVICE, and the cell
                                    // code itself becomes FENDCELL.
                                    if (!Information.IsNumeric(dv[i]["END_DEVICE_CODE"] ))//目的位置是加工单位
                                    {
                                        o = dbo.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlText(dv[i]["END_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(dv[i]["END_WAREHOUSE_CODE"]) + "'");
                                        if (o != null)
                                        {
                                            k = Convert.ToInt32(o);
                                        }
                                        else
                                        {
                                            // Without a lane for the new cell, the route cannot be
                                            // rebuilt. The row keeps its reply status and is tried
                                            // again on the next pass.
                                            _CObtainTaskError = "获取任务的修改路径的答复" + "：没找到调度任务索引：" + dv[i]["CONTROL_ID"].ToString() + ",修改后的终点位置！";
                                            continue;
                                        }
                                        //如果下发过则不变终点
                                        endCell = dv[i]["END_DEVICE_CODE"].ToString();
                                       
                                        
                                     
                                        //下位机设定必须先下位置，再下交货方式也就确定了。下发交货方式回复不从这里产生了
                                        //对重复输入的处理为直接将任务改为已完成。不会出现输入中的情况。输入失败的任务直接AGV出任务应该是最保险的做方式。
                                        if (ccf.GetExceptionNOFromManageTask(Convert.ToInt32(dv[i]["CONTROL_ID"]), 1) == (int)CGeneralFunction.TASKREPEATINPUT)
                                        {
                                            // A repeated-input exception on a cell destination
                                            // keeps the old route instead of searching for a new
                                            // one.
                                            noRouteIsError = true;
                                        }
                                   
                                    
                                    }
                                    else
                                    {
                                        
                                        // A numeric END_DEVICE_CODE is a device or station id and
                                        // is used directly, unless the AGV gate lookup below maps
                                        // it to a channel.
                                        k = Convert.ToInt32(dv[i]["END_DEVICE_CODE"]);



                                        //对重复输入的处理为直接将任务改为已完成。不会出现输入中的情况。输入失败的任务直接AGV出任务应该是最保险的做方式。
                                        if (ccf.GetExceptionNOFromManageTask(Convert.ToInt32(dv[i]["CONTROL_ID"]), 1) == (int)CGeneralFunction.TASKREPEATINPUT)
                                        {
                                            // For a repeated-input exception, the code checks
                                            // whether the new destination is listed as an
                                            // abnormal-handling station for this task type. If it
                                            // is, the manage task's start is set to its end so the
                                            // new route begins where the load already is. If it is
                                            // not, the old route is kept.
                                            DataView destView = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + Convert.ToInt32(dv[i]["CONTROL_TASK_TYPE"]).ToString() + ") and (F_AbendStation=1) and (F_DESTINATION=" + k.ToString() + ")").Tables[0].DefaultView;
                                            if (destView.Count > 0)
                                            {
                                                //强制将T_Manage_Task的起点修改为终点
                                                dbo.ExceSQL("update T_Manage_Task set FSTARTDEVICE=FENDDEVICE,FSTARTCELL=FENDCELL where (FID = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1)");
                                            }
                                            else
                                            {
                                                noRouteIsError = true;
                                            }
                                        }
                                        //修改为强制修改终点，只不过不变位置和交货方式
                                        endCell = "-";
                                        // If the destination is an AGV gate, k becomes the gate's
                                        // channel and FENDCELL keeps the gate code. Otherwise the
                                        // device itself is the end and FENDCELL is "-".
                                        o = dbo.GetSingle("SELECT F_ChannelsIndex FROM T_Base_AGV_Gate WHERE (F_AGVGateDeviceIndex = " + Convert.ToInt32(dv[i]["END_DEVICE_CODE"]).ToString() + ") ");
                                        if (o != null)
                                        {
                                            k = Convert.ToInt32(o);
                                            endCell = dv[i]["END_DEVICE_CODE"].ToString();
                                          
                                        }
                                        else
                                        {
                                            k = Convert.ToInt32(dv[i]["END_DEVICE_CODE"]);
                                            endCell = "-";
                                           
                                        }
                                   
                                    }
                                    //将错误信息清空，修改目的地中的FENDDEVICE,FENDCELL
                                    dbo.ExceSQL("update T_Manage_Task set FExceptionNO=NULL,FENDDEVICE='" + k.ToString() + "',FENDCELL='" + SqlText(endCell) + "' where (FID = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1)");

                                    // Pending monitor steps (status 3) for this task, ordered by
                                    // index. The first one is the step the task is currently at,
                                    // and its fields decide how the rebuilt route is trimmed.
                                    DataView temp = dbo.ExceSQL("SELECT * FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1) AND (F_Status =3) order by F_MonitorIndex asc").Tables[0].DefaultView;

                                    if (temp.Count > 0)
                                    {

                                        // The cast requires F_MonitorIndex to come back as a boxed
                                        // int. A column of another numeric type would throw here.
                                        int Rf_MonitorIndex = (int)temp[0]["F_MonitorIndex"];
                                        int F_Associate2 = -1;

                                        if (temp[0]["F_Associate"] != DBNull.Value)
                                        {
                                            F_Associate2 = Convert.ToInt32(temp[0]["F_Associate"]);
                                        }

                                        int Rf_DeviceIndex = Convert.ToInt32(temp[0]["F_DeviceIndex"]); //设备编码
                                        // The device kind picks which trimming rule below is used:
                                        // 4, 2 or 1. Other kinds get a new route with no trimming.
                                        int Rf_DtKindIndex = ccf.GetDeviceKindIdx(Convert.ToInt32(temp[0]["F_DeviceIndex"])); //设备种类
                                        int Rf_CommandIndex = Convert.ToInt32(temp[0]["F_DeviceCommandIndex"]); //设备命令编码
                                        int Rf_RoutID = Convert.ToInt32(temp[0]["F_RouteID"]); //路径编码
                                        int Rf_NumParam1 = Convert.ToInt32(temp[0]["F_NumParam1"]); //数字类型的参数1  这个参数既是下一个路径目的站点
                                        int Rf_NumParam4 = Convert.ToInt32(temp[0]["F_NumParam4"]); //数字类型的参数4 这个参数既是 拣货位置
                                        string Ahead_Detect = temp[0]["F_AheadDetect"].ToString();


                                        // Reloaded after the update above so that MinRouteID sees
                                        // the new FENDDEVICE and, in the repeated-input case, the
                                        // rewritten start.
                                        DataView manageView = dbo.ExceSQL("select * from T_Manage_Task where (FID = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1)").Tables[0].DefaultView;
                                        if (manageView.Count > 0)
                                        {

                                            int r_RouteID = 0;
                                            if (!noRouteIsError)
                                            {
                                                r_RouteID = CDisassembleTask.MinRouteID(Convert.ToInt32(manageView[0]["FSTARTDEVICE"]), Convert.ToInt32(manageView[0]["FENDDEVICE"]), manageView[0]["FUseAwayFork"]);


                                            }
                                            else
                                            {
                                                r_RouteID = Rf_RoutID;
                                            }
                                            // -1 means no route exists between the start and the
                                            // new end. When DeviceErrorAutoModifyRoutePath is "1",
                                            // GetUsableDestination may ask the manager side for
                                            // another destination. Either way this row is skipped
                                            // before any monitor rows are deleted.
                                            if (r_RouteID == -1) 
                                            {
                                                if (CStaticClass.DeviceErrorAutoModifyRoutePath == "1")
                                                {
                                                    GetUsableDestination(manageView[0]);
                                                }
                                                continue;
                                            }
                                            //删除原来的监控中所有未完成的任务记录
                                            dbo.ExceSQL("DELETE FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1) AND (F_Status =3)");
                                            // The old pending steps are deleted before the new
                                            // route is built. If CreateMonitor returns 0 or less,
                                            // only the saved first step is inserted again, with
                                            // its original device, command, route and parameters,
                                            // so the task still has its current step, and the row
                                            // is left in its reply status.
                                            if (CDisassembleTask.CreateMonitor(1, Convert.ToInt32(dv[i]["CONTROL_ID"]), r_RouteID, manageView[0], 3) <= 0)
                                            {
                                                cmdText = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex,F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status,F_NumParam1, F_NumParam4, F_AheadDetect,F_TxtParam)VALUES (" + dv[i]["CONTROL_ID"]?.ToString() + ",1," + Rf_MonitorIndex.ToString() + ",1," + Rf_DeviceIndex.ToString() + "," + Rf_CommandIndex.ToString() + "," + Rf_RoutID.ToString() + ",3," + Rf_NumParam1.ToString() + "," + Rf_NumParam4.ToString() + ",'" + SqlText(Ahead_Detect) + "','" + SqlText(dv[i]["STOCK_BARCODE"]) + "')";
   
                                                dbo.ExceSQL(cmdText);
                                                continue;
                                            }
                                            else
                                            {
                                                // Each trimming block below follows one pattern. It
                                                // finds the new-route step that matches where the
                                                // task is now, deletes every pending step with a
                                                // lower monitor index, and then sets the remaining
                                                // pending steps to status 0 so they can run. If no
                                                // matching step is found, the new steps all stay at
                                                // status 3.
                                                if (Rf_DtKindIndex == 4)
                                                {
                                                    // Command 7 steps are compared by serial position on
                                                    // the old route: p1 is the current device's position
                                                    // as a source and p2 is the position of its target
                                                    // in F_NumParam1. The direction tells which
                                                    // neighbour to match on the new route.
                                                    if (Rf_CommandIndex == 7)
                                                    {
                                                        int p1 = ccf.GetSerialNumberFromRouteDevice(Rf_RoutID, Rf_DeviceIndex); //此时返回的是他作为源头时执行任务的序列
                                                        int p2 = ccf.GetSerialNumberFromRouteDevice(Rf_RoutID, Rf_NumParam1); //此时返回的是他作为目标时的序列

                                                        // When the source comes after the target on the old
                                                        // route, the new step is matched on the same device
                                                        // and the same target station.
                                                        if (p1 > p2)
                                                        {

                                                            //去掉参数4不为本身的中间过程
                                                            temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + Rf_NumParam1.ToString() + ")").Tables[0].DefaultView;
                                                            if (temp.Count > 0)
                                                            {

                                                              dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                                //把从货叉到交货点的任务状态改为0
                                                              dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            }



                                                        }

                                                        // When the source comes before the target, the new
                                                        // target is the first device after the current
                                                        // device on the new route. For example, if that
                                                        // device sits at serial 4 and GetNextDevice returns
                                                        // [12, …], the step is matched on F_NumParam1 = 12.
                                                        if (p1 < p2)
                                                        {

                                                            int p3 = ccf.GetSerialNumberFromRouteDevice(r_RouteID, Rf_DeviceIndex); //当前设备序列

                                                            List<int> iP2 = CDisassembleTask.GetNextDevice(r_RouteID, p3);
                                                            // Takes the first entry; an empty list from
                                                            // GetNextDevice would throw and end the pass.
                                                            int p4 = iP2[0];  //返回第一序列



                                                            //去掉参数4不为本身的中间过程
                                                            temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + p4.ToString() + ")").Tables[0].DefaultView;
                                                            if (temp.Count > 0)
                                                            {
                                                               dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                                  //把从货叉到交货点的任务状态改为0
                                                             dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            }

                                                        }

                                                    }

                                                    // For commands 3 and 5, the step kept is the command
                                                    // 7 step on this device whose target is the next
                                                    // device on the new route.
                                                    if (Rf_CommandIndex == 3 || Rf_CommandIndex == 5)
                                                    {

                                                        //去掉参数4不为本身的中间过程

                                                        int p1 = ccf.GetSerialNumberFromRouteDevice(r_RouteID, Rf_DeviceIndex); //当前设备序列

                                                        List<int> iP2 = CDisassembleTask.GetNextDevice(r_RouteID, p1);
                                                        int p2 = iP2[0];  //返回第一序列

                                                        temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + p2.ToString() + ")").Tables[0].DefaultView;
                                                        if (temp.Count > 0)
                                                        {
                                                          dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            //把从货叉到交货点的任务状态改为0
                                                          dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                        }



                                                    }

                                                    // For commands 2 and 4, the step kept is the command
                                                    // 7 step on this device whose target is the device
                                                    // before it on the new route.
                                                    if (Rf_CommandIndex == 2 || Rf_CommandIndex == 4)
                                                    {

                                                        //去掉参数4不为本身的中间过程
                                                        int p3 = ccf.GetSerialNumberFromRouteDevice(r_RouteID, Rf_DeviceIndex); //当前设备序列

                                                        List<int> iP4 = CDisassembleTask.GetPriorDevice(r_RouteID, p3); //前一个序列
                                                        int P5 = iP4[0];  //返回第一序列


                                                        temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + P5.ToString() + ")").Tables[0].DefaultView;
                                                        if (temp.Count > 0)
                                                        {
                                                          dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            //把从货叉到交货点的任务状态改为0
                                                          dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                        }

                                                    }
                                                }

                                                // For device kind 2, the step kept is a command 7
                                                // step on a neighbouring device that points back at
                                                // this device.
                                                if (Rf_DtKindIndex == 2)
                                                {
                                                    // For command 3, the next device on the new route is
                                                    // looked up, and the step kept is the one that moves
                                                    // from it to the current device.
                                                    if (Rf_CommandIndex == 3)
                                                    {
                                                        int currentSerial = ccf.GetSerialNumberFromRouteDevice(r_RouteID, Rf_DeviceIndex); //当前设备序列

                                                        List<int> iP = CDisassembleTask.GetNextDevice(r_RouteID, currentSerial);
                                                        int j = iP[0];
                                                        temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + j.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + Rf_DeviceIndex.ToString() + ")").Tables[0].DefaultView;
                                                        if (temp.Count > 0)
                                                        {
                                                            dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            //把从货叉到交货点的任务状态改为0
                                                          dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                        }

                                                    }

                                                    // For command 4, the device before this one on the
                                                    // old route (M3) is found first. Then the step kept
                                                    // is the command 7 step on M3 whose target is the
                                                    // device after M3 on the new route.
                                                    if (Rf_CommandIndex == 4)
                                                    {
                                                        int m1 = ccf.GetSerialNumberFromRouteDevice(Rf_RoutID, Rf_DeviceIndex); //原路径中当前设备序列
                                                        List<int> iM = CDisassembleTask.GetPriorDevice(Rf_RoutID, m1); //前一个序列
                                                        int M3 = iM[0];

                                                        int p3 = ccf.GetSerialNumberFromRouteDevice(r_RouteID, M3);
                                                        List<int> iP2 = CDisassembleTask.GetNextDevice(r_RouteID, p3);
                                                        int p4 = iP2[0];  //返回第一序列

                                                        temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + M3.ToString() + ") AND (F_DeviceCommandIndex = 7) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)  AND (F_NumParam1 = " + p4.ToString() + ")").Tables[0].DefaultView;
                                                        if (temp.Count > 0)
                                                        {
                                                            dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            //把从货叉到交货点的任务状态改为0
                                                          dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                        }

                                                    }
                                                    // For command 6, the step kept is the new command 6
                                                    // step on the same device. The manage task's current
                                                    // location is then written into that step.
                                                    if (Rf_CommandIndex == 6)
                                                    {
                                                        temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = 6) AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3) ").Tables[0].DefaultView;
                                                        if (temp.Count > 0)
                                                        {
                                                          dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                            int currentLocation = 0;
                                                            DataView queryTempView = dbo.ExceSQL("SELECT FCurrentLocation FROM T_Manage_Task where FID=" + dv[i]["CONTROL_ID"]?.ToString() + " and F_ManageTaskKindIndex=1").Tables[0].DefaultView;
                                                            if (queryTempView.Count > 0)
                                                            {
                                                                currentLocation = Convert.ToInt32(queryTempView[0]["FCurrentLocation"]);
                                                            }
                                                            // With no current location recorded, this row is
                                                            // left before the lane and TASKRUN updates, so it
                                                            // keeps its reply status and is handled again on the
                                                            // next pass.
                                                            if (currentLocation == 0) continue;
                                                           // Moves the kept step onto the device where the load
                                                           // is now. It then removes steps that would act on
                                                           // that same device as their own target, and releases
                                                           // any device locked under the old first step's
                                                           // monitor index.
                                                           dbo.ExceSQL("update T_Monitor_Task set F_DeviceIndex=" + currentLocation.ToString() + " where F_MonitorIndex=" + temp[0]["F_MonitorIndex"]?.ToString());
                                                           dbo.ExceSQL("delete from T_Monitor_Task where  F_DeviceIndex=" + currentLocation.ToString() + " and F_NumParam4=" + currentLocation.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1)");
                                                           dbo.ExceSQL("update T_Base_Device set F_LockedState=0 where F_LockedState=" + Rf_MonitorIndex.ToString());
                                                            //把从货叉到交货点的任务状态改为0
                                                           dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where  (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                        }
                                                    }
                                                }
                                                // For device kind 1, the step kept has the same
                                                // device and command on the new route. The device's
                                                // lock is cleared by device index, not by monitor
                                                // index.
                                                if (Rf_DtKindIndex == 1)
                                                {

                                                    temp = dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_DeviceIndex = " + Rf_DeviceIndex.ToString() + ") AND (F_DeviceCommandIndex = " + Rf_CommandIndex.ToString() + ") AND (F_RouteID = " + r_RouteID.ToString() + ") AND (F_Status = 3)").Tables[0].DefaultView;
                                                    if (temp.Count > 0)
                                                    {
                                                       dbo.ExceSQL("delete from T_Monitor_Task where F_MonitorIndex<" + temp[0]["F_MonitorIndex"]?.ToString() + " and (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                       dbo.ExceSQL("update T_Base_Device set F_LockedState=0 where F_DeviceIndex=" + Rf_DeviceIndex.ToString());
                                                        //把从货叉到交货点的任务状态改为0
                                                       dbo.ExceSQL("update  T_Monitor_Task set F_Status =0 where (F_ManageTaskIndex = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX = 1) AND (F_Status = 3)");
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no pending monitor steps, only the end device and
                                        // end cell are updated. FIntoStepOK goes from '-' back to
                                        // 0 only when GetUsableDestination had set it to '-' while
                                        // asking for a new route.
                                        dbo.ExceSQL("update T_Manage_Task set FENDDEVICE='" + k.ToString() + "',FENDCELL='" + SqlText(endCell) + "', FIntoStepOK=0 where (FID = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1) and (FIntoStepOK='-')");
                                    }

                                    //修改源头信息
                                    //检查修改后的坐标是否在预设路径的范围内



                                    int iFLaneWay = -1;
                                    // The lane is taken from the start cell when the start is a
                                    // cell code. Otherwise it comes from the end cell when the end
                                    // is a cell code. Between two numeric stations it stays -1.
                                    int iFStack = -1;
                                    if (!Information.IsNumeric(dv[i]["START_DEVICE_CODE"]))
                                    {
                                        o = dbo.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlText(dv[i]["START_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(dv[i]["START_WAREHOUSE_CODE"]) + "'");
                                        if (o != null)
                                        {
                                            iFLaneWay = Convert.ToInt32(o);
                                        }

                                    }

                                    else
                                    {
                                        if (!Information.IsNumeric(dv[i]["END_DEVICE_CODE"]))
                                        {
                                            o = dbo.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlText(dv[i]["END_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(dv[i]["END_WAREHOUSE_CODE"]) + "'");
                                            if (o != null)
                                            {
                                                iFLaneWay = Convert.ToInt32(o);
                                            }
                                        }
                                    }

                                    //允许修改一楼口的行走巷道
                                  string   cdt = "SELECT F_StackIndex, F_LaneNo FROM T_Base_StackInfo  where (F_LaneNo='" + iFLaneWay.ToString() + "') OR (F_LaneNo like '%;" + iFLaneWay.ToString() + "') OR (F_LaneNo='" + iFLaneWay.ToString() + ";%') ";


                                    // F_LaneNo may hold one lane or a ';'-separated list. The
                                    // query matches the lane exactly, as the last item, or as the
                                    // first item. For lane 5 it matches "5", "3;5" and "5;7", but
                                    // not "3;5;7". The first matching stack wins; with no match
                                    // FSTACK stays -1.
                                    DataView stackView = dbo.ExceSQL(cdt).Tables[0].DefaultView;
                                    if (stackView.Count > 0)
                                    {
                                        iFStack = Convert.ToInt32(stackView[0]["F_StackIndex"]);
                                    }

                                    dbo.ExceSQL("update dbo.T_Manage_Task set FLANEWAY=" + iFLaneWay.ToString() + ",FSTACK=" + iFStack.ToString() + " where F_ManageTaskKindIndex=1 and FID=" + dv[i]["CONTROL_ID"]?.ToString());
                                    // Only route-reply rows that get this far move to TASKRUN.
                                    // Rows skipped with continue keep their status and come back
                                    // on the next poll.
                                    dboM.ExceSQL("update IO_control set CONTROL_status=" + ((int)CGeneralFunction.TASKRUN).ToString() + " where (CONTROL_ID = " + Convert.ToInt32(dv[i]["CONTROL_ID"]).ToString() + ")");
                                }
                            }
                        }


                    }

                    // The manager grid is refreshed once, after the whole pass, and only when at
                    // least one first dispatch was counted.
                    if (ExitTaskCount > 0)
                    {
                        if (CStaticClass.RealRefresh)
                        {
                            FrmControlMonitor.FormInstance.ManagerRefresh(dbo.ExceSQL("select * from V_Manage_Task where " + CStaticClass.Manstatus).Tables[0].DefaultView);
                        }
                        return ExitTaskCount;
                    }
                    else
                    {
                        return 0;
                    }
                }
                //无调度任务
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                _CObtainTaskError = "获得调度任务失败:" + e.Message;
                return 0;
            }



        }

        /// <summary>
        /// Builds a kind-2 T_Manage_Task row from the first TaskDetails row with TaskStatus 1 for
        /// the given pallet; any other matching rows are ignored. Validation failures show a
        /// message box and return without writing. SourceLocation and Aisle must both be numeric,
        /// because they are converted to device ids for the route check.
        /// </summary>
        public static void GetWebManageTask(string palletNo)
        {
            // Doubles single quotes so the pallet can go inside a quoted SQL literal; null becomes
            // an empty string.
            string pallet = (palletNo ?? "").Replace("'", "''");
            DataView dv = dboM.ExceSQL("select * from TaskDetails where TaskStatus = 1 and PalletNo='"+pallet+"'").Tables[0].DefaultView;

            if (dv.Count > 0)
            {
                string cmdText;
                string cs;
                string tp = dv[0]["TaskType"].ToString();//获取任务类型
                string sl = dv[0]["SourceLocation"].ToString();
                string tl = dv[0]["Aisle"].ToString();
                string endCell = "-";
                string startCell = "-";
                DataSet ds;
                int iFLaneWay = 0;
                int iStack = 0;
                // The device kind of the source station. Kind 10 later makes the start cell's
                // column and layer get parsed.
                int kind = ccf.GetDeviceKindIdx(Convert.ToInt32(sl));
                // For type "2", SourceLocation is used both as the start cell code and, as a
                // number, as the lane. The row must exist in ST_CELL with FCELLSTATUS other than
                // '-1'.
                if (tp == "2")
                {
                    startCell = dv[0]["SourceLocation"].ToString();
                    iFLaneWay = Convert.ToInt32(sl);
                    if (!dbo.Exists("SELECT FID FROM ST_CELL where FCELLSTATUS<> '-1' and FLaneWay=" + iFLaneWay.ToString() + " and FCELLCODE='" + SqlText(startCell) + "'"))
                    {
                        MessageBox.Show("起始位置和起始货位编码在数据库中没有记录！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                }

                // For type "1", TargetLocation is the end cell and Aisle is the lane. Any other
                // type leaves both cells "-" and the lane 0 and skips the cell check.
                if (tp == "1")
                {
                    endCell = dv[0]["TargetLocation"].ToString();

                    iFLaneWay = Convert.ToInt32(tl);
                    if (!dbo.Exists("SELECT FID FROM ST_CELL where FCELLSTATUS<> '-1' and FLaneWay=" + iFLaneWay.ToString() + " and FCELLCODE='" + SqlText(endCell) + "'"))
                    {
                        MessageBox.Show("终点位置和终点货位编码在数据库中没有记录！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }



                try
                {
                    // Requires a configured route from the source to the aisle device. Its id is
                    // not stored, only its existence is checked, and the fork flag is written as
                    // "-".
                    cmdText = "SELECT F_RouteID FROM T_Base_Route WHERE (F_StartDevice = " + Convert.ToInt32(sl).ToString() + ") AND (F_EndDevice = " + Convert.ToInt32(tl).ToString() + ")";
                    ds = dbo.ExceSQL(cmdText);
                    if (ds.Tables[0].DefaultView.Count > 0)
                    {
                        cs = "-";
                    }
                    else
                    {
                        MessageBox.Show("起始位置和结束位置不在有效路径的范围内！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    string startdevice = sl;
                    int enddevice = Convert.ToInt32(tl);
                    devinfo = CGetInfo.GetDeviceInfo(Convert.ToInt32(startdevice));
                    //这两张表是需要人为指定的，所以再下调度单之前检查程序IniControlSystem中的数据正确性。
                    iStack = Convert.ToInt32(dbo.GetSingle("SELECT F_StackIndex FROM T_Base_LaneInfo WHERE (F_LaneDeviceIndex = " + iFLaneWay.ToString() + ")"));//堆垛机编号


                    // The "u" pattern ends in 'Z', and the Substring drops it, leaving
                    // year-month-day hour:minute:second in local time.
                    string sendtime = DateTime.Now.ToString("u");
                    sendtime = sendtime.Substring(0, sendtime.Length - 1);

                    //获得模块管理任务流水

                    int tempManageIdx = ccf.GetTempManageIdx();//获得手工输入的流水号---这个流水码要大于自动生成的管理任务单的最大值

                    int startCol=0;
                    int startLayer=0;
                    // For a kind-10 source, column and layer are read at fixed offsets of a
                    // "NN-NN-NN" cell code. For example, "01-03-02" gives column 3 and layer 2.
                    if (kind == 10)
                    {
                         startCol = Convert.ToInt32(startCell.Substring(3, 2));
                         startLayer = Convert.ToInt32(startCell.Substring(6, 2));
                    }

            

                    // The row is inserted with F_ManageTaskKindIndex 2 and the manual sequence
                    // number from GetTempManageIdx. The same warehouse index is used for start and
                    // end. UNPACK_QUANTITY is fixed at 1 and BOX_QUANTITY comes from TaskQty,
                    // which must parse as an integer.
                    cmdText  = "insert into T_Manage_Task(FID,FPALLETBARCODE,FCONTROLTASKTYPE,F_ManageTaskKindIndex,FSTARTWAREHOUSE,FSTARTDEVICE,FSTARTCELL,FENDWAREHOUSE,FENDDEVICE,FENDCELL,FLANEWAY,FSTACK,FUseAwayFork,FBEGTIME,UNPACK_QUANTITY,BOX_QUANTITY,FStartCol,FStartLayer) values("+tempManageIdx.ToString()+",'"+SqlText(dv[0]["RFID"])+"','"+SqlText(tp)+"',2,'"+ccf.GetWarehouseIndex()+"','"+SqlText(sl)+"','"+SqlText(startCell)+"','"+ccf.GetWarehouseIndex()+"','"+SqlText(tl)+"','"+SqlText(endCell)+"',"+iFLaneWay.ToString()+","+iStack.ToString()+",'"+cs+"','"+sendtime+"',"+1.ToString()+","+int.Parse(dv[0]["TaskQty"].ToString()).ToString()+","+startCol.ToString()+","+startLayer.ToString()+")";
                    ds = dbo.ExceSQL(cmdText);

                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
        }


        /// <summary>
        /// 是否需要软确认
        /// </summary>
        /// <param name="FCONTROLTASKTYPE">调度任务类型</param>
        /// <returns></returns>
        public static bool IfSoftConfirm(string FCONTROLTASKTYPE)
        {

            // Returns true only when the task type has a T_ITEMTASKTYPE row whose FSOFTCONFIRM is
            // exactly "1". An unknown type returns false instead of failing.
            try
            {
                string cmdtext;
                DataSet ds;
                cmdtext = "SELECT FCODE, FSOFTCONFIRM FROM T_ITEMTASKTYPE where FCODE='" + (FCONTROLTASKTYPE ?? "").Replace("'", "''") + "'";
                ds = dbo.ExceSQL(cmdtext);
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    if (ds.Tables[0].DefaultView[0]["FSOFTCONFIRM"].ToString() == "1")
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp) { throw exp; }
        }

        /// <summary>
        /// 反馈此调度任务需要确认
        /// </summary>
        /// <param name="FID"></param>
        /// <param name="FSTARTDEVICE"></param>
        private static void FeedBackConfirm(int FID, int FSTARTDEVICE)
        {

            // Marks the control row with status '2' only when the start device has a T_Base_Device
            // row with F_LockedState 0. A locked or unknown device leaves the row unchanged.
            try
            {
                string cmdtext;

                DataSet ds;
                //只要为出库  03布尔机设备请求入库 
                cmdtext = "SELECT F_DeviceIndex,F_LockedState FROM T_Base_Device Where F_DeviceIndex=" + FSTARTDEVICE + "and F_LockedState=0";
                ds = dbo.ExceSQL(cmdtext);
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    cmdtext = "update IO_CONTROL set CONTROL_STATUS='2' where CONTROL_ID=" + FID.ToString();
                    ds = dboM.ExceSQL(cmdtext);
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
        }



        /// <summary>
        /// 获取调度单坐标
        /// </summary>
        /// <param name="devidx">类型为堆垛机时为巷道设备编码，其它为具体设备的编码</param>
        /// <param name="kind">类型为堆垛机时为坐标的Z坐标，其它为高度位置</param>
        /// <returns></returns>
        private static string GetSite(int fid, int devidx, string kind)
        {
            // Has three outcomes. A device that is not kind 10 returns "-". A kind-10 device
            // returns FVALUE from the first IO_CONTROLDETAIL row for that control id and FKIND. A
            // kind-10 device with no detail row records an error and returns an empty string.
            try
            {
                string cmdtext;
                DataSet ds;
                cmdtext = "SELECT F_DeviceIndex, F_DeviceKindIndex FROM T_Base_Device where F_DeviceKindIndex=10 and F_DeviceIndex=" + devidx.ToString();
                ds = dbo.ExceSQL(cmdtext);
                //这个设备是堆垛机
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    cmdtext = "SELECT * FROM IO_CONTROLDETAIL where FCONTROLID=" + fid.ToString() + " and  FKIND=" + kind;
                    ds = dboM.ExceSQL(cmdtext);
                    if (ds.Tables[0].DefaultView.Count > 0)
                    {
                        return ds.Tables[0].DefaultView[0]["FVALUE"].ToString();
                    }
                    else
                    {
                        _CObtainTaskError = "获取调度任务时，无法取得堆垛机坐标！！！";
                        return "";
                    }

                }
                else
                {
                    return "-";
                }
            }
            catch (Exception exp) { throw exp; }
        }

        /// <summary>
        /// 检测调度任务是否是供单元格
        /// </summary>
        /// <param name="TaskType">调度任务类型</param>
        /// <returns></returns>
        private static bool GetStackPalletTask(string TaskType,int FMANAGEID)
        {
            // True only when the task type's FINTERCODE is "91" or "92" and some manage task with
            // the same FMANAGEID has a type whose FINTERCODE is 9. An unknown task type also
            // records an error.
            try
            {
                string cmdtext;
                DataSet ds;

                cmdtext = "SELECT FCODE, FINTERCODE FROM T_ITEMTASKTYPE Where FCODE='" + SqlText(TaskType) + "'";
                ds = dbo.ExceSQL(cmdtext);
                if (ds.Tables[0].DefaultView.Count > 0)
                {
                    if (ds.Tables[0].DefaultView[0]["FINTERCODE"].ToString() == "91" || ds.Tables[0].DefaultView[0]["FINTERCODE"].ToString() == "92")
                    {
                        cmdtext = "SELECT FINTERCODE, FCONTROLTASKTYPE,FCODE FROM T_Manage_Task ,T_ITEMTASKTYPE Where FCONTROLTASKTYPE = FCODE and FMANAGEID=" + FMANAGEID + " and FINTERCODE=9 ";
                        ds = dbo.ExceSQL(cmdtext);
                        if (ds.Tables[0].DefaultView.Count > 0)
                        {
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                }
                else
                {
                    _CObtainTaskError = "管理单据传来的搬运任务类型在监控表里不存在！";
                    return false;
                }
            }
            catch (Exception exp) { throw exp; }
        }

        /// <summary>
        /// Same FINTERCODE-9 check as the string overload, but it applies only when the start
        /// device id is 4 or 5; any other start returns false without querying.
        /// </summary>
        private static bool GetStackPalletTask(int FSTARTDEVICE, int FMANAGEID)
        {
            try
            {
                if (FSTARTDEVICE == 4 || FSTARTDEVICE == 5)
                {
                    string cmdtext;
                    DataSet ds;
                    cmdtext = "SELECT FINTERCODE, FCONTROLTASKTYPE,FCODE FROM T_Manage_Task ,T_ITEMTASKTYPE Where FCONTROLTASKTYPE = FCODE and FMANAGEID=" + FMANAGEID + " and FINTERCODE=9 ";
                    ds = dbo.ExceSQL(cmdtext);
                    if (ds.Tables[0].DefaultView.Count > 0)
                    {
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
            catch (Exception exp) { throw exp; }
        }
        /// <summary>
        /// 检测调度任务是否是供给单元格
        /// </summary>
        /// <param name="drv">车间监控表的一行</param>
        /// <returns></returns>
        private static bool GetStackPalletTask(DataRowView drv)
        {
            // True when the row's start device is listed as a stacking position in
            // T_BASE_STACK_ROBOT and IO_CONTROL has a row with the same MANAGE_ID and control type
            // '901'.
            try
            {
                DataView dv;
                string cmdtext;
                DataSet ds;

                cmdtext = "SELECT F_StackPositionDeviceIndex FROM T_BASE_STACK_ROBOT where F_StackPositionDeviceIndex=" + Convert.ToInt32(drv["FSTARTDEVICE"]).ToString();
                dv = dbo.ExceSQL(cmdtext).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    cmdtext = "SELECT MANAGE_ID, CONTROL_TASK_TYPE FROM IO_CONTROL where MANAGE_ID=" + Convert.ToInt32(drv["FMANAGEID"]).ToString() + " and CONTROL_TASK_TYPE='901'";
                    ds = dboM.ExceSQL(cmdtext);
                    if (ds.Tables[0].DefaultView.Count > 0)
                    {
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
            catch (Exception exp) { throw exp; }
        }

        /// <summary>
        /// 需要记录最大的任务编码，也就是管理任务单的编码，因为管理任务单的是由流水数字自动生成的，所以当编码的结果中有16位时，需要修改
        /// </summary>
        /// <param name="fid"></param>
        private static void RecordMaxManageTaskFID(int fid)
        {
            // Keeps a single-row high-water mark of control ids. For example, with 100 stored, fid
            // 120 updates it to 120 and fid 90 leaves it at 100. An empty table gets its first row
            // from fid.
            DataView dv;
            string cmdtext;
            DataSet ds;
            cmdtext = "select F_ManageTaskIndex from T_Base_Manage_Task_Index_Auto_Task";
            ds = dbo.ExceSQL(cmdtext);
            dv = ds.Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                if (fid > Convert.ToInt32(dv[0]["F_ManageTaskIndex"]))
                {
                    cmdtext = "UPDATE T_Base_Manage_Task_Index_Auto_Task SET F_ManageTaskIndex =" + fid.ToString();
                    dbo.ExceSQL(cmdtext);
                }
            }
            else
            {
                cmdtext = "INSERT INTO T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex)VALUES (" + fid.ToString() + ")";
                dbo.ExceSQL(cmdtext);
            }
        }

        /// <summary>
        /// 取可用的路径经过的站点
        /// </summary>
        /// <param name="dr">T_Manage_Task的行数据，注意不是单据的数据</param>
        /// <returns></returns>
        public static void GetUsableDestination(DataRowView dr)
        {

            // Acts only on kind-1 manage rows. If the current end is already an abnormal-handling
            // station for the task type, it is only recorded and nothing is written. Otherwise the
            // method picks the least busy reachable normal destination and sends a route-change
            // application to the manager side.
            Dictionary<int, int> checkDest = new Dictionary<int, int>();
            if (dr["F_ManageTaskKindIndex"].ToString() != "1") return;

            object o;
            string cmdtext = "";
            string destination = "";
            DataTable dv = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + Convert.ToInt32(dr["FCONTROLTASKTYPE"]).ToString() + ") and (F_AbendStation=1) and (F_DESTINATION=" + Convert.ToInt32(dr["FENDDEVICE"]).ToString() + ")").Tables[0];
            if (dv.Rows.Count > 0)
            {
                destination = dv.Rows[0]["F_DESTINATION"].ToString();
            }
            else  //不可执行的位置
            {
                //检查其他的正常站点，并便利每一个站点

                DataTable dv1 = dbo.ExceSQL("SELECT F_TASKKIND, F_DESTINATION FROM T_Base_Destination WHERE (F_TASKKIND = " + Convert.ToInt32(dr["FCONTROLTASKTYPE"]).ToString() + ") and (F_DESTINATION <>" + Convert.ToInt32(dr["FENDDEVICE"]).ToString() + ") and (F_AbendStation=0)").Tables[0];
                if (dv1.Rows.Count > 0)
                {
                    // Every normal destination other than the current end is kept only if
                    // MinRouteID finds a route to it from the task's start with its fork setting.
                    // Each kept destination is paired with its number of manage tasks that have
                    // fstatus above 0.
                    for (int i = 0; i < dv1.Rows.Count; i++)
                    {
                        //检查起点已经终点的通路
                        if (CDisassembleTask.MinRouteID( Convert.ToInt32(dr["FSTARTDEVICE"]), Convert.ToInt32(dv1.Rows[i]["F_DESTINATION"]),dr["FUseAwayFork"]) != -1)
                        {
                            o = dbo.GetSingle("SELECT count(FENDDEVICE) as counts FROM T_Manage_Task where FENDDEVICE='" + dv1.Rows[i]["F_DESTINATION"]?.ToString() + "' and fstatus>0");
                            checkDest.Add(Convert.ToInt32(dv1.Rows[i]["F_DESTINATION"]), Convert.ToInt32(o));
                        }
                    }




                    if (checkDest.Count == 0)
                    {
                        return;
                    }

                    // Picks the lowest count, and the first one met wins a tie. For example, {12:
                    // 3, 15: 1} selects 15. A count of 9999 or more is never chosen, so
                    // destination stays empty and the method returns.
                    int minnumber = 9999;
                    foreach (int m in checkDest.Keys)
                    {

                        if (checkDest[m] < minnumber)
                        {
                            minnumber = checkDest[m];
                            destination = m.ToString();
                        }


                    }

                    if (destination == "")
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                string sendtime = DateTime.Now.ToString("u");
                sendtime = sendtime.Substring(0, sendtime.Length - 1);

                // The IO_CONTROL status change to TASKALTERROUTEAPPLY and the IO_CONTROL_APPLY row
                // (type 2, status 0) go in one transaction on dboM, so either both are written or
                // both are rolled back.
                dboM.TransBegin();
                try
                {
                    dboM.ExceSQL(" update IO_CONTROL set CONTROL_STATUS=" + ((int)CGeneralFunction.TASKALTERROUTEAPPLY).ToString() + " where CONTROL_ID=" + dr["FID"]?.ToString());




                    cmdtext = "INSERT INTO IO_CONTROL_APPLY ( CONTROL_ID,CONTROL_APPLY_TYPE,WAREHOUSE_CODE, STOCK_BARCODE, DEVICE_CODE, APPLY_TASK_STATUS, CREATE_TIME,  CONTROL_APPLY_REMARK)" +
                                    "VALUES (" + dr["FID"]?.ToString() + ",2,'" + SqlText(dr["FENDWAREHOUSE"]) + "','" + SqlText(dr["FPALLETBARCODE"]) + "','" + SqlText(destination) + "',0,'" + sendtime + "',null)";

                    dboM.ExceSQL(cmdtext);
                    dboM.TransCommit();
                    // Runs on the other connection after the commit. The '-' it writes is what the
                    // route-reply handler in GetManagerTask checks when it resets FIntoStepOK to
                    // 0.
                    dbo.ExceSQL("update T_Manage_Task set  FIntoStepOK='-' where (FID = " + Convert.ToInt32(dr["FID"]).ToString() + ") AND (F_ManageTASKKINDINDEX =1)");
                  }
                catch (Exception exp)
                {
                    // On failure, the manager-side transaction is rolled back and the message is
                    // recorded instead of thrown.
                    _CObtainTaskError = "获取任务时，向管理申请改道：" + exp.Message;
                    dboM.TransRollback();
                }


            }
        }

        /// <summary>
        /// 判断生成调度单时是否删除管理单
        /// </summary>
        /// <param name="fid">管理单实体</param>
        /// <param name="deleteflag">删除标记</param>
        /// <returns></returns>
        public static bool IfDeleteOutTask(int fid,int deleteflag)
        {
            // Does nothing for any flag other than 1. With flag 1, a kind-1 manage task whose
            // FIntoStepOK is not '1' is deleted, its control row is set to TASKCANCEL, and the
            // method returns true. A missing task, or one already at '1', returns false.
            try
            {
                //管理恢复删除的管理单参数为0
                //管理人工添加单据时，参数为1
               
                if (1 != deleteflag)
                {
                    return false;
                }

                string SQLStr = "select FIntoStepOK from T_Manage_Task where F_ManageTaskKindIndex=1 and FID= " + fid.ToString() + " and FIntoStepOK <> '1' ";
                DataView dv = dbo.ExceSQL(SQLStr).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    SQLStr = "DELETE FROM T_Manage_Task WHERE (F_ManageTaskKindIndex = 1) AND (FID = " + fid.ToString() + ")";
                    string SQLStr1 = "update IO_Control set CONTROL_STATUS=" + ((int)CGeneralFunction.TASKCANCEL).ToString() + " where CONTROL_ID=" + fid.ToString();
                    dbo.ExceSQL(SQLStr);
                    dboM.ExceSQL(SQLStr1);
                    return true;
              

                }
                return false;
               
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        #region 去掉了获取调度任务的所有双伸的判断，并双伸都住1巷道，应用时需要设定一定的规则，比如入口的在一巷道，非入口的在二巷道
        /// <summary>
        /// 获取双伸货叉
        /// 双伸位置的判断需要在IO_CONTROL表中增加两个字段：IO_CONTROLID  双伸出库任务对应的入库货叉任务
        /// </summary>
        /// <param name="RelativeControlID"></param>
        /// <param name="UseAwayFork"></param>
        /// <returns></returns>
        private static string ObtainDoubleForkTask(object RelativeControlID, string UseAwayFork)
        {
            // Inserts the T_Manage_Task row for one IO_CONTROL id and marks that row
            // TASKCONTROLREADED. Returns the opposite of the fork it used, so the caller can give
            // the paired task the other fork, or "-" when nothing was inserted. A UseAwayFork of
            // "-" means the fork is picked here from the start device and then from the end
            // device.
            int i = 0;
            DataView dv;
            object o = null;
            string endCell = "";
            string startCell = "";

            int j = 0;
            int k = 0;
            string line = "-1";
            int stack = -1;
            // These four values stay 0 unless the lane lookup below parses a start or end cell
            // code into them.
            int _1XAreaindex = 0;   //21或者22巷道的源头区域的X下限
            int _1YAreaindex = 0;   //21或者22巷道的源头区域的Y下限
            int _2XAreaindex = 0;   //21或者22巷道的终点区域的X下限
            int _2YAreaindex = 0;   //21或者22巷道的终点区域的Y下限

            //获取对应的入库控制任务
            DataView result = dboM.ExceSQL("select * from IO_CONTROL where CONTROL_ID=" + (RelativeControlID != null ? RelativeControlID.ToString() : null)).Tables[0].DefaultView;
            // An id that is not in IO_CONTROL yields "-" without writing anything.
            if (result.Count == 0) return "-";
            //双伸只存在托盘任务中

            string cmdtext = "SELECT T_Base_Manage_Task_Kind.F_TaskKindIndex, T_Manage_Task.F_ManageTaskKindIndex, T_Manage_Task.FID " +
                     "FROM T_Base_Manage_Task_Kind ,  T_Manage_Task " +
                     "where  T_Base_Manage_Task_Kind.F_TaskKindIndex = T_Manage_Task.F_ManageTaskKindIndex  and T_Base_Manage_Task_Kind.F_TaskKindIndex=1 and T_Manage_Task.FID = ";
            cmdtext += RelativeControlID != null ? RelativeControlID.ToString() : null;

            // A kind-1 manage task with this FID means the row was already dispatched, so "-" is
            // returned and no second row is inserted.
            dv = dbo.ExceSQL(cmdtext).Tables[0].DefaultView;
            //如果车间部分则表示该任务已经下发，这是需要等待
            if (dv.Count > 0) return "-";



            //此处保存巷道信息,计算起点位置，如果起点的坐标是字符串的话，则表示该起点是单元格的坐标，否则表示的是站点编码
            if (!Information.IsNumeric(result[i]["START_DEVICE_CODE"]))
            {

                // When the start is a cell code, the lane, the stack and the start column and
                // layer come from it. For example, "01-03-02" gives column 3 and layer 2. The end
                // values are parsed only when the start is numeric and the end is a cell code.
                dv = dbo.ExceSQL("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + SqlText(result[i]["START_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(result[i]["START_WAREHOUSE_CODE"]) + "'").Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    line = dv[0]["FLaneWay"].ToString();
                    stack = Convert.ToInt32(dv[0]["FStack"]);
                    _1XAreaindex = Convert.ToInt32(result[i]["START_DEVICE_CODE"].ToString().Substring(3, 2));
                    _1YAreaindex = Convert.ToInt32(result[i]["START_DEVICE_CODE"].ToString().Substring(6, 2));
                }
            }
            else
            {
                //如果终点的坐标是字符串的话，则表示该终点是单元格的坐标，否则表示的是站点编码
                if (!Information.IsNumeric(result[i]["END_DEVICE_CODE"]))
                {

                    dv = dbo.ExceSQL("SELECT FLaneWay,FStack FROM ST_CELL where FCELLCODE='" + SqlText(result[i]["END_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(result[i]["END_WAREHOUSE_CODE"]) + "'").Tables[0].DefaultView;
                    if (dv.Count > 0)
                    {
                        line = dv[0]["FLaneWay"].ToString();
                        stack = Convert.ToInt32(dv[0]["FStack"]);
                        _2XAreaindex = Convert.ToInt32(result[i]["END_DEVICE_CODE"].ToString().Substring(3, 2));
                        _2YAreaindex = Convert.ToInt32(result[i]["END_DEVICE_CODE"].ToString().Substring(6, 2));
                    }
                }
            }

            // Records this id in the auto-task index table before the insert, whether or not the
            // insert later succeeds.
            RecordMaxManageTaskFID(Convert.ToInt32(result[i]["CONTROL_ID"]));//保存最大的任务索引，在更新兼具后做最大值判断



            // A numeric start that is an AGV gate on a kind-9 device is replaced by the gate's
            // channel, and the gate code is kept as the start cell. Any other numeric start is
            // used as the device, with cell "-". A cell-code start becomes its lane, and the
            // method gives up when the cell is not found.
            if (Information.IsNumeric(result[i]["START_DEVICE_CODE"]))    //起始位置为加工单位
            {
                o = dbo.GetSingle("SELECT T_Base_AGV_Gate.F_ChannelsIndex FROM T_Base_Device,T_Base_AGV_Gate where T_Base_Device.F_DeviceIndex = T_Base_AGV_Gate.F_AGVGateDeviceIndex and (T_Base_Device.F_DeviceKindIndex = 9) and (F_AGVGateDeviceIndex = " + Convert.ToInt32(result[i]["START_DEVICE_CODE"]).ToString() + ") ");
                if (o != null)
                {
                    j = Convert.ToInt32(o);//起始的位置
                    startCell = result[i]["START_DEVICE_CODE"].ToString();
                }
                else
                {
                    j = Convert.ToInt32(result[i]["START_DEVICE_CODE"]);
                    startCell = "-";
                }
            }
            else
            {
                o = dbo.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlText(result[i]["START_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(result[i]["START_WAREHOUSE_CODE"]) + "'");
                if (o != null)
                {
                    j = Convert.ToInt32(o);//起始的位置
                }
                else
                {
                    _CObtainTaskError = "获取任务时" + "：没找到调度任务索引：" + result[i]["CONTROL_ID"].ToString() + ",的起点位置！";
                    return "-";
                }
                startCell = result[i]["START_DEVICE_CODE"].ToString();
            }

            // The end is resolved the same way as the start, into k and endCell.
            if (Information.IsNumeric(result[i]["END_DEVICE_CODE"]))    //终点位置为加工单位
            {
                o = dbo.GetSingle("SELECT T_Base_AGV_Gate.F_ChannelsIndex FROM T_Base_Device,T_Base_AGV_Gate where T_Base_Device.F_DeviceIndex = T_Base_AGV_Gate.F_AGVGateDeviceIndex and (T_Base_Device.F_DeviceKindIndex = 9) and (F_AGVGateDeviceIndex = " + Convert.ToInt32(result[i]["END_DEVICE_CODE"]).ToString() + ") ");
                if (o != null)
                {
                    k = Convert.ToInt32(o); //任务目的设备标识
                    endCell = result[i]["END_DEVICE_CODE"].ToString();
                }
                else
                {
                    k = Convert.ToInt32(result[i]["END_DEVICE_CODE"]);
                    endCell = "-";
                }
            }
            else
            {
                o = dbo.GetSingle("SELECT FLaneWay FROM ST_CELL where FCELLCODE='" + SqlText(result[i]["END_DEVICE_CODE"]) + "' and FWAREHOUSE='" + SqlText(result[i]["END_WAREHOUSE_CODE"]) + "'");
                if (o != null)
                {
                    k = Convert.ToInt32(o);
                }
                else
                {
                    _CObtainTaskError = "获取任务时" + "：没找到调度任务索引：" + result[i]["CONTROL_ID"].ToString() + ",的终点位置！";
                    return "-";
                }
                endCell = result[i]["END_DEVICE_CODE"].ToString();
            }

            int torpriority = 0;
            // A null task level is stored as priority 0.
            if (result[i]["CONTROL_TASK_LEVEL"] == System.DBNull.Value)
            {
                torpriority = 0;
            }
            else
            {
                torpriority = Convert.ToInt32(result[i]["CONTROL_TASK_LEVEL"]);
            }

            // When no fork was given, the start decides. An AGV-gate cell takes the gate's
            // F_UseAwayFork, and otherwise a device DoubleFork of "1" gives "0" and "2" gives "1".
            // The end is checked the same way only if the start left it at "-".
            if (UseAwayFork == "-")
            {



                devinfo = CGetInfo.GetDeviceInfo(j);
                if (devinfo != null)
                {
                    if (Information.IsNumeric(startCell))
                    {
                        o = dbo.GetSingle("SELECT F_UseAwayFork FROM T_Base_AGV_Gate WHERE  (F_ChannelsIndex=" + j.ToString() + ") and ( F_AGVGateDeviceIndex= " + startCell + ")");
                        if (o != null)
                        {
                            UseAwayFork = o.ToString();
                        }
                    }
                    else
                    {
                        if (devinfo.DoubleFork == "1")
                        {
                            UseAwayFork = "0";
                        }
                        else if (devinfo.DoubleFork == "2")
                        {
                            UseAwayFork = "1";
                        }


                    }
                }
                if (UseAwayFork == "-")     //需要再次检测终点
                {
                    devinfo = CGetInfo.GetDeviceInfo(k);
                    if (devinfo != null)
                    {
                        if (Information.IsNumeric(endCell))
                        {
                            o = dbo.GetSingle("SELECT F_UseAwayFork FROM T_Base_AGV_Gate WHERE (F_ChannelsIndex=" + k.ToString() + ") and ( F_AGVGateDeviceIndex= " + endCell + ")");
                            if (o != null)
                            {
                                UseAwayFork = o.ToString();
                            }
                        }
                        else
                        {
                            if (devinfo.DoubleFork == "1")
                            {
                                UseAwayFork = "0";
                            }
                            else if (devinfo.DoubleFork == "2")
                            {
                                UseAwayFork = "1";
                            }
                        }
                    }
                }
            }

            //双伸标志
            string shuangS = "-1";
            // The status written to FSTATUS is "0" for manage task type "2" and "-1" for all other
            // types.
            if (result[i]["MANAGE_TASK_TYPE"].ToString() == "2")
            {
                shuangS = "0";
            }

            //往调度任务表中写数据

            cmdtext =  "INSERT INTO T_Manage_Task(" +
                    "FID, F_ManageTaskKindIndex," +
                    "FMANAGEID,F_RELATIVECONTORLID,FPALLETBARCODE,FMANAGETASKTYPE,FCONTROLTASKTYPE, FTASKLEVEL, FISRETURN," +
                    "FSTARTWAREHOUSE, FSTARTCELL, FSTARTDEVICE,FENDWAREHOUSE," +
                    "FENDCELL,FENDDEVICE, FSTATUS, FBEGTIME, FENDTIME," +
                    "FIntoStepOK,FREMARK,FLANEWAY,FSTACK,FUseAwayFork,FStartCol,FStartLayer,FEndCol,FEndLayer "+
                    ",BOX_QUANTITY,UNPACK_QUANTITY)" +
                    "VALUES (" + result[i]["CONTROL_ID"]?.ToString() + ",1," + result[i]["MANAGE_ID"]?.ToString() + "," + result[i]["RELATIVE_CONTROL_ID"]?.ToString() + ",'" + SqlText(result[i]["STOCK_BARCODE"]) + "','" + SqlText(result[i]["MANAGE_TASK_TYPE"]) + "','" + SqlText(result[i]["CONTROL_TASK_TYPE"]) + "'," + torpriority.ToString() + ",'" + (0).ToString() + "'," +
                    "'" + SqlText(result[i]["START_WAREHOUSE_CODE"]) + "','" + SqlText(startCell) + "','" + j.ToString() + "'," +
                    "'" + SqlText(result[i]["END_WAREHOUSE_CODE"]) + "','" + SqlText(endCell) + "','" + k.ToString() + "','" + shuangS + "','" + Convert.ToDateTime(result[i]["CONTROL_BEGIN_TIME"]).ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(result[i]["CONTROL_END_TIME"]) + "'," +
                    "'" + (0).ToString() + "','',"+line+","+stack.ToString()+",'" + SqlText(UseAwayFork) + "'," + _1XAreaindex.ToString() + "," + _1YAreaindex.ToString() + "," + _2XAreaindex.ToString() + "," + _2YAreaindex.ToString() +"," + Convert.ToInt32 (result[i]["BOX_QUANTITY"]) .ToString()  + ","+Convert.ToInt32 (result[i]["UNPACK_QUANTITY"]).ToString()+")";
            // Zero affected rows is treated as a failed insert, so the control row is not marked
            // as read.
            int insertedRows = dbo.ExecuteSql(cmdtext);
            if (insertedRows == 0)//写入错误
            {
                return "-";
            }


            // Swaps "1" and "0" for the paired task. For example, a task that took fork "1"
            // returns "0". Any other value, such as "-", is returned unchanged.
            if (UseAwayFork == "1")
            {
                UseAwayFork = "0";
            }
            else if (UseAwayFork == "0")
            {
                UseAwayFork = "1";
            }
            // Moving the row out of TASKWAIT keeps GetManagerTask from dispatching it again.
            dboM.ExecuteSql("update IO_CONTROL set CONTROL_STATUS=" + ((int)CGeneralFunction.TASKCONTROLREADED).ToString() + " where CONTROL_ID=" + result[i]["CONTROL_ID"]?.ToString());

            return UseAwayFork;


        }

        /// <summary>
        /// 通过单登记的调度任务来获取对应的其他双伸出库或者入库任务，这里假设"拣货任务"和"入庫"任务是一一对应的。
        /// </summary>
        /// <param name="fid">管理单的编号</param>
        /// <returns>如果是双伸出入库，则要么是存要么取且对应的入库或者出库任务</returns>
        private static int GetDouleForkFID(int fid)
        {
            // Finds a partner for fid among status-0 rows that share its batch, logic area, end
            // device and start warehouse. The first candidate in the same third coordinate and one
            // step away in the second is returned at once. Otherwise the nearest candidate by
            // squared distance on the second and third parts is returned. Returns -1 when fid is
            // missing, its start is not a cell code, or no candidate passes the checks.
            DataView dv = dboM.ExceSQL("select * from IO_CONTROL where CONTROL_ID=" + fid.ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {

                int nearestId = -1;   //最小任调度务索引，后来的更小时，替换这个最小值
                double minSquaredDistance = double.MaxValue;   //最小的X,Y的差值平方跟，后来的更小时，替换这个最小值

                char[] cellSeparator = { '-' };    //获得双伸货叉双伸之间的坐标
                DataView candidates = dboM.ExceSQL("select * from IO_CONTROL where CONTROL_STATUS=0 and CONTORL_BATCH='" + SqlText(dv[0]["CONTORL_BATCH"]) + "' and LOGIC_AREA='" + SqlText(dv[0]["LOGIC_AREA"]) + "' and END_DEVICE_CODE='" + SqlText(dv[0]["END_DEVICE_CODE"]) + "' and START_WAREHOUSE_CODE='" + SqlText(dv[0]["START_WAREHOUSE_CODE"]) + "'").Tables[0].DefaultView;   //与传入参数指定的任务热度板块、逻辑布局块中的调度任务，在调度任务表中数据匹配。


                //是单元格去双伸，不是站点之间的到顶伸
                if (dv[0]["START_DEVICE_CODE"].ToString().IndexOf("-") < 0) return -1;

                string[] zxyZhe = dv[0]["START_DEVICE_CODE"].ToString().Split(cellSeparator);
                string[] zxyZhe1;


                //送人数据 的双伸设置

                for (int i = 0; i < candidates.Count; i++)
                {
                    //排除双伸位置不是单元格的位置
                    if (candidates[i]["START_DEVICE_CODE"].ToString().IndexOf("-") < 0) continue;

                    //判断两个港位是否允许双伸，通过F_UseAwayFork字段判断这个点是能够双伸
                    //初始版本都能双伸，可以设置哪些港位能双伸，需要需改路径表的 F_UseAwayFork字段
                    //运行过程中
                    if (!EqualCellDoubleFork(dv[0]["START_DEVICE_CODE"].ToString(), candidates[i]["START_DEVICE_CODE"].ToString(), dv[0]["START_WAREHOUSE_CODE"].ToString())) continue;

                    //两个港位必须在同一巷道上
                    if (!InSameLaneWay(dv[0]["START_DEVICE_CODE"].ToString(), candidates[i]["START_DEVICE_CODE"].ToString(), dv[0]["START_WAREHOUSE_CODE"].ToString())) continue;

                    //当机两个港位可以在一个巷道中那么需要判断，选择哪个真的去执行多伸，依据是那个相差最小就是那个
                    zxyZhe1 = candidates[i]["START_DEVICE_CODE"].ToString().Split(cellSeparator);

                    // For example, "01-04-02" and "01-05-02" are adjacent (third parts equal,
                    // second parts differ by 1), so that candidate is returned right away.
                    if (zxyZhe[2] == zxyZhe1[2] && Math.Abs(int.Parse(zxyZhe1[1]) - int.Parse(zxyZhe[1])) == 1)
                    {
                        return int.Parse(candidates[i]["CONTROL_ID"].ToString());
                    }

                    // Compares squared distances, with no square root. For example, from
                    // "01-04-02", "01-07-02" scores 9 and "01-05-04" scores 1+4=5, so the second
                    // becomes nearestId.
                    if (minSquaredDistance > (Math.Pow(Math.Abs(int.Parse(zxyZhe1[1]) - int.Parse(zxyZhe[1])), 2) + Math.Pow(Math.Abs(int.Parse(zxyZhe1[2]) - int.Parse(zxyZhe[2])), 2)))
                    {
                        minSquaredDistance = Math.Pow(Convert.ToDouble(Math.Abs(decimal.Parse(zxyZhe1[1]) - decimal.Parse(zxyZhe[1]))), 2) + Math.Pow(Convert.ToDouble(Math.Abs(decimal.Parse(zxyZhe1[2]) - decimal.Parse(zxyZhe[2]))), 2);//不使用平方根是为了节约系统的开销

                        nearestId = int.Parse(candidates[i]["CONTROL_ID"].ToString());
                    }
                }

                return nearestId;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 判断两个点是否可申请双伸，注意双伸货叉双伸到对方的位置是单元格，碰过T_Base_LaneInfo表里面的坐标进行判断，不过这个判断是作为了从ST_CELL表的Fisau是否有双伸能力之下的一个判断方法
        /// </summary>
        /// <param name="Zxy"></param>
        /// <param name="Zxy1"></param>
        /// <returns></returns>
        private static bool EqualCellDoubleFork(string Zxy, string Zxy1, string warehouse)
        {

            // Both codes must split on '-' into at least three integers. A pair is refused when
            // both second parts sit on the lane's forward limit or back limit. Otherwise the
            // double-fork flags of the two cells decide the result.
            char[] s = { '-' };    //分解01-03-02

            string[] zxyZhe = Zxy.Split(s);
            string[] zxyZhe1 = Zxy1.Split(s);

            char FIsAufirst = '0';
            char FIsAuSecond = '0';

           


            int x1 = int.Parse(zxyZhe[0]);

            int y1 = int.Parse(zxyZhe[1]);

            int z1 = int.Parse(zxyZhe[2]);



            int x2 = int.Parse(zxyZhe1[0]);

            int y2 = int.Parse(zxyZhe1[1]);

            int z2 = int.Parse(zxyZhe1[2]);
            object LaneWay, limitLane;
            try
            {
                // The lane is looked up by cell code alone, without the warehouse filter, and is
                // used for both limit checks.
                LaneWay = dbo.GetSingle("SELECT FLaneWay FROM  ST_CELL WHERE FCELLCODE = '" + SqlText(Zxy) + "'");
                // Both y values must equal the same limit, so this only rejects pairs where y1
                // equals y2 and both sit on that limit.
                limitLane = dbo.GetSingle("SELECT F_LaneDeviceIndex FROM T_Base_LaneInfo where (F_LaneDeviceIndex =" + (LaneWay != null ? LaneWay.ToString() : null) + ") and (F_ForwardLimitX=" + y1.ToString() + ")  and (F_ForwardLimitX=" + y2.ToString() + ")");
                if (limitLane != null)
                {
                    return false;
                }
                limitLane = dbo.GetSingle("SELECT F_LaneDeviceIndex FROM T_Base_LaneInfo where (F_LaneDeviceIndex =" + (LaneWay != null ? LaneWay.ToString() : null) + ") and (F_BackLimitX=" + y1.ToString() + ")  and (F_BackLimitX=" + y2.ToString() + ")");
                if (limitLane != null)
                {
                    return false;
                }
                // The flag from ST_CELL must convert to a single-character string; otherwise
                // char.Parse throws and the exception is rethrown.
                FIsAufirst = char.Parse(CGeneralFunction.GetDoubleForkFromST_CELL(x1, y1, z1, warehouse).ToString());

                if (x1 == 0 && y1 == 0 && z1 == 0)
                {
                    return false;

                }

                FIsAuSecond = char.Parse(CGeneralFunction.GetDoubleForkFromST_CELL(x2, y2, z2, warehouse).ToString());



                //双伸之间存在强行设置了出入库的港位

                if (y1 >= y2)
                {
                    // For y1 ≥ y2 the first cell's flag leads. '0' refuses the pair, and any other
                    // value allows it only if the second flag is not '1'. For example, first '1'
                    // and second '0' gives true, while both '1' gives false.
                    if (FIsAufirst == '1')   //第一位置可双伸
                    {
                        if (FIsAuSecond == '1')// 第二个位置可以双伸
                            return false;
                        else
                            return true;
                    }

                    else if (FIsAufirst == '0')     //第一个位置不可双伸
                    {
                        return false;
                    }

                    else
                    {
                        if (FIsAuSecond == '1')
                            return false;
                        else
                            return true;
                    }


                }
                else
                {

                    // For y1 < y2 the roles swap, so the second cell's flag leads under the same
                    // rule.
                    if (FIsAuSecond == '1')   //第二个位置可双伸
                    {
                        if (FIsAufirst == '1')// 第一个位置可以双伸
                            return false;
                        else
                            return true;
                    }

                    else if (FIsAuSecond == '0')     //第二个位置不可双伸
                    {
                        return false;
                    }

                    else
                    {
                        if (FIsAufirst == '1')
                            return false;
                        else
                            return true;
                    }

                }
              

            }
            catch (Exception exp) { throw exp; }
            finally
            {
                LaneWay = null;
                limitLane = null;
                s = null;

                 zxyZhe = null;
                 zxyZhe1 = null;

            }

        }

        /// <summary>
        /// 判断两个点在一个巷道上面
        /// </summary>
        /// <param name="Zxy">第一个位置编码</param>
        /// <param name="Zxy1">第二个位置编码</param>
        /// <param name="warehouse">仓库编号</param>
        /// <returns></returns>
        private static bool InSameLaneWay(string Zxy, string Zxy1, string warehouse)
        {

            // Both cells must exist in ST_CELL for the given warehouse, and their FLaneWay values
            // are compared as strings. A missing cell gives false.
            DataView Zxv1 = dbo.ExceSQL("SELECT FLaneWay FROM ST_CELL WHERE (FCELLCODE = '" + SqlText(Zxy) + "') and FWAREHOUSE='" + SqlText(warehouse) + "'").Tables[0].DefaultView;
            if (Zxv1.Count > 0)
            {
                DataView Zxv2 = dbo.ExceSQL("SELECT FLaneWay FROM ST_CELL WHERE (FCELLCODE = '" + SqlText(Zxy1) + "') and FWAREHOUSE='" + SqlText(warehouse) + "'").Tables[0].DefaultView;
                if (Zxv2.Count > 0)
                {

                    if (Zxv1[0]["FLaneWay"].ToString() == Zxv2[0]["FLaneWay"].ToString())
                    {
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
                return false;
            }




        }

        #endregion

        /// <summary>
        /// Gives the maximum number of manage tasks allowed toward one destination. A non-integer
        /// destination, such as a cell code, gets 100. A numeric one uses manage_max from
        /// t_base_device_taskcontrol, or 100 when it has no row. For example, "12001" with
        /// manage_max 2 returns 2.
        /// </summary>
        private static int ManageCountControl(string enddevice)
        {
            int counts = 0;
            int deviceid = 0;
            if (!int.TryParse(enddevice,out deviceid))  //如果目的位单位是货位，则认为是出库上次，那么出库调度量为100
            {
                counts = 100;
                return counts;
            }
            DataView dv = dbo.ExceSQL("select * from t_base_device_taskcontrol where device_id =" + Convert.ToInt64(enddevice).ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                counts = Convert.ToInt32(dv[0]["manage_max"]);
            }
            else
            {
                counts = 100;  //防止没有配置的目的位对应的任务总数
            }
            return counts;
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote, for example a'b becomes
        /// a''b, so the value can go inside a quoted SQL literal.
        /// </summary>
        private static string SqlText(object value)
        {
            return (value != null ? value.ToString() : "").Replace("'", "''");
        }
    }



}
