/*
 * Shows manage tasks from the V_Manage_Task view and lets an operator force the selected task to
 * finish, finish abnormally, be deleted or be split. A shared WHERE fragment drives every grid
 * reload; the status radio buttons, the search button and the clear button set it. Right-clicking
 * a row makes it current. Opening the context menu then writes that row's task kind name and index
 * into the header item's text, and each menu handler parses that text back into a numeric kind and
 * index. The finish, abnormal-finish and delete handlers first ask for confirmation and cancel the
 * task's waiting monitor steps. They then report each monitor step through
 * CGetState.ActionComplete or, when the task has no steps, update IO_Control and call
 * ReturnManageInfo, and finally reload the grid.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DBFactory;
using System.ComponentModel;

namespace ControlSystem
{
    /// <summary>
    /// Window whose live instance is tracked in _formInstance. The constructor, the FormInstance
    /// getter and Dispose keep that field pointing at the open window, or at null after disposal.
    /// </summary>
    public class FrmModifyManage : Form
    {
         /// <summary>
        /// 任务状态
        /// </summary>
        private string _manstatus = " F_Status<>-1 ";
        /// <summary>
        /// Connection used for the control-side tables (T_Monitor_Task, T_Manage_Task,
        /// T_Base_Device, T_BASE_AGV_GATE) and for the V_Manage_Task view that fills the grid.
        /// </summary>
        private DBOperator dbo = CStaticClass.dbo;
        /// <summary>
        /// Second connection. In this form it is used only for the IO_Control and T_ITEMDEVICE
        /// updates in the finish, delete and abnormal-finish handlers.
        /// </summary>
        private DBOperator dboM = CStaticClass.dboM;
        /// <summary>
        /// 设备信息
        /// </summary>
        private Model.MDevice devinfo;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label1;
        private DataGridView dgvManager;
        private ContextMenuStrip cmManager;
        private ToolStripMenuItem TSManager;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem TSMmanagerOK;
        private ToolStripMenuItem TSMmanagerDisassemble;
        private Label label18;
        private RadioButton rbmanWait;
        private RadioButton rbmanRun;
        private RadioButton rbmanAll;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Despite its name this is a ComboBox. Its Text is the search value read by button1_Click.
        /// </summary>
        private ComboBox textBox1;
        private ToolStripMenuItem TSMIMANAGEEXCEPTION;
        /// <summary>
        /// Backing field for FormInstance. It is also written by the constructor and reset by
        /// Dispose.
        /// </summary>
        private static FrmModifyManage _formInstance;

        /// <summary>
        /// Returns the open window and creates one when none exists. Dispose resets the field to
        /// null, so a closed and disposed form is replaced on the next access rather than returned.
        /// </summary>
        public static FrmModifyManage FormInstance
        {
            get
            {
                if (_formInstance == null)
                {
                    _formInstance = new FrmModifyManage();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }

        private System.ComponentModel.IContainer components = null;

        public FrmModifyManage()
        {
            InitializeComponent();
            // Registers any instance built with new, not only those built through FormInstance, so
            // FormInstance returns the most recently constructed window.
            _formInstance = this;
        }


        #region   查询条件处理
        /// <summary>
        /// 全部任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbmanAll_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the radio button being checked and for the one being
            // unchecked. Only the checked one changes the filter, but both calls reload the grid.
            RadioButton t = (RadioButton)sender;
            if (t.Checked)
            {
                // All-tasks filter: any row whose F_Status is not -1.
                _manstatus = " F_Status<>-1 ";
            }
            TSMrefresh_Click(sender, e);
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TSMrefresh_Click(object sender, EventArgs e)
        {
            // Sets the shared refresh flag in CStaticClass before reloading; what that flag
            // triggers is handled outside this form.
            CStaticClass.RealRefresh = true;
            // _manstatus is the only state shared between the filter handlers and every reload.
            // Whichever handler set it last decides what the grid shows, including after finish,
            // delete or abnormal finish. Assigning DataSource fires dgvManager_DataSourceChanged,
            // which hides F_Status.
            dgvManager.DataSource = dbo.ExceSQL("select * from V_Manage_Task where " + _manstatus).Tables[0].DefaultView;
        }

        /// <summary>
        /// 正在运行任务[正在运行任务未执行完的任务、控制系统给立库发的状态]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbmanRun_CheckedChanged(object sender, EventArgs e)
        {
            // Reads rbmanRun directly instead of sender, so the handler still works when
            // FrmModifyManage_Load calls it with the form as sender.
            if (rbmanRun.Checked)
            {
                // Running filter: F_Status of 1 or more.
                _manstatus = " F_Status>=1 ";
            }
            TSMrefresh_Click(sender, e);
        }
        /// <summary>
        /// 等待任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbmanWait_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton t = (RadioButton)sender;
            if (t.Checked)
            {
                // Waiting filter: F_Status exactly 0.
                _manstatus = " F_Status=0 ";
            }
            TSMrefresh_Click(sender, e);
        }
        /// <summary>
        ///查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only entry leaves both the filter and the grid untouched.
            if (textBox1.Text.Trim().Length == 0) return;
            int ii = 0;
            // The input is parsed once up front; only the index search uses the result.
            bool isNumber = int.TryParse(textBox1.Text.Trim(), out ii);
            if (comboBox1.Text == "表箱条码")
            {
                // The barcode search matches the text anywhere in 表箱条码. Single quotes are doubled
                // so that input such as ab'c stays inside the SQL string literal.
                _manstatus = " 表箱条码 like'%" + textBox1.Text.Trim().Replace("'", "''") + "%' ";
            }
            if (comboBox1.Text == "调度任务索引")
            {
                // Example: "12a" fails TryParse, so the box is cleared and the grid is not
                // reloaded. "125" yields the filter 调度任务索引='125'.
                if (!isNumber)
                {
                    textBox1.Text = string.Empty;
                    return;
                }
                _manstatus = " 调度任务索引='" + textBox1.Text.Trim() + "' ";
            }
            // If comboBox1 holds any text other than the two listed items, _manstatus keeps its
            // previous value and the grid is simply reloaded.
            TSMrefresh_Click(sender, e);
        }
        /// <summary>
        /// 清除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Restores the all-tasks filter, but the radio button selection is left as it was.
            _manstatus = " F_Status<>-1 ";
            TSMrefresh_Click(sender, e);
        }

        /// <summary>
        /// 隐藏状态栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvManager_DataSourceChanged(object sender, EventArgs e)
        {
            // Runs after every DataSource assignment. The view must expose an F_Status column,
            // because Columns["F_Status"] returns null when the column is absent.
            dgvManager.Columns["F_Status"].Visible = false;
        }

        #endregion

        #region 右键菜单
        /// <summary>
        /// 菜单打开处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmManager_Opening(object sender, CancelEventArgs e)
        {
            // With no current row, this hides the header, both separators, the finish item and the
            // delete item. The abnormal-finish item's visibility is not changed here.
            if (dgvManager.CurrentRow == null)
            {
                TSMmanagerOK.Visible = false;
                TSManager.Visible = false;
                toolStripSeparator1.Visible = false;
                toolStripMenuItem1.Visible = false;
                toolStripSeparator2.Visible = false;
            }
            else
            {
                // For a row whose 调度任务索引 is 0 or less, every item's visibility and the header text
                // stay as they were after the previous opening.
                if (Convert.ToInt32(dgvManager.CurrentRow.Cells["调度任务索引"].Value) > 0)
                {
                    TSMmanagerOK.Visible = true;
                    TSManager.Visible = true;
                    toolStripSeparator1.Visible = true;
                    toolStripSeparator2.Visible = true;
                    toolStripMenuItem1.Visible = true;
                    // The header text is how the row's values reach the click handlers. For
                    // example, kind 调度任务 with index 125 gives "任务类型：调度任务；调度任务索引：125", which the
                    // handlers split on the full-width colon and semicolon to recover both values.
                    TSManager.Text = "任务类型：" + dgvManager.CurrentRow.Cells["任务类型"].Value.ToString() + "；调度任务索引：" + dgvManager.CurrentRow.Cells["调度任务索引"].Value.ToString();
                }
            }
        }

        /// <summary>
        /// 调度任务完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TSMmanagerOK_Click(object sender, EventArgs e)
        {
            try
            {
                char[] ch = new char[] { '：' };
                // Splitting "任务类型：调度任务；调度任务索引：125" on '：' gives ["任务类型", "调度任务；调度任务索引", "125"]. A
                // header with fewer than three parts throws on the index access and ends in the
                // catch block.
                string[] tsSplit = TSManager.Text.Split(ch);
                if (tsSplit[1] == "" || tsSplit[2] == "")
                {
                    return;
                }
                char[] ch1 = new char[] { '；' };
                // Splitting the middle part on '；' leaves the kind name in ss[0].
                string[] ss = tsSplit[1].Split(ch1);
                int taskkind = 0;
                // A non-numeric index throws FormatException, which the catch block handles.
                int taskindex = Convert.ToInt32(tsSplit[2]);
                if (ss[0] == "") return;
                // Kind names map to 1 to 4. An unlisted name leaves taskkind at 0, so the later
                // queries match only rows stored with kind 0.
                switch (ss[0])
                {
                    case "调度任务":
                        taskkind = 1;
                        break;
                    case "自动任务":
                        taskkind = 2;
                        break;
                    case "临时任务":
                        taskkind = 3;
                        break;
                    case "手工任务":
                        taskkind = 4;
                        break;
                }
                string messagekind = ss[0];
                string location2 = "";
                // A "-" in 终点货位 means no location, so nothing is appended to the prompt.
                if (dgvManager.CurrentRow.Cells["终点货位"].Value.ToString() != "-")
                {
                    location2 = ",终点货位:" + dgvManager.CurrentRow.Cells["终点货位"].Value.ToString();
                }
                // Cancelling or closing the dialog returns before any database write.
                if (MessageBox.Show("您确认表箱条码：“" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString() + "”，" + messagekind + tsSplit[2] + "已经被搬运到终点设备“" + dgvManager.CurrentRow.Cells["终点"].Value.ToString() + location2 + "”了吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
                CGetState state = new CGetState();
                // Waiting steps (status 0) of this task are set to -1 first. The select below
                // therefore sees them as -1, and the loop reports them through the else branch
                // with TASKFINISH.
                dbo.ExceSQL("update T_Monitor_Task set F_STATUS=-1 where F_ManageTaskKindIndex=" + taskkind.ToString() + " and F_ManageTaskIndex=" + taskindex.ToString() + " and F_STATUS=0");
                // Re-reads every monitor step of the task, including those just set to -1. Whether
                // any rows come back decides between per-step reporting and the manage-level
                // report in the else branch.
                DataView dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, F_ManageTaskIndex,F_DeviceIndex,F_MonitorIndex,F_Status,F_DeviceCommandIndex ,F_NumParam2,F_NumParam5,F_TxtParam FROM T_Monitor_Task Where  F_ManageTaskIndex=" + taskindex.ToString() + " and F_ManageTaskKindIndex= " + taskkind.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // Logs the manual completion once per task, before the per-step reports.
                    CCarryConvert.WriteDarkCasket("调度任务管理", "调度任务手工报告完成", "表箱条码：" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString(), "调度任务索引:" + taskindex.ToString());
                    for (int i = 0; i < dv.Count; i++)
                    {
                        // Steps on device 1001 are reported with TASKFINISH whatever their status.
                        // The matching gate record is then adjusted according to the step's
                        // command.
                        if (Convert.ToInt32(dv[i]["F_DeviceIndex"]) == 1001)
                        {
                            state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKFINISH);
                            if (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 1) //AGV 放置货物
                            {
                                // The address in F_NumParam5 is looked up in T_BASE_AGV_GATE. When
                                // a gate matches, that gate device is marked as holding goods,
                                // with the barcode taken from F_TxtParam.
                                DataTable agvdt = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = " + Convert.ToInt32(dv[i]["F_NumParam5"]).ToString()).Tables[0];
                                if (agvdt.Rows.Count > 0)
                                {
                                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='" + dv[i]["F_TxtParam"]?.ToString().Replace("'", "''") + "',F_HAVEGOODS = 1 WHERE F_DEVICEINDEX = " + Convert.ToInt32(agvdt.Rows[0]["F_AGVGateDeviceIndex"]).ToString());
                                }
                            }
                            if (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 2 || (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 3))//AGV 取货物
                            {
                                // For commands 2 and 3 the address comes from F_NumParam2 instead,
                                // and the matched gate is cleared to barcode '-' with no goods.
                                DataTable agvdt = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = " + Convert.ToInt32(dv[i]["F_NumParam2"]).ToString()).Tables[0];
                                if (agvdt.Rows.Count > 0)
                                {
                                    // Only kind-1 tasks also reset the gate's devicestatus to '0'
                                    // through the second connection.
                                    if (taskkind == 1)
                                    {
                                        dboM.ExecuteSql("UPDATE T_ITEMDEVICE SET devicestatus  ='0' WHERE devicecode = '" + agvdt.Rows[0]["F_AGVGateDeviceIndex"]?.ToString() + "'");
                                    }
                                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='-',F_HAVEGOODS = 0 WHERE F_DEVICEINDEX = " + Convert.ToInt32(agvdt.Rows[0]["F_AGVGateDeviceIndex"]).ToString());
                                }
                            }
                        }
                        else
                        {
                            // Started steps (status 1 or more) are reported with code 1, and the
                            // rest with TASKFINISH. Example: statuses 2 and 0 become 2 and -1
                            // after the update above, so they report code 1 and TASKFINISH.
                            if (Convert.ToInt32(dv[i]["F_Status"]) >= 1)
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), 1);
                            }
                            else
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKFINISH);
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when the task has no monitor steps at all.
                    if (taskkind == 1)//上下库任务
                    {
                        int fromA = Convert.ToInt32(dgvManager.CurrentRow.Cells["起点"].Value);
                        int toA = Convert.ToInt32(dgvManager.CurrentRow.Cells["终点"].Value);
                        // Destinations 18007, 12049 and 12054 skip the IO_Control update.
                        switch (toA)
                        {
                            case 18007: //终点是周转区
                            case 12049:
                            case 12054:
                                break;
                            default:
                                // This condition is false only when start and end are both 32080.
                                // Among the remaining destinations, only that pairing skips the
                                // update.
                                if (fromA != 32080 || toA != 32080)
                                {
                                    dboM.ExceSQL("update IO_Control set  Control_STATUS=" + (Model.CGeneralFunction.TASKFINISH).ToString() + " where Control_ID=" + taskindex.ToString());
                                }
                                break;
                        }
                    }
                    // Passes true here; the delete handler passes false.
                    state.ReturnManageInfo(taskindex, taskkind, messagekind, true);
                }
                // Reloads with whatever _manstatus filter is currently in force.
                dgvManager.DataSource = dbo.ExceSQL("select * from V_Manage_Task where " + _manstatus).Tables[0].DefaultView;
            }
            catch (Exception ee)
            {
                // The message is flashed only if the status text does not already contain it, so a
                // repeated failure does not add the same text again.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("调度任务手工完成时：" + ee.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "调度任务手工完成时：" + ee.Message, true);
                }
            }
        }
        /// <summary>
        /// 手工拆分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TSMmanagerDisassemble_Click(object sender, EventArgs e)
        {
            try
            {
                char[] ch = new char[] { '：' };
                string[] tsSplit = TSManager.Text.Split(ch);
                if (tsSplit[1] == "" || tsSplit[2] == "")
                {
                    return;
                }
                char[] ch1 = new char[] { '；' };
                string[] ss = tsSplit[1].Split(ch1);
                int taskkind = 0;
                int taskindex = Convert.ToInt32(tsSplit[2]);
                if (ss[0] == "") return;
                switch (ss[0])
                {
                    case "调度任务":
                        taskkind = 1;
                        break;
                    case "自动任务":
                        taskkind = 2;
                        break;
                    case "临时任务":
                        taskkind = 3;
                        break;
                    case "手工任务":
                        taskkind = 4;
                        break;
                }
                // Only kind-1 tasks are touched, and only when FIntoStepOK is currently '-', which
                // moves to '0'. This handler shows no confirmation. The designer hides its menu
                // item, and no code in this form shows it again.
                if (taskkind == 1)
                {
                    dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='0' where FID=" + taskindex.ToString() + " and FIntoStepOK='-' ");
                }
            }
            catch (Exception ee)
            {
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("手工拆分调度任务时：" + ee.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "手工拆分调度任务时：" + ee.Message, true);
                }
            }
        }

        private void FrmModifyManage_Load(object sender, EventArgs e)
        {
            // Called directly on load so the grid first shows running tasks, matching rbmanRun
            // being checked in the designer.
            rbmanRun_CheckedChanged(sender, e);
        }
        /// <summary>
        /// 手工删除调度任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                char[] ch = new char[] { '：' };
                string[] tsSplit = TSManager.Text.Split(ch);
                if (tsSplit[1] == "" || tsSplit[2] == "")
                {
                    return;
                }
                char[] ch1 = new char[] { '；' };
                string[] ss = tsSplit[1].Split(ch1);
                int taskkind = 0;
                int taskindex = Convert.ToInt32(tsSplit[2]);
                if (ss[0] == "") return;
                switch (ss[0])
                {
                    case "调度任务":
                        taskkind = 1;
                        break;
                    case "自动任务":
                        taskkind = 2;
                        break;
                    case "临时任务":
                        taskkind = 3;
                        break;
                    case "手工任务":
                        taskkind = 4;
                        break;
                }
                string location1 = "";
                // A "-" in 起点货位 means no location, so nothing is appended to the prompt.
                if (dgvManager.CurrentRow.Cells["起点货位"].Value.ToString() != "-")
                {
                    location1 = ",起点货位:" + dgvManager.CurrentRow.Cells["起点货位"].Value.ToString();
                }
                string messagekind = ss[0];
                // Unlike the finish prompt, this one names the start device and start location
                // instead of the destination.
                if (MessageBox.Show("您确认表箱条码：“" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString() + "”，" + messagekind + tsSplit[2] + "已经被取消操作，而且人工搬运托盘退回到起点设备“" + dgvManager.CurrentRow.Cells["起点"].Value.ToString() + location1 + "”了吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
                CGetState state = new CGetState();
                // The manage task is marked TASKDELETE in FExceptionNO before its monitor steps
                // are cancelled and reported.
                dbo.ExceSQL("update T_Manage_Task set FExceptionNO=" + Model.CGeneralFunction.TASKDELETE.ToString() + " where (F_ManageTaskKindIndex = " + taskkind.ToString() + ") AND (FID = " + taskindex.ToString() + ")");
                dbo.ExceSQL("update T_Monitor_Task set F_STATUS=-1 where F_ManageTaskKindIndex=" + taskkind.ToString() + " and F_ManageTaskIndex=" + taskindex.ToString() + " and F_STATUS=0");
                DataView dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, F_ManageTaskIndex,F_DeviceIndex,F_MonitorIndex,F_Status,F_DeviceCommandIndex ,F_NumParam2,F_NumParam5,F_TxtParam FROM T_Monitor_Task Where  F_ManageTaskIndex=" + taskindex.ToString() + " and F_ManageTaskKindIndex= " + taskkind.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    CCarryConvert.WriteDarkCasket("调度任务管理", "调度任务被手工删除！", "表箱条码：" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString(), "调度任务索引:" + taskindex.ToString());
                    for (int i = 0; i < dv.Count; i++)
                    {
                        if (Convert.ToInt32(dv[i]["F_DeviceIndex"]) == 1001)
                        {
                            // Device 1001 steps are reported with TASKDELETE. Unlike the finish
                            // handler, there is no branch for command 1.
                            state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKDELETE);
                            // For commands 2 and 3, the gate at the F_NumParam2 address is marked
                            // as holding goods again with the step's barcode. This is the reverse
                            // of what completion does to that gate.
                            if (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 2 || (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 3))
                            {
                                DataTable agvdt = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = " + Convert.ToInt32(dv[i]["F_NumParam2"]).ToString()).Tables[0];
                                if (agvdt.Rows.Count > 0)
                                {
                                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='" + dv[i]["F_TxtParam"]?.ToString().Replace("'", "''") + "',F_HAVEGOODS = 1 WHERE F_DEVICEINDEX = " + Convert.ToInt32(agvdt.Rows[0]["F_AGVGateDeviceIndex"]).ToString());
                                }
                            }
                        }
                        else
                        {
                            // Started steps report code 1; the others, including those just set to
                            // -1, report TASKDELETE.
                            if (Convert.ToInt32(dv[i]["F_Status"]) >= 1)
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), 1);
                            }
                            else
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKDELETE);
                            }
                        }
                    }
                }
                else
                {
                    // Compares the cell text, so only a destination that displays exactly as
                    // "2240" clears F_CreateLock.
                    if (dgvManager.CurrentRow.Cells["终点"].Value.ToString() == "2240")
                    {
                        //解决立库输送线调度任务反馈后不报设备创建任务释放,任务删除后终点离开允许也要置为0
                        dbo.ExceSQL("update T_Base_Device set F_CreateLock='0' where F_DeviceIndex=" + dgvManager.CurrentRow.Cells["终点"].Value?.ToString());
                    }
                    if (taskkind == 1)//上下库任务
                    {
                        // Kind-1 tasks get Control_STATUS TASKDELETE with no destination
                        // exceptions.
                        dboM.ExceSQL("update IO_Control set Control_STATUS=" + (Model.CGeneralFunction.TASKDELETE).ToString() + " where Control_ID=" + taskindex.ToString());
                    }
                    // Passes false here, whereas both completion paths pass true.
                    state.ReturnManageInfo(taskindex, taskkind, messagekind, false);
                }
                dgvManager.DataSource = dbo.ExceSQL("select * from V_Manage_Task where " + _manstatus).Tables[0].DefaultView;
            }
            catch (Exception ee)
            {
                // The duplicate check and the message reuse the completion handler's prefix text,
                // so deletion failures appear under that prefix.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("调度任务手工完成时：" + ee.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "调度任务手工完成时：" + ee.Message, true);
                }
            }
        }
        /// <summary>
        /// 按设备索引查询设备类别
        /// </summary>
        /// <param name="devIdx"></param>
        /// <returns></returns>
        private int GetDeviceKindIdx(int devIdx)
        {
            try
            {
                // Fetches the device record, keeps it in devinfo and returns its DeviceKind. Any
                // exception from the lookup propagates to the caller.
                devinfo = Model.CGetInfo.GetDeviceInfo(devIdx);
                return devinfo.DeviceKind;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        /// /根据监控任务索引查询调度任务索引
        /// </summary>
        /// <param name="monitorIdx"></param>
        /// <returns></returns>
        private int GetManageTaskIndexfromMonitor(int monitorIdx)
        {
            // Returns F_ManageTaskIndex from the first matching monitor row, or -1 when the
            // monitor index has no row.
            DataView dv = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_ManageTaskIndex"]);
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 根据监控任务编号查询调度任务种类
        /// </summary>
        /// <param name="monitorIdx"></param>
        /// <returns></returns>
        private int GetManageTaskKindIndexFromMonitor(int monitorIdx)
        {
            // Returns F_ManageTaskKindIndex from the first matching row, or -1 when there is none.
            DataView dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_ManageTaskKindIndex"]);
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 根据监控信息索引查询当前命令索引
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        private int GetDeviceOrderFromMonitor(int MonitorIndex)
        {
            try
            {
                // Rows whose command is null are excluded, so such a step yields -1, the same as a
                // missing step.
                string strSql = "select F_DeviceCommandIndex from T_Monitor_Task where (F_DeviceCommandIndex IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
                DataView dv = dbo.ExceSQL(strSql).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    return Convert.ToInt32(dv[0]["F_DeviceCommandIndex"]);
                }
                return -1;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        ///  单击右键选择表格中的一行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvManager_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header cells (index -1) and non-right clicks are ignored. A right click on a data
            // cell selects that row and makes it current before the menu opens, so
            // cmManager_Opening reads the clicked row rather than the previously current one.
            if (e.RowIndex >= 0 && e.Button == MouseButtons.Right && e.ColumnIndex >= 0)
            {
                dgvManager.ClearSelection();
                dgvManager.Rows[e.RowIndex].Selected = true;
                dgvManager.CurrentCell = dgvManager.Rows[e.RowIndex].Cells[e.ColumnIndex];
            }
        }
        /// <summary>
        /// 任务强制手工异常完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TSMIMANAGEEXCEPTION_Click(object sender, EventArgs e)
        {
            try
            {
                char[] ch = new char[] { '：' };
                string[] tsSplit = TSManager.Text.Split(ch);
                if (tsSplit[1] == "" || tsSplit[2] == "")
                {
                    return;
                }
                char[] ch1 = new char[] { '；' };
                string[] ss = tsSplit[1].Split(ch1);
                int taskkind = 0;
                int taskindex = Convert.ToInt32(tsSplit[2]);
                if (ss[0] == "") return;
                switch (ss[0])
                {
                    case "调度任务":
                        taskkind = 1;
                        break;
                    case "自动任务":
                        taskkind = 2;
                        break;
                    case "临时任务":
                        taskkind = 3;
                        break;
                    case "手工任务":
                        taskkind = 4;
                        break;
                }
                string messagekind = ss[0];
                string location2 = "";
                if (dgvManager.CurrentRow.Cells["终点货位"].Value.ToString() != "-")
                {
                    location2 = ",终点货位:" + dgvManager.CurrentRow.Cells["终点货位"].Value.ToString();
                }
                // The prompt names only the barcode; confirming it allows every write that
                // follows.
                if (MessageBox.Show("您确认将表箱条码：“" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString() + "的任务异常完成吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
                CGetState state = new CGetState();
                //将调度任务置为异常完成，并添加报告完成的原因
                dbo.ExceSQL("update T_Manage_Task set FExceptionNO=" + Model.CGeneralFunction.TASKABEND.ToString() + ",FERRORCODE= '手工报异常完成' where (F_ManageTaskKindIndex = " + taskkind.ToString() + ") AND (FID = " + taskindex.ToString() + ")");
                // As in completion, waiting steps become -1 and are then reported with TASKABEND
                // in the else branch below.
                dbo.ExceSQL("update T_Monitor_Task set F_STATUS=-1 where F_ManageTaskKindIndex=" + taskkind.ToString() + " and F_ManageTaskIndex=" + taskindex.ToString() + " and F_STATUS=0");
                DataView dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, F_ManageTaskIndex,F_DeviceIndex,F_MonitorIndex,F_Status,F_DeviceCommandIndex ,F_NumParam2,F_NumParam5,F_TxtParam FROM T_Monitor_Task Where  F_ManageTaskIndex=" + taskindex.ToString() + " and F_ManageTaskKindIndex= " + taskkind.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    CCarryConvert.WriteDarkCasket("调度任务管理", "调度任务手工报告异常完成", "表箱条码：" + dgvManager.CurrentRow.Cells["表箱条码"].Value.ToString(), "调度任务索引:" + taskindex.ToString());
                    for (int i = 0; i < dv.Count; i++)
                    {
                        if (Convert.ToInt32(dv[i]["F_DeviceIndex"]) == 1001)
                        {
                            // Device 1001 steps are reported with TASKFINISH, not TASKABEND, and
                            // the gate records change exactly as on normal completion.
                            state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKFINISH);
                            if (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 1) //AGV 放置货物
                            {
                                DataTable agvdt = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = " + Convert.ToInt32(dv[i]["F_NumParam5"]).ToString()).Tables[0];
                                if (agvdt.Rows.Count > 0)
                                {
                                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='" + dv[i]["F_TxtParam"]?.ToString().Replace("'", "''") + "',F_HAVEGOODS = 1 WHERE F_DEVICEINDEX = " + Convert.ToInt32(agvdt.Rows[0]["F_AGVGateDeviceIndex"]).ToString());
                                }
                            }
                            if (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 2 || (Convert.ToInt32(dv[i]["F_DeviceCommandIndex"]) == 3))//AGV 取货物
                            {
                                DataTable agvdt = dbo.ExceSQL("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = " + Convert.ToInt32(dv[i]["F_NumParam2"]).ToString()).Tables[0];
                                if (agvdt.Rows.Count > 0)
                                {
                                    if (taskkind == 1)
                                    {
                                        dboM.ExecuteSql("UPDATE T_ITEMDEVICE SET devicestatus  ='0' WHERE devicecode = '" + agvdt.Rows[0]["F_AGVGateDeviceIndex"]?.ToString() + "'");
                                    }
                                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='-',F_HAVEGOODS = 0 WHERE F_DEVICEINDEX = " + Convert.ToInt32(agvdt.Rows[0]["F_AGVGateDeviceIndex"]).ToString());
                                }
                            }
                        }
                        else
                        {
                            // Started steps report code 1; the others report TASKABEND.
                            if (Convert.ToInt32(dv[i]["F_Status"]) >= 1)
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), 1);
                            }
                            else
                            {
                                state.ActionComplete(Convert.ToInt32(dv[i]["F_DeviceIndex"]), Convert.ToInt32(dv[i]["F_MonitorIndex"]), Model.CGeneralFunction.TASKABEND);
                            }
                        }
                    }
                }
                else
                {
                    if (taskkind == 1)//上下库任务
                    {
                        int fromA = Convert.ToInt32(dgvManager.CurrentRow.Cells["起点"].Value);
                        int toA = Convert.ToInt32(dgvManager.CurrentRow.Cells["终点"].Value);
                        // Three outcomes for IO_Control: TASKPACKFINISH for destinations 18007,
                        // 12049 and 12054; TASKUNPACKFINISH when start and end are both 32080;
                        // TASKABEND otherwise. Example: start 32080 with end 18007 gives
                        // TASKPACKFINISH, because the destination cases are checked first.
                        switch (toA)
                        {
                            case 18007: //终点是周转区
                            case 12049:
                            case 12054:
                                //修改周转区的库存信息为满
                                dboM.ExceSQL("update IO_Control set  Control_STATUS=" + (Model.CGeneralFunction.TASKPACKFINISH).ToString() + " where Control_ID=" + taskindex.ToString());
                                break;
                            default:
                                if (fromA == 32080 && toA == 32080)//内部WMS2.0，定制得贴箱都为1F上库，任务强制手工异常报告完成后，WMS是贴箱任务，所以直接拆垛即可
                                {
                                    dboM.ExceSQL("update IO_Control set  Control_STATUS=" + (Model.CGeneralFunction.TASKUNPACKFINISH).ToString() + " where Control_ID=" + taskindex.ToString());
                                }
                                else
                                {
                                    dboM.ExceSQL("update IO_Control set  Control_STATUS=" + (Model.CGeneralFunction.TASKABEND).ToString() + " where Control_ID=" + taskindex.ToString());
                                }
                                break;
                        }
                    }
                    // Passes true, as on the normal completion path.
                    state.ReturnManageInfo(taskindex, taskkind, messagekind, true);
                }
                // Reloads with the current _manstatus filter.
                dgvManager.DataSource = dbo.ExceSQL("select * from V_Manage_Task where " + _manstatus).Tables[0].DefaultView;
            }
            catch (Exception ee)
            {
                // Abnormal-finish failures use their own prefix for the duplicate check.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("调度任务手工报异常完成时：" + ee.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "调度任务手工报异常完成时：" + ee.Message, true);
                }
            }
        }

        /// <summary>
        /// Wired to double-clicks in the designer; the body is empty.
        /// </summary>
        private void dgvManager_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, so disposing it also releases cmManager.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Cleared after base disposal so FormInstance builds a new window next time instead of
            // returning a disposed one.
            _formInstance = null;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel2 = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.rbmanWait = new System.Windows.Forms.RadioButton();
            this.rbmanRun = new System.Windows.Forms.RadioButton();
            this.rbmanAll = new System.Windows.Forms.RadioButton();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dgvManager = new System.Windows.Forms.DataGridView();
            this.cmManager = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TSManager = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.TSMmanagerOK = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMmanagerDisassemble = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMIMANAGEEXCEPTION = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvManager)).BeginInit();
            this.cmManager.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.textBox1);
            this.panel2.Controls.Add(this.label18);
            this.panel2.Controls.Add(this.rbmanWait);
            this.panel2.Controls.Add(this.rbmanRun);
            this.panel2.Controls.Add(this.rbmanAll);
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new System.Drawing.Point(16, 12);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1061, 31);
            this.panel2.TabIndex = 217;
            // 
            // textBox1
            // 
            this.textBox1.FormattingEnabled = true;
            this.textBox1.Location = new System.Drawing.Point(643, 5);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(161, 20);
            this.textBox1.TabIndex = 225;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(3, 9);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(89, 12);
            this.label18.TabIndex = 224;
            this.label18.Text = "调度任务信息：";
            // 
            // rbmanWait
            // 
            this.rbmanWait.AutoSize = true;
            this.rbmanWait.Location = new System.Drawing.Point(339, 7);
            this.rbmanWait.Name = "rbmanWait";
            this.rbmanWait.Size = new System.Drawing.Size(71, 16);
            this.rbmanWait.TabIndex = 223;
            this.rbmanWait.Text = "等待任务";
            this.rbmanWait.UseVisualStyleBackColor = true;
            this.rbmanWait.CheckedChanged += new System.EventHandler(this.rbmanWait_CheckedChanged);
            // 
            // rbmanRun
            // 
            this.rbmanRun.AutoSize = true;
            this.rbmanRun.Checked = true;
            this.rbmanRun.Location = new System.Drawing.Point(232, 7);
            this.rbmanRun.Name = "rbmanRun";
            this.rbmanRun.Size = new System.Drawing.Size(71, 16);
            this.rbmanRun.TabIndex = 222;
            this.rbmanRun.TabStop = true;
            this.rbmanRun.Text = "运行任务";
            this.rbmanRun.UseVisualStyleBackColor = true;
            this.rbmanRun.CheckedChanged += new System.EventHandler(this.rbmanRun_CheckedChanged);
            // 
            // rbmanAll
            // 
            this.rbmanAll.AutoSize = true;
            this.rbmanAll.Location = new System.Drawing.Point(136, 7);
            this.rbmanAll.Name = "rbmanAll";
            this.rbmanAll.Size = new System.Drawing.Size(71, 16);
            this.rbmanAll.TabIndex = 221;
            this.rbmanAll.Text = "全部任务";
            this.rbmanAll.UseVisualStyleBackColor = true;
            this.rbmanAll.CheckedChanged += new System.EventHandler(this.rbmanAll_CheckedChanged);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(969, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(64, 25);
            this.button2.TabIndex = 220;
            this.button2.Text = "显示全部";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(822, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(64, 25);
            this.button1.TabIndex = 219;
            this.button1.Text = "开始查询";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "表箱条码",
            "调度任务索引"});
            this.comboBox1.Location = new System.Drawing.Point(499, 5);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(138, 20);
            this.comboBox1.TabIndex = 217;
            this.comboBox1.Text = "调度任务索引";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(434, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 216;
            this.label1.Text = "任务查询：";
            // 
            // dgvManager
            // 
            this.dgvManager.AllowUserToAddRows = false;
            this.dgvManager.AllowUserToDeleteRows = false;
            this.dgvManager.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvManager.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvManager.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvManager.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvManager.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            this.dgvManager.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvManager.ContextMenuStrip = this.cmManager;
            this.dgvManager.Location = new System.Drawing.Point(16, 49);
            this.dgvManager.MultiSelect = false;
            this.dgvManager.Name = "dgvManager";
            this.dgvManager.ReadOnly = true;
            this.dgvManager.RowTemplate.Height = 23;
            this.dgvManager.Size = new System.Drawing.Size(1061, 528);
            this.dgvManager.TabIndex = 218;
            this.dgvManager.DataSourceChanged += new System.EventHandler(this.dgvManager_DataSourceChanged);
            this.dgvManager.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvManager_CellMouseDoubleClick);
            this.dgvManager.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvManager_CellMouseDown);
            // 
            // cmManager
            // 
            this.cmManager.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSManager,
            this.toolStripSeparator1,
            this.TSMmanagerOK,
            this.TSMmanagerDisassemble,
            this.toolStripSeparator2,
            this.toolStripMenuItem1,
            this.TSMIMANAGEEXCEPTION});
            this.cmManager.Name = "cmManager";
            this.cmManager.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.cmManager.Size = new System.Drawing.Size(167, 126);
            this.cmManager.Opening += new System.ComponentModel.CancelEventHandler(this.cmManager_Opening);
            // 
            // TSManager
            // 
            this.TSManager.Name = "TSManager";
            this.TSManager.Size = new System.Drawing.Size(166, 22);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(163, 6);
            // 
            // TSMmanagerOK
            // 
            this.TSMmanagerOK.Name = "TSMmanagerOK";
            this.TSMmanagerOK.Size = new System.Drawing.Size(166, 22);
            this.TSMmanagerOK.Text = "【任务完成】";
            this.TSMmanagerOK.Click += new System.EventHandler(this.TSMmanagerOK_Click);
            // 
            // TSMmanagerDisassemble
            // 
            this.TSMmanagerDisassemble.Name = "TSMmanagerDisassemble";
            this.TSMmanagerDisassemble.Size = new System.Drawing.Size(166, 22);
            this.TSMmanagerDisassemble.Text = "【分解任务】";
            this.TSMmanagerDisassemble.Visible = false;
            this.TSMmanagerDisassemble.Click += new System.EventHandler(this.TSMmanagerDisassemble_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(163, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(166, 22);
            this.toolStripMenuItem1.Text = "【任务删除】";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // TSMIMANAGEEXCEPTION
            // 
            this.TSMIMANAGEEXCEPTION.Name = "TSMIMANAGEEXCEPTION";
            this.TSMIMANAGEEXCEPTION.Size = new System.Drawing.Size(166, 22);
            this.TSMIMANAGEEXCEPTION.Text = "【任务异常完成】";
            this.TSMIMANAGEEXCEPTION.Click += new System.EventHandler(this.TSMIMANAGEEXCEPTION_Click);
            // 
            // FrmModifyManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1092, 589);
            this.Controls.Add(this.dgvManager);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FrmModifyManage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "调度任务管理";
            this.Load += new System.EventHandler(this.FrmModifyManage_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvManager)).EndInit();
            this.cmManager.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
