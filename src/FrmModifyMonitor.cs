/*
 * Lists device commands from V_Monitor_Task in a grid and lets the operator report a chosen
 * command by hand from a right-click menu. The three radio handlers set the shared filter
 * _monstatus and re-run MonitorRefresh. The three menu items all call HandComplete, which does its
 * work in this order: ask for confirmation, hold and re-read the command with HoldMonitorTask,
 * optionally mark the manage task as abended, write a log entry, then pass a result code to
 * CGetState.ActionComplete. For device 1001 it also calls UpdateAGVGate, which changes the goods
 * flag and barcode of the gate device.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 设备指令队列管理：列出 V_Monitor_Task（T_Monitor_Task），右键菜单手工完成、删除或异常完成一条设备指令。
    /// 与调度任务管理 FrmModifyManage 对每条设备指令所做的一样，通过 CGetState.ActionComplete 报告：
    /// 已下达的指令（F_Status≥1）报 1，使设备复位；等待的指令报 TASKFINISH / TASKDELETE / TASKABEND；
    /// AGV（设备 1001）的指令同时修改 AGV 站台的有物和条码。删除不改动货物状态，也不产生后续任务。
    /// </summary>
    public class FrmModifyMonitor : Form
    {
        /// <summary>
        /// 任务状态
        /// </summary>
        private string _monstatus = " F_Status<>-1 ";
        /// <summary>
        /// dbo runs every query on this form except one; dboM is used only by UpdateAGVGate, for
        /// the T_ITEMDEVICE update.
        /// </summary>
        private DBOperator dbo = CStaticClass.dbo;
        private DBOperator dboM = CStaticClass.dboM;
        /// <summary>
        /// Holds the single instance. The constructor overwrites it with each new form, and Dispose
        /// sets it back to null, so FormInstance builds a fresh form after the old one is disposed.
        /// </summary>
        private static FrmModifyMonitor _formInstance;
        private System.ComponentModel.IContainer components = null;
        private Panel panel2;
        private Label label18;
        private RadioButton rbmonAll;
        private RadioButton rbmonRun;
        private RadioButton rbmonWait;
        private DataGridView dgvMonitor;
        private ContextMenuStrip cmMonitor;
        private ToolStripMenuItem TSMonitor;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem TSMmonitorOK;
        private ToolStripMenuItem TSMmonitorDelete;
        private ToolStripMenuItem TSMmonitorException;

        public static FrmModifyMonitor FormInstance
        {
            get
            {
                if (_formInstance == null)
                {
                    _formInstance = new FrmModifyMonitor();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }

        public FrmModifyMonitor()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 查询条件处理
        private void FrmModifyMonitor_Load(object sender, EventArgs e)
        {
            MonitorRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void MonitorRefresh()
        {
            // _monstatus is pasted straight into the WHERE clause, so it must stay one of the
            // three fixed conditions set by the radio handlers. Rows come back sorted by command
            // index in ascending order.
            dgvMonitor.DataSource = dbo.ExceSQL("select * from V_Monitor_Task where " + _monstatus + " order by 设备指令索引 asc").Tables[0].DefaultView;
        }

        private void rbmonAll_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button being cleared and for the one being
            // checked; returning on the cleared one means each switch refreshes only once.
            if (!rbmonAll.Checked) return;
            // Filtering out -1 also hides commands that HoldMonitorTask has set to -1, even under
            // the All filter.
            _monstatus = " F_Status<>-1 ";
            MonitorRefresh();
        }

        private void rbmonRun_CheckedChanged(object sender, EventArgs e)
        {
            if (!rbmonRun.Checked) return;
            _monstatus = " F_Status>=1 ";
            MonitorRefresh();
        }

        private void rbmonWait_CheckedChanged(object sender, EventArgs e)
        {
            if (!rbmonWait.Checked) return;
            _monstatus = " F_Status=0 ";
            MonitorRefresh();
        }

        /// <summary>
        /// 隐藏状态栏
        /// </summary>
        private void dgvMonitor_DataSourceChanged(object sender, EventArgs e)
        {
            // The F_Status column stays in the data so the filters can use it, but it is hidden
            // each time MonitorRefresh assigns a new source; the null check skips hiding when the
            // view has no such column.
            if (dgvMonitor.Columns["F_Status"] != null)
            {
                dgvMonitor.Columns["F_Status"].Visible = false;
            }
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// 单击右键选择表格中的一行
        /// </summary>
        private void dgvMonitor_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.Button == MouseButtons.Right && e.ColumnIndex >= 0)
            {
                // Right-clicking a DataGridView does not move the current cell on its own. Setting
                // CurrentCell here makes the menu and SelectedMonitorIndex act on the row under
                // the cursor; clicks on headers (index -1) are ignored.
                dgvMonitor.ClearSelection();
                dgvMonitor.Rows[e.RowIndex].Selected = true;
                dgvMonitor.CurrentCell = dgvMonitor.Rows[e.RowIndex].Cells[e.ColumnIndex];
            }
        }

        /// <summary>
        /// 菜单打开处理：没有选中的设备指令时不打开
        /// </summary>
        private void cmMonitor_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling when there is no current row, for example on an empty grid, stops the
            // menu items from running at all.
            if (dgvMonitor.CurrentRow == null)
            {
                e.Cancel = true;
                return;
            }
            TSMonitor.Text = "设备指令索引：" + dgvMonitor.CurrentRow.Cells["设备指令索引"].Value.ToString();
        }

        /// <summary>
        /// 当前行的设备指令索引，没有时为 -1
        /// </summary>
        private int SelectedMonitorIndex
        {
            get
            {
                if (dgvMonitor.CurrentRow == null) return -1;
                return Convert.ToInt32(dgvMonitor.CurrentRow.Cells["设备指令索引"].Value);
            }
        }

        /// <summary>
        /// 把等待的指令置为 -1，使它不再被下达，然后读出这条设备指令；不存在时返回 null
        /// </summary>
        private DataRow HoldMonitorTask(int monitorIndex)
        {
            // Only a waiting command (status 0) is changed. A dispatched command keeps its status
            // of 1 or more, and HandComplete relies on that value in the re-read row to choose the
            // code it reports.
            dbo.ExecuteSql("update T_Monitor_Task set F_STATUS=-1 where F_MonitorIndex=@p0 and F_STATUS=0", monitorIndex);
            // The select runs after the update, so a command that was waiting reads back F_Status
            // = -1, not 0.
            DataTable dt = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, F_ManageTaskIndex, F_DeviceIndex, F_MonitorIndex, F_Status, F_DeviceCommandIndex, F_NumParam2, F_NumParam5, F_TxtParam FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", monitorIndex).Tables[0];
            // Returns null when the command no longer exists, for example because it was finished
            // before the operator confirmed.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// AGV 站台的有物和条码：完成时放货（命令 1）的站台有物，取货（命令 2、3）的站台无物；
        /// 删除时取货的站台恢复有物
        /// </summary>
        private void UpdateAGVGate(DataRow dr, bool finish)
        {
            // The command code picks the branch: 1 places goods at address F_NumParam5; 2 and 3
            // pick goods up at address F_NumParam2. Other codes change nothing.
            int order = Convert.ToInt32(dr["F_DeviceCommandIndex"]);
            string barcode = dr["F_TxtParam"].ToString();
            if (finish && order == 1)//AGV 放置货物
            {
                // The AGV address is mapped to a gate device index. If no gate row matches,
                // GetSingle gives null and the device table is left unchanged.
                object gate = dbo.GetSingle("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = @p0", Convert.ToInt32(dr["F_NumParam5"]));
                if (gate != null)
                {
                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE=@p0, F_HAVEGOODS = 1 WHERE F_DEVICEINDEX = @p1", barcode, Convert.ToInt32(gate));
                }
            }
            if (order == 2 || order == 3)//AGV 取货物
            {
                object gate = dbo.GetSingle("SELECT F_AGVGateDeviceIndex FROM T_BASE_AGV_GATE WHERE F_ADDRESS = @p0", Convert.ToInt32(dr["F_NumParam2"]));
                if (gate == null) return;
                if (finish)
                {
                    // Only manage task kind 1 also sets devicestatus to '0' in T_ITEMDEVICE,
                    // through dboM, keyed by the gate index as text.
                    if (Convert.ToInt32(dr["F_ManageTaskKindIndex"]) == 1)
                    {
                        dboM.ExecuteSql("UPDATE T_ITEMDEVICE SET devicestatus='0' WHERE devicecode=@p0", gate.ToString());
                    }
                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE='-', F_HAVEGOODS = 0 WHERE F_DEVICEINDEX = @p0", Convert.ToInt32(gate));
                }
                else
                {
                    // Deleting a pick puts the goods back at the gate, using the barcode from
                    // F_TxtParam. Deleting a place command changes no gate.
                    dbo.ExecuteSql("UPDATE T_BASE_DEVICE SET F_PALLETBARCODE=@p0, F_HAVEGOODS = 1 WHERE F_DEVICEINDEX = @p1", barcode, Convert.ToInt32(gate));
                }
            }
        }

        /// <summary>
        /// 手工报告一条设备指令：waitCode 是等待的指令报告的代码，finish 表示货物已搬运（完成、异常完成）
        /// </summary>
        private void HandComplete(string action, int waitCode, bool finish, bool abend)
        {
            // -1 means there is no current row.
            int monitorIndex = SelectedMonitorIndex;
            if (monitorIndex < 0) return;
            if (MessageBox.Show("您确认将设备指令" + monitorIndex.ToString() + "手工" + action + "吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            try
            {
                // The hold comes after the confirmation dialog, so pressing Cancel leaves the
                // command untouched.
                DataRow dr = HoldMonitorTask(monitorIndex);
                if (dr == null)
                {
                    MessageBox.Show("设备指令" + monitorIndex.ToString() + "已经不存在！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    MonitorRefresh();
                    return;
                }
                int device = Convert.ToInt32(dr["F_DeviceIndex"]);
                // Only the abend action writes to T_Manage_Task. It uses the kind and FID from the
                // re-read command row, and it runs before the report is made.
                if (abend)
                {
                    //将调度任务置为异常完成，并添加报告完成的原因
                    dbo.ExecuteSql("update T_Manage_Task set FExceptionNO=@p0, FERRORCODE='手工报异常完成' where F_ManageTaskKindIndex=@p1 and FID=@p2",
                        Model.CGeneralFunction.TASKABEND, Convert.ToInt32(dr["F_ManageTaskKindIndex"]), Convert.ToInt32(dr["F_ManageTaskIndex"]));
                }
                CCarryConvert.WriteDarkCasket("设备指令管理", "设备指令手工" + action, "设备索引：" + device.ToString(), "设备指令索引：" + monitorIndex.ToString());
                CGetState state = new CGetState();
                // Example of the code chosen: Complete on a dispatched command (status 2) on
                // device 5 reports 1. Complete on a waiting command reads back -1 and reports
                // TASKFINISH. Delete always reports TASKDELETE because finish is false. Device
                // 1001 reports TASKFINISH or TASKDELETE whatever its status, so Abend on it
                // reports TASKFINISH.
                if (device == 1001)
                {
                    state.ActionComplete(device, monitorIndex, finish ? Model.CGeneralFunction.TASKFINISH : Model.CGeneralFunction.TASKDELETE);
                    UpdateAGVGate(dr, finish);
                }
                else if (finish && Convert.ToInt32(dr["F_Status"]) >= 1)
                {
                    state.ActionComplete(device, monitorIndex, 1);
                }
                else
                {
                    state.ActionComplete(device, monitorIndex, waitCode);
                }
                // The grid refreshes only when the report succeeds; after an exception it keeps
                // showing the old rows.
                MonitorRefresh();
            }
            catch (Exception ee)
            {
                // The message is flashed only if the status text does not already contain it, so
                // the same failure repeated does not stack up.
                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("设备指令手工" + action + "时：" + ee.Message) < 0)
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "设备指令手工" + action + "时：" + ee.Message, true);
                }
            }
        }

        /// <summary>
        /// 设备指令完成
        /// </summary>
        private void TSMmonitorOK_Click(object sender, EventArgs e)
        {
            HandComplete("完成", Model.CGeneralFunction.TASKFINISH, true, false);
        }

        /// <summary>
        /// 设备指令删除
        /// </summary>
        private void TSMmonitorDelete_Click(object sender, EventArgs e)
        {
            HandComplete("删除", Model.CGeneralFunction.TASKDELETE, false, false);
        }

        /// <summary>
        /// 设备指令异常完成
        /// </summary>
        private void TSMmonitorException_Click(object sender, EventArgs e)
        {
            // finish is true, so a dispatched command reports 1 and an AGV gate is updated as for
            // a completed move, just as with Complete.
            HandComplete("异常完成", Model.CGeneralFunction.TASKABEND, true, true);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The instance is cleared after the base dispose, so a later FormInstance call creates
            // a new form rather than returning a disposed one.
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
            this.label18 = new System.Windows.Forms.Label();
            this.rbmonAll = new System.Windows.Forms.RadioButton();
            this.rbmonRun = new System.Windows.Forms.RadioButton();
            this.rbmonWait = new System.Windows.Forms.RadioButton();
            this.dgvMonitor = new System.Windows.Forms.DataGridView();
            this.cmMonitor = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TSMonitor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.TSMmonitorOK = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMmonitorDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMmonitorException = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).BeginInit();
            this.cmMonitor.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label18);
            this.panel2.Controls.Add(this.rbmonAll);
            this.panel2.Controls.Add(this.rbmonRun);
            this.panel2.Controls.Add(this.rbmonWait);
            this.panel2.Location = new System.Drawing.Point(16, 12);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1061, 31);
            this.panel2.TabIndex = 0;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(3, 9);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(89, 12);
            this.label18.TabIndex = 0;
            this.label18.Text = "设备指令信息：";
            // 
            // rbmonAll
            // 
            this.rbmonAll.AutoSize = true;
            this.rbmonAll.Checked = true;
            this.rbmonAll.Location = new System.Drawing.Point(136, 7);
            this.rbmonAll.Name = "rbmonAll";
            this.rbmonAll.Size = new System.Drawing.Size(71, 16);
            this.rbmonAll.TabIndex = 1;
            this.rbmonAll.TabStop = true;
            this.rbmonAll.Text = "全部任务";
            this.rbmonAll.UseVisualStyleBackColor = true;
            this.rbmonAll.CheckedChanged += new System.EventHandler(this.rbmonAll_CheckedChanged);
            // 
            // rbmonRun
            // 
            this.rbmonRun.AutoSize = true;
            this.rbmonRun.Location = new System.Drawing.Point(232, 7);
            this.rbmonRun.Name = "rbmonRun";
            this.rbmonRun.Size = new System.Drawing.Size(71, 16);
            this.rbmonRun.TabIndex = 2;
            this.rbmonRun.Text = "运行任务";
            this.rbmonRun.UseVisualStyleBackColor = true;
            this.rbmonRun.CheckedChanged += new System.EventHandler(this.rbmonRun_CheckedChanged);
            // 
            // rbmonWait
            // 
            this.rbmonWait.AutoSize = true;
            this.rbmonWait.Location = new System.Drawing.Point(339, 7);
            this.rbmonWait.Name = "rbmonWait";
            this.rbmonWait.Size = new System.Drawing.Size(71, 16);
            this.rbmonWait.TabIndex = 3;
            this.rbmonWait.Text = "等待任务";
            this.rbmonWait.UseVisualStyleBackColor = true;
            this.rbmonWait.CheckedChanged += new System.EventHandler(this.rbmonWait_CheckedChanged);
            // 
            // dgvMonitor
            // 
            this.dgvMonitor.AllowUserToAddRows = false;
            this.dgvMonitor.AllowUserToDeleteRows = false;
            this.dgvMonitor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvMonitor.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvMonitor.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvMonitor.ContextMenuStrip = this.cmMonitor;
            this.dgvMonitor.Location = new System.Drawing.Point(16, 49);
            this.dgvMonitor.MultiSelect = false;
            this.dgvMonitor.Name = "dgvMonitor";
            this.dgvMonitor.ReadOnly = true;
            this.dgvMonitor.RowTemplate.Height = 23;
            this.dgvMonitor.Size = new System.Drawing.Size(1061, 528);
            this.dgvMonitor.TabIndex = 1;
            this.dgvMonitor.DataSourceChanged += new System.EventHandler(this.dgvMonitor_DataSourceChanged);
            this.dgvMonitor.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvMonitor_CellMouseDown);
            // 
            // cmMonitor
            // 
            this.cmMonitor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMonitor,
            this.toolStripSeparator1,
            this.TSMmonitorOK,
            this.TSMmonitorDelete,
            this.TSMmonitorException});
            this.cmMonitor.Name = "cmMonitor";
            this.cmMonitor.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.cmMonitor.Size = new System.Drawing.Size(167, 98);
            this.cmMonitor.Opening += new System.ComponentModel.CancelEventHandler(this.cmMonitor_Opening);
            // 
            // TSMonitor
            // 
            this.TSMonitor.Name = "TSMonitor";
            this.TSMonitor.Size = new System.Drawing.Size(166, 22);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(163, 6);
            // 
            // TSMmonitorOK
            // 
            this.TSMmonitorOK.Name = "TSMmonitorOK";
            this.TSMmonitorOK.Size = new System.Drawing.Size(166, 22);
            this.TSMmonitorOK.Text = "【指令完成】";
            this.TSMmonitorOK.Click += new System.EventHandler(this.TSMmonitorOK_Click);
            // 
            // TSMmonitorDelete
            // 
            this.TSMmonitorDelete.Name = "TSMmonitorDelete";
            this.TSMmonitorDelete.Size = new System.Drawing.Size(166, 22);
            this.TSMmonitorDelete.Text = "【指令删除】";
            this.TSMmonitorDelete.Click += new System.EventHandler(this.TSMmonitorDelete_Click);
            // 
            // TSMmonitorException
            // 
            this.TSMmonitorException.Name = "TSMmonitorException";
            this.TSMmonitorException.Size = new System.Drawing.Size(166, 22);
            this.TSMmonitorException.Text = "【指令异常完成】";
            this.TSMmonitorException.Click += new System.EventHandler(this.TSMmonitorException_Click);
            // 
            // FrmModifyMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1092, 589);
            this.Controls.Add(this.dgvMonitor);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FrmModifyMonitor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "设备指令队列管理";
            this.Load += new System.EventHandler(this.FrmModifyMonitor_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMonitor)).EndInit();
            this.cmMonitor.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
