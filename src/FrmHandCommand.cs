/*
 * Lets an operator queue one manual command for a single device. Loading fills the device list
 * with devices whose kind has commands of kind 1 or 2. Choosing a device reloads its command list
 * and enables either the coordinate boxes or the target list. Clicking the button validates the
 * input and maps it into six numeric parameters. It then checks that the device is on a route and
 * has no queued manual command, and inserts a T_Monitor_Task row with manage-task kind 4. The
 * hand-task number comes from GetManageHandIdx and is written back by RecordMaxHandTaskFID after
 * the insert, so later calls can read it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace ControlSystem
{
    /// <summary>
    /// 下达单一设备手工任务：从 T_Base_Device_Command 选一条设备命令，写入 T_Monitor_Task（手工任务，F_ManageTaskKindIndex=4）。
    /// 参数与 CControl 下达时读取的一致：堆垛机、AGV（设备类型 1、6）的 F_NumParam1..3 为起点排-列-层，
    /// F_NumParam4..6 为终点排-列-层；RGV（类型 4）的 F_NumParam1 为目标设备；其他设备的 F_NumParam1 为本设备，
    /// F_NumParam4 为目标设备。
    /// </summary>
    public class FrmHandCommand : System.Windows.Forms.Form
    {
        private static FrmHandCommand _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox cbDeviceName;
        private Label label2;
        private ComboBox cbDeviceCommand;
        private Label label3;
        private TextBox tbStart;
        private Label label4;
        private TextBox tbEnd;
        private Label label5;
        private ComboBox cbTarget;
        private Button button1;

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
            // Clearing the static instance lets FormInstance build a fresh form after this one is
            // closed; without it the getter would hand back a disposed form.
            _formInstance = null;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmHandCommand FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmHandCommand();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion
        //定义常用工具的实例
        CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// Shares the application-wide database operator, which the constructor opens before Load
        /// runs its queries.
        /// </summary>
        DBFactory.DBOperator dbo = CStaticClass.dbo;

        public FrmHandCommand()
        {
            InitializeComponent();
            // The constructor registers itself, so a form created with new becomes the one
            // FormInstance returns.
            _formInstance = this;
            dbo.Open();
        }

        #region 窗体方法
        /// <summary>
        /// 装载窗体：有手工命令的设备，以及可作目标的设备
        /// </summary>
        private void FrmHandCommand_Load(object sender, EventArgs e)
        {
            // DISTINCT is needed because the join yields one row per matching command. Each device
            // then appears once with its kind, which SelectedDeviceKind reads back from the bound
            // row.
            DataView dv = dbo.ExceSQL("SELECT DISTINCT T_Base_Device.F_DeviceIndex, T_Base_Device.F_DeviceName, T_Base_Device.F_DeviceKindIndex FROM T_Base_Device, T_Base_Device_Command " +
                "WHERE T_Base_Device.F_DeviceKindIndex = T_Base_Device_Command.F_DeviceKindIndex AND (T_Base_Device_Command.F_DeviceCommandKind=1 OR T_Base_Device_Command.F_DeviceCommandKind=2) " +
                "ORDER BY T_Base_Device.F_DeviceIndex").Tables[0].DefaultView;
            cbDeviceName.DisplayMember = "F_DeviceName";
            cbDeviceName.ValueMember = "F_DeviceIndex";
            // DataSource is set after DisplayMember and ValueMember so the list binds to the named
            // columns; the selection change that binding causes loads the current device's
            // commands.
            cbDeviceName.DataSource = dv;

            DataView dv2 = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceName FROM T_Base_Device ORDER BY F_DeviceIndex").Tables[0].DefaultView;
            cbTarget.DisplayMember = "F_DeviceName";
            cbTarget.ValueMember = "F_DeviceIndex";
            cbTarget.DataSource = dv2;
            // Starting with no selection and empty text means an untouched target list gives
            // target 0 in button1_Click.
            cbTarget.SelectedIndex = -1;
            cbTarget.Text = "";
        }

        /// <summary>
        /// 所选设备的类型，没有选中时为 -1
        /// </summary>
        private int SelectedDeviceKind
        {
            get
            {
                DataRowView row = cbDeviceName.SelectedItem as DataRowView;
                // Returns -1 while the list has no bound row, for example during binding; the
                // change handler then does nothing.
                if (row == null || cbDeviceName.SelectedValue == null) return -1;
                return Convert.ToInt32(row["F_DeviceKindIndex"]);
            }
        }

        /// <summary>
        /// 显示所选设备的命令；堆垛机和AGV输入起点、终点坐标，其他设备选择目标设备
        /// </summary>
        private void cbDeviceName_SelectedIndexChanged(object sender, EventArgs e)
        {
            int kind = SelectedDeviceKind;
            if (kind < 0) return;
            DataView dv = dbo.ExceSQL("select F_DeviceCommandName,F_DeviceCommandIndex from T_Base_Device_Command where (F_DeviceCommandKind=1 or F_DeviceCommandKind=2) and F_DeviceKindIndex=@p0 order by F_DeviceCommandIndex", kind).Tables[0].DefaultView;
            cbDeviceCommand.DisplayMember = "F_DeviceCommandName";
            cbDeviceCommand.ValueMember = "F_DeviceCommandIndex";
            cbDeviceCommand.DataSource = dv;
            // Kinds 1 and 6 take start and end coordinates, and every other kind takes a target
            // device, so only one input group is enabled at a time.
            bool coordinates = (kind == 1 || kind == 6);
            tbStart.Enabled = coordinates;
            tbEnd.Enabled = coordinates;
            cbTarget.Enabled = !coordinates;
        }

        /// <summary>
        /// 计算插入一条记录时的手工任务索引号
        /// </summary>
        private int GetManageHandIdx()
        {
            // WHERE plus GROUP BY give at most one row. When manual manage tasks exist, the next
            // number is their largest FID plus one, e.g. max 20015 gives 20016.
            DataSet ds = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, max(FID) as mFID FROM T_Manage_Task Where F_ManageTaskKindIndex=4 group by F_ManageTaskKindIndex");
            if (ds.Tables[0].DefaultView.Count > 0)
            {//表中存在手工任务
                return Convert.ToInt32(ds.Tables[0].DefaultView[0]["mFID"]) + 1;
            }
            // With no manual manage tasks, this falls back to the number last stored by
            // RecordMaxHandTaskFID. Stored 25000 gives 25001. Stored 29997 gives 29998, which
            // fails the < 29998 test, so numbering restarts at 20001, as it does when the table is
            // empty.
            DataSet dsIndex = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task");
            if (dsIndex.Tables[0].DefaultView.Count > 0 && Convert.ToInt32(dsIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 < 29998)
            {
                return Convert.ToInt32(dsIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
            }
            return 20001;
        }

        /// <summary>
        /// 记录最后一个手工任务号
        /// </summary>
        private void RecordMaxHandTaskFID(int fid)
        {
            DataView dvIndex = dbo.ExceSQL("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Hand_Task").Tables[0].DefaultView;
            if (dvIndex.Count > 0)
            {
                // Issuing 29998 resets the stored value to 20001 instead of recording it;
                // otherwise the stored value is only ever raised, never lowered.
                if (fid == 29998)
                {
                    dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =20001");
                }
                else if (fid > Convert.ToInt32(dvIndex[0]["F_ManageTaskIndex"]))
                {
                    dbo.ExecuteSql("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =@p0", fid);
                }
            }
            else
            {
                // First use creates the single row that both this method and GetManageHandIdx
                // read.
                dbo.ExecuteSql("INSERT INTO T_Base_Manage_Task_Index_Hand_Task (F_ManageTaskIndex) VALUES (@p0)", fid);
            }
        }

        //根据设备的ID得到RouteID
        private int GetRouteIDsub(int device)
        {
            object routeIDSub = dbo.GetSingle("SELECT F_RouteIDSub FROM T_Base_Route_Device where F_DeviceIndex=@p0", device);
            // A null result is mapped to -1, which button1_Click rejects as a device on no route.
            return routeIDSub == null ? -1 : Convert.ToInt32(routeIDSub);
        }

        /// <summary>
        /// 把“排-列-层”解析到 p[start..start+2]；空白为 0-0-0，格式不对时返回 false
        /// </summary>
        private static bool ParseZXY(string text, int[] p, int start)
        {
            text = text.Trim();
            // Blank input leaves the three slots untouched, so they keep the zeros of the fresh
            // array in button1_Click.
            if (text.Length == 0) return true;
            // The pattern allows exactly three groups of one to four digits, so Split always
            // yields three parts and each converts to 0..9999 without overflow; '1-2-3' with start
            // 3 sets p[3]=1, p[4]=2, p[5]=3.
            if (!Regex.IsMatch(text, "^\\d{1,4}-\\d{1,4}-\\d{1,4}$")) return false;
            string[] zxy = text.Split('-');
            for (int i = 0; i < 3; i++)
            {
                p[start + i] = Convert.ToInt32(zxy[i]);
            }
            return true;
        }

        /// <summary>
        /// 下达手工任务
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Checks run in screen order, and each failure focuses the offending control and
            // returns before anything is written.
            if (cbDeviceName.SelectedValue == null || cbDeviceName.Text.Trim() == "")
            {
                MessageBox.Show("请选择设备！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbDeviceName.Focus();
                return;
            }
            if (cbDeviceCommand.SelectedValue == null || cbDeviceCommand.Text.Trim() == "")
            {
                MessageBox.Show("请选择设备命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbDeviceCommand.Focus();
                return;
            }
            int device = Convert.ToInt32(cbDeviceName.SelectedValue);
            int command = Convert.ToInt32(cbDeviceCommand.SelectedValue);
            int kind = SelectedDeviceKind;
            // The six slots map to F_NumParam1..6, and any slot not filled below stays 0.
            int[] p = new int[6];
            if (kind == 1 || kind == 6)
            {
                if (!ParseZXY(tbStart.Text, p, 0))
                {
                    MessageBox.Show("起点坐标的格式是：排-列-层，例如 1-2-3！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tbStart.Focus();
                    return;
                }
                if (!ParseZXY(tbEnd.Text, p, 3))
                {
                    MessageBox.Show("终点坐标的格式是：排-列-层，例如 1-2-3！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tbEnd.Focus();
                    return;
                }
            }
            else
            {
                int target = 0;
                // An empty target box is allowed and stores 0; typed text whose SelectedValue is
                // null does not match a list item and is rejected.
                if (cbTarget.Text.Trim() != "")
                {
                    if (cbTarget.SelectedValue == null)
                    {
                        MessageBox.Show("目标设备不存在，请从列表中选择！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        cbTarget.Focus();
                        return;
                    }
                    target = Convert.ToInt32(cbTarget.SelectedValue);
                }
                // Kind 4 puts the target in the first parameter. Other kinds put the device itself
                // first and the target fourth, e.g. device 12 with target 15 gives 12,0,0,15,0,0.
                if (kind == 4)
                {
                    p[0] = target;
                }
                else
                {
                    p[0] = device;
                    p[3] = target;
                }
            }
            //获取设备的RouteID
            int routeID = GetRouteIDsub(device);
            if (routeID == -1)
            {
                MessageBox.Show("您选择的设备不在任何路径上！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            //判断是否已存在此设备当前的手工命令
            if (dbo.ExceSQL("SELECT F_MonitorIndex FROM T_Monitor_Task where F_ManageTASKKINDINDEX=4 and F_DeviceIndex=@p0", device).Tables[0].Rows.Count > 0)
            {
                MessageBox.Show("在调度队列中已经存在这个设备的手工命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Confirmation comes after every check, so cancelling still writes nothing.
            if (MessageBox.Show("您确认要下达手工任务吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            //计算手工任务索引号
            int fid = GetManageHandIdx();
            int monitorIndex = ccf.GetMonitorIndex(fid, 4);
            // The row is inserted with status 0 and kind 4. That is the kind the duplicate check
            // looks for, so the device cannot get a second manual command while this row stays in
            // T_Monitor_Task.
            dbo.ExecuteSql("insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_Status,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6) " +
                "values(@p0,@p1,4,@p2,@p3,@p4,0,@p5,@p6,@p7,@p8,@p9,@p10)",
                routeID, fid, monitorIndex, device, command, p[0], p[1], p[2], p[3], p[4], p[5]);
            //更新手工任务索引记录
            RecordMaxHandTaskFID(fid);
            MessageBox.Show("手工任务已下达，设备指令索引：" + monitorIndex.ToString(), "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbDeviceName = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbDeviceCommand = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbStart = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbEnd = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbTarget = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbDeviceName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbDeviceCommand);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbStart);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbEnd);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cbTarget);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Location = new System.Drawing.Point(30, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(340, 250);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "下达单一设备手工任务";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "设备名称：";
            // 
            // cbDeviceName
            // 
            this.cbDeviceName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDeviceName.FormattingEnabled = true;
            this.cbDeviceName.Location = new System.Drawing.Point(120, 29);
            this.cbDeviceName.Name = "cbDeviceName";
            this.cbDeviceName.Size = new System.Drawing.Size(200, 20);
            this.cbDeviceName.TabIndex = 1;
            this.cbDeviceName.SelectedIndexChanged += new System.EventHandler(this.cbDeviceName_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "设备动作：";
            // 
            // cbDeviceCommand
            // 
            this.cbDeviceCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDeviceCommand.FormattingEnabled = true;
            this.cbDeviceCommand.Location = new System.Drawing.Point(120, 64);
            this.cbDeviceCommand.Name = "cbDeviceCommand";
            this.cbDeviceCommand.Size = new System.Drawing.Size(200, 20);
            this.cbDeviceCommand.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 102);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(107, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "起点（排-列-层）：";
            // 
            // tbStart
            // 
            this.tbStart.Location = new System.Drawing.Point(120, 99);
            this.tbStart.Name = "tbStart";
            this.tbStart.Size = new System.Drawing.Size(200, 21);
            this.tbStart.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 137);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(107, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "终点（排-列-层）：";
            // 
            // tbEnd
            // 
            this.tbEnd.Location = new System.Drawing.Point(120, 134);
            this.tbEnd.Name = "tbEnd";
            this.tbEnd.Size = new System.Drawing.Size(200, 21);
            this.tbEnd.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 172);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "目标设备：";
            // 
            // cbTarget
            // 
            this.cbTarget.FormattingEnabled = true;
            this.cbTarget.Location = new System.Drawing.Point(120, 169);
            this.cbTarget.Name = "cbTarget";
            this.cbTarget.Size = new System.Drawing.Size(200, 20);
            this.cbTarget.TabIndex = 9;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(204, 208);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(116, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "下达手工任务";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FrmHandCommand
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 280);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmHandCommand";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "手工任务---单一设备命令";
            this.Load += new System.EventHandler(this.FrmHandCommand_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
