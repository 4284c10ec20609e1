/*
 * Holds the task-status and PLC fault constants and answers queries about paired double-fork tasks
 * from T_Manage_Task, T_Monitor_Task and ST_CELL. Monitor loads one monitor row. Partner finds the
 * related manage task in either direction, then that task's monitor row on the same device with
 * the same command. Coor picks the target column or layer from a monitor row. The public methods
 * chain these three, so a missing row passes along as null and ends as null, false or -1.
 */
using System;
using System.Data;
using DBFactory;

namespace Model
{
    /// <summary>
    /// 通用常量与双伸叉（同动双伸）任务的查询
    /// </summary>
    public static class CGeneralFunction
    {
        #region IO_CONTROL.CONTROL_STATUS 任务状态（小于900为正常）
        /// <summary>管理系统新写入、等待调度</summary>
        public const int TASKWAIT = 0;
        /// <summary>调度已读取</summary>
        public const int TASKCONTROLREADED = 1;
        /// <summary>正在执行</summary>
        public const int TASKRUN = 10;
        /// <summary>双伸叉单叉执行</summary>
        public const int TASKSINGLEFORKRUN = 12;
        /// <summary>申请改道</summary>
        public const int TASKALTERROUTEAPPLY = 30;
        /// <summary>改道答复</summary>
        public const int TASKALTERROUTEREPLY = 31;
        /// <summary>换叉（T_Manage_Task.FExceptionNO）</summary>
        public const int TASKCHANGEFORK = 40;
        /// <summary>码垛完成</summary>
        public const int TASKPACKFINISH = 97;
        /// <summary>拆垛完成</summary>
        public const int TASKUNPACKFINISH = 98;
        /// <summary>完成</summary>
        public const int TASKFINISH = 99;
        #endregion

        #region 异常结束（不小于900，也用作 T_Manage_Task.FExceptionNO）
        /// <summary>管理系统取消</summary>
        public const int TASKCANCEL = 900;
        /// <summary>删除</summary>
        public const int TASKDELETE = 910;
        /// <summary>重复入库（送货位有货）</summary>
        public const int TASKREPEATINPUT = 920;
        /// <summary>空出库（取货位无货）</summary>
        public const int TASKEMPTYOUTPUT = 930;
        /// <summary>任务类型错误</summary>
        public const int TASKTYPEERROR = 940;
        /// <summary>暂停出库</summary>
        public const int TASKSTOPOUTPUT = 950;
        /// <summary>异常结束</summary>
        public const int TASKABEND = 990;
        #endregion

        #region 堆垛机PLC故障代码：取货无货、放货有货（主伸叉、远伸叉、双叉）
        public const int STACKEMPTYOUTPUT = 42;
        public const int STACKREPEATINPUT = 43;
        public const int STACKEMPTYOUTPUTAWAY = 46;
        public const int STACKREPEATINPUTAWAY = 47;
        public const int STACKEMPTYOUTPUTDOUBLE = 48;
        public const int STACKREPEATINPUTDOUBLE = 49;
        #endregion

        /// <summary>
        /// One static DBOperator is shared by every query in this class.
        /// </summary>
        static DBOperator dbo = new DBOperator();

        static DataRowView Monitor(int monitorIndex)
        {
            // The first matching row is returned, or null when the task is not found; every caller
            // passes that null on instead of throwing.
            DataView dv = dbo.ExceSQL("SELECT * FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", monitorIndex).Tables[0].DefaultView;
            return dv.Count > 0 ? dv[0] : null;
        }

        /// <summary>
        /// 同动双伸的另一个调度任务在该设备上执行同一指令的监控任务，没有时返回 null。
        /// 另一个调度任务是本任务的 F_RELATIVECONTORLID，或以本任务为 F_RELATIVECONTORLID 的任务
        /// </summary>
        static DataRowView Partner(int manKind, int manIdx, int deviceIndex, int order)
        {
            // First direction: this task names its partner in F_RELATIVECONTORLID. The <>-1 filter
            // treats -1 as no partner, so no row matches in that case.
            object fid = dbo.GetSingle("SELECT F_RELATIVECONTORLID FROM T_Manage_Task WHERE F_ManageTaskKindIndex=@p0 AND FID=@p1 AND F_RELATIVECONTORLID<>-1", manKind, manIdx);
            if (fid == null)
            {
                // Second direction: another task of the same kind names this task, so that task's
                // FID is taken as the partner.
                fid = dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE F_ManageTaskKindIndex=@p0 AND F_RELATIVECONTORLID=@p1", manKind, manIdx);
            }
            if (fid == null) return null;
            // The partner's monitor tasks are narrowed to this device and this command. ORDER BY
            // F_MonitorIndex makes the lowest-numbered row win when several match.
            DataView dv = dbo.ExceSQL("SELECT * FROM T_Monitor_Task WHERE F_ManageTASKKINDINDEX=@p0 AND F_ManageTaskIndex=@p1 AND F_DeviceIndex=@p2 AND F_DeviceCommandIndex=@p3 ORDER BY F_MonitorIndex", manKind, fid, deviceIndex, order).Tables[0].DefaultView;
            return dv.Count > 0 ? dv[0] : null;
        }

        static DataRowView Partner(DataRowView mon, int deviceIndex)
        {
            if (mon == null) return null;
            // The task kind, manage task and command all come from the given monitor row, so the
            // partner is matched on the same command this row carries.
            return Partner(Convert.ToInt32(mon["F_ManageTASKKINDINDEX"]), Convert.ToInt32(mon["F_ManageTaskIndex"]), deviceIndex, Convert.ToInt32(mon["F_DeviceCommandIndex"]));
        }

        /// <summary>
        /// 指令的目标坐标：取货(4)为起点（F_NumParam1..3 排-列-层），其它为终点（F_NumParam4..6）；X为列，Y为层
        /// </summary>
        static int Coor(DataRowView mon, int order, bool x)
        {
            if (mon == null) return -1;
            // Builds the column number. Pickup (order 4) uses 2 for X and 3 for Y; any other order
            // uses 5 for X and 6 for Y. For example, order 5 with x=false gives 4+2=6, which reads
            // F_NumParam6.
            int param = (order == 4 ? 1 : 4) + (x ? 1 : 2);
            object o = mon["F_NumParam" + param];
            // A null parameter reads as 0, which stays distinct from the -1 returned for a missing
            // row.
            return o == DBNull.Value ? 0 : Convert.ToInt32(o);
        }

        /// <summary>
        /// 同动双伸叉的另一个监控任务：[0]监控索引 [1]提前检测 [2]设备索引 [3]路径 [4]状态；没有时返回 null
        /// </summary>
        public static string[] GetDoubleForkMonitorInfo(int monitorIndex, int deviceIndex)
        {
            // Finds this monitor task, then its partner on deviceIndex.
            DataRowView p = Partner(Monitor(monitorIndex), deviceIndex);
            if (p == null) return null;
            // The fields go out as strings in a fixed order, and callers index into this array, so
            // the order must stay as it is.
            return new string[] { p["F_MonitorIndex"].ToString(), p["F_AheadDetect"].ToString(), p["F_DeviceIndex"].ToString(), p["F_RouteID"].ToString(), p["F_Status"].ToString() };
        }

        /// <summary>
        /// 同动双伸叉的另一个监控任务是否存在且状态大于 status（如 0：已下发）
        /// </summary>
        public static bool GetDoubleForkMonitorInfo(int monitorIndex, int deviceIndex, int status)
        {
            string[] p = GetDoubleForkMonitorInfo(monitorIndex, deviceIndex);
            // The status is compared as a number. With status 0, a partner at status 1 gives true;
            // a partner at 0, or no partner at all, gives false.
            return p != null && Convert.ToInt32(p[4]) > status;
        }

        /// <summary>
        /// 两个货叉能否同步执行：输送机(2)目标设备相同，其它设备目标列、层相同
        /// </summary>
        public static bool DoubleForkIfSync(int monitorIndex, int deviceIndex, int deviceKind)
        {
            DataRowView mon = Monitor(monitorIndex);
            DataRowView p = Partner(mon, deviceIndex);
            if (p == null) return false;
            if (deviceKind == 2)
            {
                // For conveyors only the destination in F_NumParam4 is compared, and the
                // comparison is done as text.
                return mon["F_NumParam4"].ToString() == p["F_NumParam4"].ToString();
            }
            int order = Convert.ToInt32(mon["F_DeviceCommandIndex"]);
            // Both coordinates use this task's command, which is also the command the partner was
            // selected by. For example, two pickups are in sync only if both F_NumParam2 and
            // F_NumParam3 match.
            return Coor(mon, order, true) == Coor(p, order, true) && Coor(mon, order, false) == Coor(p, order, false);
        }

        /// <summary>
        /// 监控任务的目标X（列）坐标，没有该任务时返回 -1
        /// </summary>
        public static int GetXCoorFromMonitor(int monitorIndex, int deviceIndex, int order)
        {
            return Coor(Monitor(monitorIndex), order, true);
        }

        /// <summary>
        /// 监控任务的目标Y（层）坐标，没有该任务时返回 -1
        /// </summary>
        public static int GetYCoorFromMonitor(int monitorIndex, int deviceIndex, int order)
        {
            return Coor(Monitor(monitorIndex), order, false);
        }

        /// <summary>
        /// 同动双伸的另一个调度任务在该设备上同一指令的目标X坐标，没有时返回 -1
        /// </summary>
        public static int GetDoubleForkX(int manKind, int manIdx, int deviceIndex, int order)
        {
            // This starts from a manage task rather than a monitor index, so the partner's target
            // can be found without knowing a monitor task.
            return Coor(Partner(manKind, manIdx, deviceIndex, order), order, true);
        }

        /// <summary>
        /// 同动双伸的另一个调度任务在该设备上同一指令的目标Y坐标，没有时返回 -1
        /// </summary>
        public static int GetDoubleForkY(int manKind, int manIdx, int deviceIndex, int order)
        {
            return Coor(Partner(manKind, manIdx, deviceIndex, order), order, false);
        }

        /// <summary>
        /// 货位（排-列-层）能否双伸：ST_CELL.FDoubleFork，'1'可以，'0'不可以；没有该货位时为'0'
        /// </summary>
        public static char GetDoubleForkFromST_CELL(int z, int x, int y, string warehouse)
        {
            string s = Convert.ToString(dbo.GetSingle("SELECT FDoubleFork FROM ST_CELL WHERE F_Z=@p0 AND F_X=@p1 AND F_Y=@p2 AND FWAREHOUSE=@p3", z, x, y, warehouse));
            // Only the first character of the stored flag is returned. When no value comes back,
            // the cell counts as not double-fork.
            return s.Length > 0 ? s[0] : '0';
        }
    }
}
