/*
 * Lets an operator issue a manual handover task between a conveyor and the RGV serving it, stored
 * as two linked rows in T_Monitor_Task. On load, the conveyor list and the conveyor commands come
 * from the database. Choosing a conveyor binds its RGV and the RGV commands for that side of the
 * gate, and choosing a conveyor command narrows the RGV commands to the opposite action. The
 * button validates the choices, takes a manual task number from GetManageHandIdx, inserts the
 * first row, records the number with RecordMaxHandTaskFID, then repeats for a second row that
 * points back to the first through F_Associate. All queries go through the shared dbo opened in
 * the constructor.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace ControlSystem
{
    /// <summary>
    /// 下达设备之间对接任务窗体
    /// </summary>
    public class FrmHandAssociateCommand : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cached instance served by FormInstance; the constructor also overwrites it, so the most
        /// recently built form is the one returned.
        /// </summary>
        private static FrmHandAssociateCommand _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.ComboBox cbRGVCommand;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox cbRGVName;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox cbConveyorCommand;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox cbConveyorName;
        private System.Windows.Forms.Label label15;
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
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmHandAssociateCommand FormInstance
        {
            get
            {
                // Built lazily on first access; once the setter stores null, the next get creates
                // a new form.
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmHandAssociateCommand(); ;
                }
                return _formInstance;
            }

            set//设置器
            {
                _formInstance = value;
            }
        }
        #endregion
        //定义常用工具的实例
        CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// Shared database operator from CStaticClass; every query in this form goes through it.
        /// </summary>
        DBFactory.DBOperator dbo = CStaticClass.dbo;

        public FrmHandAssociateCommand()
        {
            InitializeComponent();
            _formInstance = this;

            // Opens the shared connection before Load runs its queries.
            dbo.Open();
        }

        #region 窗体方法
        /// <summary>
        /// 装载窗体
        /// </summary>
        private void FrmHandAssociateCommand_Load(object sender, EventArgs e)
        {
            // RGV对接的输送机设备
            DataView dv = dbo.ExceSQL("SELECT F_RGVGateDeviceIndex ,F_Address,F_DeviceName  FROM T_Base_RGV_Gate,T_Base_Device where F_RGVGateDeviceIndex=F_DeviceIndex").Tables[0].DefaultView;
            // With no gate rows the conveyor combo stays unbound, so its SelectedValue stays null
            // and the selection handlers return early.
            if (dv.Count > 0)
            {
                cbConveyorName.DisplayMember = "F_DeviceName";
                cbConveyorName.ValueMember = "F_RGVGateDeviceIndex";
                // DisplayMember and ValueMember are set before DataSource, so the
                // SelectedIndexChanged raised by binding already sees SelectedValue as the device
                // index.
                cbConveyorName.DataSource = dv;
            }

            // 输送机动作
            DataView dv2 = dbo.ExceSQL("select F_DeviceCommandName,F_DeviceCommandIndex from T_Base_Device_Command where (F_DeviceCommandKind=1 or F_DeviceCommandKind=2) and (F_DeviceKindIndex=2)").Tables[0].DefaultView;
            if (dv2.Count > 0)
            {
                cbConveyorCommand.DisplayMember = "F_DeviceCommandName";
                cbConveyorCommand.ValueMember = "F_DeviceCommandIndex";
                cbConveyorCommand.DataSource = dv2;
            }

        }
        /// <summary>
        /// 计算插入一条记录时的手工任务索引号
        /// </summary>
        /// <returns></returns>
        private int GetManageHandIdx()
        {
            //查询任务
            DataSet ds = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, max(FID) as mFID FROM T_Manage_Task Where F_ManageTaskKindIndex=4 group by F_ManageTaskKindIndex");
            // The next number is one past the largest FID among kind-4 rows in T_Manage_Task when
            // any exist; the hand-task index table is read only when there are none.
            if (ds.Tables[0].DefaultView.Count > 0)
            {//表中存在手工任务
                return Convert.ToInt32(ds.Tables[0].DefaultView[0]["mFID"]) + 1;
            }
            else
            {
                //查询索引
                DataSet dsIndex = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task");
                if (dsIndex.Tables[0].DefaultView.Count > 0)
                {//存在索引
                    // Worked values: a stored 20005 gives 20006; a stored 29997 gives 29998, which
                    // is not below 29998, so numbering wraps to 20001.
                    if (Convert.ToInt32(dsIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 < 29998)//小于最大值
                    {
                        return Convert.ToInt32(dsIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                    else
                    {
                        return 20001;
                    }
                }
                else
                {
                    // An empty index table also starts numbering at 20001.
                    return 20001;
                }
            }
        }

        /// <summary>
        /// Keeps the row of T_Base_Manage_Task_Index_Hand_Task at the last manual number handed
        /// out, which GetManageHandIdx reads back when T_Manage_Task has no kind-4 rows.
        /// </summary>
        private void RecordMaxHandTaskFID(int fid)
        {
            //检查更新手工任务的索引记录信息
            DataSet dsIndex = dbo.ExceSQL("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Hand_Task");
            DataView dvIndex = dsIndex.Tables[0].DefaultView;
            //更新不同的任务索引记录
            if (dvIndex.Count > 0)
            {
                // Reaching 29998 resets the stored value to 20001, matching the wrap in
                // GetManageHandIdx; an fid not above the stored value leaves the row as it is.
                if (fid == 29998)
                {
                    dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =20001");
                }
                else if (fid > Convert.ToInt32(dvIndex[0]["F_ManageTaskIndex"]))
                {
                    dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =" + fid.ToString());
                }
                else
                {
                    //原有数值大于计算结果，可能存在中间任务破坏了任务队列理论上的连续性。则以原文为准。
                }
            }
            else
            {
                // First use creates the row with the given fid.
                dbo.ExceSQL("INSERT INTO T_Base_Manage_Task_Index_Hand_Task (F_ManageTaskIndex)VALUES (" + fid.ToString() + ")");
            }
        }
        //根据设备的ID得到RouteID
        private int GetRouteIDsub(int device)
        {
            // Only the first matching route row is used if a device appears on several routes; -1
            // marks a device absent from T_Base_Route_Device and is checked by the caller.
            DataView dv = dbo.ExceSQL("SELECT F_RouteIDSub, F_DeviceIndex, F_RouteID FROM T_Base_Route_Device where F_DeviceIndex=" + device.ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_RouteIDSub"]);

            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 显示RGV设备名称
        /// </summary>
        private void cbConveyorName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Binding the combo during Load raises this event, and an empty combo has no
            // SelectedValue, so the handler stops here.
            if (cbConveyorName.SelectedValue == null)
                return;
            // 输送机对应的RGV通道
            DataView dv = dbo.ExceSQL("SELECT F_IFChannelLeft,F_ChannelsIndex,F_RGVGateDeviceIndex ,F_Address,F_DeviceName  FROM T_Base_RGV_Gate,T_Base_Device where F_RGVGateDeviceIndex=F_DeviceIndex and F_DeviceIndex=" + cbConveyorName.SelectedValue?.ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                // RGV设备
                DataView dv2 = dbo.ExceSQL("select F_DeviceIndex ,F_DeviceName from T_Base_Device where F_DeviceKindIndex=4 and F_DeviceIndex =" + dv[0]["F_ChannelsIndex"]?.ToString()).Tables[0].DefaultView;

                // F_ChannelsIndex of the gate row is taken as the RGV device index and must be a
                // device of kind 4; if none is found, cbRGVName keeps whatever it was bound to
                // before.
                if (dv2.Count > 0)
                {
                    //已经降交到绑定到RGV的对应对象中
                    cbRGVName.DisplayMember = "F_DeviceName";
                    cbRGVName.ValueMember = "F_DeviceIndex";
                    cbRGVName.DataSource = dv2;
                }

                string str = "";
                // F_IFChannelLeft equal to "1" selects RGV commands whose names start with 左; any
                // other value selects those starting with 右.
                if (dv[0]["F_IFChannelLeft"].ToString() == "1")
                {
                    str = "左";
                }
                else
                {
                    str = "右";
                }
                // RGV动作
                DataView dv3 = dbo.ExceSQL("select F_DeviceCommandName,F_DeviceCommandIndex from T_Base_Device_Command where (F_DeviceCommandKind=1 or F_DeviceCommandKind=2) and (F_DeviceKindIndex=4) and (F_DeviceCommandName like '" + str + "%')").Tables[0].DefaultView;
                // An empty result leaves the previous RGV command list in place.
                if (dv3.Count > 0)
                {
                    cbRGVCommand.DisplayMember = "F_DeviceCommandName";
                    cbRGVCommand.ValueMember = "F_DeviceCommandIndex";
                    cbRGVCommand.DataSource = dv3;
                }
            }



        }
        /// <summary>
        /// 显示RGV对应的动作
        /// </summary>
        private void cbConveyorCommand_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The gate row is looked up again for its side, because the RGV command list is
            // rebuilt from scratch here.
            if (cbConveyorName.SelectedValue == null)
                return;
            // 输送机对应的RGV通道
            DataView dv = dbo.ExceSQL("SELECT F_IFChannelLeft,F_ChannelsIndex,F_RGVGateDeviceIndex ,F_Address,F_DeviceName  FROM T_Base_RGV_Gate,T_Base_Device where F_RGVGateDeviceIndex=F_DeviceIndex and F_DeviceIndex=" + cbConveyorName.SelectedValue?.ToString()).Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                string str = "";
                // The RGV must do the opposite of the conveyor: a conveyor command containing 接
                // shows RGV commands containing 送, and any other command shows those containing 接.
                if (cbConveyorCommand.Text.Contains("接"))
                {
                    str = "送";
                }
                else
                {
                    str = "接";
                }
                string str2 = "";
                if (dv[0]["F_IFChannelLeft"].ToString() == "1")
                {
                    str2 = "左";
                }
                else
                {
                    str2 = "右";
                }

                // RGV动作
                DataView dv3 = dbo.ExceSQL("select F_DeviceCommandName,F_DeviceCommandIndex from T_Base_Device_Command where (F_DeviceCommandKind=1 or F_DeviceCommandKind=2) and (F_DeviceKindIndex=4) and (F_DeviceCommandName like '" + str2 + "%') and (F_DeviceCommandName like '%" + str + "%')").Tables[0].DefaultView;
                // Both LIKE filters apply; for example, a left-side gate with a conveyor 接 command
                // keeps only RGV commands that start with 左 and contain 送.
                if (dv3.Count > 0)
                {
                    cbRGVCommand.DisplayMember = "F_DeviceCommandName";
                    cbRGVCommand.ValueMember = "F_DeviceCommandIndex";
                    cbRGVCommand.DataSource = dv3;
                }
            }

        }
        /// <summary>
        /// 下达对接任务
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            // Nothing is checked or written unless the operator confirms.
            if (MessageBox.Show("您确认要下达对接任务吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)!= DialogResult.OK)
            {
                return;
            }    

            try
            {
                if (cbRGVName.Text.Trim() == "")
                {
                    MessageBox.Show("请选择RGV设备！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbRGVName.Focus();
                    return;
                }
                if (cbConveyorName.Text.Trim() == "")
                {
                    MessageBox.Show("请选择输送机设备！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbConveyorName.Focus();
                    return;
                }
                // Text alone can be non-empty without a bound selection, so SelectedValue is
                // checked as well before it is used in the queries below.
                if (cbConveyorName.SelectedValue == null)
                {
                    MessageBox.Show("请选择输送机设备！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbConveyorName.Focus();
                    return;
                }
                if (cbRGVCommand.Text.Trim() == "")
                {
                    MessageBox.Show("请选择RGV设备命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbRGVCommand.Focus();
                    return;
                }
                if (cbConveyorCommand.Text.Trim() == "")
                {
                    MessageBox.Show("请选择输送机设备命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbConveyorCommand.Focus();
                    return;
                }
                //获取设备的RouteID
                int rgvRouteID, conveyorRouteID;
                // Each device must appear in T_Base_Route_Device; the sub-route ID found goes into
                // F_RouteID of that device's row.
                rgvRouteID = GetRouteIDsub(Convert.ToInt32(cbRGVName.SelectedValue));
                if (rgvRouteID == -1)
                {
                    MessageBox.Show("您选择的设备错误！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                conveyorRouteID = GetRouteIDsub(Convert.ToInt32(cbConveyorName.SelectedValue));
                if (conveyorRouteID == -1)
                {
                    MessageBox.Show("您选择的设备错误！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                //检查数据有效性
                string sql;
                DataSet ds;
                //判断是否已存在此设备当前的手工命令
                DataView dv = dbo.ExceSQL("SELECT F_ManageTASKKINDINDEX, F_DeviceIndex FROM T_Monitor_Task where F_ManageTASKKINDINDEX=4 and (F_DeviceIndex=" + cbRGVName.SelectedValue?.ToString() + " or F_DeviceIndex=" + cbConveyorName.SelectedValue?.ToString() + ")").Tables[0].DefaultView;
                // Any manual (kind 4) monitor row for either device refuses a new handover while
                // it is still queued.
                if (dv.Count > 0)
                {
                    MessageBox.Show("在调度队列中已经存在这个设备的手工命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                //判断选择的设备和命令是否有效
                ds = dbo.ExceSQL("SELECT T_Base_Device.F_DeviceKindIndex, F_DeviceCommandName,F_DeviceCommandIndex FROM T_Base_Device , T_Base_Device_Command WHERE T_Base_Device.F_DeviceKindIndex= T_Base_Device_Command.F_DeviceKindIndex and F_DeviceIndex=" + Convert.ToInt32(cbRGVName.SelectedValue).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(cbRGVCommand.SelectedValue).ToString() + " and F_DeviceCommandIndex <> -1");
                // The RGV command must belong to the same device kind as the selected RGV and not
                // be -1, so a command left over from another binding is rejected; the conveyor
                // pair is checked the same way next.
                if (ds.Tables[0].DefaultView.Count <= 0)
                {
                    MessageBox.Show("请选择设备和对应的有效命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                ds = dbo.ExceSQL("SELECT T_Base_Device.F_DeviceKindIndex, F_DeviceCommandName,F_DeviceCommandIndex FROM T_Base_Device , T_Base_Device_Command WHERE T_Base_Device.F_DeviceKindIndex= T_Base_Device_Command.F_DeviceKindIndex and F_DeviceIndex=" + Convert.ToInt32(cbConveyorName.SelectedValue).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(cbConveyorCommand.SelectedValue).ToString() + " and F_DeviceCommandIndex <> -1");
                if (ds.Tables[0].DefaultView.Count <= 0)
                {
                    MessageBox.Show("请选择设备和对应的有效命令！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                //计算手工任务索引号
                int fid, MonitorIndex = 0, associateMonitorIndex = 0;

                // fid and MonitorIndex belong to the first row; MonitorIndex is kept so it can be
                // written into the second row's F_Associate.
                fid = GetManageHandIdx();
                MonitorIndex = ccf.GetMonitorIndex(fid, 4);

                // The device whose command contains 接 gets the first row: the RGV row comes first
                // when its command contains 接, otherwise the conveyor row does.
                if (cbRGVCommand.Text.Contains("接"))
                {// RGV接输送机的货
                    // In both rows F_NumParam1 carries the conveyor device index.
                    sql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1) " +
                    "values(" + rgvRouteID.ToString() + "," + fid.ToString() + ",4," + MonitorIndex.ToString() + "," + Convert.ToInt32(cbRGVName.SelectedValue).ToString() + "," +
                    Convert.ToInt32(cbRGVCommand.SelectedValue).ToString() + "," + cbConveyorName.SelectedValue?.ToString()
                     + ")";
                    ds = dbo.ExceSQL(sql);
                    //更新手工任务索引记录
                    RecordMaxHandTaskFID(fid);

                    // The first number must be recorded before this call: when T_Manage_Task has
                    // no kind-4 rows, GetManageHandIdx reads the index table, so a first fid of
                    // 20001 makes this call return 20002.
                    fid = GetManageHandIdx();
                    associateMonitorIndex = ccf.GetMonitorIndex(fid, 4);

                    // F_Associate holds the first row's MonitorIndex, tying the conveyor row to
                    // the RGV row.
                    sql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1,F_Associate) " +
                    "values(" + conveyorRouteID.ToString() + "," + fid.ToString() + ",4," + associateMonitorIndex.ToString() + "," + Convert.ToInt32(cbConveyorName.SelectedValue).ToString() + "," +
                    Convert.ToInt32(cbConveyorCommand.SelectedValue).ToString() + "," + Convert.ToInt32(cbConveyorName.SelectedValue).ToString() + "," + MonitorIndex.ToString()
                     + ")";
                    ds = dbo.ExceSQL(sql);
                    //更新手工任务索引记录
                    RecordMaxHandTaskFID(fid);
                }
                else
                {// 输送机接RGV的货
                    // Mirror of the branch above, with the conveyor row inserted first.
                    sql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1) " +
                    "values(" + conveyorRouteID.ToString() + "," + fid.ToString() + ",4," + MonitorIndex.ToString() + "," + Convert.ToInt32(cbConveyorName.SelectedValue).ToString() + "," +
                    Convert.ToInt32(cbConveyorCommand.SelectedValue).ToString() + "," + Convert.ToInt32(cbConveyorName.SelectedValue).ToString()
                     + ")";
                    ds = dbo.ExceSQL(sql);
                    //更新手工任务索引记录
                    RecordMaxHandTaskFID(fid);

                    fid = GetManageHandIdx();
                    associateMonitorIndex = ccf.GetMonitorIndex(fid, 4);

                    // The RGV row links back to the conveyor row through F_Associate.
                    sql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1,F_Associate) " +
                    "values(" + rgvRouteID.ToString() + "," + fid.ToString() + ",4," + associateMonitorIndex.ToString() + "," + Convert.ToInt32(cbRGVName.SelectedValue).ToString() + "," +
                     Convert.ToInt32(cbRGVCommand.SelectedValue).ToString() + "," + cbConveyorName.SelectedValue?.ToString() + "," + MonitorIndex.ToString()
                     + ")";
                    ds = dbo.ExceSQL(sql);
                    //更新手工任务索引记录
                    RecordMaxHandTaskFID(fid);
                }

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbConveyorCommand = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cbConveyorName = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cbRGVCommand = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cbRGVName = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.button7 = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbConveyorCommand);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.cbConveyorName);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Controls.Add(this.cbRGVCommand);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.cbRGVName);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.button7);
            this.groupBox2.Location = new System.Drawing.Point(30, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(319, 215);
            this.groupBox2.TabIndex = 33;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "下达RGV与输送机交接任务";
            // 
            // cbConveyorCommand
            // 
            this.cbConveyorCommand.FormattingEnabled = true;
            this.cbConveyorCommand.Location = new System.Drawing.Point(89, 61);
            this.cbConveyorCommand.Name = "cbConveyorCommand";
            this.cbConveyorCommand.Size = new System.Drawing.Size(182, 20);
            this.cbConveyorCommand.TabIndex = 29;
            this.cbConveyorCommand.SelectedIndexChanged += new System.EventHandler(this.cbConveyorCommand_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 64);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(77, 12);
            this.label14.TabIndex = 28;
            this.label14.Text = "输送机动作：";
            // 
            // cbConveyorName
            // 
            this.cbConveyorName.FormattingEnabled = true;
            this.cbConveyorName.Location = new System.Drawing.Point(89, 29);
            this.cbConveyorName.Name = "cbConveyorName";
            this.cbConveyorName.Size = new System.Drawing.Size(182, 20);
            this.cbConveyorName.TabIndex = 27;
            this.cbConveyorName.SelectedIndexChanged += new System.EventHandler(this.cbConveyorName_SelectedIndexChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 32);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(77, 12);
            this.label15.TabIndex = 26;
            this.label15.Text = "输送机名称：";
            // 
            // cbRGVCommand
            // 
            this.cbRGVCommand.FormattingEnabled = true;
            this.cbRGVCommand.Location = new System.Drawing.Point(89, 132);
            this.cbRGVCommand.Name = "cbRGVCommand";
            this.cbRGVCommand.Size = new System.Drawing.Size(182, 20);
            this.cbRGVCommand.TabIndex = 25;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 135);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(83, 12);
            this.label12.TabIndex = 24;
            this.label12.Text = "RGV设备动作：";
            // 
            // cbRGVName
            // 
            this.cbRGVName.FormattingEnabled = true;
            this.cbRGVName.Location = new System.Drawing.Point(89, 100);
            this.cbRGVName.Name = "cbRGVName";
            this.cbRGVName.Size = new System.Drawing.Size(182, 20);
            this.cbRGVName.TabIndex = 23;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 103);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(83, 12);
            this.label13.TabIndex = 22;
            this.label13.Text = "RGV设备名称：";
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(167, 168);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(116, 23);
            this.button7.TabIndex = 21;
            this.button7.Text = "下达对接任务";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // FrmHandAssociateCommand
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 246);
            this.Controls.Add(this.groupBox2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmHandAssociateCommand";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "手工任务---交接设备命令";
            this.Load += new System.EventHandler(this.FrmHandAssociateCommand_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }

}
