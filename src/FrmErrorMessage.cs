using System;
using System.Data;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace ControlSystem
{
    /// <summary>
    /// 报警信息：当前设备故障与设备报警记录，定时刷新
    /// </summary>
    public class FrmErrorMessage : DockContent
    {
        private static FrmErrorMessage _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btRefresh;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgvDeviceError;
        private System.Windows.Forms.DataGridView dgvErrorLog;
        private System.Windows.Forms.Timer timerRefresh;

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
        public static FrmErrorMessage FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmErrorMessage();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmErrorMessage()
        {
            InitializeComponent();
            _formInstance = this;
            RefreshErrors();
            this.timerRefresh.Enabled = true;
        }

        #region 窗体方法
        /// <summary>
        /// 刷新当前设备故障（T_Base_Device.F_ErrorCode>0）和最近的设备报警记录
        /// </summary>
        private void RefreshErrors()
        {
            this.dgvDeviceError.DataSource = CStaticClass.dbo.ExceSQL("SELECT T_Base_Device.F_DeviceIndex AS 设备索引, T_Base_Device.F_DeviceName AS 设备名称, T_Base_Device.F_ErrorCode AS 故障代码, T_Base_Device_State.F_DeviceErrorName AS 故障信息 FROM T_Base_Device LEFT JOIN T_Base_Device_State ON T_Base_Device_State.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex AND T_Base_Device_State.F_DeviceErrorIndex = T_Base_Device.F_ErrorCode WHERE T_Base_Device.F_ErrorCode > 0 ORDER BY T_Base_Device.F_DeviceIndex").Tables[0].DefaultView;
            this.dgvErrorLog.DataSource = CStaticClass.dbo.ExceSQL("SELECT TOP 200 T_Base_Device_Error_Log.F_DateTime AS 报警时间, T_Base_Device_Error_Log.F_DeviceIndex AS 设备索引, T_Base_Device.F_DeviceName AS 设备名称, T_Base_Device_Error_Log.F_ErrorIndex AS 故障代码, T_Base_Device_State.F_DeviceErrorName AS 故障信息, T_Base_Device_Error_Log.F_ManageTaskNo AS 调度任务索引 FROM T_Base_Device_Error_Log LEFT JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_Base_Device_Error_Log.F_DeviceIndex LEFT JOIN T_Base_Device_State ON T_Base_Device_State.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex AND T_Base_Device_State.F_DeviceErrorIndex = T_Base_Device_Error_Log.F_ErrorIndex ORDER BY T_Base_Device_Error_Log.F_DateTime DESC").Tables[0].DefaultView;
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            RefreshErrors();
        }

        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // A failed refresh waits for the next tick.
            try
            {
                RefreshErrors();
            }
            catch (Exception)
            {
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
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.btRefresh = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgvDeviceError = new System.Windows.Forms.DataGridView();
            this.dgvErrorLog = new System.Windows.Forms.DataGridView();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDeviceError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvErrorLog)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btRefresh);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1284, 30);
            this.panel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(401, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "左：当前设备故障　　右：设备报警记录（最近200条）　　每10秒自动刷新";
            // 
            // btRefresh
            // 
            this.btRefresh.Location = new System.Drawing.Point(450, 3);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new System.Drawing.Size(64, 25);
            this.btRefresh.TabIndex = 1;
            this.btRefresh.Text = "刷新";
            this.btRefresh.UseVisualStyleBackColor = true;
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 30);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgvDeviceError);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgvErrorLog);
            this.splitContainer1.Size = new System.Drawing.Size(1284, 214);
            this.splitContainer1.SplitterDistance = 520;
            this.splitContainer1.TabIndex = 1;
            // 
            // dgvDeviceError
            // 
            this.dgvDeviceError.AllowUserToAddRows = false;
            this.dgvDeviceError.AllowUserToDeleteRows = false;
            this.dgvDeviceError.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvDeviceError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDeviceError.Name = "dgvDeviceError";
            this.dgvDeviceError.ReadOnly = true;
            this.dgvDeviceError.RowHeadersVisible = false;
            this.dgvDeviceError.TabIndex = 0;
            // 
            // dgvErrorLog
            // 
            this.dgvErrorLog.AllowUserToAddRows = false;
            this.dgvErrorLog.AllowUserToDeleteRows = false;
            this.dgvErrorLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvErrorLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvErrorLog.Name = "dgvErrorLog";
            this.dgvErrorLog.ReadOnly = true;
            this.dgvErrorLog.RowHeadersVisible = false;
            this.dgvErrorLog.TabIndex = 0;
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 10000;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // FrmErrorMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1284, 244);
            this.CloseButtonVisible = false;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "FrmErrorMessage";
            this.Text = "报警信息";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDeviceError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvErrorLog)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
