/*
 * Lists every route with its start and end device names and its enabled state, shows the devices
 * of whichever route is selected, and lets the operator switch the selected route on or off.
 * RefreshRoutes fills the upper grid. Each change of selection there re-queries the lower grid
 * through SelectedRouteID. The enable and disable buttons both go through SetRouteStatus, which
 * writes the row and then reloads the upper grid. One open form is held in a static field that the
 * constructor sets and Dispose clears.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 路径信息：T_Base_Route 的路径及其设备（T_Base_Route_Device），启用或禁用路径。
    /// 选路只用 F_Status=1 的路径。F_AutoUpdate=1 的路径由 CParsePLCData.AlterRoute 按设备故障自动开关，
    /// 所以手工禁用时同时置 F_AutoUpdate=0，免得设备恢复正常时被自动启用；手工启用时恢复自动管理。
    /// </summary>
    public class FrmRouteEdit : System.Windows.Forms.Form
    {
        /// <summary>
        /// Written by FormInstance, the constructor and Dispose; it is null after disposal, so the
        /// next FormInstance get builds a fresh form instead of returning a disposed one.
        /// </summary>
        private static FrmRouteEdit _formInstance = null;//定义本窗体的实例
        /// <summary>
        /// Taken from CStaticClass.dbo when the form is constructed; every query and update in this
        /// form goes through it.
        /// </summary>
        private DBOperator dbo = CStaticClass.dbo;
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private DataGridView dgvRoute;
        private Label label2;
        private DataGridView dgvRouteDevice;
        private Button btEnable;
        private Button btDisable;
        private Button btClose;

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
            // Runs after base disposal so FormInstance cannot hand out this disposed form again.
            _formInstance = null;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmRouteEdit FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmRouteEdit();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmRouteEdit()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        private void FrmRouteEdit_Load(object sender, EventArgs e)
        {
            RefreshRoutes();
        }

        /// <summary>
        /// 显示全部路径
        /// </summary>
        private void RefreshRoutes()
        {
            // The LEFT JOINs keep a route listed even when its start or end device has no row in
            // T_Base_Device; that name cell is then empty. SelectedRouteID reads the alias 路径索引
            // back, so the two must stay in step.
            dgvRoute.DataSource = dbo.ExceSQL("SELECT T_Base_Route.F_RouteID AS 路径索引, T_Base_Route.F_StartDevice AS 起点设备, S.F_DeviceName AS 起点名称, " +
                "T_Base_Route.F_EndDevice AS 终点设备, E.F_DeviceName AS 终点名称, T_Base_Route.F_RouteKind AS 路径类型, " +
                "CASE WHEN T_Base_Route.F_Status = 1 THEN '启用' ELSE '禁用' END AS 路径状态 " +
                "FROM T_Base_Route LEFT JOIN T_Base_Device S ON S.F_DeviceIndex = T_Base_Route.F_StartDevice " +
                "LEFT JOIN T_Base_Device E ON E.F_DeviceIndex = T_Base_Route.F_EndDevice ORDER BY T_Base_Route.F_RouteID").Tables[0].DefaultView;
        }

        /// <summary>
        /// 当前选中的路径索引，没有时为 -1
        /// </summary>
        private int SelectedRouteID
        {
            get
            {
                // CurrentRow is null when the grid has no rows or no current row, for example
                // while its data source is being rebound; -1 tells callers that nothing is
                // selected.
                if (dgvRoute.CurrentRow == null) return -1;
                return Convert.ToInt32(dgvRoute.CurrentRow.Cells["路径索引"].Value);
            }
        }

        /// <summary>
        /// 显示所选路径的设备
        /// </summary>
        private void dgvRoute_SelectionChanged(object sender, EventArgs e)
        {
            int routeID = SelectedRouteID;
            if (routeID < 0)
            {
                // With no route selected, the device grid is emptied rather than left showing the
                // previous route's devices.
                dgvRouteDevice.DataSource = null;
                return;
            }
            // Rows are ordered by sub-route and then serial number, so each sub-route's devices
            // appear together in serial-number order.
            dgvRouteDevice.DataSource = dbo.ExceSQL("SELECT T_Base_Route_Device.F_RouteIDSub AS 子路径索引, T_Base_Route_Device.F_SerialNumber AS 设备序号, " +
                "T_Base_Route_Device.F_DeviceIndex AS 设备索引, T_Base_Device.F_DeviceName AS 设备名称 " +
                "FROM T_Base_Route_Device LEFT JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_Base_Route_Device.F_DeviceIndex " +
                "WHERE T_Base_Route_Device.F_RouteID = @p0 ORDER BY T_Base_Route_Device.F_RouteIDSub, T_Base_Route_Device.F_SerialNumber", routeID).Tables[0].DefaultView;
        }

        /// <summary>
        /// 设置所选路径的状态：1 启用，0 禁用
        /// </summary>
        private void SetRouteStatus(int status)
        {
            int routeID = SelectedRouteID;
            if (routeID < 0)
            {
                MessageBox.Show("请选择路径！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // @p0 is bound to both columns, so enabling writes 1 to F_Status and F_AutoUpdate, and
            // disabling writes 0 to both.
            dbo.ExecuteSql("UPDATE T_Base_Route SET F_Status = @p0, F_AutoUpdate = @p0 WHERE F_RouteID = @p1", status, routeID);
            // The row index is captured before RefreshRoutes rebinds the grid and loses the
            // current row. Example: row 5 is current, the update runs, the reload returns 12 rows,
            // 5 < 12, so row 5 is made current again. Because the list is ordered by F_RouteID,
            // this is normally the same route, and setting CurrentCell also refreshes the device
            // grid.
            int row = dgvRoute.CurrentRow.Index;
            RefreshRoutes();
            // Guards against the reloaded list being shorter than the saved index; in that case no
            // row is reselected.
            if (row < dgvRoute.Rows.Count)
            {
                dgvRoute.CurrentCell = dgvRoute.Rows[row].Cells[0];
            }
        }

        private void btEnable_Click(object sender, EventArgs e)
        {
            SetRouteStatus(1);
        }

        private void btDisable_Click(object sender, EventArgs e)
        {
            SetRouteStatus(0);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.dgvRoute = new System.Windows.Forms.DataGridView();
            this.label2 = new System.Windows.Forms.Label();
            this.dgvRouteDevice = new System.Windows.Forms.DataGridView();
            this.btEnable = new System.Windows.Forms.Button();
            this.btDisable = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRoute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRouteDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "路径信息：";
            // 
            // dgvRoute
            // 
            this.dgvRoute.AllowUserToAddRows = false;
            this.dgvRoute.AllowUserToDeleteRows = false;
            this.dgvRoute.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvRoute.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvRoute.Location = new System.Drawing.Point(12, 30);
            this.dgvRoute.MultiSelect = false;
            this.dgvRoute.Name = "dgvRoute";
            this.dgvRoute.ReadOnly = true;
            this.dgvRoute.RowTemplate.Height = 23;
            this.dgvRoute.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvRoute.Size = new System.Drawing.Size(760, 260);
            this.dgvRoute.TabIndex = 1;
            this.dgvRoute.SelectionChanged += new System.EventHandler(this.dgvRoute_SelectionChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 302);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "路径包含设备：";
            // 
            // dgvRouteDevice
            // 
            this.dgvRouteDevice.AllowUserToAddRows = false;
            this.dgvRouteDevice.AllowUserToDeleteRows = false;
            this.dgvRouteDevice.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgvRouteDevice.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvRouteDevice.Location = new System.Drawing.Point(12, 320);
            this.dgvRouteDevice.Name = "dgvRouteDevice";
            this.dgvRouteDevice.ReadOnly = true;
            this.dgvRouteDevice.RowTemplate.Height = 23;
            this.dgvRouteDevice.Size = new System.Drawing.Size(760, 220);
            this.dgvRouteDevice.TabIndex = 3;
            // 
            // btEnable
            // 
            this.btEnable.Location = new System.Drawing.Point(12, 552);
            this.btEnable.Name = "btEnable";
            this.btEnable.Size = new System.Drawing.Size(75, 28);
            this.btEnable.TabIndex = 4;
            this.btEnable.Text = "启用路径";
            this.btEnable.UseVisualStyleBackColor = true;
            this.btEnable.Click += new System.EventHandler(this.btEnable_Click);
            // 
            // btDisable
            // 
            this.btDisable.Location = new System.Drawing.Point(100, 552);
            this.btDisable.Name = "btDisable";
            this.btDisable.Size = new System.Drawing.Size(75, 28);
            this.btDisable.TabIndex = 5;
            this.btDisable.Text = "禁用路径";
            this.btDisable.UseVisualStyleBackColor = true;
            this.btDisable.Click += new System.EventHandler(this.btDisable_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(697, 552);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 28);
            this.btClose.TabIndex = 6;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmRouteEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 592);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dgvRoute);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dgvRouteDevice);
            this.Controls.Add(this.btEnable);
            this.Controls.Add(this.btDisable);
            this.Controls.Add(this.btClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmRouteEdit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "路径信息";
            this.Load += new System.EventHandler(this.FrmRouteEdit_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRoute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRouteDevice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
