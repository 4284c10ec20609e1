using System;
using System.Data;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 查询设备报警记录：按设备和日期查询 T_Base_Device_Error_Log（CGetState 写入，F_DateTime 为 yyyy-MM-dd HH:mm:ss 文本）
    /// </summary>
    public class FrmDeviceErrorLog : System.Windows.Forms.Form
    {
        private static FrmDeviceErrorLog _formInstance = null;//定义本窗体的实例
        private DBOperator dbo = CStaticClass.dbo;
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private Label label1;
        private ComboBox cbDevice;
        private Label label2;
        private DateTimePicker dtpStart;
        private Label label3;
        private DateTimePicker dtpEnd;
        private Button btQuery;
        private DataGridView dgvLog;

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
        public static FrmDeviceErrorLog FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmDeviceErrorLog();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmDeviceErrorLog()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        /// <summary>
        /// 装载窗体：设备列表（第一项为全部设备），日期为今天
        /// </summary>
        private void FrmDeviceErrorLog_Load(object sender, EventArgs e)
        {
            DataTable dt = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceName FROM T_Base_Device ORDER BY F_DeviceIndex").Tables[0];
            DataRow all = dt.NewRow();
            all["F_DeviceIndex"] = 0;
            all["F_DeviceName"] = "全部设备";
            dt.Rows.InsertAt(all, 0);
            cbDevice.DisplayMember = "F_DeviceName";
            cbDevice.ValueMember = "F_DeviceIndex";
            cbDevice.DataSource = dt;
            dtpStart.Value = DateTime.Today;
            dtpEnd.Value = DateTime.Today;
            btQuery_Click(sender, e);
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void btQuery_Click(object sender, EventArgs e)
        {
            if (dtpStart.Value.Date > dtpEnd.Value.Date)
            {
                MessageBox.Show("起始日期不能晚于终止日期！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                dtpStart.Focus();
                return;
            }
            string sql = "SELECT T_Base_Device_Error_Log.F_DateTime AS 报警时间, T_Base_Device_Error_Log.F_DeviceIndex AS 设备索引, T_Base_Device.F_DeviceName AS 设备名称, " +
                "T_Base_Device_Error_Log.F_ErrorIndex AS 故障代码, T_Base_Device_State.F_DeviceErrorName AS 故障名称, T_Base_Device_Error_Log.F_ManageTaskNo AS 调度任务索引 " +
                "FROM T_Base_Device_Error_Log LEFT JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_Base_Device_Error_Log.F_DeviceIndex " +
                "LEFT JOIN T_Base_Device_State ON T_Base_Device_State.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex AND T_Base_Device_State.F_DeviceErrorIndex = T_Base_Device_Error_Log.F_ErrorIndex " +
                "WHERE T_Base_Device_Error_Log.F_DateTime >= @p0 AND T_Base_Device_Error_Log.F_DateTime < @p1";
            string start = dtpStart.Value.Date.ToString("yyyy-MM-dd");
            string end = dtpEnd.Value.Date.AddDays(1).ToString("yyyy-MM-dd");
            int device = cbDevice.SelectedValue == null ? 0 : Convert.ToInt32(cbDevice.SelectedValue);
            if (device > 0)
            {
                sql += " AND T_Base_Device_Error_Log.F_DeviceIndex = @p2 ORDER BY T_Base_Device_Error_Log.F_DateTime DESC";
                dgvLog.DataSource = dbo.ExceSQL(sql, start, end, device).Tables[0].DefaultView;
            }
            else
            {
                sql += " ORDER BY T_Base_Device_Error_Log.F_DateTime DESC";
                dgvLog.DataSource = dbo.ExceSQL(sql, start, end).Tables[0].DefaultView;
            }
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
            this.label1 = new System.Windows.Forms.Label();
            this.cbDevice = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.btQuery = new System.Windows.Forms.Button();
            this.dgvLog = new System.Windows.Forms.DataGridView();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.cbDevice);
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
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "设备：";
            // 
            // cbDevice
            // 
            this.cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDevice.FormattingEnabled = true;
            this.cbDevice.Location = new System.Drawing.Point(50, 6);
            this.cbDevice.Name = "cbDevice";
            this.cbDevice.Size = new System.Drawing.Size(200, 20);
            this.cbDevice.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(270, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "起始日期：";
            // 
            // dtpStart
            // 
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpStart.Location = new System.Drawing.Point(338, 6);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new System.Drawing.Size(120, 21);
            this.dtpStart.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(476, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "终止日期：";
            // 
            // dtpEnd
            // 
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Location = new System.Drawing.Point(544, 6);
            this.dtpEnd.Name = "dtpEnd";
            this.dtpEnd.Size = new System.Drawing.Size(120, 21);
            this.dtpEnd.TabIndex = 5;
            // 
            // btQuery
            // 
            this.btQuery.Location = new System.Drawing.Point(690, 3);
            this.btQuery.Name = "btQuery";
            this.btQuery.Size = new System.Drawing.Size(64, 25);
            this.btQuery.TabIndex = 6;
            this.btQuery.Text = "查询";
            this.btQuery.UseVisualStyleBackColor = true;
            this.btQuery.Click += new System.EventHandler(this.btQuery_Click);
            // 
            // dgvLog
            // 
            this.dgvLog.AllowUserToAddRows = false;
            this.dgvLog.AllowUserToDeleteRows = false;
            this.dgvLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvLog.Location = new System.Drawing.Point(12, 51);
            this.dgvLog.Name = "dgvLog";
            this.dgvLog.ReadOnly = true;
            this.dgvLog.RowTemplate.Height = 23;
            this.dgvLog.Size = new System.Drawing.Size(860, 498);
            this.dgvLog.TabIndex = 1;
            // 
            // FrmDeviceErrorLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dgvLog);
            this.Name = "FrmDeviceErrorLog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "查询设备报警记录";
            this.Load += new System.EventHandler(this.FrmDeviceErrorLog_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
