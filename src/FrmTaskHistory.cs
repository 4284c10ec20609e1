/*
 * Shows backed-up device instructions from T_BAK_Monitor_Task whose start time falls within a
 * chosen range of whole days, with device and command names joined in. Loading the form sets both
 * pickers to today and runs the query once. The query button reruns it after checking that the
 * range is in order. A static field holds the single open form and is cleared in Dispose.
 */
using System;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 查询任务历史记录：按日期查询 T_BAK_Monitor_Task（CGetState 备份已完成的设备指令，F_StartTime 为 yyyy-MM-dd HH:mm:ss 文本）
    /// </summary>
    public class FrmTaskHistory : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cleared in Dispose so FormInstance never returns a disposed form.
        /// </summary>
        private static FrmTaskHistory _formInstance = null;//定义本窗体的实例
        private DBOperator dbo = CStaticClass.dbo;
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private Label label2;
        private DateTimePicker dtpStart;
        private Label label3;
        private DateTimePicker dtpEnd;
        private Button btQuery;
        private DataGridView dgvHistory;

        /// <summary>
        /// 重写 Dispose 以清理组件列表。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _formInstance = null;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmTaskHistory FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmTaskHistory();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmTaskHistory()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        /// <summary>
        /// 装载窗体：日期为今天
        /// </summary>
        private void FrmTaskHistory_Load(object sender, EventArgs e)
        {
            dtpStart.Value = DateTime.Today;
            dtpEnd.Value = DateTime.Today;
            // Calling the click handler directly reuses its check and query, so the grid opens
            // already showing today's records.
            btQuery_Click(sender, e);
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void btQuery_Click(object sender, EventArgs e)
        {
            // Only the date parts are compared, so choosing the same day in both pickers is a
            // valid one-day range.
            if (dtpStart.Value.Date > dtpEnd.Value.Date)
            {
                MessageBox.Show("起始日期不能晚于终止日期！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                dtpStart.Focus();
                return;
            }
            // The command name is matched on both the device's kind and the command index, because
            // command indexes are looked up per device kind. The LEFT JOINs keep instructions
            // whose device or command has no row, with empty names. The newest start time comes
            // first, and ties are broken by instruction index descending.
            string sql = "SELECT T_BAK_Monitor_Task.F_MonitorIndex AS 设备指令索引, T_BAK_Monitor_Task.F_ManageTaskIndex AS 调度任务索引, T_BAK_Monitor_Task.F_TxtParam AS 表箱条码, " +
                "T_BAK_Monitor_Task.F_DeviceIndex AS 设备索引, T_Base_Device.F_DeviceName AS 设备名称, T_Base_Device_Command.F_DeviceCommandName AS 设备命令, " +
                "T_BAK_Monitor_Task.F_StartTime AS 开始时间, T_BAK_Monitor_Task.F_EndTime AS 结束时间 " +
                "FROM T_BAK_Monitor_Task LEFT JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_BAK_Monitor_Task.F_DeviceIndex " +
                "LEFT JOIN T_Base_Device_Command ON T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex AND T_Base_Device_Command.F_DeviceCommandIndex = T_BAK_Monitor_Task.F_DeviceCommandIndex " +
                "WHERE T_BAK_Monitor_Task.F_StartTime >= @p0 AND T_BAK_Monitor_Task.F_StartTime < @p1 ORDER BY T_BAK_Monitor_Task.F_StartTime DESC, T_BAK_Monitor_Task.F_MonitorIndex DESC";
            // F_StartTime is text, so the range is a string comparison. The lower bound is the
            // first day as yyyy-MM-dd, and the upper bound is the day after the last day,
            // exclusive. For a range from day D to day E, "E 23:59:59" sorts below the string for
            // E+1 and is included, while any time on E+1 is excluded.
            dgvHistory.DataSource = dbo.ExceSQL(sql, dtpStart.Value.Date.ToString("yyyy-MM-dd"), dtpEnd.Value.Date.AddDays(1).ToString("yyyy-MM-dd")).Tables[0].DefaultView;
            // Refits column widths to the newly bound rows.
            dgvHistory.AutoResizeColumns();
        }
        #endregion

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.btQuery = new System.Windows.Forms.Button();
            this.dgvHistory = new System.Windows.Forms.DataGridView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.dtpStart);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.dtpEnd);
            this.panel1.Controls.Add(this.btQuery);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(860, 33);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "起始日期：";
            // 
            // dtpStart
            // 
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpStart.Location = new System.Drawing.Point(74, 6);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new System.Drawing.Size(120, 21);
            this.dtpStart.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(212, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "终止日期：";
            // 
            // dtpEnd
            // 
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Location = new System.Drawing.Point(280, 6);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new System.Drawing.Size(120, 21);
            this.dtpEnd.TabIndex = 5;
            // 
            // btQuery
            // 
            this.btQuery.Location = new System.Drawing.Point(426, 3);
            this.btQuery.Name = "btQuery";
            this.btQuery.Size = new System.Drawing.Size(64, 25);
            this.btQuery.TabIndex = 6;
            this.btQuery.Text = "查询";
            this.btQuery.UseVisualStyleBackColor = true;
            this.btQuery.Click += new System.EventHandler(this.btQuery_Click);
            // 
            // dgvHistory
            // 
            this.dgvHistory.AllowUserToAddRows = false;
            this.dgvHistory.AllowUserToDeleteRows = false;
            this.dgvHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvHistory.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvHistory.Location = new System.Drawing.Point(12, 51);
            this.dgvHistory.Name = "dgvHistory";
            this.dgvHistory.ReadOnly = true;
            this.dgvHistory.RowTemplate.Height = 23;
            this.dgvHistory.Size = new System.Drawing.Size(860, 498);
            this.dgvHistory.TabIndex = 1;
            // 
            // FrmTaskHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dgvHistory);
            this.Name = "FrmTaskHistory";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "查询任务历史记录";
            this.Load += new System.EventHandler(this.FrmTaskHistory_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHistory)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
